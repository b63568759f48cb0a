using TELDEMEX_Common;
using System.Linq;

namespace PeltevanLib.PeltevanSerial
{
    /// <summary>
    /// Contains information parsed from an TELDEMEX's device ID message.
    /// </summary>
    public class PeltevanDeviceInfo
    {
        /// <summary>
        /// Constructs the PeltevanDeviceInfo object from an HF version of the devId frame.
        /// </summary>
        /// <param name="devIdMessage">Device ID message</param>
        public PeltevanDeviceInfo(HFDeviceID devIdMessage)
        {
            this.ModId = devIdMessage.ModelID;
            this.MaxHDLCPayloadLen = devIdMessage.MaxHdlcPayloadLength;
            // Versions are stored as hundredths, so a raw value of 206 becomes 2.06.
            this.FirmwareVersion = devIdMessage.FirmwareVersion / 100.0;
            this.ProtocolVersion = devIdMessage.ProtocolVersion / 100.0;
            this.SerialNumber = devIdMessage.SerialNumber;
            this.ModelName = devIdMessage.ModelName;
            this.UserDefinedName = devIdMessage.UserDefinedName;
        }

        /// <summary>
        /// Constructs the PeltevanDeviceInfo object from found attributes.
        /// </summary>
        public PeltevanDeviceInfo(TELDEMEXModelID modId, int maxHdlcPayloadLen, double firmwareVersion, double protocolVersion, int serialNumber, string modelName, string userDefName)
        {
            this.ModId = modId;
            this.MaxHDLCPayloadLen = maxHdlcPayloadLen;
            this.FirmwareVersion = firmwareVersion;
            this.ProtocolVersion = protocolVersion;
            this.SerialNumber = serialNumber;
            this.ModelName = modelName;
            this.UserDefinedName = userDefName;
        }


        /// <summary>
        /// Returns the Peltevan thermal channel type found in the device information.
        /// </summary>
        public PeltevanChanType ThermType
        {
            // Only the two listed model IDs map to a thermal type; every other model gives NONE.
            get => ModId switch
            {
                TELDEMEXModelID.MODID_TELDEMEX30001 => PeltevanChanType.TC,
                TELDEMEXModelID.MODID_TELDEMEX30002 => PeltevanChanType.RTD,
                _ => PeltevanChanType.NONE,
            };
        }


        
        public TELDEMEXModelID ModId { get; set; }
        public int MaxHDLCPayloadLen { get; set; }
        public double FirmwareVersion { get; set; }
        public double ProtocolVersion { get; set; }
        public int SerialNumber { get; set; }
        public string ModelName { get; set; }
        public string UserDefinedName { get; set; }
    }
}
