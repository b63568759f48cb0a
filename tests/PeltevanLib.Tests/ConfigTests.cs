/*
 * Checks the config text of PeltevanConfig and how it travels in packets. Channel lists built by
 * Channels are written to text, parsed back and compared, and malformed text is refused with
 * ArgumentException. ConfigParser must rebuild the exact text from the packets that
 * GetPacketsFromString makes. No board or port is needed.
 */
using PeltevanLib.PeltevanConfigure;
using PeltevanLib.PeltevanMessages;
using Xunit;

namespace PeltevanLib.Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// Six analog channels with channel 1 disabled, then four TC channels whose fourth is NONE,
        /// then four channels for each shield that is not null. A shield's first channel is NONE
        /// and the rest are TC type K or PT1000 RTD, all at 250. Two shields give 18 channels.
        /// </summary>
        private static List<IChannelConfig> Channels(PeltevanChanType? shield1, PeltevanChanType? shield2)
        {
            var channels = new List<IChannelConfig>();
            for (int i = 0; i < 6; i++)
            {
                channels.Add(new AnalogConfig(250, i != 1));
            }
            for (int i = 0; i < 4; i++)
            {
                channels.Add(i == 3 ? new NoneConfig(250) : new TCConfig(TCType.T, FilterFrequency.NOTCH_50HZ, SampleAverage.AVERAGE_8, ConversionMode.SING, 250));
            }
            foreach (PeltevanChanType? shield in new[] { shield1, shield2 })
            {
                for (int i = 0; shield != null && i < 4; i++)
                {
                    channels.Add(i == 0 ? new NoneConfig(250)
                        : shield == PeltevanChanType.TC ? new TCConfig(TCType.K, FilterFrequency.NOTCH_60HZ, SampleAverage.AVERAGE_1, ConversionMode.AUTO, 250)
                        : new RTDConfig(RTDType.PT1000, RTDWireType.TWO, 250));
                }
            }
            return channels;
        }

        [Fact]
        public void ConfigTextOfTwoShieldsParsesBackWithTheirChannelIds()
        {
            List<IChannelConfig> channels = Channels(PeltevanChanType.TC, PeltevanChanType.RTD);

            string text = new PeltevanConfig(channels).GetConfigString(true);
            ParsedConfigResult parsed = PeltevanConfig.ParseConfigs(text);

            // The VBATT line comes first at rate 1000, although the channel list holds no VBATT
            // entry.
            Assert.StartsWith("SRATE:1000,TYPE:VBATT\nSRATE:250,TYPE:AN,EN:Y\nSRATE:250,TYPE:AN,EN:N\n", text);
            Assert.Contains("SRATE:250,TYPE:TC,TCTYPE:T,FILTFREQ:50,AVG:8,CONV:SING\n", text);
            Assert.Contains("SRATE:250,TYPE:RTD,RTDTYPE:PT1000,WIRE:TWO\n", text);
            Assert.True(parsed.VBattEnabled);
            Assert.Equal(channels, parsed.Configs);
            // Id 0 is VBATT and analog channels take 1 to 6, so disabled channel 1 drops id 2.
            // Each TC channel takes two ids, giving 7 to 12, and the NONE fourth drops 13 and 14.
            // The TC shield's channels 1 to 3 take 17 to 22 and the RTD shield's take 41 to 46.
            Assert.Equal([0, 1, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 17, 18, 19, 20, 21, 22, 41, 42, 43, 44, 45, 46], parsed.ChannelIds);
        }

        [Fact]
        public void MalformedConfigTextIsRefused()
        {
            string good = new PeltevanConfig(Channels(PeltevanChanType.TC, null)).GetConfigString(true);

            // Each case breaks one rule: a key with no value, an unknown key on the shield's TC
            // lines (only they average 1), an unknown channel type, and a trailing empty line.
            Assert.Throws<ArgumentException>(() => PeltevanConfig.ParseConfigs(good.Replace("EN:Y", "EN")));
            Assert.Throws<ArgumentException>(() => PeltevanConfig.ParseConfigs(good.Replace("AVG:1", "GAIN:1")));
            Assert.Throws<ArgumentException>(() => PeltevanConfig.ParseConfigs(good.Replace("TYPE:AN,EN:Y", "TYPE:XX,EN:Y")));
            Assert.Throws<ArgumentException>(() => PeltevanConfig.ParseConfigs(good + "\n"));
            Assert.Throws<ArgumentException>(() => new TCConfig("SRATE:250,TYPE:RTD"));
            // All three TC lines of the shield become NONE, so the shield has no measuring
            // channel, and such text is refused.
            string shieldAllNone = good.Replace("TYPE:TC,TCTYPE:K,FILTFREQ:60,AVG:1,CONV:AUTO", "TYPE:NONE");
            Assert.Throws<ArgumentException>(() => PeltevanConfig.ParseConfigs(shieldAllNone));
        }

        [Fact]
        public void ConfigTextTravelsAsNumberedPackets()
        {
            string text = new PeltevanConfig(Channels(null, null)).GetConfigString(true);
            List<ConfigMessagePacket> packets = ConfigParser.GetPacketsFromString(text);
            var parser = new ConfigParser(TimeSpan.FromSeconds(2));

            string? result = null;
            foreach (ConfigMessagePacket packet in packets)
            {
                // The result stays null until the last packet completes the text.
                Assert.Null(result);
                result = parser.PushNewConfigPacket(new ConfigMessagePacket(packet.GetHDLCPayload()));
            }

            // Ten channels plus the VBATT line make 11 lines, sent as 11 packets.
            Assert.Equal(11, packets.Count);
            Assert.Equal(text, result);
            var other = new ConfigParser(TimeSpan.FromSeconds(2));
            other.PushNewConfigPacket(new ConfigMessagePacket(0, 3, "SRATE:1000,TYPE:VBATT"));
            // Within one write the second number of a packet may not change; here it goes from 3
            // to 4.
            Assert.Throws<ArgumentException>(() => other.PushNewConfigPacket(new ConfigMessagePacket(1, 4, "SRATE:1000,TYPE:NONE")));
            Assert.Throws<ArgumentException>(() => new ConfigMessagePacket(new List<byte> { 0, 1 }));
        }
    }
}
