/*
 * Holds one decoded frame's fields and compares frames by value. The parser fills a single
 * instance field by field, and Equals matches all five fields, with the payload compared byte by
 * byte.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBNONIX.HDLC
{
    public class HdlcFrame : System.IEquatable<HdlcFrame>
    {
        public byte Address { get; set; }
        public byte MessageType { get; set; }
        public byte PayloadLength { get; set; }
        public List<byte> Payload { get; set; } = new List<byte>();
        public ushort CheckSum { get; set; }

        /// <summary>
        /// Sums the bytes into 16 bits, and the ushort wraps: 300 bytes of 0xFF give 76500 - 65536
        /// = 10964.
        /// </summary>
        public static ushort GetCheckSum(byte[] payload)
        {
            ushort checksum = 0;
            foreach (byte payloadByte in payload)
            {
                checksum += payloadByte;
            }
            return checksum;
        }
        public bool Equals(HdlcFrame? other)
        {
            if (other == null)
            {
                return false;
            }
            return this.Address == other.Address && this.MessageType == other.MessageType && 
                this.PayloadLength == other.PayloadLength && this.CheckSum == other.CheckSum && this.Payload.SequenceEqual(other.Payload);
        }
    }
}
