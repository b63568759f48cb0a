/*
 * Decodes or builds an RTD signal group of four channels, each an RTDVal that pairs a temperature
 * with a resistance. The raw-payload constructor splits a 36-byte payload into four 9-byte blocks
 * and picks a base signal-definition index from the group number and model. It marks NaN values
 * invalid and marks both values faulting on any sensor fault. Equality compares the channel values
 * in order, the message type, the group and the source model.
 */
using TELDEMEX_Common;
using PeltevanLib.MAX318XX;
using PeltevanLib.PeltevanLogging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PeltevanLib.PeltevanMessages
{
    public class RTDPeltevanMessage : IPeltevanMessage
    {
        // members
        public static int RTDPeltevanMsgPayloadSize = 32;
        public static int RTDMeasurementSize = 8; // 4 bytes R0, 4 bytes Temp.

        public List<RTDVal> RTDVals { get; set; }

        //IPeltevanMessage Implementation
        public PeltevanMessageType MessageType { get { return PeltevanMessageType.PELTEVAN_MSG_RTD; } }
        public int SignalGroupID { get; set; } // signal group index in TELDEMEX Signal Definition files
        public TELDEMEXModelID SourceDeviceId { get; set; }
        public string SourcePort { get; }

        // Constructors
        public RTDPeltevanMessage(string sourcePort, int sigGroup, TELDEMEXModelID modelID)
        {
            SourcePort = sourcePort;
            RTDVals = new List<RTDVal>();
            SignalGroupID = sigGroup;
            SourceDeviceId = modelID;
        }

        /// <summary>
        /// The caller's list is kept as is, not copied.
        /// </summary>
        public RTDPeltevanMessage(string sourcePort, int sigGroup, TELDEMEXModelID modelID, List<RTDVal> rtdVals)
        {
            SourcePort = sourcePort;
            RTDVals = rtdVals;
            SignalGroupID = sigGroup;
            SourceDeviceId = modelID;
        }

        public RTDPeltevanMessage(string sourcePort, int sigGroup, TELDEMEXModelID modelID, List<byte> rawPayload)
        {
            SourcePort = sourcePort;
            SignalGroupID = sigGroup;
            SourceDeviceId = modelID;
            RTDVals = new List<RTDVal>();

            // The length is checked before the group, so a payload of the wrong length throws
            // whatever its group.
            if (rawPayload.Count != 36) // 4 RTDs, 9 bytes each
                throw new ArgumentException("Incorrect payload length for RTD Peltevan signal group");

            byte[] rP = rawPayload.ToArray();

            int soffset = 0;
            // Only groups 3 and 5, or group 1 on the MODID_TELDEMEX30002 model, are accepted; any
            // other combination throws.
            if (SignalGroupID == 0x03)
                soffset = TELDEMEXCommonSignalDefinitions.Group3Offset;
            else if (SignalGroupID == 0x05)
                soffset = TELDEMEXCommonSignalDefinitions.Group5Offset;
            else if (SignalGroupID == 0x01 && modelID == TELDEMEXModelID.MODID_TELDEMEX30002)
                soffset = TELDEMEXCommonSignalDefinitions.Group1Offset;
            else
                throw new ArgumentException("Invalid signal group index and model for TC message");

            // Each block holds a temperature float, a resistance float and one fault byte. Example
            // for i = 2: the temperature comes from bytes 18 to 21, the resistance from 22 to 25
            // and the faults from byte 26, tagged soffset + 4 and soffset + 5.
            for (int i = 0; i < 4; i++)
            {
                int tStart = (i * 9);
                int r0Start = tStart + 4;
                int patStart = r0Start + 4;

                int tIndex = soffset + (i * 2);
                int r0Index = soffset + (i * 2) + 1;

                float temp_c = BitConverter.ToSingle(rP, tStart);
                float res = BitConverter.ToSingle(rP, r0Start);
                // A non-empty fault list marks both the temperature and the resistance as
                // faulting.
                List<MAX31865Fault> faults = MAX31865.GetFaults(rP[patStart]);

                bool terr = float.IsNaN(temp_c);
                bool rerr = float.IsNaN(res);
                RTDVals.Add(new RTDVal(new TempVal(temp_c, tIndex, SourceDeviceId, !terr, faults.Count > 0), new ResVal(res, r0Index, SourceDeviceId, !rerr, faults.Count > 0)));     // Index EZ1
            }
        }

        public override bool Equals(object obj)
        {
            var item = obj as RTDPeltevanMessage;
            if (item == null)
            {
                return false;
            }

            // SourcePort takes no part in equality or hashing.
            return RTDVals.SequenceEqual(item.RTDVals) &&
                   MessageType == item.MessageType &&
                   SignalGroupID == item.SignalGroupID &&
                   SourceDeviceId == item.SourceDeviceId;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(RTDVals.Aggregate(0, (hash, val) => HashCode.Combine(hash, val)), MessageType, SignalGroupID, SourceDeviceId);
        }
    }
}
