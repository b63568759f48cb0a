using System.IO.Ports;
using TELDEMEX_Common;
using PeltevanLib.PeltevanMessages;

namespace PeltevanLib.PeltevanSerial
{
    //Helper struct for the identifier used to recognize an Peltevan in the serial port descriptor name
    public struct PeltevanPort
    {
        public PeltevanPort(string name, PeltevanChanType thermType)
        {
            this.PortName = name;
            this.ThermalType = thermType;
        }

        public string PortName { get; set; }
        public PeltevanChanType ThermalType { get; set; }
    }
}
