/*
 * View model for a firmware flash dialog, holding the port list, the two board names and the
 * current selections. Choosing a port sets the board from that port's thermal type: a thermocouple
 * or RTD port fixes the board and turns the board choice off, while a port with no type turns the
 * choice back on. The flash command passes the selected port's name to FlashFirmware.
 * FlashFirmware opens that port through the shared app data, puts the device into flash mode,
 * writes the image for the selected board and reports the result in a message box.
 */
using IxneNia.Constants;
using IxneNia.Data;
using IxneNia.Models;
using IxneNia.Utilities;
using PeltevanLib;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using static IxneNia.Constants.FlashDialog;

namespace IxneNia.ViewModels
{
    internal class FlashDialogVM : ViewModelBase
    {
        private List<DisplayPeltevanPort> availablePorts;
        public List<DisplayPeltevanPort> AvailablePorts
        {
            get { return availablePorts; }
            set
            {
                availablePorts = value;
                NotifyPropertyChanged(nameof(AvailablePorts));
            }
        }

        private List<string> availableBoards;
        public List<string> AvailableBoards
        {
            get { return availableBoards; }
            set
            {
                availableBoards = value;
                NotifyPropertyChanged(nameof(AvailableBoards));
            }
        }

        private DisplayPeltevanPort selectedPort;
        public DisplayPeltevanPort SelectedPort
        {
            get { return selectedPort; }
            set
            {
                selectedPort = value;
                // The board is updated before SelectedPort is announced, so the bound board and
                // enabled state already match the new port. value must not be null, because
                // UpdateFirmwareFromBoard reads its Port at once.
                UpdateFirmwareFromBoard();
                NotifyPropertyChanged(nameof(SelectedPort));
            }
        }

        private string? selectedBoard;
        public string? SelectedBoard
        {
            get { return selectedBoard; }
            set
            {
                selectedBoard = value;
                NotifyPropertyChanged(nameof(SelectedBoard));
            }
        }

        private bool firmwareEnabled;

        public bool FirmwareEnabled
        {
            get { return firmwareEnabled; }
            set
            {
                firmwareEnabled = value;
                NotifyPropertyChanged(nameof(FirmwareEnabled));
            }
        }

        /// <summary>
        /// A TC port forces the 30001 board and an RTD port forces the 30002 board, and both lock
        /// the choice. NONE only unlocks the choice and keeps whichever board was already selected.
        /// Any other type leaves both the board and the lock unchanged.
        /// </summary>
        private void UpdateFirmwareFromBoard()
        {
            if (SelectedPort.Port.ThermalType == PeltevanChanType.NONE)
            {
                FirmwareEnabled = true;
            }
            else if (SelectedPort.Port.ThermalType == PeltevanChanType.TC)
            {
                SelectedBoard = TELDEMEX30001Board;
                FirmwareEnabled = false;
            }
            else if (SelectedPort.Port.ThermalType == PeltevanChanType.RTD)
            {
                SelectedBoard = TELDEMEX30002Board;
                FirmwareEnabled = false;
            }
        }

        /// <summary>
        /// A null device from SetPort skips FlashConnect and the write, and falls through to the
        /// failure message.
        /// </summary>
        private void FlashFirmware(string port)
        {
            var peltevan = DAppData.SetPort(port);
            peltevan?.FlashConnect();
            // The firmware image is picked from SelectedBoard, which follows the selected port's
            // thermal type when that is known and is the user's pick otherwise.
            if (peltevan is not null && peltevan.FlashFirmwareSync(selectedBoard == TELDEMEX30001Board ? PeltevanChanType.TC : PeltevanChanType.RTD))
            {
                // Shown only when the device exists and FlashFirmwareSync returned true. Any board
                // name other than the 30001 one, the 30002 name included, writes the RTD image.
                MessageBox.Show("Successfully wrote firmware to Peltevan device", "Peltevan Flash", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show("Failed to write firmware to Peltevan device", "Peltevan Flash", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        public RelayCommand FlashFirmwareCommand { get; set; }

        /// <summary>
        /// The fields are set directly here, so the setters' notifications and board updates do not
        /// run during construction.
        /// </summary>
        public FlashDialogVM()
        {
            firmwareEnabled = true;
            availableBoards = [ TELDEMEX30001Board, TELDEMEX30002Board ];
            selectedBoard = TELDEMEX30002Board;
            // Placeholder port with an empty name and type NONE. SelectedPort is therefore never
            // null, and the flash command does nothing until a real port is chosen.
            selectedPort = new DisplayPeltevanPort("", new PeltevanLib.PeltevanSerial.PeltevanPort("", PeltevanChanType.NONE));
            availablePorts = [];
            var ports = PeltevanViewConfigUtils.GetPorts();
            if (ports.Count > 0)
            {
                // The first port is written to the field, which bypasses the setter. The explicit
                // UpdateFirmwareFromBoard below brings the board and lock in line with it.
                selectedPort = ports.First();
                availablePorts = ports.ToList();
                UpdateFirmwareFromBoard();
            }

            FlashFirmwareCommand = new(o =>
            {
                // An empty name means the placeholder or an unnamed port. The command then does
                // nothing, with no message.
                if (!string.IsNullOrEmpty(selectedPort.Port.PortName))
                {
                    FlashFirmware(selectedPort.Port.PortName);
                }
            });
            
        }
    }
}
