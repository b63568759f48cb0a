using System;
using System.Collections.Generic;

namespace PeltevanLib.MAX318XX
{
    /// <summary>
    /// Bits 1 and 0 have no entry, so GetFaults never reports them.
    /// </summary>
    public enum MAX31865Fault
    {
        RTD_HIGH=1<<7, 
        RTD_LOW=1<<6,
        REFIN_GT=1<<5,
        REFIN_LT=1<<4,
        RTDIN_LT=1<<3,
        UNDOVR=1<<2,
    }

    public class MAX31865
    {
        public MAX31865() { }

        /// <summary>
        /// Check if the given fault bit is set in the status register
        /// </summary>
        public static bool TestFault(byte stat, MAX31865Fault fault)
        {
            return (stat & (byte)fault) != 0;
        }

        /// <summary>
        /// Collect every fault whose bit is set in the status register
        /// </summary>
        public static List<MAX31865Fault> GetFaults(byte stat)
        {
            List<MAX31865Fault> faults = new List<MAX31865Fault>();
            foreach (MAX31865Fault fault in Enum.GetValues(typeof(MAX31865Fault)))
            {
                if (TestFault(stat, fault))
                    faults.Add(fault);
            }
            return faults;
        }
        
    }
}
