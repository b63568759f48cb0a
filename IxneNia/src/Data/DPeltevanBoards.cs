using IxneNia.Models;
using PeltevanLib;
using TELDEMEX_Common;

namespace IxneNia.Data
{
    static class DPeltevanBoards
    {
        /// <summary>
        /// Both controllers have 4 channels; their model IDs are the ones GetPeltevanBoardType
        /// accepts.
        /// </summary>
        public static List<PeltevanBoardView> PeltevanControllers = new List<PeltevanBoardView>()
        {
            new PeltevanBoardView("TELDEMEX-30001", 4, PeltevanBoardType.PELTEVAN_CONTROLLER, PeltevanChanType.TC, TELDEMEXModelID.MODID_TELDEMEX30001),
            new PeltevanBoardView("TELDEMEX-30002", 4, PeltevanBoardType.PELTEVAN_CONTROLLER, PeltevanChanType.RTD, TELDEMEXModelID.MODID_TELDEMEX30002)
        };

        /// <summary>
        /// The "None" entry has 0 channels and type PELTEVAN_NONE, so choosing no shield adds no
        /// channels. All shields share TELDEMEXModelID.MODID_NONE.
        /// </summary>
        public static List<PeltevanBoardView> PeltevanShields = new List<PeltevanBoardView>()
        {
            new PeltevanBoardView("None", 0, PeltevanBoardType.PELTEVAN_NONE, PeltevanChanType.NONE, TELDEMEXModelID.MODID_NONE),
            new PeltevanBoardView("TELDEMEX-30012", 4, PeltevanBoardType.PELTEVAN_SHIELD, PeltevanChanType.TC, TELDEMEXModelID.MODID_NONE),
            new PeltevanBoardView("TELDEMEX-30203", 4, PeltevanBoardType.PELTEVAN_SHIELD, PeltevanChanType.RTD, TELDEMEXModelID.MODID_NONE)
        };
    }
}
