/*
 * Talks to a Peltevan device over an HDLC serial link: it identifies the device, decodes its
 * signal data into typed messages, reads and writes its text configuration, and probes or resets
 * serial ports. StartRx attaches the frame and disconnect handlers, then sends device-ID requests
 * until HandleFDQHDLCFrame stores the ID of an accepted model in DevIdMessage. That field is
 * written on the thread that raises HDLCFrameReady and read by the StartRx wait loop, and signal
 * data frames are dropped until it is set. Each decoded signal group is passed to
 * OnPeltevanMessageReceived, and a disconnect stops reception and raises UnexpectedDC.
 */
using PeltevanLib.Constants;
using PeltevanLib.PeltevanMessages;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;

namespace PeltevanLib.PeltevanSerial
{
    public class PeltevanSerialService
    {
        /// <summary>
        /// A public delegate field rather than an event, so assigning with = replaces all earlier
        /// handlers and any caller can invoke it.
        /// </summary>
        public EventHandler<PeltevanMessageReceivedArgs> OnPeltevanMessageReceived;
        /// <summary>
        /// The same kind of field; it is raised only after the HDLC link reports a disconnect and
        /// reception has been stopped.
        /// </summary>
        public EventHandler UnexpectedDC;

        public HDLCSerialService _hdlcService { get; set; }
        public TELDEMEX_Common.HFDeviceID DevIdMessage { get; set; }

        private int _numDiscoverFailed { get; set; } = 0;

        public PeltevanSerialService(string portName, int baudRate)
        {
            DevIdMessage = null;

            // The link is already started here, and StartRx starts it again after attaching
            // handlers, so frames arriving in between reach none of this class's handlers.
            _hdlcService = new HDLCSerialService(portName, baudRate);
            _hdlcService.Start();
        }

        private static string GetCOMPortFromName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            string pattern = @"COM[0-9]{1,3}"; // regex pattern for COM ports
            Match match = Regex.Match(name, pattern);
            if (match.Success)
                return match.Value;

            return null;
        }

        /// <summary>
        /// Asks every serial port the system lists for its device ID. A port that answers is listed
        /// with the thermal type of its model; one that gives no ID in time, or can't be opened, is
        /// listed as NONE.
        /// </summary>
        public static List<PeltevanPort> GetPeltevanPorts()
        {
            var ports = new List<PeltevanPort>();
            foreach (string name in SerialPort.GetPortNames())
            {
                PeltevanChanType thermType = PeltevanChanType.NONE;
                PeltevanSerialService? probe = null;
                try
                {
                    probe = new PeltevanSerialService(name, PeltevanSerialConstants.PeltevanBaudRate);
                    // StartRx blocks until an accepted ID arrives or DevIdFrameTimeout passes, so
                    // a scan can take that long for each silent port.
                    thermType = new PeltevanDeviceInfo(probe.StartRx()).ThermType;
                }
                catch (Exception)
                {
                    // No ID in time, or a port that can't be opened, leaves the type NONE.
                }
                finally
                {
                    // This runs even when the probe failed, so its handlers are detached and its
                    // link stopped before the next port is tried; a constructor failure leaves
                    // probe null and skips the call.
                    probe?.StopRx();
                }
                ports.Add(new PeltevanPort(name, thermType));
            }
            return ports;
        }

        // Arduino DUE has a bootloader that is triggerable by performing a 1200bps connection then disconnection
        public static string PerformArduinoTouchReset(SerialPort port)
        {
            bool wasOpen = port.IsOpen;
            int baudToRestore = port.BaudRate;
            string nameToRestore = port.PortName;
            // The port list from before the reset is the baseline for spotting the port that
            // appears afterwards.
            var originalPorts = SerialPort.GetPortNames().ToList();

            if (wasOpen)
                port.Close();

            port.BaudRate = 1200;
            port.Open();
            port.Close();

            var sw = Stopwatch.StartNew();
            // Checks every 500 ms for about 2 s. Example: if the listed ports go from COM3, COM4
            // to COM3, COM7, removing the originals leaves COM7, which is returned.
            do
            {
                System.Threading.Thread.Sleep(500);
                var newPorts = SerialPort.GetPortNames().ToList();
                foreach (string oldPort in originalPorts)
                    newPorts.Remove(oldPort);

                if (newPorts.Count > 0)
                    return newPorts.First();
            } while (sw.ElapsedMilliseconds <= 2000);

            // No new port appeared in time, so the given port's name is returned unchanged.
            return port.PortName;
        }

