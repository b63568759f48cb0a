namespace TELDEMEX_Common
{
    /// <summary>
    /// High Fidelity (HF) version of the DeviceID message
    /// </summary>
    public class HFDeviceID : IFDQMessage
    {
        /// <summary>
        /// Maximum payload length for HDLC frame.
        /// </summary>
        public int MaxHdlcPayloadLength { get; set; }

        /// <summary>
        /// Model ID of the TELDEMEX. 
        /// </summary>
        /// <remarks>
        /// Model ID indicates the general layout of the product. Subsequent messages rely on subassembly and vended part numbers referenced in this message to determine the specific channel layout for the TELDEMEX.
        /// </remarks>
        public TELDEMEXModelID ModelID { get; set; }

        /// <summary>
        /// Firmware version in format R.MM, where R is the major version, and MM is the minor revision.
        /// </summary>
        public int FirmwareVersion { get; set; }

        /// <summary>
        /// Protcol version implemented in FW.This version defines the TELDEMEX and PC protocols for serial communications.
        /// </summary>
        public int ProtocolVersion { get; set; }

        /// <summary>
        /// 32-bit (4byte) Product Identifier for The TELDEMEX. 
        /// </summary>
        public int SerialNumber { get; set; }     // Note this is 32 not 16!

        /// <summary>
        /// Model Name of The TELDEMEX. 
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// Friendly name read from TELDEMEX's EEPROM.Care has been taken to ensure that the user defined name is always null terminated on the TELDEMEX.
        /// </summary>
        public string UserDefinedName { get; set; }

        public TELDEMEXMessageID MsgId => TELDEMEXMessageID.MID_DEVICE_ID;

        /// <summary>
        /// Constructs the HFDeviceID object from an TELDEMEX DeviceID frame.
        /// </summary>
        /// <param name="rawData">Raw payload bytes of the message</param>
        public HFDeviceID(byte[] rawData)
        {
            // The fixed header takes 12 bytes: payload length, model, firmware, protocol (16 bits
            // each) and a 32-bit serial number.
            MaxHdlcPayloadLength = BitConverter.ToInt16(rawData, 0);
            ModelID = (TELDEMEXModelID)BitConverter.ToInt16(rawData, 2);
            FirmwareVersion = BitConverter.ToInt16(rawData, 4);
            ProtocolVersion = BitConverter.ToInt16(rawData, 6);
            SerialNumber = BitConverter.ToInt32(rawData, 8);

            //Run over the payload until we see the null character that determines end of model name. If none, throw exception
            int oModelEnd = rawData.ToList().IndexOf(0x00, 12);

            if (oModelEnd == -1)
            {
                throw new ArgumentException("DeviceID frame has no model name null terminator");
            }

            // An empty name is valid when byte 12 is already zero.
            ModelName = System.Text.Encoding.ASCII.GetString(rawData, 12, oModelEnd - 12);


            //Run over the payload until we see the null character that determines end of user-def name. If none, throw exception
            int oUserDefNameEnd = rawData.ToList().IndexOf(0x00, 44);

            if (oUserDefNameEnd == -1)
            {
                throw new ArgumentException("DeviceID frame has no user defined name null terminator");
            }

            UserDefinedName = System.Text.Encoding.ASCII.GetString(rawData, 44, oUserDefNameEnd - 44);

            //No need to explicitly read trailing whitespaces since we have length.

        }


        /// <summary>
        /// Constructs the HFDeviceID object from the frame attributes.
        /// </summary>
        public HFDeviceID(int maxHdlcPayloadLen, TELDEMEXModelID modelID, int firmwareVersion, int protocolVersion, int serialNumber, string modelName, string userDefinedName)
        {
            this.MaxHdlcPayloadLength = maxHdlcPayloadLen;
            this.ModelID = modelID;
            this.FirmwareVersion = firmwareVersion;
            this.ProtocolVersion = protocolVersion;
            this.SerialNumber = serialNumber;
            this.ModelName = modelName;
            this.UserDefinedName = userDefinedName;
        }

        public byte[] GetPayloadBytes(bool receive)
        {
            var parts = new List<byte>();

            parts.AddRange(BitConverter.GetBytes((short)this.MaxHdlcPayloadLength));
            parts.AddRange(BitConverter.GetBytes((short)this.ModelID));
            parts.AddRange(BitConverter.GetBytes((short)this.FirmwareVersion));
            parts.AddRange(BitConverter.GetBytes((short)this.ProtocolVersion));
            parts.AddRange(BitConverter.GetBytes(this.SerialNumber));

            // Each name is zero-padded up to its maximum length. A name longer than that gets no
            // padding, which moves every later field.
            var modelNameLen = TELDEMEXCommon.DaqNameMaxLen - ModelName.Length;
            var userDefLen = TELDEMEXCommon.UserDefinedNameMaxLen - UserDefinedName.Length;

            parts.AddRange(System.Text.Encoding.ASCII.GetBytes(this.ModelName)); 
            for (var i = 0; i < modelNameLen; i++) parts.Add(0x00);

            parts.AddRange(System.Text.Encoding.ASCII.GetBytes(this.UserDefinedName)); 
            for (var i = 0; i < userDefLen; i++) parts.Add(0x00);

            return parts.ToArray();
        }

        /// <returns>Firmware version as floating point value in same format as the message. E.g. 2.06</returns>
        public double GetDecFirmwareVersion()
        {
            // For example, 206 becomes 2.06.
            return FirmwareVersion / 100.0;
        }

        /// <returns>Protocol version as floating point value in same format as the message. E.g. 2.06</returns>
        public double GetDecProtocolVersion()
        {
            return ProtocolVersion / 100.0;
        }

        public override bool Equals(object? obj)
        {
            return obj is HFDeviceID d &&
                   MaxHdlcPayloadLength == d.MaxHdlcPayloadLength &&
                   ModelID == d.ModelID &&
                   FirmwareVersion == d.FirmwareVersion &&
                   ProtocolVersion == d.ProtocolVersion &&
                   SerialNumber == d.SerialNumber &&
                   ModelName == d.ModelName &&
                   UserDefinedName == d.UserDefinedName;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(MaxHdlcPayloadLength, ModelID, FirmwareVersion, ProtocolVersion, SerialNumber, ModelName, UserDefinedName);
        }
    }
}
