/*
 * Represents an unused channel slot, written as SRATE:n,TYPE:NONE. ParseConfigs still adds one for
 * each NONE line, so the configs after it keep their line positions in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PeltevanLib.PeltevanConfigure
{
    public class NoneConfig : IChannelConfig
    {
        public int SampleRateMs { get; set; }
        public PeltevanChanType Type { get { return PeltevanChanType.NONE; } }
        public NoneConfig(int sampleRateMs) { SampleRateMs = sampleRateMs; }
        public NoneConfig(string line) { ParseConfig(line); }

        public string GetConfigString()
        {
            return $"SRATE:{SampleRateMs},TYPE:NONE";
        }


        /// <summary>
        /// Unlike the other channel parsers, keys other than TYPE and SRATE are skipped rather than
        /// rejected, though every token still needs exactly one colon. TYPE must name NONE, so
        /// SRATE:500,TYPE:NONE,EN:Y yields a 500 ms NoneConfig.
        /// </summary>
        public void ParseConfig(string cfgString)
        {
            List<string> toks = cfgString.Split(",").ToList();

            foreach(string tok in toks)
            {
                var parts = tok.Split(":");
                if(parts.Length != 2)
                {
                    throw new ArgumentException("Invalid config string");
                }

                string type = parts[0];
                string val = parts[1];

                if(type=="TYPE")
                {
                    var chanType = Enum.Parse<PeltevanChanType>(val);
                    if (chanType != PeltevanChanType.NONE)
                        throw new ArgumentException("Invalid config string");
                }
                else if(type== "SRATE")
                {
                    int intVal = int.Parse(val);
                    SampleRateMs = intVal;
                }
            }
        }

        /// <summary>
        /// Type is always NONE here, so equality comes down to SampleRateMs.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return obj is NoneConfig config &&
                   SampleRateMs == config.SampleRateMs &&
                   Type == config.Type;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(SampleRateMs, Type);
        }
    }
}
