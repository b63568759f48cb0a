namespace OBNONIX.HDLC
{
    /// <summary>
    /// Flag and escape values shared by the packer and the parser. Both sides must agree on them.
    /// </summary>
    public static class HDLCConstants
    {
        public static byte START_FLAG = 0x7E;
        public static byte STOP_FLAG = 0x7E;
        public static byte ESCAPE_FLAG = 0x7D;
        /// <summary>
        /// Start flag, address, message type and length byte come before the payload, so the length
        /// byte sits at index 3 when none of them is escaped.
        /// </summary>
        public static int FRAME_HEADER_LEN = 4;
        /// <summary>
        /// Low and high checksum bytes plus the stop flag.
        /// </summary>
        public static int FRAME_TAIL_LEN = 3;
    }
}
