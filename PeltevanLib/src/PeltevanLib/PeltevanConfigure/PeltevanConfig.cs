/*
 * Converts between a whole device configuration text and channel config objects. GetConfigString
 * writes an optional VBATT line and then one line per channel. ParseConfigs goes the other way: it
 * classifies each line by the letter after TYPE:, settles each shield group's thermal type, builds
 * a config per line, and derives the log channel IDs. A line's position, not its text, picks its
 * ID range.
 */
using PeltevanLib.Constants;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PeltevanLib.PeltevanConfigure
{
    public static class PeltevanConfigUtils
    {

        /// <summary>
        /// Reads only the character five places after the first TYPE, which is the first letter of
        /// its value. SRATE:1000,TYPE:RTD gives RTD. An empty or TYPE-less line throws
        /// ArgumentException, and a line ending right at TYPE: makes Substring throw.
        /// </summary>
        public static PeltevanChanType GetTypeFromString(string cfgString)
        {
            int index = cfgString.IndexOf("TYPE");
            if (index == -1)
            {
                throw new ArgumentException("Invalid config string");
            }
            string chanTypeString = cfgString.Substring(index + 5, 1);

            if (chanTypeString == "N")
            {
                return PeltevanChanType.NONE;
            }
            else if (chanTypeString == "T")
            {
                return PeltevanChanType.TC;
            }
            else if (chanTypeString == "R")
            {
                return PeltevanChanType.RTD;
            }
            else if (chanTypeString == "A")
            {
                return PeltevanChanType.AN;
            }
            else
            {
                throw new ArgumentException("Invalid config string");
            }
        }

        /// <summary>
        /// True if VBATT appears anywhere in the text, not only on the first line.
        /// </summary>
        public static bool HasVBatt(string cfgString)
        {
            return cfgString.IndexOf("VBATT") != -1;
        }

    }
    public class PeltevanConfig
    {
        public static string GetVbattConfigString(int ms)
        {
            return $"SRATE:{ms},TYPE:VBATT";
        }
        public List<IChannelConfig> ChannelConfigs = new List<IChannelConfig>();
        public PeltevanConfig(List<IChannelConfig> channelConfigs)
        {
            ChannelConfigs = channelConfigs;
        }

        /// <summary>
        /// Every line, the last included, is followed by a newline. When requested, the VBATT line
        /// always comes first at a fixed 1000 ms.
        /// </summary>
        public string GetConfigString(bool logVbatt)
        {
            string cfgString = "";
            if (logVbatt)
            {
                cfgString += GetVbattConfigString(1000) + "\n";
            }

            for (int i = 0; i < ChannelConfigs.Count; ++i)
            {

                cfgString += ChannelConfigs[i].GetConfigString() + "\n";
            }

            return cfgString;
        }

        /// <summary>
        /// Lines after the VBATT line map by position: 0 to 5 are analog, 6 to 9 the first thermal
        /// group, 10 to 13 shield 1, and 14 onward shield 2. For the default TC config the IDs are
        /// 0, then 1 to 6, then Group1Offset through Group1Offset + 7, fifteen in all.
        /// </summary>
        public static ParsedConfigResult ParseConfigs(string cfgString)
        {
            var cfgResults = new List<IChannelConfig>();

            List<int> chanIds = new List<int>();

            // remove the vbatt ctrl channel
            bool hasVbatt = PeltevanConfigUtils.HasVBatt(cfgString);

            // Carriage returns are dropped, and one trailing line feed is removed so Split does
            // not yield a final empty line.
            cfgString = cfgString.Replace("\r", string.Empty);
            if(cfgString.EndsWith('\n'))
            {
                cfgString = cfgString.Remove(cfgString.Length - 1, 1);
            }

            var cfgLines = cfgString.Split('\n', StringSplitOptions.None).ToList();

            // The first line is taken to be the VBATT line and removed, so channel positions start
            // at 0 on the next line. ID 0 stands for it.
            if (hasVbatt)
            {
                cfgLines.RemoveAt(0);
                chanIds.Add(0);
            }
            

            var chanTypes = new List<PeltevanChanType>();
            PeltevanChanType? shield1Type = null;
            PeltevanChanType? shield2Type = null;


            foreach(string cfgLine in cfgLines)
            {
                
                // This first pass classifies every line before any is parsed. chanTypes.Count is
                // the 1-based line number, so counts 11 to 14 are shield 1 and 15 onward shield 2.
                // The last non-NONE line in each range sets that shield's type, and a range
                // holding only NONE lines throws below.
                var chanType = PeltevanConfigUtils.GetTypeFromString(cfgLine);
                chanTypes.Add(chanType);
                // check if we've passed into group1
                if (chanTypes.Count > 10 && chanTypes.Count <= 14 && chanType != PeltevanChanType.NONE)
                    shield1Type = chanType;

                // check if we've passed into group2
                if (chanTypes.Count > 14 && chanType != PeltevanChanType.NONE)
                    shield2Type = chanType;

                
            }

            // if group 1 or 2 are active, they better have a valid sensor type, which means one of them will not be NONE/NUM_TYPES
            if ((!shield1Type.HasValue && chanTypes.Count > 10) || (!shield2Type.HasValue && chanTypes.Count > 14))
            {
                throw new ArgumentException("Expected at least one enabled shield 1 or 2 channel");
            }


            // first six are analog channels
            for (int i = 0; i < cfgLines.Count; ++i)
            {
                var cfgLine = cfgLines[i];
                if(!string.IsNullOrEmpty(cfgLine))
                {
                    switch(chanTypes[i])
                    {
                        case PeltevanChanType.TC:
                            var tcCfg = new TCConfig(cfgLine);
                            cfgResults.Add(tcCfg);
                            break;
                        case PeltevanChanType.RTD:
                            var rtdCfg = new RTDConfig(cfgLine);    
                            cfgResults.Add(rtdCfg);
                            break;
                        case PeltevanChanType.AN:
                            var anCfg = new AnalogConfig(cfgLine);  
                            cfgResults.Add(anCfg);
                            break;
                        case PeltevanChanType.NONE:
                            var noneCfg = new NoneConfig(cfgLine);
                            cfgResults.Add(noneCfg);
                            break;
                        case PeltevanChanType.NUM_TYPES:
                        default:
                            throw new ArgumentException("Invalid config string");
                    }

                    // NONE lines add a config but no channel ID.
                    if(chanTypes[i] != PeltevanChanType.NONE)
                    {
                        if(i < 6)
                        {
                            // analog channel, check if it is enabled for log ids; a thermal line here is
                            // refused like any other bad config
                            if(cfgResults.Last() is not AnalogConfig anCfgLast)
                            {
                                throw new ArgumentException("Invalid config string");
                            }
                            if(anCfgLast.Enabled)
                            {
                                chanIds.Add(i + 1);
                            }
                        }
                        else
                        {
                            // thermocouple channels
                            // first group
                            if(i < 10)
                            {
                                int idx = i - 6;
                                chanIds.Add(idx * 2 + TELDEMEX_Common.TELDEMEXCommonSignalDefinitions.Group1Offset);
                                chanIds.Add(idx * 2 + 1 + TELDEMEX_Common.TELDEMEXCommonSignalDefinitions.Group1Offset);
                            }
                            // second group
                            else
                            {
                                if(i < 14)
                                {
                                    int idx = i - 10;
                                    // Shield 1's type picks the offset range: TC uses Group2Offset
                                    // and RTD uses Group3Offset. If the last active shield 1 line
                                    // was analog, shield1Type is AN and this throws.
                                    if (shield1Type == PeltevanChanType.TC)
                                    {
                                        chanIds.Add(idx * 2 + TELDEMEX_Common.TELDEMEXCommonSignalDefinitions.Group2Offset);
                                        chanIds.Add(idx * 2 + 1 + TELDEMEX_Common.TELDEMEXCommonSignalDefinitions.Group2Offset);
                                    }
                                    else if (shield1Type == PeltevanChanType.RTD)
                                    {
                                        chanIds.Add(idx * 2 + TELDEMEX_Common.TELDEMEXCommonSignalDefinitions.Group3Offset);
                                        chanIds.Add(idx * 2 + 1 + TELDEMEX_Common.TELDEMEXCommonSignalDefinitions.Group3Offset);
                                    }
                                    else
                                    {
                                        throw new Exception("Shield type has invalid value");
                                    }
                                        
                                }
                                else
                                {
                                    int idx = i - 14;
                                    if(shield2Type == PeltevanChanType.TC)
                                    {
                                        chanIds.Add(idx * 2 + TELDEMEX_Common.TELDEMEXCommonSignalDefinitions.Group4Offset);
                                        chanIds.Add(idx * 2 + 1 + TELDEMEX_Common.TELDEMEXCommonSignalDefinitions.Group4Offset);
                                    } else if(shield2Type == PeltevanChanType.RTD)
                                    {
                                        chanIds.Add(idx * 2 + TELDEMEX_Common.TELDEMEXCommonSignalDefinitions.Group5Offset);
                                        chanIds.Add(idx * 2 + 1 + TELDEMEX_Common.TELDEMEXCommonSignalDefinitions.Group5Offset);
                                    }
                                    else
                                    {
                                        throw new Exception("Shield type has invalid value");
                                    }
                                }
                                    
                                
                            }
                        }
                    }
                    

                }
            }

            // RawConfig gets the cleaned text, which has no carriage returns or final newline but
            // still contains the VBATT line.
            return new ParsedConfigResult(hasVbatt, cfgResults, chanIds, cfgString);
        }

    }
}
