/*
 * Checks PWFHDLC framing: frames packed by HDLCPackFrame are pushed back one byte at a time
 * through HDLCPushByte and must come out whole. Flag and escape values travel escaped, and the
 * payload limit given to the constructor holds for packing and parsing alike. Damaged frames are
 * dropped without losing the frame after them.
 */
using OBNONIX.HDLC;
using Xunit;

namespace PeltevanLib.Tests
{
    public class HdlcTests
    {
        /// <summary>
        /// Keeps a copy of each completed frame, with its own payload list, in the order the frames
        /// complete.
        /// </summary>
        private static List<HdlcFrame> ParseAll(PWFHDLC parser, IEnumerable<byte> bytes)
        {
            var frames = new List<HdlcFrame>();
            foreach (byte b in bytes)
            {
                HdlcFrame? frame = parser.HDLCPushByte(b);
                if (frame != null)
                {
                    frames.Add(new HdlcFrame { Address = frame.Address, MessageType = frame.MessageType, Payload = frame.Payload.ToList() });
                }
            }
            return frames;
        }

        [Fact]
        public void PackedFrameWithEscapedBytesParsesBackByteByByte()
        {
            var hdlc = new PWFHDLC(120);
            var payload = new List<byte> { 0x01, 0x7E, 0x02, 0x7D, 0xFF };

            List<byte> wire = hdlc.HDLCPackFrame(0x01, 0xD0, payload);

            // 0x7E and 0x7D in the payload go out as 0x7D followed by the value XOR 0x20, as in
            // HDLC byte stuffing, and 0x7E opens and closes the frame.
            Assert.Equal([0x7E, 0x01, 0xD0, 7, 0x01, 0x7D, 0x5E, 0x02, 0x7D, 0x5D, 0xFF, 0xB7, 0x02, 0x7E], wire);
            HdlcFrame frame = Assert.Single(ParseAll(hdlc, wire));
            Assert.Equal(0x01, frame.Address);
            Assert.Equal(0xD0, frame.MessageType);
            Assert.Equal(payload, frame.Payload);
        }

        [Fact]
        public void FlagValuedHeaderBytesAndEscapedPayloadsUpToTheMaximumParseBack()
        {
            var hdlc = new PWFHDLC(125);
            var payload = Enumerable.Repeat((byte)0x01, 125).ToList();

            List<byte> wire = hdlc.HDLCPackFrame(0x7E, 0x7D, payload);

            // Address 0x7E, type 0x7D and the next byte, 125 here, each equal a reserved value and
            // are escaped the same way.
            Assert.Equal([0x7E, 0x7D, 0x5E, 0x7D, 0x5D, 0x7D, 0x5D, 0x01], wire.Take(8));
            HdlcFrame frame = Assert.Single(ParseAll(hdlc, wire));
            Assert.Equal(0x7E, frame.Address);
            Assert.Equal(0x7D, frame.MessageType);
            Assert.Equal(payload, frame.Payload);
            var flags = new PWFHDLC(8);
            // Eight flag bytes take 16 bytes on the wire yet parse under a limit of 8, so the
            // limit counts payload bytes before escaping.
            Assert.Equal(Enumerable.Repeat((byte)0x7E, 8), Assert.Single(ParseAll(flags, flags.HDLCPackFrame(0x01, 0x00, Enumerable.Repeat((byte)0x7E, 8).ToList()))).Payload);
        }

        [Fact]
        public void EmptyPayloadFrameParsesBack()
        {
            var hdlc = new PWFHDLC(120);

            HdlcFrame frame = Assert.Single(ParseAll(hdlc, hdlc.HDLCPackFrame(0x01, 0x02, [])));

            Assert.Equal(0x02, frame.MessageType);
            Assert.Empty(frame.Payload);
        }

        [Fact]
        public void BadFramesAreDroppedAndTheNextOneParses()
        {
            var hdlc = new PWFHDLC(8);
            List<byte> good = hdlc.HDLCPackFrame(0x01, 0x00, [0x10, 0x20, 0x30]);
            List<byte> badChecksum = good.ToList();
            // Flips the lowest bit of the third byte from the end, so this copy of the frame no
            // longer passes its check.
            badChecksum[badChecksum.Count - 3] ^= 0x01;
            List<byte> tooLong = new PWFHDLC(120).HDLCPackFrame(0x01, 0x00, Enumerable.Repeat((byte)0x11, 9).ToList());
            List<byte> doubleEscape = [0x7E, 0x01, 0x00, 0x7D, 0x7D];

            List<byte> cutOff = good.Take(5).ToList();
            List<byte> noStopFlag = badChecksum.Take(badChecksum.Count - 1).ToList();

            // A good frame follows each broken piece: a bad check, a frame cut short, one with no
            // closing flag, one over the limit of 8, and an escape followed by another escape.
            // Only the four good frames come out.
            List<HdlcFrame> frames = ParseAll(hdlc, badChecksum.Concat(good).Concat(cutOff).Concat(good).Concat(noStopFlag).Concat(good)
                .Concat(tooLong).Concat(doubleEscape).Concat(good));

            Assert.Equal(4, frames.Count);
            Assert.All(frames, frame => Assert.Equal(new List<byte> { 0x10, 0x20, 0x30 }, frame.Payload));
            // Packing more than the limit is refused as well, not just parsing it.
            Assert.Throws<ArgumentException>(() => hdlc.HDLCPackFrame(0x01, 0x00, Enumerable.Repeat((byte)0, 9).ToList()));
        }
    }
}
