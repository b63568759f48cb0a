using PeltevanLib.PeltevanMessages;

namespace PeltevanLib.PeltevanSerial
{
    /// <summary>
    /// Event arguments of when an Peltevan message is received.
    /// </summary>
    public class PeltevanMessageReceivedArgs
    {
        /// <param name="peltevanMessage">Peltevan message received</param>
        /// <param name="hdlcArgs">Arguments of the HDLC frame that carried the Peltevan message</param>
        public PeltevanMessageReceivedArgs(IPeltevanMessage peltevanMessage, HDLCFrameReadyArgs hdlcArgs) 
        {
            this.PeltevanMessage = peltevanMessage;
            this.HDLCFrameEvent = hdlcArgs;
        }


        public IPeltevanMessage PeltevanMessage { get; set; }
        public HDLCFrameReadyArgs HDLCFrameEvent { get; set; }
    }
}
