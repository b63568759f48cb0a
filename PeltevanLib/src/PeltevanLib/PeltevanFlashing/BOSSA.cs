/*
 * Flashes firmware to a board by running an external flashing executable. WriteFirmware picks the
 * firmware image, gets a port from a touch reset and builds a BOSSAArgs command line. BOSSAWriter
 * then checks the port and file, runs the executable with elevation and waits for it to finish.
 */
using PeltevanLib.Constants;
using PeltevanLib.PeltevanSerial;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;

namespace PeltevanLib.PeltevanFlashing
{
    internal class BOSSAArgs
    {
        public string Filename;
        public string Port;
        public uint Offset;
        public bool USBPort;
        public bool Erase;
        public bool Write;
        public bool Reset;
        public bool Verify;

        public BOSSAArgs(string filename, string port, uint offset, bool usbPort, bool erase, bool write, bool reset, bool verify)
        {
            Filename = filename;
            Port = port;
            Offset = offset;
            USBPort = usbPort;
            Erase = erase;
            Write = write;
            Reset = reset;
            Verify = verify;
        }

        /// <summary>
        /// Builds the flags in a fixed order with the quoted file path last, and an offset of 0
        /// omits --offset. With WriteFirmware's settings on port COM5 it gives --port=COM5
        /// --usb-port=1 --erase --write --reset --offset=8192, followed by the quoted path.
        /// </summary>
        public string GetArgsString()
        {
            string strRes = "";

            strRes += $"--port={Port} ";
            strRes += $"--usb-port={(USBPort ? "1" : "0")} ";

            if (Erase)
                strRes += $"--erase ";
            if (Write)
                strRes += $"--write ";
            if (Reset)
                strRes += "--reset ";
            if (Offset > 0)
                strRes += $"--offset={Offset} ";

            strRes += $"\"{Filename}\"";

            return strRes;
        }

    }

    internal class BOSSAWriter
    {
        /// <summary>
        /// Throws FileNotFoundException at construction when the executable is missing, so
        /// FlashSync can rely on the path.
        /// </summary>
        public BOSSAWriter(string bossacPath)
        {
            _bossacPath = bossacPath;
            if (!File.Exists(_bossacPath))
                throw new FileNotFoundException($"{_bossacPath} BOSSA executable path not found.");

        }

        /// <summary>
        /// Blocks the calling thread until the process exits and returns true only for exit code 0.
        /// The port must appear in SerialPort.GetPortNames, and when writing, the firmware file
        /// must exist. Either failure throws instead of returning false.
        /// </summary>
        public bool FlashSync(BOSSAArgs args)
        {
            if (!SerialPort.GetPortNames().Contains(args.Port))
            {
                throw new InvalidOperationException($"Port {args.Port} not available");
            }

            if (args.Write)
            {
                if (string.IsNullOrEmpty(args.Filename) || !File.Exists(args.Filename))
                {
                    throw new FileNotFoundException($"{args.Filename} Firmware file could not be found");
                }
            }

            bool fSuccess = false;

            // UseShellExecute must be true for the runas verb, which asks Windows to start the
            // process with elevated rights.
            var cmd_start_info = new ProcessStartInfo
            {
                CreateNoWindow = false,
                UseShellExecute = true,
                Verb = "runas",
                WindowStyle = ProcessWindowStyle.Hidden,
                FileName = _bossacPath,
                Arguments = args.GetArgsString()
            };

            using (Process process = Process.Start(cmd_start_info))
            {
                if (process == null)
                {
                    throw new ArgumentNullException("bossac process must not be null");
                }
                process.WaitForExit();
                if (process.ExitCode == 0)
                    fSuccess = true;
            }

            return fSuccess;
        }

        string _bossacPath { get; set; }
    }

    public class PeltevanFlasher
    {
        /// <summary>
        /// Returns false only when the writer can't be created or the touch reset throws. Any other
        /// failure throws out of this method: a chanType other than TC or RTD with no firmware
        /// given, an unavailable port, or a missing file.
        /// </summary>
        public static bool WriteFirmware(PeltevanChanType chanType, string portName,  string firmware = null)
        {
            BOSSAWriter writer;
            try
            {
                writer = new BOSSAWriter(PeltevanFlasherConfig.BossacPath);
            }
            catch(Exception)
            {
                Debug.WriteLine("Error could not instantiate BOSSA Writer");
                return false;
            }

            // Port starts empty and is filled from the touch reset below, so flashing uses the
            // port name that call returns rather than portName.
            var args = new BOSSAArgs(firmware ?? GetFirmwarePath(chanType), "",  8192, true, true, true, true, false);
            try
            {
                args.Port = PeltevanSerialService.PerformArduinoTouchReset(portName);
            }
            catch (Exception)
            {
                Debug.WriteLine("Error performing touch reset on board.");
                return false;
            }

            return writer.FlashSync(args);
        }

        static string GetFirmwarePath(PeltevanChanType chanType)
        {
            switch (chanType)
            {
                case PeltevanChanType.TC:
                    return PeltevanFlasherConfig.PeltevanTCHexPath;
                case PeltevanChanType.RTD:
                    return PeltevanFlasherConfig.PeltevanRTDHexPath;
                default:
                    throw new ArgumentException("Thermal channel can be only TC or RTD for flashing firmware");
            }
        }

    }
}
