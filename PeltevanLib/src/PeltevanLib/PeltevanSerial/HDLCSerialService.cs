using OBNONIX.HDLC;
using System;
using System.Linq;

namespace PeltevanLib.PeltevanSerial
{
    /// <summary>
    /// Argument type used when an event is triggered when a binary HDLC frame has been received on the serial port.
    /// </summary>
    public class HDLCFrameReadyArgs : EventArgs
    {

        /// <param name="frame">HDLC Frame that was received.</param>
        /// <param name="binaryEvent">Serial event that triggered the frame to be received.</param>
        public HDLCFrameReadyArgs(HdlcFrame frame, BinaryEventArgs binaryEvent)
        {
            Frame = frame;
            BinaryEvent = binaryEvent;
        }

        public HdlcFrame Frame { get; set; }
        public BinaryEventArgs BinaryEvent { get; set; }
    }

    /// <summary>
    /// Serial service implementing the HDLC protocol on a serial port. This implementation specifically includes handling of Airgap HDLC parsing and padding.
    /// </summary>
    public class HDLCSerialService
    {

        /// <summary>
        /// Event emitted when an HDLC frame has been received
        /// </summary>
        public EventHandler<HDLCFrameReadyArgs>? HDLCFrameReady;
        public EventHandler? UnexpectedDC;

        private PWFHDLC _hdlc { get; set; }
        private BinarySerialService _serialServ { get; set; }


        /// <param name="portName">Serial port to open</param>
        /// <param name="baudRate">Baud rate to use</param>
        public HDLCSerialService(string portName, int baudRate)
        {
            // Creates the HDLC framer for payloads of up to 120 bytes.
            _hdlc = new PWFHDLC(120);
            _serialServ = new BinarySerialService(portName, baudRate);

            // A port loss on the lower layer first runs Stop, then raises the UnexpectedDC event
            // on this class.
            _serialServ.UnexpectedDC += (object? sender, EventArgs e) =>
            {
                HandleUnexpectedDC();
            };
        }

        /// <returns>Serial port name this service is connected to.</returns>
        public string GetPortName()
        {
            return _serialServ.GetPortName();
        }

 
        /// <summary>
        /// Opens the serial port specified at constructor and starts receiving and parsing data.
        /// </summary>
        public void Start()
        {
            //Attach event handler
            _serialServ.SerialDataReceived -= HandleSerialData;
            _serialServ.SerialDataReceived += HandleSerialData;


            //Start service
            _serialServ.OpenPort();
        }

        /// <summary>
        /// Sends an HDLC frame to the portname specified at the constructor.
        /// </summary>
        /// <param name="frame">Raw frame data to send. The frame will be packed according to the HDLC protocol before sent.</param>
        public bool SendFrame(HdlcFrame frame)
        {
            // Opens the port if it is not already open. The result is always true; write errors
            // come back as exceptions.
            return _serialServ.SendData(_hdlc.HDLCPackFrame(frame.Address, frame.MessageType, frame.Payload).ToArray());
        }



        /// <summary>
        /// Stops parsing and closes the serial port.
        /// </summary>
        public void Stop()
        {
            //Dettach event handler
            _serialServ.SerialDataReceived -= HandleSerialData;

            _serialServ.ClosePort();
        }


        //Handles incoming raw serial data bytes that are pushed to the service via the internal BinarySerialService
        private void HandleSerialData(object? sender, BinaryEventArgs e)
        {
            //For each incoming binary byte, push to decoder and see if frame is ready
            foreach(byte b in e.Data)
            {
                // The decoder keeps its state between chunks, so a frame can span several reads.
                HdlcFrame? f = _hdlc.HDLCPushByte(b);

                if(f != null)
                {
                    HDLCFrameReady?.Invoke(this, new HDLCFrameReadyArgs(f, e));
                }
            }
        }

        private void HandleUnexpectedDC()
        {
            Stop();
            // Subscribers are notified only after the port is closed.
            this.UnexpectedDC?.Invoke(this, EventArgs.Empty);
        }
    }
}
