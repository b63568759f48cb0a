/*
 * Shared protocol enumerations: module model IDs, measurement units, data types and message IDs,
 * plus the IFDQMessage contract that pairs a message ID with its payload bytes.
 */
namespace TELDEMEX_Common
{
    /// <summary>
    /// MODID_NONE sits apart at 0xFF from the contiguous IDs 0 to 3.
    /// </summary>
    public enum TELDEMEXModelID 
    {
        MODID_CTRL      = 0,
        MODID_MI8       = 1,
        MODID_TELDEMEX30001  = 2,
        MODID_TELDEMEX30002  = 3,
        MODID_NONE      = 0xFF
    };

    /// <summary>
    /// The unit codes are not contiguous: 9 is followed by 16, and then 26 onward, so a value can't
    /// be derived by counting members.
    /// </summary>
    public enum TELDEMEXUnit
    {
        TIMESTAMP       = 0,
        TIMESTAMP_UTC   = 1,
        NONE            = 2,
        BOOLEAN         = 3,
        METER           = 4,
        METER_PER_SECOND  = 5,
        METER_PER_SECOND2 = 6,
        METER_PER_SECOND3 = 7,
        NEWTON          = 8,
        NEWTONMETER     = 9,
        SECOND          = 16,
        OHM             = 26,
        FARAD           = 27,
        VOLT            = 28,
        AMP             = 29,
        WATT            = 30,
        VOLTAMP         = 31,
        AMPHOUR         = 32,
        WATTHOUR        = 33,
        CANDELA         = 34,
        MOLE            = 35,
        KELVIN          = 36,
        PASCAL          = 37,
        PERCENT         = 38,
        DEGREE          = 39,
        GCS_DEGREE      = 40,
        REV_PER_SECOND  = 41,
        REV_PER_SECOND2 = 42,
        REV_PER_SECOND3 = 43,
        DB              = 44,
        DBM             = 45,
    }

    public enum TELDEMEXDataType
    {
        DT_UINT         = 0,
        DT_SINT         = 1,
        DT_SINGLE       = 2,
        DT_DOUBLE       = 3
    }

    public enum TELDEMEXMessageID
    {
        MID_SIG_DATA            = 0,
        MID_SET_SAMPLE_RATE     = 1,
        MID_DEVICE_ID           = 2,
        MID_SIGNAL_DEF          = 3,
        MID_SAMPLE_RATE_DEF     = 4,
        MID_SIGNAL_GROUP_DEF    = 5,
        MID_SIGNAL_GROUP_SIGNAL = 6
    }

    /// <summary>
    /// MsgId names the message, and GetPayloadBytes returns its body as bytes, with the flag
    /// choosing between request and non-request form.
    /// </summary>
    public interface IFDQMessage
    {
        TELDEMEXMessageID MsgId { get; }

        byte[] GetPayloadBytes(bool requestMode);
    }
}
