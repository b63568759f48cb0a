/*
 * Holds one line of a configuration text split over several packets, together with its line number
 * and the total count. The payload form is a line-number byte, a count byte, the ASCII text and
 * then one zero byte; GetHDLCPayload builds it and the list constructor reads it back.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PeltevanLib.PeltevanMessages
{
    public class ConfigMessagePacket
    {
        // message payload properties
        public byte LineNum { get; set; }
        public byte NumPackets { get; set; }
        public string ConfigLine { get; set; }

        // Constructors
        public ConfigMessagePacket(byte lineNum, byte numPackets, string cfgLine)
        {
            LineNum = lineNum;
            NumPackets = numPackets;
            ConfigLine = cfgLine;
        }

        public ConfigMessagePacket(List<byte> rawPayload)
        {
            // Three bytes is the shortest form: two header bytes and the terminator, which decodes
            // to an empty line.
            if (rawPayload.Count < 3)
                throw new ArgumentException("Invalid payload");

            LineNum = rawPayload[0];
            NumPackets = rawPayload[1];

            // Count - 3 skips the header and drops the last byte as the terminator; for example
            // [0, 2, 'a', 'b', 0] gives "ab".
            ConfigLine = Encoding.ASCII.GetString(rawPayload.ToArray(), 2, (rawPayload.Count - 3));
        }

        public List<byte> GetHDLCPayload()
        {
            var payload = new List<byte> { LineNum, NumPackets };
            payload.AddRange(Encoding.ASCII.GetBytes(ConfigLine));
            payload.Add(0x00); // null terminated string

            return payload;
        }

        public override bool Equals(object obj)
        {
            ConfigMessagePacket configMessagePacket = obj as ConfigMessagePacket;
            return configMessagePacket != null &&
                   LineNum == configMessagePacket.LineNum &&
                   NumPackets == configMessagePacket.NumPackets &&
                   ConfigLine == configMessagePacket.ConfigLine;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(LineNum, NumPackets, ConfigLine);
        }
    }
}
