/*
 * Thermocouple channel configuration holding thermocouple type, filter frequency, averaging and
 * conversion mode, with the channel type fixed to TC. It is built either from explicit values or
 * from a library TCConfig. In that case FiltFreq, Average and ConvMode are copied into
 * FilterFrequency, AverageMode and ConversionMode.
 */
using PeltevanLib;
using PeltevanLib.PeltevanConfigure;

namespace IxneNia.Models
{
    public class TCUserConfig : SignalUserConfig
    {
        public TCType TCType { get; set; }
        public FilterFrequency FilterFrequency { get; set; }
        public SampleAverage AverageMode { get; set; }
        public ConversionMode ConversionMode { get; set; }

        public TCUserConfig(string name, TCType type, FilterFrequency filtFreq, SampleAverage averageMode, ConversionMode conversionMode, bool enabled) : base(name, PeltevanChanType.TC, enabled)
        {
            TCType = type;
            FilterFrequency = filtFreq;
            AverageMode = averageMode;
            ConversionMode = conversionMode;
        }

        public TCUserConfig(string name, TCConfig tcCfg, bool enabled) : base(name, PeltevanChanType.TC, enabled)
        {
            TCType = tcCfg.TCType;
            FilterFrequency = tcCfg.FiltFreq;
            AverageMode = tcCfg.Average;
            ConversionMode = tcCfg.ConvMode;
        }
    }
}
