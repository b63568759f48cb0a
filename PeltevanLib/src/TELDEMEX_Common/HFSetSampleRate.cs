/*
 * Represents the set-sample-rate message as a signal group index and a sample rate. Both
 * constructors fill the same two fields, and GetPayloadBytes packs them back into a six-byte
 * payload: a 16-bit index, then a 32-bit rate, in BitConverter's machine byte order.
 */
using System;

namespace TELDEMEX_Common
{
    public class HFSetSampleRate : IFDQMessage
    {
        public int SignalGroupIndex { get; set; }
        public int SampleRate { get; set; }

        public TELDEMEXMessageID MsgId => TELDEMEXMessageID.MID_SET_SAMPLE_RATE;


        public HFSetSampleRate(byte[] rawData)
        {
            // Bytes 0–1 hold the index and bytes 2–5 the rate; a shorter array makes BitConverter
            // throw.
            this.SignalGroupIndex = BitConverter.ToInt16(rawData, 0);
            this.SampleRate = BitConverter.ToInt32(rawData, 2);
        }

        public HFSetSampleRate(int signalGroupIndex, int sampleRate)
        {
            this.SignalGroupIndex = signalGroupIndex;
            this.SampleRate = sampleRate;
        }

        public override bool Equals(object obj)
        {
            return obj is HFSetSampleRate rate &&
                   SignalGroupIndex == rate.SignalGroupIndex &&
                   SampleRate == rate.SampleRate;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(SignalGroupIndex, SampleRate);
        }

        public byte[] GetPayloadBytes(bool requestMode)
        {
            if (requestMode) return Array.Empty<byte>();
            // The cast keeps only the low 16 bits, so an index of 40000 reads back as -25536.
            var index = BitConverter.GetBytes((short)this.SignalGroupIndex);
            var rate = BitConverter.GetBytes(this.SampleRate);

            var combined = new byte[index.Length + rate.Length];
            var offset = 0;

            var indexSpan = new ReadOnlySpan<byte>(index);
            // The index fills offsets 0–1 and the rate 2–5, the layout the byte constructor reads.
            indexSpan.CopyTo(new Span<byte>(combined).Slice(offset, indexSpan.Length));
            offset += indexSpan.Length;

            var rateSpan = new ReadOnlySpan<byte>(rate);
            rateSpan.CopyTo(new Span<byte>(combined).Slice(offset, rateSpan.Length));
            offset += rateSpan.Length;

            return combined;
        }
    }
}
