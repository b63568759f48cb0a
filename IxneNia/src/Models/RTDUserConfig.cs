/*
 * RTD channel configuration that holds the sensor type and wire type, with the channel type fixed
 * to RTD. It is built either from explicit values or by copying the type and wire type out of a
 * library RTDConfig.
 */
using PeltevanLib;
using PeltevanLib.PeltevanConfigure;

namespace IxneNia.Models
{
    public class RTDUserConfig : SignalUserConfig
    {
        public RTDType RTDType { get; set; }
        public RTDWireType RTDWireType { get; set; }

        public RTDUserConfig(string name, RTDType rTDType, RTDWireType rTDWireType, bool enabled) : base(name, PeltevanChanType.RTD, enabled)
        {
            RTDType = rTDType;
            RTDWireType = rTDWireType;
        }

        public RTDUserConfig(string name, RTDConfig rtdCfg, bool enabled) : base(name, PeltevanChanType.RTD, enabled)
        {
            RTDType = rtdCfg.RTDType;
            RTDWireType = rtdCfg.WireType;
        }
    }
}
