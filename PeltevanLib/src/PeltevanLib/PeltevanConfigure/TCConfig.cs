/*
 * Represents one thermocouple channel: thermocouple type, notch filter, averaging count,
 * conversion mode and sample period. It converts to and from a line such as
 * SRATE:1000,TYPE:TC,TCTYPE:K,FILTFREQ:60,AVG:1,CONV:AUTO. ParseConfigs creates one for each line
 * whose type text starts with T.
 */
using PeltevanLib.Constants;
using System;
using System.Linq;

namespace PeltevanLib.PeltevanConfigure
{
    /// <summary>
    /// Configuration parameters for Peltevan Thermocouple device
    /// </summary>
    public class TCConfig : ITCConfig
    {
        public TCType TCType { get; set; }
        public FilterFrequency FiltFreq { get; set; }
        public SampleAverage Average { get; set; }
        public ConversionMode ConvMode { get; set; }
        public int SampleRateMs { get; set; }
        public PeltevanChanType Type { get { return PeltevanChanType.TC; } }


        /// <summary>
        /// The parameter order differs from the property order: sampleRate comes last, after
        /// convMode.
        /// </summary>
        public TCConfig(TCType tcType, FilterFrequency filtFreq, SampleAverage sampleAverage, ConversionMode convMode, int sampleRate)
        {
            TCType = tcType;
            FiltFreq = filtFreq;
            Average = sampleAverage;
            SampleRateMs = sampleRate;
            ConvMode = convMode;
        }

        /// <summary>
        /// Keys missing from the line keep the zero defaults: type B, AUTO conversion and 0 ms.
        /// FiltFreq and Average are left at 0, a value no named member of those enums has.
        /// </summary>
        public TCConfig(string cfgString)
        {
            ParseConfig(cfgString);
        }

        /// <summary>
        /// TCTYPE and CONV are written by name, but FILTFREQ and AVG by number through "D", so
        /// NOTCH_60HZ and AVERAGE_1 appear as 60 and 1. This matches how ParseConfig reads them.
        /// </summary>
        public string GetConfigString()
        {
            return $"SRATE:{SampleRateMs},TYPE:{Type.ToString()},TCTYPE:{TCType.ToString()},FILTFREQ:{FiltFreq.ToString("D")},AVG:{Average.ToString("D")},CONV:{ConvMode.ToString()}";
        }

        /// <summary>
        /// Uses the same token rules as the other channel parsers: one colon per token, TYPE must
        /// be TC, and unknown keys throw. TCTYPE and CONV names are case-sensitive.
        /// </summary>
        public void ParseConfig(string cfgString)
        {
            var toks = cfgString.Split(",").ToList();

            foreach(string tok in toks)
            {
                var parts = tok.Split(":");
                if (parts.Length != 2)
                {
                    throw new ArgumentException("Invalid config string");
                }
                string type = parts[0];
                string val = parts[1];

                switch(type)
                {
                    case "SRATE":
                        SampleRateMs = int.Parse(val);
                        break;
                    case "TYPE":
                        var chanType = Enum.Parse<PeltevanChanType>(val);
                        if (chanType != PeltevanChanType.TC)
                            throw new ArgumentException("Invalid config string");
                        break;
                    case "TCTYPE":
                        TCType = Enum.Parse<TCType>(val);
                        break;
                    case "FILTFREQ":
                            // The number is cast without a range check, so 55 parses to an unnamed
                            // FilterFrequency value without an exception. AVG below behaves the
                            // same way.
                            FiltFreq = (FilterFrequency)int.Parse(val);
                        break;
                    case "AVG":
                        Average = (SampleAverage)int.Parse(val);
                        break;
                    case "CONV":
                        ConvMode = Enum.Parse<ConversionMode>(val);
                        break;
                    default:
                        // error
                            throw new ArgumentException("Invalid config string");
                }
                
            }
        }

        /// <summary>
        /// Compares all five settable fields; Type is fixed at TC.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return obj is TCConfig config &&
                   TCType == config.TCType &&
                   FiltFreq == config.FiltFreq &&
                   Average == config.Average &&
                   ConvMode == config.ConvMode &&
                   SampleRateMs == config.SampleRateMs &&
                   Type == config.Type;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(TCType, FiltFreq, Average, ConvMode, SampleRateMs, Type);
        }
    }
}
