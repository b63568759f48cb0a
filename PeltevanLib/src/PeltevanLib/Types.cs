/*
 * Holds the enumerations shared by the configuration classes. TCType, RTDType, RTDWireType and
 * ConversionMode appear in config lines by name, while SampleAverage and FilterFrequency appear by
 * numeric value. ParseConfigs rejects NUM_TYPES as a channel type.
 */
namespace PeltevanLib
{

    public enum PeltevanChanType
    {
        TC = 0,
        RTD = 1,
        AN = 2,
        NONE = 3,
        NUM_TYPES = 4
    }

    public enum TCType
    {
        B = 0,
        E = 1,
        J = 2,
        K = 3,
        N = 4,
        R = 5,
        S = 6,
        T = 7
    }

    public enum RTDType
    {
        PT100= 0,
        PT1000=1
    }

    public enum RTDWireType
    {
        TWO = 0,
        THREE = 1,
        FOUR = 2
    }

    public enum SampleAverage
    {
        AVERAGE_1 = 1,
        AVERAGE_2 = 2,
        AVERAGE_4 = 4,
        AVERAGE_8=8,
        AVERAGE_16=16
    }

    public enum FilterFrequency
    {
        NOTCH_60HZ = 60,
        NOTCH_50HZ = 50
    }

    public enum ConversionMode
    {
        AUTO = 0,
        SING = 1
    }

}
