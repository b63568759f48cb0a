/*
 * Holds the outcome of ParseConfigs: whether a VBATT line was present, one config per channel
 * line, the log channel IDs derived from them, and the cleaned config text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PeltevanLib.PeltevanConfigure
{
    public class ParsedConfigResult
    {

        public ParsedConfigResult(bool vbatt, List<IChannelConfig> cfgs, List<int> chanIds, string rawStr)
        {
            VBattEnabled = vbatt;
            Configs = cfgs;
            RawConfig = rawStr;
            ChannelIds = chanIds;
        }
        public bool VBattEnabled { get; set; }
        public List<IChannelConfig> Configs { get; set; }
        public string RawConfig { get; }

        /// <summary>
        /// A public field, not a property. ParseConfigs fills it with ID 0 for VBATT, then analog
        /// and thermal signal IDs in line order.
        /// </summary>
        public List<int> ChannelIds;

        /// <summary>
        /// RawConfig is left out, so it has no effect on equality.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return obj is ParsedConfigResult result &&
                   VBattEnabled == result.VBattEnabled &&
                   Configs.SequenceEqual(result.Configs) &&
                   ChannelIds.SequenceEqual(result.ChannelIds);
        }

        /// <summary>
        /// Returns null for four or fewer configs. Otherwise it scans every config, analog ones
        /// included, and requires exactly one of TC or RTD to appear. For the default TC config,
        /// the ten configs include four TC entries, so the result is TC.
        /// </summary>
        public PeltevanChanType? GetShieldThermalType()
        {
                bool hasTC = false;
                bool hasRTD = false;
                if(Configs.Count <= 4)
                {
                    return null;
                }
                for(int i = 0; i < Configs.Count; ++i)
                {
                    if(Configs[i].Type == PeltevanChanType.TC)
                    {
                        hasTC = true;
                    }
                    else if(Configs[i].Type == PeltevanChanType.RTD)
                    {
                        hasRTD = true;
                    }
                }

                if(hasTC && hasRTD)
                {
                    throw new ArgumentException("Shield configuration invalid. Has both TC and RTD configs");
                }

                if(!hasTC && !hasRTD)
                {
                    throw new ArgumentException("Shield configuration invalid. Neither RTD or TC configs present");
                }

                return hasTC ? PeltevanChanType.TC : PeltevanChanType.RTD;

        }

        /// <summary>
        /// Configs is hashed by its entries, as Equals compares them.
        /// </summary>
        public override int GetHashCode()
        {
            // ChannelIds is compared in Equals but not hashed, which still keeps equal results
            // hashing equally.
            return HashCode.Combine(VBattEnabled, Configs.Aggregate(0, (hash, cfg) => HashCode.Combine(hash, cfg)));
        }
    }
}
