/*
 * Runs Peltevan against a board answering on PELTEVAN_PORT: discovery, connect and disconnect,
 * config read and write, refused configs, logging to events and CSV, losing the port, and the
 * touch reset. The board's config outlives a connection. So a test that needs the default config
 * first gets it through ConnectWithDefaultConfig, and a test that changes the config writes the
 * default back.
 */
using PeltevanLib;
using PeltevanLib.Constants;
using PeltevanLib.PeltevanConfigure;
using PeltevanLib.PeltevanFlashing;
using PeltevanLib.PeltevanSerial;
using System.Diagnostics;
using TELDEMEX_Common;
using Xunit;

namespace PeltevanLib.Tests
{
    /// <summary>
    /// The board's jobs end to end through Peltevan, as the program creates it, on the board
    /// stand-in that stubs/PeltevanDevice/with-device puts on PELTEVAN_PORT.
    /// </summary>
    public class DeviceTests
    {
        private static readonly string Port = Environment.GetEnvironmentVariable("PELTEVAN_PORT") ?? "";

        /// <summary>
        /// Writes the default config only when the board reports another one, so each test starts
        /// from the default whatever an earlier test left.
        /// </summary>
        private static Peltevan ConnectWithDefaultConfig()
        {
            var peltevan = new Peltevan(Port);
            Assert.NotNull(peltevan.Connect());
            if (peltevan.GetConfigString() != DefaultPeltevanConfigs.TELDEMEX30001DefaultConfig)
            {
                Assert.True(peltevan.SetConfig(DefaultPeltevanConfigs.TELDEMEX30001DefaultConfig));
            }
            return peltevan;
        }

        [Fact]
        public void DiscoveryListsTheBoardAsTCAndRefusesAnUnlistedPort()
        {
            List<PeltevanPort> ports = PeltevanSerialService.GetPeltevanPorts();

            // With PELTEVAN_MODEL unset the board program answers as 30001, and discovery must
            // list its port with the TC channel type.
            Assert.Contains(new PeltevanPort(Port, PeltevanChanType.TC), ports);
            // A path that discovery does not list is refused when the object is built.
            Assert.Throws<ArgumentException>(() => new Peltevan("/dev/ttyNOBOARD"));
        }

        [Fact]
        public void ConnectReadsTheDeviceInfoAndDisconnectClearsIt()
        {
            var peltevan = new Peltevan(Port);

            PeltevanDeviceInfo? info = peltevan.Connect();

            Assert.NotNull(info);
            Assert.True(peltevan.IsConnected());
            Assert.Equal(TELDEMEXModelID.MODID_TELDEMEX30001, info.ModId);
            // The board program sends 206 and 102, which Connect reports as 2.06 and 1.02.
            Assert.Equal(2.06, info.FirmwareVersion);
            Assert.Equal(1.02, info.ProtocolVersion);
            Assert.Equal("TELDEMEX-30001", info.ModelName);
            Assert.Equal("Bench board", info.UserDefinedName);

            peltevan.Disconnect();
            Assert.False(peltevan.IsConnected());
            // After Disconnect the device info is cleared too, not just the link.
            Assert.Null(peltevan.GetDeviceInfo());
        }

        [Fact]
        public void ReadConfigGivesTheBoardsConfig()
        {
            var peltevan = ConnectWithDefaultConfig();

            Assert.Equal(DefaultPeltevanConfigs.TELDEMEX30001DefaultConfig, peltevan.GetConfigString());
            ParsedConfigResult? parsed = peltevan.GetParsedConfig();
            Assert.NotNull(parsed);
            Assert.True(parsed.VBattEnabled);
            Assert.Equal(10, parsed.Configs.Count);
            // Fifteen ids: VBATT, six analog, and two for each of the four TC channels.
            Assert.Equal([0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14], peltevan.GetActiveSignals());
            peltevan.Disconnect();
        }

        [Fact]
        public void WriteConfigIsReadBack()
        {
            var peltevan = ConnectWithDefaultConfig();
            var channels = new List<IChannelConfig>();
            for (int i = 0; i < 6; i++)
            {
                channels.Add(new AnalogConfig(500, i != 2));
            }
            for (int i = 0; i < 4; i++)
            {
                channels.Add(new TCConfig(TCType.J, FilterFrequency.NOTCH_50HZ, SampleAverage.AVERAGE_4, ConversionMode.SING, 500));
            }
            for (int i = 0; i < 4; i++)
            {
                channels.Add(new RTDConfig(RTDType.PT1000, RTDWireType.FOUR, 500));
            }
            var config = new PeltevanConfig(channels);

            Assert.True(peltevan.SetConfig(config, false));

            Assert.Equal(config.GetConfigString(false), peltevan.GetConfigString());
            peltevan.Disconnect();
            // A new Peltevan on a fresh connection reads the written config, so the board holds
            // it, not the first object.
            var again = new Peltevan(Port);
            again.Connect();
            Assert.Equal(config.GetConfigString(false), again.GetConfigString());
            // Analog channel 2 is disabled, so id 3 is missing. The RTD shield in the first slot
            // takes ids 23 to 30, where a TC shield would take 15 to 22.
            Assert.Equal([1, 2, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 23, 24, 25, 26, 27, 28, 29, 30], again.GetActiveSignals());
            // Puts the default back for the tests that follow.
            Assert.True(again.SetConfig(DefaultPeltevanConfigs.TELDEMEX30001DefaultConfig));
            again.Disconnect();
        }

