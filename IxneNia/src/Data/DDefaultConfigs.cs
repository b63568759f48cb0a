/*
 * Builds default per-channel configurations for TC, RTD and analog channels, each named "<kind>
 * Chan {index}" with indices starting at 0. The list builders call the matching single-channel
 * builder once per index and return the results typed as the base SignalUserConfig.
 */
using IxneNia.Models;
using PeltevanLib;

namespace IxneNia.Data
{
    class DDefaultConfigs
    {
        public static List<SignalUserConfig> GetDefaultTCConfigs(int numChannels)
        {
            List<SignalUserConfig> tempConfs = new List<SignalUserConfig>();

            // A numChannels of zero or less yields an empty list; the same holds for the RTD loop.
            for(int i = 0; i < numChannels; i++)
            {
                tempConfs.Add(GetDefaultTCConfig(i));
            }

            return tempConfs;
        }

        public static SignalUserConfig GetDefaultTCConfig(int index)
        {
            // The name follows the same "TC Chan {index}" form as GetChannelName. TCType defaults
            // to K.
            return new TCUserConfig($"TC Chan {index}", TCType.K, FilterFrequency.NOTCH_60HZ, SampleAverage.AVERAGE_1, ConversionMode.AUTO, true);
        }

        public static List<SignalUserConfig> GetDefaultRTDConfigs(int numChannels)
        {
            List<SignalUserConfig> rtdConf = new List<SignalUserConfig>();

            for(int i = 0; i < numChannels; i++)
            {
                rtdConf.Add(GetDefaultRTDConfig(i));
            }

            return rtdConf;
        }

        public static SignalUserConfig GetDefaultAnalogConfig(int index)
        {
            // Both flags are true; AnalogUserConfig passes its second argument to the base enabled
            // parameter, so the channel starts enabled.
            return new AnalogUserConfig($"Analog Chan {index}", true, true);
        }

        public static List<SignalUserConfig> GetDefaultAnalogConfigs()
        {
            List<SignalUserConfig> tempConfs = new List<SignalUserConfig>();
            // The analog count is fixed here rather than passed in, so indices run 0 to 5.
            int numChannels = 6;

            for (int i = 0; i < numChannels; i++)
            {
                tempConfs.Add(GetDefaultAnalogConfig(i));
            }

            return tempConfs;
        }

        public static SignalUserConfig GetDefaultRTDConfig(int index)
        {
            // Defaults to a PT100 sensor with 4-wire connection, enabled.
            return new RTDUserConfig($"RTD Chan {index}", RTDType.PT100, RTDWireType.FOUR, true);
        }
    }
}
