using TELDEMEX_Common;
using PeltevanLib;
using PeltevanLib.PeltevanConfigure;
using System;

namespace IxneNia.Models
{
    public enum PeltevanBoardType
    {
        PELTEVAN_CONTROLLER,
        PELTEVAN_SHIELD,
        PELTEVAN_NONE
    }

    /// <summary>
    /// Static description of a board model. Shields use TELDEMEXModelID.MODID_NONE, so ModelID tells
    /// controllers apart but not shields.
    /// </summary>
    public class PeltevanBoardView
    {
        public PeltevanBoardView(string name, int numChannels, PeltevanBoardType type, PeltevanChanType thermalType, TELDEMEXModelID modId) 
        {
            Name = name;
            NumChannels = numChannels;
            Type = type;
            ThermalType = thermalType;
            ModelID = modId;
        }

        public string Name { get; set; }
        public int NumChannels { get; set; }
        public PeltevanBoardType Type { get; set; }
        public PeltevanChanType ThermalType { get; set; }
        public TELDEMEXModelID ModelID { get; set; }
    }
}
