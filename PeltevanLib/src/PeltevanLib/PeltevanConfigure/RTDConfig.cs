/*
 * Represents one RTD channel: sensor type, wire count and sample period. It converts to and from a
 * line such as SRATE:1000,TYPE:RTD,RTDTYPE:PT100,WIRE:THREE. ParseConfigs creates one for each
 * line whose type text starts with R.
 */
using PeltevanLib.Constants;
using System;
using System.Linq;

namespace PeltevanLib.PeltevanConfigure
{
    public class RTDConfig : IRTDConfig
    {
        public RTDType RTDType { get; set; }
        public RTDWireType WireType { get; set; }
        public int SampleRateMs { get; set; }
        public PeltevanChanType Type { get { return PeltevanChanType.RTD; } }

        public RTDConfig(RTDType rtdType, RTDWireType wireType, int sampleRateMs)
        {
            RTDType = rtdType;
            WireType = wireType;
            SampleRateMs = sampleRateMs;
        }

        /// <summary>
        /// Keys missing from the line keep the zero defaults: PT100, TWO wires and 0 ms.
        /// </summary>
        public RTDConfig(string rtdCfgString)
        {
            ParseConfig(rtdCfgString);
        }
        /// <summary>
        /// Always writes the keys in the order SRATE, TYPE, RTDTYPE, WIRE, with enum names that
        /// ParseConfig reads back. ParseConfig itself takes the keys in any order.
        /// </summary>
        public string GetConfigString()
        {
            return $"SRATE:{SampleRateMs.ToString("D")},TYPE:{Type.ToString()},RTDTYPE:{RTDType.ToString()},WIRE:{WireType.ToString()}";
        }

        /// <summary>
        /// Every token must be KEY:VALUE with one colon. Unknown keys or a TYPE other than RTD
        /// throw ArgumentException. Enum.Parse is case-sensitive here, so pt100 also throws.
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
                        if (chanType != PeltevanChanType.RTD)
                            throw new ArgumentException("Invalid config string");
                        break;
                    case "RTDTYPE":
                        RTDType = Enum.Parse<RTDType>(val);
                        break;
                    case "WIRE":
                        WireType = Enum.Parse<RTDWireType>(val);
                        break;
                    default:
                        // error
                        throw new ArgumentException("Invalid config string");
                }

            }
        }

        /// <summary>
        /// Type is always RTD, so only the other three fields can differ.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return obj is RTDConfig config &&
                   RTDType == config.RTDType &&
                   WireType == config.WireType &&
                   SampleRateMs == config.SampleRateMs &&
                   Type == config.Type;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(RTDType, WireType, SampleRateMs, Type);
        }
    }
}
