/*
 * Builds byte-stuffed frames and decodes them again one received byte at a time. HDLCPackFrame
 * writes a raw start flag, then the escaped address, message type, wire length and payload, then a
 * two-byte checksum when there is payload, and finally a raw stop flag. HDLCPushByte undoes the
 * escaping and hands each byte, with its wire form, to ParseEscapedByte. That state machine keeps
 * the frame being built and its counters in fields between calls, so one instance serves one input
 * stream.
 */
using System;
using System.Collections.Generic;

namespace OBNONIX.HDLC
{
    public class PWFHDLC
    {
        readonly int _maxPayloadSize;
        /// <summary>
        /// This is the parser's only frame instance. It is handed out when complete and cleared
        /// when the parser next waits for a start.
        /// </summary>
        private HdlcFrame _frame { get; set; }
        private HDLCParserState _state { get; set; }
        /// <summary>
        /// Counts the payload wire bytes seen, with an escape pair counting as two, and is compared
        /// against the wire length.
        /// </summary>
        private int _payloadBytesRxd { get; set; }
        private byte _dstBufferBytesWritten { get; set; }
        /// <summary>
        /// Running sum of the payload wire bytes, escape prefixes included, matched against the
        /// received checksum.
        /// </summary>
        private int _calcdChecksum { get; set; }
        private bool _escapeFlag { get; set; }
        public PWFHDLC(int maxPayloadSize)
        {
            _state = HDLCParserState.WaitStart;
            _frame = new HdlcFrame();
            _maxPayloadSize = maxPayloadSize;
        }


        /// <summary>
        /// Packages payload into byte frame. Contains escaped bytes
        /// </summary>
        /// <param name="address"></param>
        /// <param name="msgType"></param>
        /// <param name="payload"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public List<byte> HDLCPackFrame(byte address, byte msgType, List<byte> payload)
        {
            // The limit applies to the decoded payload. Escaping can make the wire form up to
            // twice as long.
            if(payload.Count > _maxPayloadSize)
            {
                throw new ArgumentException($"HDLC payload bigger than maximum configured payload");
            }
            List<byte> frame = new List<byte>();
            PackByteIntoFrameNoEscape(frame, HDLCConstants.START_FLAG);
            PackByteIntoFrame(frame, address);
            PackByteIntoFrame(frame, msgType);
            // Placeholder for the length byte. It is replaced once the escaped payload size is
            // known. The address or message type may have been escaped, so it is found by index.
            int lengthIndex = frame.Count;
            PackByteIntoFrame(frame, 0); //+-Payload.Length

            foreach (byte payloadByte in payload)
            {
                PackByteIntoFrame(frame, payloadByte);
            }
            int payloadLength = frame.Count - lengthIndex - 1;
            // The cast keeps only the low 8 bits of the escaped length. A length equal to a flag
            // value is escaped like any other byte.
            List<byte> lengthBytes = new List<byte>();
            PackByteIntoFrame(lengthBytes, (byte)payloadLength);
            frame.RemoveAt(lengthIndex);
            frame.InsertRange(lengthIndex, lengthBytes); //+-Payload.Length

            // An empty payload sends no checksum, and the parser expects the stop flag right after
            // a zero length.
            if (payload.Count > 0)
            {
                ushort checksum = 0;
                // Sums the escaped payload as it sits on the wire, which is what the parser adds
                // up. For payload {0x01, 0x7E} the wire bytes 01 7D 5E give 0xDC.
                for (int currPayloadByte = 0; currPayloadByte < payloadLength; currPayloadByte++)
                {
                    checksum += frame[frame.Count - payloadLength + currPayloadByte];
                }
                PackByteIntoFrame(frame, (byte)(checksum & 0xFF));
                PackByteIntoFrame(frame, (byte)(checksum >> 8));
            }
            PackByteIntoFrameNoEscape(frame, HDLCConstants.STOP_FLAG);

            return frame;
        }




        /// <summary>
        /// Supply with raw incoming byte. Returns complete HDLC frame when done
        /// </summary>
        /// <param name="raw"></param>
        /// <returns></returns>
        public HdlcFrame? HDLCPushByte(byte raw)
        {
            HdlcFrame? returnFrame = null;
            // Two escape bytes in a row abandon the frame. The flag stays set, so the byte after
            // them is still decoded.
            if (raw == HDLCConstants.ESCAPE_FLAG)
            {
                if (_escapeFlag)
                {
                    _state = HDLCParserState.WaitStart;
                }
                _escapeFlag = true;
            }
            else
            {
                byte unescapedByte = raw;
                if (_escapeFlag)
                {
                    // The packer masks with 0x5F, and setting 0x70 restores 0x5E to 0x7E and 0x5D
                    // to 0x7D.
                    unescapedByte |= 0x70;
                    _escapeFlag = false;
                }

                // Both forms are passed on. The flag checks use the wire byte, so an escaped 0x7E
                // in the data is not taken as a flag.
                returnFrame = ParseEscapedByte(raw, unescapedByte);
            }
            return returnFrame;
        }

