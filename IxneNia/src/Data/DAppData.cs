/*
 * Keeps at most one shared Peltevan serial connection in a static field and hands it out. SetPort
 * disconnects and drops any previous connection before creating a new one. GetPeltevanWithDialog
 * opens the serial config dialog when no connection exists or connecting fails, and afterwards
 * returns whatever the field then holds.
 */
using PeltevanLib;
using PeltevanLib.PeltevanSerial;
using IxneNia.Models;
using System.Windows;
using IxneNia.Views;

namespace IxneNia.Data
{
    /// <summary>
    /// Holds at most one Peltevan for the whole app.
    /// </summary>
    static class DAppData
    {
        /// <summary>
        /// Null until SetPort runs, and null again after ReleaseSerialService.
        /// </summary>
        private static Peltevan _peltevan;

        public static void ReleaseSerialService()
        {
            if (_peltevan != null)
            {
                _peltevan.Disconnect();
                _peltevan = null;
            }
        }

        public static Peltevan SetPort(string portName)
        {
            ReleaseSerialService();
            _peltevan = new Peltevan(portName);

            return _peltevan;
        }

        public static Peltevan GetPeltevan(bool connect = false)
        {
            if (connect && _peltevan != null)
            {
                _peltevan.Connect();
            }

            return _peltevan;
        }

        public static Peltevan GetPeltevanWithDialog(bool connect = false)
        {

            // A null result from Connect is treated as failure; this check connects even when
            // connect is false.
            if (_peltevan == null || _peltevan.Connect() == null)
            { 
                SerialConfigDialog serialDialog = new SerialConfigDialog();
                serialDialog.ShowDialog();
            }

            // On a second failed connect the connection is released and null is returned, so
            // callers must handle null.
            if (connect && _peltevan != null && _peltevan.Connect() == null)
            {
                ReleaseSerialService();

                return null;
            }

            return _peltevan;
        }
    }
}