        public static string PerformArduinoTouchReset(string portName)
        {
            string[] avaPorts = SerialPort.GetPortNames();
            // Only names the system lists right now are accepted; anything else throws before any
            // port is touched.
            if (!avaPorts.Contains(portName))
                throw new Exception("Invalid port name");

            // A fresh port object set to 1200 baud, 8 data bits, no parity, one stop bit, no
            // handshake and infinite timeouts.
            return PerformArduinoTouchReset(new SerialPort
            {
                PortName = portName,
                BaudRate = 1200,
                Parity = Parity.None,
                DataBits = 8,
                StopBits = StopBits.One,
                Handshake = Handshake.None,
                ReadTimeout = -1,
				WriteTimeout = -1
            });
        }

        #region Peltevan Serial
        private void RequestDevIdFrame()
        {
            SendRequestMessage(TELDEMEX_Common.TELDEMEXMessageID.MID_DEVICE_ID);
        }

        public string GetPortName()
        {
            return _hdlcService.GetPortName();
        }

        public TELDEMEX_Common.HFDeviceID StartRx(bool checkDevId = true)
        {
            // Cleared first so that an ID from an earlier session cannot end the wait below. Each
            // call attaches the handlers again, so calling StartRx twice without StopRx makes
            // every frame be handled twice.
            DevIdMessage = null;

            // subscribe to events and restart HDLC Comm Service
            _hdlcService.HDLCFrameReady += HandleHdlcFrameReady;
            _hdlcService.UnexpectedDC += HandleUnexpectedDC;
            _hdlcService.Start();

            // Both timers start before the first request, and the loop below spins without
            // sleeping until the frame handler sets DevIdMessage. With checkDevId false the loop
            // is skipped and the method returns whatever DevIdMessage holds then, which is null
            // unless the reply was already handled.
            var devIdTimer = Stopwatch.StartNew();
            var requestTimer = Stopwatch.StartNew();

            // send device id request
            RequestDevIdFrame();

            // wait for a dev id message to be received, if not throw an error
            while (DevIdMessage == null && checkDevId)
            {
                if (devIdTimer.ElapsedMilliseconds > PeltevanSerialConstants.DevIdFrameTimeout.TotalMilliseconds)
                    throw new TimeoutException("Failed to retrieve device ID frame in time");
                // The retry timer restarts after each resend, so a request goes out once per
                // DevIdRetryInterval until the overall timeout throws.
                if (requestTimer.ElapsedMilliseconds > PeltevanSerialConstants.DevIdRetryInterval.TotalMilliseconds)
                {
                    RequestDevIdFrame();
                    requestTimer.Restart();
                }
            }

            return DevIdMessage;
        }

        public void StopRx()
        {
            _hdlcService.Stop();
            _hdlcService.HDLCFrameReady -= HandleHdlcFrameReady;
            _hdlcService.UnexpectedDC -= HandleUnexpectedDC;
        }

        #region TELDEMEX Message Senders
        public bool SendConfig(List<ConfigMessagePacket> configs)
        {
            // Packets go out in list order, and the first failed send returns false after the
            // packets before it have already been sent.
            foreach (var config in configs)
                if (!SendPayload(0x01, (byte)PeltevanMessageType.PELTEVAN_MSG_CONF, config.GetHDLCPayload()))
                    return false;

            return true;
        }

        public bool SendMessage(TELDEMEX_Common.IFDQMessage message)
        {
            return SendPayload(0x01, (byte)message.MsgId, message.GetPayloadBytes(false).ToList());
        }

