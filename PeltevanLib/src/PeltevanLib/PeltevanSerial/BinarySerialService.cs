using System;
using System.Linq;
using System.IO.Ports;

namespace PeltevanLib.PeltevanSerial
{
    /// <summary>
    /// Argument for binary data received from a serial port event.
    /// </summary>
    public class BinaryEventArgs : EventArgs
    {
        /// <param name="data">Binary data received</param>
        /// <param name="sourcePort">port the data was received from</param>
        /// <param name="timestampMs">(approximate) time at which the data was received</param>
        public BinaryEventArgs(byte[] data, string sourcePort, long timestampMs)
        {
            Data = data;
            SourcePortName = sourcePort;
            TimestampMs = timestampMs;
        }

        public byte[] Data { get; set; }
        public string SourcePortName { get; set; }
        public long TimestampMs { get; set; }
    }

    /// <summary>
    /// Service for opening a serial port and receiving/sending binary data (the port's baud rate must therfore be known)
    /// </summary>
    public class BinarySerialService
    {
        /// <summary>
        /// Event emitted when data is received on the serial port
        /// </summary>
        public event EventHandler<BinaryEventArgs>? SerialDataReceived;
        public event EventHandler? UnexpectedDC;

        public string PortName { get; set; }
        public int BaudRate { get; set; }
        private SerialPort _serialPort { get; set; }


        //Buffer used by the async read callback
        private byte[] _rxArray = new byte[2048];
        private bool _shouldRx = true;
        // The stream of the current opening of the port.
        private Stream? _rxStream;





        public BinarySerialService(string portName, int baudRate) 
        {
            PortName = portName;
            BaudRate = baudRate;

            _serialPort = new SerialPort()
            {
                PortName = PortName,
                BaudRate = BaudRate,
                Parity = Parity.None,
                DataBits = 8,
                StopBits = StopBits.One,
                Handshake = Handshake.None
            };
        }



        /// <returns>The port name used for the connection</returns>
        public string GetPortName()
        {
            return PortName;
        }

        ///<summary>
        ///Initializes the service by starting reception and opening the serial port
        ///</summary>
        public void OpenPort()
        {
            // Opening an already open port does nothing, so sends can call this every time without
            // starting a second read loop.
            if (!_serialPort.IsOpen) {
                _serialPort.Open();

                _shouldRx = true;
                _rxStream = _serialPort.BaseStream;
                StartReadSerialData();
            }
        }

        ///<summary>
        ///Stops reception and closes the serial port
        ///</summary>
        public void ClosePort()
        {
            if (_serialPort.IsOpen)
            {
                // The flag is cleared before closing, so the pending read callback does not start
                // another read.
                _shouldRx = false; 
                _serialPort.Close();
            }
        }


        /// <summary>
        /// Sends the data provided to the serial port specified at the constructor.
        /// </summary>
        /// <param name="data">Binary data to send over the serial port.</param>
        /// <returns>True on success, false on failure</returns>
        public bool SendData(byte[] data)
        {
            OpenPort();

            _serialPort.Write(data, 0, data.Length);
            return true;
        }


        /// <summary>
        /// Sends the string provided to the serial port specified at constructor.
        /// </summary>
        /// <param name="data">String data to send over the serial port.</param>
        public void SendString(string data)
        {
            OpenPort();
            _serialPort.Write(data);
        }



        //Async serial port read function. This is called recursively by the async function to keep reading all time.
        private void StartReadSerialData()
        {
            // Each completed read starts the next one on the same stream, until the port is closed.
            // A read that ends after the port was closed, or closed and opened again, belongs to an
            // earlier opening: it is no disconnect and starts no read.
            Stream stream = _serialPort.BaseStream;
            stream.BeginRead(_rxArray, 0, _rxArray.Length, (IAsyncResult ar) => {

                bool sameOpening() => _shouldRx && stream == _rxStream;
                try {
                    int actualLength = stream.EndRead(ar);
                    byte[] received = new byte[actualLength];
                    Buffer.BlockCopy(_rxArray, 0, received, 0, actualLength);
                    HandleDataReceived(received);
                }
                catch(Exception)
                {
                    if (sameOpening())
                    {
                        HandleUnexpectedDC();
                    }
                    return;
                }

                if (sameOpening()) {
                    StartReadSerialData();
                }

            }, null);
        }


        //Called when data is received on the serial port by the async read function.
        private void HandleDataReceived(byte[] received)
        {
            EventHandler<BinaryEventArgs>? ev = SerialDataReceived;

            // Empty reads are dropped, so subscribers never receive an empty chunk.
            if(received.Length == 0)
            {
                return;
            }

            if (ev != null)
            {
                ev(this, new BinaryEventArgs(received, _serialPort.PortName, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()));
            }
        }

        private void HandleUnexpectedDC()
        {
            EventHandler? ev = UnexpectedDC;
            // The port is closed before the event fires, so handlers always see a closed port.
            ClosePort();

            if (ev != null)
            {
                ev(this, EventArgs.Empty);
            }
        }
    }
}
