using PeltevanLib.PeltevanLogging;
using PeltevanLib.PeltevanMessages;
using System;
using System.Collections.Generic;

namespace PeltevanLib
{
    /// <summary>
    /// Contains values belonging to the RTD in the Peltevan
    /// </summary>
    public class RTDVal
    {
        /// <param name="temp_k">Value of Temperature. See temperature scale.</param>
        /// <param name="resistance">Value of resistance in the RTD. See resistance scale in VInMain documentation</param>
        public RTDVal(TempVal temp_k, ResVal resistance)
        {
            this.Temp = temp_k;
            this.Resistance = resistance;
        }

        public TempVal Temp { get; set; }
        public ResVal Resistance { get; set; }

        public override bool Equals(object? obj)
        {
            return obj is RTDVal val &&
                   EqualityComparer<TempVal>.Default.Equals(Temp, val.Temp) &&
                   EqualityComparer<ResVal>.Default.Equals(Resistance, val.Resistance);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Temp, Resistance);
        }
    }


    /// <summary>
    /// Contains values in thermocouple format.
    /// </summary>
    public class TCVal
    {
        /// <param name="temp_k">Value of temperature in the TC. See temperature scale.</param>
        /// <param name="intTemp_k">Value of internal temperature of the TC. Provided for cold-junction-compensation.</param>
        public TCVal(TempVal temp_k, TempVal intTemp_k) 
        {
            this.Temp = temp_k;
            this.IntTemp = intTemp_k;
        }


        public TempVal Temp { get; set; }
        public TempVal IntTemp { get; set; }

        public override bool Equals(object? obj)
        {
            return obj is TCVal val &&
                   EqualityComparer<TempVal>.Default.Equals(Temp, val.Temp) &&
                   EqualityComparer<TempVal>.Default.Equals(IntTemp, val.IntTemp);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Temp, IntTemp);
        }
    }
}