        public bool SendPayload(byte addr, byte msgId, List<byte> payload)
        {
            // PayloadLength is a single byte, so 255 is the largest length it can hold.
            if (payload.Count > 255)
                throw new ArgumentException("Message payload is too long");

            OBNONIX.HDLC.HdlcFrame frame = new OBNONIX.HDLC.HdlcFrame();
            frame.Address = addr;
            frame.MessageType = msgId;
            frame.PayloadLength = (byte)payload.Count;
            // ToList copies the payload, so later changes to the caller's list do not alter the
            // frame.
            frame.Payload = payload.ToList();
            // The checksum is computed over the payload bytes only, without the address or the
            // message type.
            frame.CheckSum = OBNONIX.HDLC.HdlcFrame.GetCheckSum(payload.ToArray());
            return _hdlcService.SendFrame(frame);
        }

        public bool SendRequestMessage(byte msgId)
        {
            OBNONIX.HDLC.HdlcFrame frame = new OBNONIX.HDLC.HdlcFrame();
            frame.Address = 0x01;
            frame.MessageType = msgId;
            frame.PayloadLength = 0;
            frame.Payload = new List<byte>();
            frame.CheckSum = 0x00;
            return _hdlcService.SendFrame(frame);
        }

        public bool SendRequestMessage(TELDEMEX_Common.TELDEMEXMessageID msgId)
        {
            return SendRequestMessage((byte)msgId);
        }

        public string RequestConfiguration()
        {
            // The parser's own timeout counts from the first packet it receives, while the loop
            // below counts from requestStart, which also bounds the wait for that first packet.
            var parser = new ConfigParser(PeltevanSerialConstants.ConfigFrameTimeout);
            string cfg = null;
            DateTime requestStart = DateTime.Now;

            // start subscribing to HDLC events, then send the request message, so that no reply
            // packet comes before the handler
            // The local handler writes cfg from the event thread while the loop below spins on it.
            void handleHdlcFrameReady(object o, HDLCFrameReadyArgs e)
            {
                if (e.Frame.MessageType != (byte)PeltevanMessageType.PELTEVAN_MSG_CONF)
                    return;

                var pkt = new ConfigMessagePacket(e.Frame.Payload);
                // Exceptions from the packet constructor or from PushNewConfigPacket arise here,
                // on the thread that raises the event, not in the waiting loop. A null result
                // means more packets are still due.
                cfg = parser.PushNewConfigPacket(pkt);
            }
            _hdlcService.HDLCFrameReady += handleHdlcFrameReady;
            // After this the loop spins without sleeping; a complete text is never empty because
            // every line adds '\n'.
            SendRequestMessage((byte)PeltevanMessageType.PELTEVAN_MSG_CONF);

            // wait for the parser to return a config string or timer to expire
            while (string.IsNullOrEmpty(cfg))
                if (DateTime.Now - requestStart > PeltevanSerialConstants.ConfigFrameTimeout)
                {
                    // The handler is detached on both exits so that packets from a later request
                    // do not reach this parser.
                    _hdlcService.HDLCFrameReady -= handleHdlcFrameReady;
                    throw new TimeoutException("Peltevan took to long to send config packets");
                }

            _hdlcService.HDLCFrameReady -= handleHdlcFrameReady;
            return cfg;
        }

        #endregion TELDEMEX Message Senders
        /// <summary>
        /// Message types 0 to 6 go to the TELDEMEX handler; other types, such as config packets, are
        /// left to other subscribers.
        /// </summary>
        private void HandleHdlcFrameReady(object sender, HDLCFrameReadyArgs e)
        {
            // TELDEMEX Messages are always in the first 7 IDs
            if (e.Frame.MessageType <= (byte)TELDEMEX_Common.TELDEMEXMessageID.MID_SIGNAL_GROUP_SIGNAL)
                HandleFDQHDLCFrame(e);
        }

        /// <summary>
        /// Reception is stopped and the handlers are detached before UnexpectedDC fires, so its
        /// subscribers find this service already stopped.
        /// </summary>
        private void HandleUnexpectedDC(object o, EventArgs args)
        {
            StopRx();
            UnexpectedDC?.Invoke(this, EventArgs.Empty);
        }

