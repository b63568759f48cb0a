/*
 * Declares the per-channel configuration contract: a sample period, a fixed channel type, and
 * conversion to and from one comma-separated KEY:VALUE line. IRTDConfig and ITCConfig add the
 * sensor settings their lines carry.
 */
using System;

namespace PeltevanLib.PeltevanConfigure
{
    public interface IChannelConfig
    {
        public int SampleRateMs { get; set; }
        public PeltevanChanType Type { get; }

        public string GetConfigString();
        public void ParseConfig(string cfgString);
    }

    public interface IRTDConfig : IChannelConfig
    {
        public RTDType RTDType { get; set; }
        public RTDWireType WireType { get; set; }
    }

    public interface ITCConfig: IChannelConfig
    {
        public TCType TCType { get; set; }
        public FilterFrequency FiltFreq { get; set; }
        public SampleAverage Average { get; set; }
        public ConversionMode ConvMode { get; set; }
    }
}
