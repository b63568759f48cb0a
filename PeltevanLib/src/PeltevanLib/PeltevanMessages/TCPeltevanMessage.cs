/*
 * Decodes or builds a thermocouple signal group of four channels, each a TCVal that pairs the
 * thermocouple temperature with its cold-junction temperature. The raw-payload constructor splits
 * a 36-byte payload into four 9-byte blocks, chooses a base signal-definition index from the group
 * number and model, and marks NaN values invalid. Equality compares the channels in order, the
 * message type, the group and the source model, but not the port.
 */
using TELDEMEX_Common;
using PeltevanLib.MAX318XX;
using PeltevanLib.PeltevanLogging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PeltevanLib.PeltevanMessages
{
    public class TCPeltevanMessage : IPeltevanMessage
    {
        public static int TCPeltevanMsgPayloadSize = 32;
        public static int TCMeasurementSize = 8; // 4 bytes thermocouple voltage, 4 bytes cold junction temperature

        public List<TCVal> TCVals { get; set; }

        // IPeltevanMessage Implementation
        public PeltevanMessageType MessageType { get { return PeltevanMessageType.PELTEVAN_MSG_TC; } }
        public int SignalGroupID { get; set; } // signal group index in TELDEMEX Signal Definition files
        public TELDEMEXModelID SourceDeviceId { get; set; }
        /// <summary>
        /// Unlike the RTD message, this message lets the port be changed after construction.
        /// </summary>
        public string SourcePort { get; set; }

        // Constructors
        public TCPeltevanMessage(string sourcePort, int sigGroup, TELDEMEXModelID modelID)
        {
            SourcePort = sourcePort;
            TCVals = new List<TCVal>();
            SignalGroupID = sigGroup;
            SourceDeviceId = modelID;
        }

        /// <summary>
        /// Keeps the caller's list itself rather than a copy.
        /// </summary>
        public TCPeltevanMessage(string sourcePort, int sigGroup, TELDEMEXModelID modelID, List<TCVal> tCVals)
        {
            SourcePort = sourcePort;
            TCVals = tCVals;
            SignalGroupID = sigGroup;
            SourceDeviceId = modelID;
        }

        public TCPeltevanMessage(string sourcePort, int sigGroup, TELDEMEXModelID modelID, List<byte> rawPayload)
        {
            SourcePort = sourcePort;
            SignalGroupID = sigGroup;
            SourceDeviceId = modelID;
            TCVals = new List<TCVal>();

            // A wrong length is rejected before the group check, so it throws for any group.
            if (rawPayload.Count != 36) // 4 TC, 9 bytes each
                throw new ArgumentException("Incorrect payload length for TC Peltevan signal group");

            byte[] rP = rawPayload.ToArray();

            int soffset = 0;
            // Only groups 2 and 4, or group 1 on the MODID_TELDEMEX30001 model, are accepted; any
            // other combination throws.
            if (SignalGroupID == 0x02)
                soffset = TELDEMEXCommonSignalDefinitions.Group2Offset;
            else if (SignalGroupID == 0x04)
                soffset = TELDEMEXCommonSignalDefinitions.Group4Offset;
            else if (SignalGroupID == 0x01 && modelID == TELDEMEXModelID.MODID_TELDEMEX30001)
                soffset = TELDEMEXCommonSignalDefinitions.Group1Offset;
            else
                throw new ArgumentException("Invalid signal group index and model for TC message");

            // Each 9-byte block is a thermocouple float, a cold-junction float and a fault byte.
            // Example for i = 3: the thermocouple value comes from bytes 27 to 30, the cold
            // junction from 31 to 34 and the faults from byte 35, tagged soffset + 6 and soffset +
            // 7.
            for (int i = 0; i < 4; i++)
            {
                int tcStart = (i * 9);
                int tStart = tcStart + 4;
                int faultsStart = tStart + 4;

                int tcIndex = soffset + (i * 2);
                int tIndex = soffset + (i * 2) + 1;

                float tempCold_c = BitConverter.ToSingle(rP, tStart);
                float tempTC_c = BitConverter.ToSingle(rP, tcStart);
                byte faultArr = rP[faultsStart];

                bool tcerr = float.IsNaN(tempTC_c);
                bool tErr = float.IsNaN(tempCold_c);
                List<MAX31856Fault> faults = MAX31856.GetFaults(faultArr);
                // The thermocouple value is flagged on any fault, but the cold-junction value is
                // flagged only when the list contains OVUV.
                bool sigOverUnder = faults.Contains(MAX31856Fault.OVUV);
                TCVals.Add(new TCVal(new TempVal(tempTC_c, tcIndex, SourceDeviceId, !tcerr, faults.Count > 0), new TempVal(tempCold_c, tIndex, SourceDeviceId, !tErr, sigOverUnder)));   // Index GLZ
            }
        }

        public override bool Equals(object obj)
        {
            var item = obj as TCPeltevanMessage;
            if (item == null)
            {
                return false;
            }

            return TCVals.SequenceEqual(item.TCVals) &&
                   MessageType == item.MessageType &&
                   SignalGroupID == item.SignalGroupID &&
                   SourceDeviceId == item.SourceDeviceId;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(TCVals.Aggregate(0, (hash, val) => HashCode.Combine(hash, val)), MessageType, SignalGroupID, SourceDeviceId);
        }
    }
}
