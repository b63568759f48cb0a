/*
 * Represents one analog channel as a sample period and an enable flag, convertible to and from a
 * line such as SRATE:1000,TYPE:AN,EN:Y. It is built either from values or from such a line.
 * ParseConfigs creates one for each line whose type text starts with A.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PeltevanLib.PeltevanConfigure
{
    public class AnalogConfig : IChannelConfig
    {
        public int SampleRateMs { get; set; }
        public PeltevanChanType Type { get { return PeltevanChanType.AN; } }
        public bool Enabled { get; set; }
        /// <summary>
        /// Fields not named in the line keep their defaults, so a line of just TYPE:AN gives
        /// SampleRateMs 0 and Enabled false.
        /// </summary>
        public AnalogConfig(string cfgLine)
        {
            ParseConfig(cfgLine);
        }

        public AnalogConfig(int sampleRate, bool enabled)
        {
            SampleRateMs = sampleRate;
            Enabled = enabled;
        }

        

        public string GetConfigString()
        {
            return $"SRATE:{SampleRateMs},TYPE:{Type.ToString()},EN:{(Enabled ? "Y" : "N")}";
        }

        /// <summary>
        /// Each comma token must split into exactly one key and one value. SRATE and EN set fields,
        /// TYPE must name AN, and any other key throws, so SRATE:1000,TYPE:AN,EN:Y yields 1000 ms,
        /// enabled. int.Parse and Enum.Parse throw their own exceptions on bad values.
        /// </summary>
        public void ParseConfig(string cfgString)
        {
            string err = "Invalid config passed to analog configuration";
            List<string> toks = cfgString.Split(",").ToList();

            foreach (string tok in toks)
            {
                string[] parts = tok.Split(":");
                if (parts.Length != 2)
                    throw new ArgumentException(err);

                string typeTok = parts[0];
                string valTok = parts[1];
                switch(typeTok)
                {
                    case "SRATE":
                        SampleRateMs = int.Parse(valTok);
                        break;
                    case "TYPE":
                        var type = Enum.Parse<PeltevanChanType>(valTok);
                        if (type != PeltevanChanType.AN)
                            throw new ArgumentException(err);
                        break;
                    case "EN":
                        // Only an exact Y enables; y, N or any other text disables.
                        Enabled = valTok == "Y";
                        break;
                    default:
                        throw new ArgumentException(err);    
                }
            }
        }

        public override bool Equals(object? obj)
        {
            return obj is AnalogConfig config &&
                   SampleRateMs == config.SampleRateMs &&
                   Type == config.Type &&
                   Enabled == config.Enabled;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(SampleRateMs, Type, Enabled);
        }
    }
}
