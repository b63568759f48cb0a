// Stand-in for a Peltevan board (TELDEMEX-30001 or TELDEMEX-30002), which these machines don't
// have. It opens a serial port by path and answers as a board would: device ID, config read and
// write, and signal data at the rate of its config. It frames and lays out its messages with the
// project's own classes. A written config that PeltevanConfig.ParseConfigs refuses is not taken:
// the board keeps the config it has. Usage: PeltevanDevice PORT, with PELTEVAN_MODEL=30001
// (default) or 30002.
using OBNONIX.HDLC;
using PeltevanLib;
using PeltevanLib.Constants;
using PeltevanLib.PeltevanConfigure;
using PeltevanLib.PeltevanMessages;
using System.IO.Ports;
using TELDEMEX_Common;

namespace PeltevanDevice
{
    public class Program
    {
        const byte ConfigMessageType = 0xD0;

        private readonly SerialPort _port;
        private readonly TELDEMEXModelID _modelId;
        private readonly PWFHDLC _hdlc = new PWFHDLC(120);
        private readonly object _writeLock = new object();
        private ConfigParser _configParser = new ConfigParser(PeltevanSerialConstants.ConfigFrameTimeout);
        private volatile string _config;

        public static void Main(string[] args)
        {
            TELDEMEXModelID modelId = Environment.GetEnvironmentVariable("PELTEVAN_MODEL") == "30002"
                ? TELDEMEXModelID.MODID_TELDEMEX30002
                : TELDEMEXModelID.MODID_TELDEMEX30001;
            new Program(args[0], modelId).Run();
        }

        public Program(string portName, TELDEMEXModelID modelId)
        {
            _modelId = modelId;
            _config = modelId == TELDEMEXModelID.MODID_TELDEMEX30001
                ? DefaultPeltevanConfigs.TELDEMEX30001DefaultConfig
                : DefaultPeltevanConfigs.TELDEMEX30002DefaultConfig;
            _port = new SerialPort(portName, PeltevanSerialConstants.PeltevanBaudRate);
        }

        public void Run()
        {
            _port.Open();
            new Thread(SendSignalData) { IsBackground = true }.Start();
            Console.WriteLine($"PeltevanDevice {_modelId} ready on {_port.PortName}");

            byte[] buffer = new byte[256];
            while (true)
            {
                int count = _port.BaseStream.Read(buffer, 0, buffer.Length);
                for (int i = 0; i < count; i++)
                {
                    HdlcFrame? frame = _hdlc.HDLCPushByte(buffer[i]);
                    if (frame != null)
                    {
                        HandleFrame(frame.MessageType, frame.Payload.ToList());
                    }
                }
            }
        }

        private void HandleFrame(byte messageType, List<byte> payload)
        {
            if (messageType == (byte)TELDEMEXMessageID.MID_DEVICE_ID && payload.Count == 0)
            {
                var devId = new HFDeviceID(120, _modelId, 206, 102, 30001234, _modelId == TELDEMEXModelID.MODID_TELDEMEX30001 ? "TELDEMEX-30001" : "TELDEMEX-30002", "Bench board");
                Send(messageType, devId.GetPayloadBytes(false).ToList());
            }
            else if (messageType == ConfigMessageType && payload.Count == 0)
            {
                foreach (ConfigMessagePacket packet in ConfigParser.GetPacketsFromString(_config))
                {
                    Send(ConfigMessageType, packet.GetHDLCPayload());
                }
            }
            else if (messageType == ConfigMessageType)
            {
                try
                {
                    string? written = _configParser.PushNewConfigPacket(new ConfigMessagePacket(payload));
                    if (written != null)
                    {
                        PeltevanConfig.ParseConfigs(written);
                        _config = written;
                        _configParser = new ConfigParser(PeltevanSerialConstants.ConfigFrameTimeout);
                    }
                }
                catch (Exception)
                {
                    // A packet of another write, one that came too late, or a written config that
                    // does not parse starts the write anew.
                    _configParser = new ConfigParser(PeltevanSerialConstants.ConfigFrameTimeout);
                }
            }
        }

        private void Send(byte messageType, List<byte> payload)
        {
            List<byte> frame = _hdlc.HDLCPackFrame(0x01, messageType, payload);
            lock (_writeLock)
            {
                _port.Write(frame.ToArray(), 0, frame.Count);
            }
        }

        /// <summary>
        /// Sends group 0, group 1 and one group a shield at the rate of the config, for as long as
        /// the program runs. Readings vary with time and channel and stay inside the signal limits;
        /// a channel the config does not enable reads NaN.
        /// </summary>
        private void SendSignalData()
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                ParsedConfigResult config = PeltevanConfig.ParseConfigs(_config);
                double t = clock.Elapsed.TotalSeconds;

                var group0 = new List<float> { config.VBattEnabled ? (float)(3.7 + 0.05 * Math.Sin(t)) : float.NaN };
                for (int i = 0; i < 6; i++)
                {
                    bool enabled = config.Configs[i] is AnalogConfig analog && analog.Enabled;
                    group0.Add(enabled ? (float)(1.5 + 0.1 * i + 0.5 * Math.Sin(t + i)) : float.NaN);
                }
                SendGroup(0, group0.SelectMany(BitConverter.GetBytes).ToList());

                SendGroup(1, GetThermalPayload(config.Configs, 6, t));
                for (int shield = 0; shield < 2 && config.Configs.Count >= 14 + 4 * shield; shield++)
                {
                    int first = 10 + 4 * shield;
                    bool isTC = config.Configs.Skip(first).Take(4).Any(c => c.Type == PeltevanChanType.TC);
                    SendGroup((isTC ? 2 : 3) + 2 * shield, GetThermalPayload(config.Configs, first, t));
                }

                Thread.Sleep(Math.Max(config.Configs[0].SampleRateMs, 50));
            }
        }

        /// <summary>
        /// Four channels of 9 bytes from the configs at first: temperature in Kelvin, then the cold
        /// junction (TC) or the resistance (RTD), then a fault byte of 0.
        /// </summary>
        private static List<byte> GetThermalPayload(List<IChannelConfig> configs, int first, double t)
        {
            var payload = new List<byte>();
            for (int i = 0; i < 4; i++)
            {
                IChannelConfig config = configs[first + i];
                float temp = (float)(293.15 + 2 * (first + i) + 3 * Math.Sin(t / 4 + i));
                float second = float.NaN;
                if (config is TCConfig)
                {
                    second = (float)(298.15 + 0.5 * Math.Sin(t / 8));
                }
                else if (config is RTDConfig rtd)
                {
                    double r0 = rtd.RTDType == RTDType.PT1000 ? 1000 : 100;
                    second = (float)(r0 * (1 + 0.00385 * (temp - 273.15)));
                }
                else
                {
                    temp = float.NaN;
                }
                payload.AddRange(BitConverter.GetBytes(temp));
                payload.AddRange(BitConverter.GetBytes(second));
                payload.Add(0x00);
            }
            return payload;
        }

        private void SendGroup(int groupIndex, List<byte> values)
        {
            Send((byte)TELDEMEXMessageID.MID_SIG_DATA, new HFSignalData(groupIndex, values.ToArray()).GetPayloadBytes(false).ToList());
        }
    }
}
