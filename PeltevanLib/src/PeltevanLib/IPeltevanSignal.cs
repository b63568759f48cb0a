/*
 * Declares the contracts for signals: a validity flag, a signal definition index and source model,
 * and, in IPeltevanSignal, a numeric value getter plus a fault flag.
 */
using TELDEMEX_Common;

namespace PeltevanLib
{
    public interface IValidValue
    {
        public bool ValueValid { get; }
    }

    public interface IFDQSignal
    {
        public int TELDEMEXSignalDefIndex { get; }
        public TELDEMEXModelID SourceModId { get; }
    }
}

namespace PeltevanLib.PeltevanLogging
{
    public interface IPeltevanSignal : IFDQSignal, IValidValue
    {
        public double GetSigVal();
        public bool SigFaulting { get; }
    }

}
