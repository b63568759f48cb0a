/*
 * Abstract base for per-channel settings: name, channel type and enabled flag.
 */
using PeltevanLib;

namespace IxneNia.Models
{
    public abstract class SignalUserConfig
    {
        /// <summary>
        /// The "N/A" initializer is always overwritten by the only constructor.
        /// </summary>
        public string SignalName { get; set; } = "N/A";
        public PeltevanChanType ChannelType;
        public bool IsEnabled { get; set; }

        public SignalUserConfig(string name, PeltevanChanType chanType, bool enabled)
        {
            SignalName = name;
            ChannelType = chanType;
            IsEnabled = enabled;
        }
    }
}
