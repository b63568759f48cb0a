/*
 * Holds one temperature reading with its signal-definition index, source model, validity and fault
 * flags; the RTD and TC parsers create it from a float read straight from the payload.
 */
using TELDEMEX_Common;
using System;

namespace PeltevanLib.PeltevanLogging
{
    public class TempVal : IPeltevanSignal, IFDQSignal, IValidValue
    {
        public TempVal(float temp_k, int sigDefIndex, TELDEMEXModelID sourceDev, bool valid, bool faulting)
        {
            Temp_k = temp_k;
            TELDEMEXSignalDefIndex = sigDefIndex;
            ValueValid = valid;
            SourceModId = sourceDev;
            SigFaulting = faulting;
        }

        /// <summary>
        /// The constructor stores the value exactly as passed, with no unit conversion.
        /// </summary>
        public float Temp_k { get; set; }

        public int TELDEMEXSignalDefIndex { get; }
        public bool ValueValid { get; }
        public TELDEMEXModelID SourceModId { get; }
        public bool SigFaulting { get; }

        public override bool Equals(object obj)
        {
            var item = obj as TempVal;
            if (item == null)
            {
                return false;
            }

            // SigFaulting takes no part in equality or hashing, so two readings that differ only
            // in fault state are equal.
            return Temp_k == item.Temp_k &&
                   TELDEMEXSignalDefIndex == item.TELDEMEXSignalDefIndex &&
                   ValueValid == item.ValueValid &&
                   SourceModId == item.SourceModId;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Temp_k, TELDEMEXSignalDefIndex, ValueValid, SourceModId);
        }

        public double GetSigVal()
        {
            return Temp_k;
        }
    }
}
