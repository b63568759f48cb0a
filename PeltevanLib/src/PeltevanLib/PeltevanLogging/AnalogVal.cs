/*
 * Wraps one voltage reading as a signal value tagged with its signal-definition index, source
 * model and a validity flag; the Main message parser sets validity false when the float it reads
 * is NaN. Equality and hashing use the same four fields, so two readings match only when voltage,
 * index, validity and source all agree.
 */
using System;
using TELDEMEX_Common;

namespace PeltevanLib.PeltevanLogging
{
    public class AnalogVal : IPeltevanSignal, IFDQSignal, IValidValue
    {
        public AnalogVal(float voltage, int sigDefIndex, TELDEMEXModelID sourceDev, bool valid)
        {
            Voltage = voltage;
            TELDEMEXSignalDefIndex = sigDefIndex;
            ValueValid = valid;
            SourceModId = sourceDev;
        }

        // properties and implementations
        public float Voltage { get; set; }
        public int TELDEMEXSignalDefIndex { get; }
        public bool ValueValid { get; }
        public TELDEMEXModelID SourceModId { get; }
        /// <summary>
        /// Analog readings carry no fault state, so this is fixed at false.
        /// </summary>
        public bool SigFaulting { get { return false; } }

        // overrides
        public override bool Equals(object obj)
        {
            var item = obj as AnalogVal;
            if (item == null)
            {
                return false;
            }

            return Voltage == item.Voltage &&
                   TELDEMEXSignalDefIndex == item.TELDEMEXSignalDefIndex &&
                   ValueValid == item.ValueValid &&
                   SourceModId == item.SourceModId;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Voltage, TELDEMEXSignalDefIndex, ValueValid, SourceModId);
        }

        public double GetSigVal()
        {
            return Voltage;
        }
    }
}
