using TELDEMEX_Common;
using IxneNia.Services;
using PeltevanLib.Constants;
using PeltevanLib.PeltevanConfigure;
using PeltevanLib.PeltevanFlashing;
using PeltevanLib.PeltevanLogging;
using PeltevanLib.PeltevanMessages;
using PeltevanLib.PeltevanSerial;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PeltevanLib
{
    /// <summary>
    /// Carries the device info as it was just before the disconnect; it may be null if no device
    /// info had been read.
    /// </summary>
    public class PeltevanDisconnectArgs
    {
        public PeltevanDisconnectArgs(PeltevanDeviceInfo devInfo)
        {
            DevInfo = devInfo;
        }

        public PeltevanDeviceInfo DevInfo { get; }
    }


    /// <summary>
    /// Event payload that wraps one decoded measurement message.
    /// </summary>
    public class PeltevanNewDataArgs
    {
        public PeltevanNewDataArgs(PeltevanData d)
        {
            Data = d;
        }

        public PeltevanData Data { get;}
    }


    /// <summary>
    /// One received message: the receive time in milliseconds and the signals decoded from it, in
    /// message order.
    /// </summary>
    public class PeltevanData
    {
        public PeltevanData(long timestamp, List<IPeltevanSignal> signals)
        {
            TimestampMs = timestamp;
            Signals = signals;
        }

        public long TimestampMs { get; }
        public List<IPeltevanSignal> Signals { get; }
    }


    //Peltevan is the class that is should be used whenever a connection is made to a Peltevan device.
    public class Peltevan
    {
        /// <summary>
        /// Raised for every decoded measurement message, and only while logging is active.
        /// </summary>
        public EventHandler<PeltevanNewDataArgs> OnNewData;

        /// <summary>
        /// Raised when the port drops while logging; Disconnect runs right after, so the handlers
        /// run while the device info is still set.
        /// </summary>
        public EventHandler<PeltevanDisconnectArgs> OnUnexpectedDC;

        private List<PeltevanData> _peltevanLog;
        private PeltevanSerialService _serialServ;
        private PeltevanDeviceInfo? _devInfo;
        private PeltevanCSVWriter? _csvWriter;
        /// <summary>
        /// Holds the first valid value seen for each signal index since the last complete row; a
        /// repeated index keeps its first value.
        /// </summary>
        private Dictionary<int, IPeltevanSignal> _sigValsPresent = new Dictionary<int, IPeltevanSignal>();

        public Peltevan(string portName)
        {
            _portName = portName;
            _peltevanLog = new List<PeltevanData>();

            // The port must appear in the list of detected devices, otherwise the constructor
            // throws before any serial service exists.
            List<PeltevanPort> openPorts = PeltevanSerialService.GetPeltevanPorts();

            bool portOpen = false;
            foreach(PeltevanPort port in openPorts)
            {
                portOpen |= port.PortName.Equals(portName);
            }

            if(!portOpen)
            {
                throw new ArgumentException("Invalid COM port [" + portName + "] provided to Peltevan constructior");
            }

            _serialServ = new PeltevanSerialService(portName, baudRate: PeltevanSerialConstants.PeltevanBaudRate);
        }

        public bool Logging { get { return logging; } }
        private bool logging { get; set; }


        //Initializes a connection to the Peltevan on the port provided in the constructor.
        //Returns the info that was read from the Peltevan. If this fails, Null is returned.
        public PeltevanDeviceInfo? Connect()
        { 
            // Calling Disconnect first lets Connect also work as a reconnect: logging stops, the
            // CSV writer is dropped and cached state is cleared.
            Disconnect();
            // Gives the port time to close before it is opened again.
            Thread.Sleep(500);

            try
            {
                // A timeout or a missing port leaves the device info null, so IsConnected stays
                // false and null is returned.
                HFDeviceID? devIdMessage = _serialServ.StartRx(checkDevId: true);
                _devInfo = new PeltevanDeviceInfo(devIdMessage);
            }
            catch(System.TimeoutException) { return null; }
            catch(System.IO.FileNotFoundException) { return null; }

            try
            {
                // A failed config read returns null but leaves the device info already set.
                _rawConfig = _serialServ.RequestConfiguration();
            } catch(System.TimeoutException) { return null; }



            //Allocate new CSV file for the connected device
            _csvWriter = new PeltevanCSVWriter(GetDeviceInfo().ModId, GetActiveSignals());

            // The CSV writer is built from the config read above, so its channel list matches the
            // device.
            return _devInfo;
        }

        public void FlashConnect()
        {
            _serialServ.StartRx(checkDevId:false);
        }


        //Closes the connection to the Peltevan if open.
        public void Disconnect()
        {
            // Stopping logging first unhooks the message handlers, so no frame reaches a writer
            // that is being released.
            StopLogging();
            _serialServ.StopRx();
            _csvWriter?.Dispose();
            _csvWriter = null;
            _rawConfig = null;
            _devInfo = null;

        }


        //Returns the device info found at Connect. Null if not connected.
        public PeltevanDeviceInfo? GetDeviceInfo()
        {
            return _devInfo;
        }


        //Clears logged data and starts logging to the internal log.
        public void StartLogging()
        {
            _sigValsPresent.Clear();
            _peltevanLog.Clear();
            
            
            // Handlers are removed before they are added, so calling this twice still delivers each
            // message once.
            _serialServ.OnPeltevanMessageReceived -= HandleIncomingMessage;
            _serialServ.UnexpectedDC -= HandleUnexpectedDC;
            _serialServ.OnPeltevanMessageReceived += HandleIncomingMessage;
            _serialServ.UnexpectedDC += HandleUnexpectedDC;
            logging = true;
        }


        //Stops logging data and returns a copy of the log that was recorded.
        public List<PeltevanData> StopLogging()
        {
            // ToList returns a snapshot, so later logging does not change the list the caller
            // receives. The copy is taken under the lock the receive thread appends under.
            logging = false;
            _serialServ.OnPeltevanMessageReceived -= HandleIncomingMessage;
            _serialServ.UnexpectedDC -= HandleUnexpectedDC;
            lock (_peltevanLog)
            {
                return _peltevanLog.ToList();
            }
        }

        //Saves the currently logged data to the file specified
        public bool SaveLogToFile(string filename)
        {
            if (_csvWriter == null)
            {
                return false;
            }

            // Writes the rows collected so far, then resets the writer so the next save starts
            // empty.
            _csvWriter.WriteCSVData(filename);
            _csvWriter.Reset();


            return true;
        }

        //Returns whatever data has been logged.
        public List<PeltevanData> GetLoggedData()
        {
            // Returns the live list, which is still filled from the receive thread while logging.
            return _peltevanLog;
        }

        public bool SetConfig(PeltevanConfig cfg, bool logVbatt) {
            // The boolean flag decides whether the battery voltage channel is part of the config
            // string.
            return SetConfig(cfg.GetConfigString(logVbatt));
        }


        //Sets the config for the Peltevan. Returns true on success, false on failure.
        public bool SetConfig(string cfg)
        {

            //Erase current cached config.
            _rawConfig = null;


            //Update Peltevan
            List<ConfigMessagePacket> configParts = ConfigParser.GetPacketsFromString(cfg);

            try
            {
                _serialServ.SendConfig(configParts);
            }
            catch(Exception) 
            {
                //Exception while trying to send config
                return false; 
            }

            //Little delay probably not required
            Thread.Sleep(100);

            //Read back Peltevan config and check against what we tried to set.
            string readBack;
            try
            {
                readBack = _serialServ.RequestConfiguration();

                // Success requires the read-back to match the sent string exactly, character for
                // character.
                if (readBack != cfg)
                {
                    return false;
                }
            }
            catch(Exception) 
            {
                //Exception while requesting config
                return false; 
            }

            //Set new config
            _rawConfig = readBack;


            // Reconnecting disconnects and reads the identity and config again, which also
            // replaces the cached config set above.
            if (this.Connect() == null)
            {
                //Connecting failed, consider config failure.
                return false;
            }


            //Allocate new CSV file, in place of the one Connect allocated
            _csvWriter?.Dispose();
            _csvWriter = new PeltevanCSVWriter(_devInfo.ModId, GetActiveSignals());
            return true;
        }


        //Returns the current Peltevan config, parsed.
        public ParsedConfigResult? GetParsedConfig()
        {
            string? rawconfig = GetConfigString();
            if(rawconfig == null)
            {
                return null;
            }

            return PeltevanConfig.ParseConfigs(rawconfig);
        }

        //Returns the current Peltevan config string.
        public string? GetConfigString()
        {
            //If we have no cached config, try reading it
            if(_rawConfig == null)
            {
                // A read that times out leaves the cache null, so every call while the device is
                // silent tries again.
                TryReadConfig();
            }


            return _rawConfig;
        }

        //Try forcing a config read
        private void TryReadConfig()
        {
            try
            {
                _rawConfig = _serialServ.RequestConfiguration();
            }
            catch(TimeoutException)
            {
                _rawConfig = null;
            }
        }

        //Returns the currently enabled SignalRefs
        public List<int>? GetActiveSignals()
        {
            // Null when no config can be read.
            return GetParsedConfig()?.ChannelIds;
        }


        //Returns the model id found in the latest device Id message
        public TELDEMEXModelID? GetModelId()
        {
            // Reads the serial service's latest device ID, not the copy stored at Connect, so this
            // works after Disconnect too.
            HFDeviceID? devId = _serialServ.DevIdMessage;

            if (devId == null)
            {
                //No device Id presnet.
                return null;
            }
            
            return devId.ModelID;
        }


        public bool IsConnected() { return _devInfo != null; }


        //Flashes the firmware of the device after putting it into boot mode.
        public bool FlashFirmwareSync(PeltevanChanType chanType)
        {
            // The port must be released before the flasher opens it.
            Disconnect();
            bool res = PeltevanFlasher.WriteFirmware(chanType, portName: GetPort(), null);
            // Gives the device time to restart after flashing.
            Thread.Sleep(1000);
            return res;
        }


        //Gets the port that this Peltevan is connected to.
        public string GetPort()
        {
            return _portName;
        }




        private string _portName { get; }
        private string? _rawConfig { get; set; }



        //Event handler for unexpected disconnections
        private void HandleUnexpectedDC(object? sender, EventArgs args)
        {
            //Warn subscribers
            OnUnexpectedDC?.Invoke(this, new PeltevanDisconnectArgs(_devInfo));


            //Shut down all connections
            this.Disconnect();
        }




        private long _lastTimestamp { get; set; }


        //Handler for when a Peltevan message has been received.
        private void HandleIncomingMessage(object? sender, PeltevanMessageReceivedArgs args)
        {

            //Create Peltevan data object
            EventHandler<PeltevanNewDataArgs> ev = OnNewData;

            // Runs on the receive thread; Value throws if no device ID message has been received.
            TELDEMEXModelID modelId = GetModelId().Value;
            
            List<IPeltevanSignal> signalVals = new List<IPeltevanSignal>();
            long timestamp = args.HDLCFrameEvent.BinaryEvent.TimestampMs;


            switch (args.PeltevanMessage.MessageType)
            {
                case PeltevanMessageType.PELTEVAN_MSG_MAIN:
                    {
                        BasePeltevanMessage msg = (BasePeltevanMessage)args.PeltevanMessage;

                        signalVals.Add(msg.VBatt);

                        // The main message adds battery voltage first, then the analog inputs in
                        // message order.
                        signalVals.AddRange(msg.AnalogIn.ToArray());

                        break;
                    }
                case PeltevanMessageType.PELTEVAN_MSG_TC:
                    {
                        TCPeltevanMessage msg = (TCPeltevanMessage)args.PeltevanMessage;

                        foreach (TCVal val in msg.TCVals)
                        {
                            // Each thermocouple adds two signals, the temperature and then the
                            // internal temperature.
                            signalVals.Add(val.Temp);
                            signalVals.Add(val.IntTemp);
                        }

                        break;
                    }
                case PeltevanMessageType.PELTEVAN_MSG_RTD:
                    {
                        RTDPeltevanMessage msg = (RTDPeltevanMessage)args.PeltevanMessage;

                        foreach (RTDVal val in msg.RTDVals)
                        {
                            // Each RTD adds two signals, the temperature and then the resistance.
                            signalVals.Add(val.Temp);
                            signalVals.Add(val.Resistance);
                        }

                        break;
                    }
                case PeltevanMessageType.PELTEVAN_MSG_CONF:
                default:
                    {
                        // Config messages are not expected here; an exception thrown here is
                        // raised on the receive thread.
                        throw new ArgumentException("Attempted to parse invalid Peltevan message type");
                    }
            }


            PeltevanData d = new PeltevanData(timestamp, signalVals);


            //Mark signals as present
            foreach (IPeltevanSignal sig in signalVals)
            {
                // Invalid values are skipped, so a row is written only after a valid value has
                // arrived for every signal.
                if (sig.ValueValid)
                {
                    _sigValsPresent.TryAdd(sig.TELDEMEXSignalDefIndex, sig);
                }
            }

            
            //Check if all signals are present; with no config read, no row is written
            if (_sigValsPresent.Count == GetActiveSignals()?.Count)
            {
                Dictionary<int, double> sigVals = new Dictionary<int, double>();
                foreach (int sig in _sigValsPresent.Keys)
                {
                    sigVals.Add(sig, _sigValsPresent[sig].GetSigVal());
                }

                // The timestamp is turned from milliseconds to seconds, so 1500 ms becomes 1.5.
                _csvWriter?.AddData(timestamp / 1000.0, sigVals, 2);
                _sigValsPresent.Clear();
            }

            //Log value
            lock (_peltevanLog)
            {
                _peltevanLog.Add(d);
            }

            //Inform any subscribers
            ev?.Invoke(this, new PeltevanNewDataArgs(d));
        }

    }
}
