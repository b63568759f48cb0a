/*
 * Defines the message kinds, with configuration at 0xD0 set apart from the data kinds 0 to 2. Also
 * declares the type, signal group, source port and source device every message exposes.
 */
using TELDEMEX_Common;

namespace PeltevanLib.PeltevanMessages
{
    public enum PeltevanMessageType
    {
        PELTEVAN_MSG_MAIN = 0,
        PELTEVAN_MSG_TC = 1,
        PELTEVAN_MSG_RTD = 2,
        PELTEVAN_MSG_CONF = 0xD0
    }


    public interface IPeltevanMessage
    {
        public PeltevanMessageType MessageType { get; }
        
        public int SignalGroupID { get; set; }
        public string SourcePort { get; }
        public TELDEMEXModelID SourceDeviceId { get; }
    }
}