        [Fact]
        public void MalformedConfigIsRefusedAndTheBoardKeepsItsConfig()
        {
            var peltevan = ConnectWithDefaultConfig();
            int received = 0;
            peltevan.OnNewData += (o, e) => Interlocked.Increment(ref received);

            // SetConfig returns false for text that does not parse, and the board's config stays
            // the default.
            Assert.False(peltevan.SetConfig("SRATE:100,TYPE:XX\n"));

            Assert.Equal(DefaultPeltevanConfigs.TELDEMEX30001DefaultConfig, peltevan.GetConfigString());
            peltevan.StartLogging();
            Thread.Sleep(2000);
            Assert.True(received > 0);
            // Refused while logging, it leaves no config cached; signals still come on that link.
            Assert.False(peltevan.SetConfig("SRATE:100,TYPE:XX\n"));
            int beforeRefusal = received;
            Thread.Sleep(3000);
            peltevan.StopLogging();
            Assert.True(peltevan.IsConnected());
            Assert.True(received > beforeRefusal);
            peltevan.Disconnect();
        }

        [Fact]
        public void LoggingRaisesDecodedSignalsAndSavesThemToCSV()
        {
            var peltevan = ConnectWithDefaultConfig();
            var received = new List<PeltevanData>();
            peltevan.OnNewData += (o, e) => { lock (received) { received.Add(e.Data); } };

            peltevan.StartLogging();
            Thread.Sleep(3500);
            List<PeltevanData> log = peltevan.StopLogging();

            Assert.NotEmpty(log);
            lock (received)
            {
                // The log returned by StopLogging and the raised events hold the same number of
                // readings.
                Assert.Equal(log.Count, received.Count);
            }
            var indices = log.SelectMany(d => d.Signals).Where(s => s.ValueValid).Select(s => s.TELDEMEXSignalDefIndex).Distinct().Order();
            // With the default config, all 15 signals give a valid value at some point during the
            // 3.5 s of logging.
            Assert.Equal(Enumerable.Range(0, 15), indices);

            string file = Path.GetTempFileName();
            Assert.True(peltevan.SaveLogToFile(file));
            string[] lines = File.ReadAllLines(file);
            // The header names the 15 signals in id order after the timestamp, so each data row
            // has 16 fields.
            Assert.Equal([".HEAD", "MODID=MODID_TELDEMEX30001", ".DATA", "timestamp;vbatt;an0;an1;an2;an3;an4;an5;tc0;cj0;tc1;cj1;tc2;cj2;tc3;cj3"], lines.Take(4));
            Assert.True(lines.Length > 5);
            Assert.All(lines.Skip(4), row => Assert.Equal(16, row.Split(';').Length));
            File.Delete(file);
            peltevan.Disconnect();
        }

        [Fact]
        public void LosingThePortWhileLoggingIsReportedAndDisconnects()
        {
            // A second board on a link of this test's own, listed as ttyACM1, whose cable is pulled.
            string dir = Directory.CreateTempSubdirectory().FullName;
            using Process link = Process.Start("socat", $"pty,raw,echo=0,link={dir}/far pty,raw,echo=0,link={dir}/near")!;
            // Waits until socat has made both ends of the pseudo-terminal pair.
            SpinWait.SpinUntil(() => File.Exists($"{dir}/near") && File.Exists($"{dir}/far"), 5000);
            using Process board = Process.Start(new ProcessStartInfo("dotnet", $"{typeof(PeltevanDevice.Program).Assembly.Location} {dir}/far") { RedirectStandardOutput = true })!;
            Directory.CreateDirectory("/sys/class/tty/ttyACM1/device/tty");
            // Points /dev/ttyACM1 at the pty device that the near link resolves to, so the port
            // opens under that name.
            File.CreateSymbolicLink("/dev/ttyACM1", new FileInfo($"{dir}/near").ResolveLinkTarget(true)!.FullName);
            try
            {
                // The board program prints its ready line only after opening its port, so Connect
                // waits for that line to find the board answering.
                Assert.Contains("ready", board.StandardOutput.ReadLine());
                var peltevan = new Peltevan("/dev/ttyACM1");
                Assert.NotNull(peltevan.Connect());
                PeltevanDisconnectArgs? lost = null;
                peltevan.OnUnexpectedDC += (o, e) => lost = e;
                peltevan.StartLogging();

                // Killing socat closes both ends of the pair, which acts as the pulled cable.
                link.Kill();

                // The loss is reported through OnUnexpectedDC with the device info the board gave.
                // The object ends up disconnected and no longer logging.
                Assert.True(SpinWait.SpinUntil(() => lost != null && !peltevan.IsConnected(), 5000));
                Assert.Equal(TELDEMEXModelID.MODID_TELDEMEX30001, lost!.DevInfo.ModId);
                Assert.False(peltevan.Logging);
            }
            finally
            {
                // Removes the /dev link and the sysfs directory so later discovery no longer finds
                // ttyACM1.
                board.Kill();
                File.Delete("/dev/ttyACM1");
                Directory.Delete("/sys/class/tty/ttyACM1", true);
            }
        }

        [Fact]
        public void TouchResetGivesAPortAndFlashingFailsWithoutBossac()
        {
            // The touch reset returns the name of a port to use afterwards; it must not be empty.
            Assert.False(string.IsNullOrEmpty(PeltevanSerialService.PerformArduinoTouchReset(Port)));
            // Without bossac, WriteFirmware returns false instead of throwing.
            Assert.False(PeltevanFlasher.WriteFirmware(PeltevanChanType.TC, Port));
        }
    }
}
