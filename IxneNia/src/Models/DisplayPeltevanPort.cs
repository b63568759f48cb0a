/*
 * Pairs a serial port with its display label, as GetPorts builds for TC and RTD ports.
 */
using PeltevanLib.PeltevanSerial;

namespace IxneNia.Models
{
    public class DisplayPeltevanPort
    {
        public DisplayPeltevanPort(string display, PeltevanPort port)
        {
            DisplayName = display;
            Port = port;
        }

        public string DisplayName { get; set; }
        public PeltevanPort Port { get; set; }
    }
}
