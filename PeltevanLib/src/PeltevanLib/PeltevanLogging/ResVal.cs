/*
 * Holds one resistance reading with its signal-definition index, source model, validity flag and
 * fault flag; the RTD parser fills it from a payload float and the sensor fault byte.
 */
using TELDEMEX_Common;
using System;

namespace PeltevanLib.PeltevanLogging
{
    public class ResVal : IPeltevanSignal, IFDQSignal, IValidValue
    {
        public ResVal(float res, int sigDefIndex, TELDEMEXModelID sourceDev, bool valid, bool faulting)
        {
            Resistance = res;
            TELDEMEXSignalDefIndex = sigDefIndex;
            ValueValid = valid;
            SourceModId = sourceDev;
            SigFaulting = faulting;
        }

        public float Resistance { get; set; }
        public int TELDEMEXSignalDefIndex { get; }
        public bool ValueValid { get; }
        public TELDEMEXModelID SourceModId { get; }
        public bool SigFaulting { get; }

        public override bool Equals(object obj)
        {
            var item = obj as ResVal;
            if (item == null)
            {
                return false;
            }

            // The fault flag is left out here and in GetHashCode, so readings that differ only in
            // SigFaulting compare equal.
            return Resistance == item.Resistance &&
                   TELDEMEXSignalDefIndex == item.TELDEMEXSignalDefIndex &&
                   ValueValid == item.ValueValid &&
                   SourceModId == item.SourceModId;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Resistance, TELDEMEXSignalDefIndex, ValueValid, SourceModId);
        }

        /// <summary>
        /// Widens the stored float to double for the shared signal interface.
        /// </summary>
        public double GetSigVal()
        {
            return Resistance;
        }
    }
}
