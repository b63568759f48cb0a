/*
 * Analog channel configuration that adds AnalogEnabled; the isNone argument becomes the base
 * IsEnabled flag.
 */
using PeltevanLib;

namespace IxneNia.Models
{
    public class AnalogUserConfig : SignalUserConfig
    {
        public AnalogUserConfig(string name, bool anEnabled, bool isNone) : base(name, PeltevanChanType.AN, isNone)
        {
            AnalogEnabled = anEnabled;
        }

        public bool AnalogEnabled { get; set; }
    }
}