        /// <summary>
        /// Advances the state machine by one decoded byte. It returns the frame only on a stop flag
        /// with a matching checksum, and null otherwise.
        /// </summary>
        private HdlcFrame? ParseEscapedByte(byte rawByte, byte unescapedByte)
        {
            HdlcFrame? returnFrame = null;
            switch (_state)
            {
                case HDLCParserState.WaitStart:
                    // Runs for every byte while waiting, so the leftovers of a dropped frame are
                    // gone before the next one starts.
                    _frame.Payload.Clear();
                    _frame.PayloadLength = 0;
                    if (rawByte == HDLCConstants.START_FLAG)
                    {
                        _state = HDLCParserState.Address;
                    }
                    break;

                case HDLCParserState.Address:
                    if (rawByte == HDLCConstants.START_FLAG)
                    {
                        _state = HDLCParserState.Address;
                        break;
                    }

                    _frame.Address = unescapedByte;
                    _state = HDLCParserState.MsgType;
                    break;

                case HDLCParserState.MsgType:
                    // A flag in mid-frame drops what was read and is treated as a new start.
                    if (rawByte == HDLCConstants.START_FLAG)
                    {
                        _state = HDLCParserState.Address;
                        break;
                    }

                    _frame.MessageType = unescapedByte;
                    _state = HDLCParserState.PayloadLen;
                    break;

                case HDLCParserState.PayloadLen:
                    if (rawByte == HDLCConstants.START_FLAG)
                    {
                        _state = HDLCParserState.Address;
                        break;
                    }

                    // This compares the escaped wire length, which is at most twice the decoded
                    // payload size. The decoded size is checked as the payload arrives.
                    if (unescapedByte > 2 * _maxPayloadSize)
                    {
                        _state = HDLCParserState.WaitStart;
                        break;
                    }
                    // Holds the wire length until the payload is done, then the decoded count.
                    _frame.PayloadLength = unescapedByte;
                    // A frame cut off by a new start flag leaves its bytes behind.
                    _frame.Payload.Clear();
                    _calcdChecksum = 0;
                    _payloadBytesRxd = 0;
                    _dstBufferBytesWritten = 0;

                    if (_frame.PayloadLength > 0)
                    {
                        _state = HDLCParserState.Payload;
                    }
                    else
                    {
                        _frame.CheckSum = 0;
                        // No checksum bytes follow an empty payload, and this zero matches the
                        // zero running sum.
                        _state = HDLCParserState.EndFlag;
                    }
                    break;

                case HDLCParserState.Payload:
                    if (rawByte == HDLCConstants.START_FLAG)
                    {
                        _state = HDLCParserState.Address;
                        break;
                    }

                    _frame.Payload.Add(unescapedByte);
                    _dstBufferBytesWritten++;
                    if (_dstBufferBytesWritten > _maxPayloadSize)
                    {
                        _state = HDLCParserState.WaitStart;
                        break;
                    }
                    _calcdChecksum += rawByte;
                    _payloadBytesRxd++;
                    // An escaped byte took two wire bytes, so the escape prefix is added to both
                    // the count and the sum.
                    if (rawByte != unescapedByte)
                    {
                        _payloadBytesRxd++;
                        _calcdChecksum += HDLCConstants.ESCAPE_FLAG;
                    }

                    // The >= test also ends the payload when an escape pair crosses the wire
                    // length. With length 3 and wire bytes 01 7D 5E, it ends after the second
                    // decoded byte, and PayloadLength becomes 2.
                    if (_payloadBytesRxd >= _frame.PayloadLength)
                    {
                        _frame.PayloadLength = _dstBufferBytesWritten;
                        _state = HDLCParserState.Checksum1;
                    }
                    break;

                case HDLCParserState.Checksum1:
                    // The checksum states do not check for a flag, so a raw 0x7E here is stored as
                    // checksum data.
                    _frame.CheckSum = unescapedByte;
                    _state = HDLCParserState.Checksum2;
                    break;

                case HDLCParserState.Checksum2:
                    _frame.CheckSum |= (ushort)(unescapedByte << 8);
                    _state = HDLCParserState.EndFlag;
                    break;

                case HDLCParserState.EndFlag:
                    if (rawByte == HDLCConstants.STOP_FLAG && _frame.CheckSum == _calcdChecksum)
                    {
                        // The caller gets the parser's own instance. Its payload is cleared when
                        // the next byte arrives in WaitStart, so copy it before pushing more
                        // bytes.
                        returnFrame = _frame;
                        _state = HDLCParserState.WaitStart;
                    }
                    else
                    {
                        // A bad checksum or a missing stop flag drops the frame. A flag here may
                        // already start the next frame.
                        _state = rawByte == HDLCConstants.START_FLAG ? HDLCParserState.Address : HDLCParserState.WaitStart;
                    }
                    break;
            }
            return returnFrame;
        }

        private static void PackByteIntoFrame(List<byte> dstBuffer, byte value)
        {
            // Escaping writes 0x7D followed by the value masked with 0x5F, so 0x7E becomes 7D 5E
            // and 0x7D becomes 7D 5D.
            if (value == HDLCConstants.START_FLAG || value == HDLCConstants.ESCAPE_FLAG)
            {
                dstBuffer.Add(HDLCConstants.ESCAPE_FLAG);
                dstBuffer.Add((byte)(value & 0x5F));
            }
            else
            {
                dstBuffer.Add(value);
            }
        }
        /// <summary>
        /// Used only for the two flags, which must reach the wire as raw 0x7E.
        /// </summary>
        private static void PackByteIntoFrameNoEscape(List<byte> dstBuffer, byte value)
        {
            dstBuffer.Add(value);

        }
    }
}
