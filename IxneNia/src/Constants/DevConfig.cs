/*
 * Exposes every value of each PeltevanLib configuration enum as a list, built once from
 * Enum.GetValues in declaration order. The lists are public, writable static fields shared by the
 * whole app, so a change made through one caller is seen by all others.
 */
using PeltevanLib;

namespace IxneNia.Constants
{
    public static class DevConfig
    {
        public static List<TCType> TCTypes = new List<TCType>(Enum.GetValues<TCType>());
        public static List<FilterFrequency> FilterFrequencies = new List<FilterFrequency>(Enum.GetValues<FilterFrequency>());
        public static List<SampleAverage> SampleAverages = new List<SampleAverage>(Enum.GetValues<SampleAverage>());
        public static List<ConversionMode> ConversionModes = new List<ConversionMode>(Enum.GetValues<ConversionMode>());
        public static List<RTDType> RTDTypes = new List<RTDType>(Enum.GetValues<RTDType>());
        public static List<RTDWireType> RTDWireTypes = new List<RTDWireType>(Enum.GetValues<RTDWireType>());
    }
}
