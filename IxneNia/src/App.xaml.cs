using IxneNia.Data;
using IxneNia.Services;
using System.Windows;
using System.Windows.Threading;

namespace IxneNia
{
    /// <summary>
    /// The program's start. It opens MainWindow; an unhandled error is written to the error log,
    /// shown to the user, and the program shuts down.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            AppDomain.CurrentDomain.UnhandledException += (o, args) => LogError(args.ExceptionObject.ToString() ?? "");
            new MainWindow().Show();
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            LogError(e.Exception.ToString());
            MessageBox.Show($"Peltevan Hub ran into an error and will close. Details are in {PeltevanErrorHandling.logPath}\n\n{e.Exception.Message}", "Peltevan Hub", MessageBoxButton.OK, MessageBoxImage.Error);
            e.Handled = true;
            Shutdown(1);
        }

        /// <summary>
        /// The entry carries the firmware and protocol version of the connected board, else "N/A".
        /// </summary>
        private static void LogError(string err)
        {
            var info = DAppData.GetPeltevan(false)?.GetDeviceInfo();
            PeltevanErrorHandling.AddErrorEntry(info?.FirmwareVersion.ToString() ?? "N/A", info?.ProtocolVersion.ToString() ?? "N/A", err);
        }
    }
}
