/*
 * Static helpers that show modal WPF message boxes: an error box when no serial ports are
 * available, and an information box that shows whatever debug text it is given.
 */
using IxneNia.ViewModels;
using System.Windows;

namespace IxneNia.Utilities
{
    public static class PeltevanDialogs
    {
        public static void ShowNoCOMPortDialog()
        {
            MessageBox.Show("No COM ports available. Features like live monitoring, and live configuration will be unavailable.", "Serial Port Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowDebugDialog(string debugMsg)
        {
            MessageBox.Show(debugMsg, "RCC Debug", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
