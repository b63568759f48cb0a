namespace TELDEMEX_Common
{
    /// <summary>
    /// High fidelity (HF) version of the signal data message.
    /// </summary>
    public class HFSignalData : IFDQMessage
    {
        public TELDEMEXMessageID MsgId => TELDEMEXMessageID.MID_SIG_DATA;

        /// <summary>
        /// Index of the collection of signals in their defined order
        /// </summary>
        public int SignalGroupIndex;

        /// <summary>
        /// Payload bytes.
        /// </summary>
        public byte[] Payload;


        /// <summary>
        /// Constructs the HFSignalData object from an TELDEMEX data frame.
        /// Note that the payload structure depends on the TELDEMEXModelID as well as the SigDefGroup list.
        /// See systems specifications and requirements documents for more detail.
        /// </summary>
        /// <param name="rawData">Raw payload bytes of the message</param>
        public HFSignalData(byte[] rawData)
        {
            // Layout: a two-byte little-endian group index followed by the payload. The raw data
            // needs at least 2 bytes.
            this.SignalGroupIndex = BitConverter.ToUInt16(rawData, 0);
            Payload = rawData[2..];
        }


        /// <summary>
        /// Constructs the HFSignalData object from the signal attributes.
        /// </summary>
        /// <param name="signalGroupIndex">Index of the signal group</param>
        /// <param name="payload">Signal values as bytes. Format depends on signal types</param>
        public HFSignalData(int signalGroupIndex, byte[] payload)
        {
            this.SignalGroupIndex = signalGroupIndex;
            Payload = payload;
        }

        public override bool Equals(object? obj)
        {
            return obj is HFSignalData data &&
                   SignalGroupIndex == data.SignalGroupIndex &&
                   Payload.SequenceEqual(data.Payload);
        }

        public override int GetHashCode()
        {
            // The payload is hashed by its bytes, as Equals compares it.
            return HashCode.Combine(SignalGroupIndex, Payload.Aggregate(0, (hash, b) => HashCode.Combine(hash, b)));
        }

        public byte[] GetPayloadBytes(bool requestMode)
        {
            // In request mode the message has no payload.
            if (requestMode) return Array.Empty<byte>();
            // The index is narrowed to 16 bits, so values above 32767 wrap.
            var index = BitConverter.GetBytes((short)this.SignalGroupIndex);
            var payload = this.Payload;

            var combined = new byte[index.Length + payload.Length];
            var offset = 0;

            var indexSpan = new ReadOnlySpan<byte>(index);
            indexSpan.CopyTo(new Span<byte>(combined).Slice(offset, indexSpan.Length));
            offset += indexSpan.Length;

            var payloadSpan = new ReadOnlySpan<byte>(payload);
            payloadSpan.CopyTo(new Span<byte>(combined).Slice(offset, payloadSpan.Length));
            offset += payloadSpan.Length;

            return combined;
        }
    }
}
