/*
 * Groups fixed values: a 50 ms timestamp width, the three message group IDs 0 to 2, and the
 * default channel configuration text for two device models.
 */
namespace PeltevanLib.Constants
{
    public static class PeltevanLogConstants
    {
        public const int ValidTimestampWidthMs = 50;
    }

    public static class PeltevanMsgConstants
    {
        public const int BaseGroupId = 0;
        public const int MainGroupId = 1;
        public const int ShieldGroupId = 2;
    }

    public static class DefaultPeltevanConfigs
    {
        /// <summary>
        /// Eleven newline-terminated lines in the form ParseConfigs reads: a VBATT line, six
        /// enabled analog channels, then four K-type thermocouple channels. The next constant
        /// differs only in its last four lines, which are three-wire PT100 RTDs.
        /// </summary>
        public const string TELDEMEX30001DefaultConfig = "SRATE:1000,TYPE:VBATT\nSRATE:1000,TYPE:AN,EN:Y\nSRATE:1000,TYPE:AN,EN:Y\nSRATE:1000,TYPE:AN,EN:Y\nSRATE:1000,TYPE:AN,EN:Y\nSRATE:1000,TYPE:AN,EN:Y\nSRATE:1000,TYPE:AN,EN:Y\nSRATE:1000,TYPE:TC,TCTYPE:K,FILTFREQ:60,AVG:1,CONV:AUTO\nSRATE:1000,TYPE:TC,TCTYPE:K,FILTFREQ:60,AVG:1,CONV:AUTO\nSRATE:1000,TYPE:TC,TCTYPE:K,FILTFREQ:60,AVG:1,CONV:AUTO\nSRATE:1000,TYPE:TC,TCTYPE:K,FILTFREQ:60,AVG:1,CONV:AUTO\n";
        public const string TELDEMEX30002DefaultConfig = "SRATE:1000,TYPE:VBATT\nSRATE:1000,TYPE:AN,EN:Y\nSRATE:1000,TYPE:AN,EN:Y\nSRATE:1000,TYPE:AN,EN:Y\nSRATE:1000,TYPE:AN,EN:Y\nSRATE:1000,TYPE:AN,EN:Y\nSRATE:1000,TYPE:AN,EN:Y\nSRATE:1000,TYPE:RTD,RTDTYPE:PT100,WIRE:THREE\nSRATE:1000,TYPE:RTD,RTDTYPE:PT100,WIRE:THREE\nSRATE:1000,TYPE:RTD,RTDTYPE:PT100,WIRE:THREE\nSRATE:1000,TYPE:RTD,RTDTYPE:PT100,WIRE:THREE\n";

    }
}
