/*
 * View model for the serial port picker. It lists the available ports and preselects the first. On
 * submit it asks the shared app data to open the chosen port, then checks that a device answers
 * there. An exception while opening, or no device answering afterwards, is reported in a message
 * box; when no device answers, the serial service is also released.
 */
using IxneNia.Data;
using IxneNia.Models;
using IxneNia.Utilities;
using PeltevanLib.PeltevanSerial;

using System;
using System.Collections.Generic;
using System.Windows;

namespace IxneNia.ViewModels
{
    public class SerialConfigVM : WindowViewModelBase
    {
        public List<DisplayPeltevanPort> Ports { get; set; }

        public RelayCommand SubmitPortCommand { get; set; }

        private DisplayPeltevanPort selectedPort;
        public DisplayPeltevanPort SelectedPort
        { 
            get { return selectedPort;  }
            set
            {
                selectedPort = value;
                NotifyPropertyChanged(nameof(SelectedPort));
            }
        }

        public SerialConfigVM()
        {
            Ports = PeltevanViewConfigUtils.GetPorts();
            if (Ports.Count > 0)
            {
                // With no ports, selectedPort stays null. The null-conditional in SubmitPort then
                // makes submit do nothing.
                selectedPort = Ports[0];
            }
            SubmitPortCommand = new(SubmitPort);
        }

        private void SubmitPort(object o)
        {
            if (string.IsNullOrEmpty(selectedPort?.Port.PortName)) { return; }
            try
            {
                DAppData.SetPort(selectedPort.Port.PortName);
            }
            catch (Exception ex) 
            {
                MessageBox.Show($"Failed to connect to serial port. Details: \n{ex.Message}", "Peltevan Hub", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // A null device after a successful open is reported as the board not answering its ID
            // request.
            var peltevan = DAppData.GetPeltevan(false);
            if (peltevan is null)
            {
                MessageBox.Show("Device did not respond to ID request. Is this a Peltevan board? Re-check connections and board software", "Peltevan Hub", MessageBoxButton.OK, MessageBoxImage.Error);
                DAppData.ReleaseSerialService();
            }
        }
    }
}
