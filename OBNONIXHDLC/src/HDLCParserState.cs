/*
 * Parser steps, in the order a frame's fields arrive on the wire.
 */
namespace OBNONIX.HDLC
{
    enum HDLCParserState
    {
        WaitStart,
        Address,
        MsgType,
        PayloadLen,
        Payload,
        Checksum1,
        Checksum2,
        EndFlag,
    };
}
