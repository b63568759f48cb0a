/*
 * Appends one line per error to a text file in the user's local application data folder. Each line
 * carries a UTC timestamp, the app version, the given firmware and protocol versions and the error
 * text.
 */
using IxneNia.Data;
using System.Globalization;
using System.IO;

namespace IxneNia.Services
{
    public class PeltevanErrorHandling
    {
        /// <summary>
        /// Logs go under the per-user local application data folder, in SolsaVan\Logs.
        /// </summary>
        public static readonly string logDir = Path.Join( Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolsaVan", "Logs");
        public static readonly string logPath = Path.Join(logDir, "errlog.txt");

        public static void AddErrorEntry(string fVersion, string pVersion, string err )
        {
            string timestamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            string newErrSesh = $"[{timestamp}] IXNENIA ERROR: AppVersion[{DStrings.Version}] FirmwareVersion[{fVersion}] ProtocolVersion[{pVersion}] Exception[{err}]\n";

            // The folder is created on first use because File.AppendAllText creates a missing file
            // but not missing directories.
            if(!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }

            File.AppendAllText(logPath, newErrSesh);
        }
    }
}
