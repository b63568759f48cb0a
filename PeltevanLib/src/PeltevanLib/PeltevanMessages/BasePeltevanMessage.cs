/*
 * Decodes or builds the Main signal group, which is a battery voltage plus six analog inputs, each
 * held as an AnalogVal. The raw-payload constructor reads seven 4-byte floats in order and marks
 * any NaN as invalid; the other two constructors take values that are already built. Equality
 * compares the battery value, the inputs in order, the message type and the group, and the hash
 * folds the same data.
 */
using TELDEMEX_Common;
using PeltevanLib.PeltevanLogging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PeltevanLib.PeltevanMessages
{
    public class BasePeltevanMessage : IPeltevanMessage
    {
        public static int MainPeltevanMsgPayloadSize = 28; // 28 bytes for Main Peltevan Messages

        public AnalogVal VBatt { get; set; }
        public List<AnalogVal> AnalogIn { get; set; }

        // IPeltevanMessage Implementation
        public PeltevanMessageType MessageType { get { return PeltevanMessageType.PELTEVAN_MSG_MAIN; } }
        public int SignalGroupID { get; set; } // signal group index in TELDEMEX Signal Definition files
        public string SourcePort { get; }
        public TELDEMEX_Common.TELDEMEXModelID SourceDeviceId { get; }

        // Constructor
        public BasePeltevanMessage(string sourcePort, AnalogVal vBatt, int sigGroup, TELDEMEXModelID sourceDevId)
        {
            SourcePort = sourcePort;
            VBatt = vBatt;
            AnalogIn = new List<AnalogVal>();
            SignalGroupID = sigGroup;
            SourceDeviceId = sourceDevId;
        }

        /// <summary>
        /// Keeps the caller's list itself, so later changes to that list show up in this message.
        /// </summary>
        public BasePeltevanMessage(string sourcePort, AnalogVal vBatt, int sigGroup, TELDEMEXModelID sourceDevId, List<AnalogVal> analogIn)
        {
            SourcePort = sourcePort;
            VBatt = vBatt;
            AnalogIn = analogIn;
            SignalGroupID = sigGroup;
            SourceDeviceId = sourceDevId;
        }

        public BasePeltevanMessage(string sourcePort, int sigGroup, TELDEMEXModelID sourceDevId, List<byte> rawPayload)
        {
            SourcePort = sourcePort;
            SignalGroupID = sigGroup;
            SourceDeviceId = sourceDevId;

            AnalogIn = new List<AnalogVal>();

            // 28 bytes is exactly seven floats: one for the battery and six for the inputs.
            if (rawPayload.Count != MainPeltevanMsgPayloadSize)
                throw new ArgumentException("Incorrect payload length for Main Peltevan signal group");

            // BitConverter reads from a byte array, in the host's byte order.
            byte[] rP = rawPayload.ToArray();

            float vb = BitConverter.ToSingle(rP, 0);
            VBatt = new AnalogVal(vb, 0, SourceDeviceId, !float.IsNaN(vb)); // Main - Index Z
            // Worked example: i = 2 reads bytes 12 to 15 and tags the value with definition index
            // 3, while the battery keeps index 0.
            for (int i = 0; i < 6; i++)
            {
                int voltageIndex = (i * 4) + 4;

                float volt = BitConverter.ToSingle(rP, voltageIndex);
                bool vErr = float.IsNaN(volt);
                AnalogIn.Add(new AnalogVal(volt, (i + 1), SourceDeviceId, !vErr)); // M1 Signal Group Offset(1 + i) - Index Z

            }
        }

        public override bool Equals(object obj)
        {
            var item = obj as BasePeltevanMessage;
            if (item == null)
            {
                return false;
            }

            // SourcePort and SourceDeviceId are not compared, so messages from different ports
            // that carry equal data are equal.
            return VBatt.Equals(item.VBatt) &&
                   AnalogIn.SequenceEqual(item.AnalogIn) &&
                   MessageType == item.MessageType &&
                   SignalGroupID == item.SignalGroupID;
        }

        public override int GetHashCode()
        {
            // The inputs are folded one by one in list order, so the same values in another order
            // usually hash differently.
            return HashCode.Combine(VBatt, AnalogIn.Aggregate(0, (hash, val) => HashCode.Combine(hash, val)), MessageType, SignalGroupID);
        }
    }
}