        private void HandleFDQHDLCFrame(HDLCFrameReadyArgs args)
        {
            var frame = args.Frame;
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null reference.
            var subscriber = OnPeltevanMessageReceived;

            switch ((TELDEMEX_Common.TELDEMEXMessageID)frame.MessageType)
            {
                case TELDEMEX_Common.TELDEMEXMessageID.MID_DEVICE_ID:
                    // Only the first accepted ID is kept until StartRx clears it. An ID from any
                    // other model is ignored, so StartRx keeps resending requests.
                    if (DevIdMessage == null)
                    {
                        var potentialId = new TELDEMEX_Common.HFDeviceID(frame.Payload.ToArray());

                        // this is the current bounds constraint on TELDEMEX/Peltevan hardware versions
                        if (potentialId.ModelID != TELDEMEX_Common.TELDEMEXModelID.MODID_TELDEMEX30001 &&
                            potentialId.ModelID != TELDEMEX_Common.TELDEMEXModelID.MODID_TELDEMEX30002)
                            return;

                        DevIdMessage = potentialId;
                    }
                    return;
            }

            // ignore all messages if we haven't received an ID yet
            if (DevIdMessage == null)
                return;

            // Only MID_SIG_DATA frames are decoded; other message types fall through and are
            // dropped.
            switch ((TELDEMEX_Common.TELDEMEXMessageID)frame.MessageType)
            {
                case TELDEMEX_Common.TELDEMEXMessageID.MID_SIG_DATA:
                    // build the message into signal data object 
                    var signalDataMessage = new TELDEMEX_Common.HFSignalData(frame.Payload.ToArray());
                    var modelType = DevIdMessage.ModelID;
                    // Stays null for any group not listed below, so nothing is raised for that
                    // group.
                    IPeltevanMessage peltevanMsg = null;
                    string srcPort = args.BinaryEvent.SourcePortName;

                    // set the message data based on the signal group received
                    switch (signalDataMessage.SignalGroupIndex)
                    {
                        case 0x00: // Main Peltevan messages
                            // Each constructor below throws on a wrong payload length, and this
                            // handler does not catch that exception.
                            peltevanMsg = new BasePeltevanMessage(srcPort,
                                                                signalDataMessage.SignalGroupIndex,
                                                                modelType,
                                                                signalDataMessage.Payload.ToList());
                            break;
                        case 0x01: // 1st RTD/TC signal group
                            // Any model other than MODID_TELDEMEX30001 goes to the RTD parser,
                            // which accepts group 1 only for MODID_TELDEMEX30002 and throws
                            // otherwise.
                            if (modelType == TELDEMEX_Common.TELDEMEXModelID.MODID_TELDEMEX30001) // TC
                                peltevanMsg = new TCPeltevanMessage(srcPort,
                                                                  signalDataMessage.SignalGroupIndex,
                                                                  modelType,
                                                                  signalDataMessage.Payload.ToList());
                            else
                                peltevanMsg = new RTDPeltevanMessage(srcPort,
                                                                   signalDataMessage.SignalGroupIndex,
                                                                   modelType,
                                                                   signalDataMessage.Payload.ToList());
                            break;
                        case 0x02: // 1st TC signal group
                        case 0x04: // 2nd TC signal group
                            peltevanMsg = new TCPeltevanMessage(srcPort,
                                                                signalDataMessage.SignalGroupIndex,
                                                                modelType,
                                                                signalDataMessage.Payload.ToList());
                            break;
                        case 0x03: // 1st RTD signal group
                        case 0x05: // 2nd RTD signal group
                            peltevanMsg = new RTDPeltevanMessage(srcPort,
                                                                                                      signalDataMessage.SignalGroupIndex,
                                                                                                      modelType,
                                                                                                      signalDataMessage.Payload.ToList());
                            break;
                    }
                    if (peltevanMsg == null)
                        return;

                    // Raised on the thread that delivered the HDLC frame, with the original frame
                    // event passed along.
                    subscriber?.Invoke(this, new PeltevanMessageReceivedArgs(peltevanMsg, args));

                    break;
            }
        }
        #endregion Peltevan Serial
    }
}
