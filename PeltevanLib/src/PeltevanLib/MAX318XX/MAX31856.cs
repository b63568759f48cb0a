using System;
using System.Collections.Generic;

namespace PeltevanLib.MAX318XX
{


    /// <summary>
    /// Bit masks for the thermocouple converter's fault status byte, one fault per bit.
    /// </summary>
    public enum MAX31856Fault
    {
        CJ_RANGE = 1 << 7,
        TC_RANGE = 1 << 6,
        CJ_HIGH = 1 << 5,
        CJ_LOW = 1 << 4,
        TC_HIGH = 1 << 3,
        TC_LOW = 1 << 2,
        OVUV = 1 << 1,
        OPEN = 1
    }

    public class MAX31856
    {

        /// <summary>
        /// Check if the given fault bit is set in the status register
        /// </summary>
        public static bool TestFault(byte stat, MAX31856Fault fault)
        {
            // Any nonzero overlap with the mask counts as set.
            return (stat & (byte)fault) != 0;
        }

        /// <summary>
        /// Collect every fault whose bit is set in the status register
        /// </summary>
        public static List<MAX31856Fault> GetFaults(byte stat)
        {
            List<MAX31856Fault> faults = new List<MAX31856Fault>();
            foreach (MAX31856Fault fault in Enum.GetValues(typeof(MAX31856Fault)))
            {
                if (TestFault(stat, fault))
                    faults.Add(fault);
            }
            return faults;
        }
    }
}
