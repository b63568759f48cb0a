/*
 * Builds fixed install paths once, when the class is first used. The flashing executable sits
 * under the Program Files (x86) folder. The TC and RTD firmware images sit in one folder under the
 * Program Files folder.
 */
using System;
using System.IO;

namespace PeltevanLib.Constants
{
    public static class PeltevanFlasherConfig
    {
        public static readonly string BossacPath = Path.Combine
                (Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "BOSSA", "bossac.exe");

        public static readonly string HexPathPrefix = Path.Combine
                (Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "SolsaVan");

        public static readonly string PeltevanTCHexPath = Path.Combine(HexPathPrefix, "PeltevanTC.bin");

        public static readonly string PeltevanRTDHexPath = Path.Combine(HexPathPrefix, "PeltevanRTD.bin");
    }

}
