/*
 * View model for the main monitoring window. StartMonitoring gets the device from the shared app
 * data, checks that it answers, subscribes to its new-data and unexpected-disconnect events and
 * starts logging. Each data message then updates a per-signal value table, converted to the plot's
 * temperature unit, and pushes raw points to the plot view. StopMonitoring removes the handlers
 * and clears the table, and the _monitoring flag turns repeated start or stop calls into no-ops.
 * Saved logs go through AnalyzeCSVFile, which parses a .HEAD / MODID / .DATA layout into
 * per-signal columns for the plot's analysis mode. _plotView has to be set from outside before
 * monitoring or loading a file.
 */
using IxneNia.Data;
using IxneNia.Models;
using IxneNia.Plotting;
using IxneNia.Utilities;
using IxneNia.Views;
using PeltevanLib;
using PeltevanLib.PeltevanLogging;
using TELDEMEX_Common;
using System;
using System.Windows;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;

namespace IxneNia.ViewModels
{
    public class MonitorVM : ViewModelBase
    {
        private string statusLineText;

        public string StatusLineText
        {
            get { return statusLineText; }
            set
            {
                statusLineText = value; 
                NotifyPropertyChanged(nameof(StatusLineText));
            }
        }

        private string statusLineBoardInfo;
        public string StatusLineBoardInfo
        {
            get { return statusLineBoardInfo; }
            set
            {
                statusLineBoardInfo = value;
                NotifyPropertyChanged(nameof(StatusLineBoardInfo));
            }
        }

        /// <summary>
        /// Counts valid signal values, not messages: a message carrying four valid signals adds
        /// four.
        /// </summary>
        private int _numLogged { get; set; }
        private bool _monitoring { get; set; }

        private void UpdateBoardInfo(double firmwareVersion, double protoVersion)
        {
            // Firmware is formatted with one decimal, so 2 shows as "2.0"; the protocol version
            // uses the default number format.
            StatusLineBoardInfo = $"Firmware Version: {firmwareVersion:0.0} : Protocol Version: {protoVersion}";
        }

        private void UpdateBoardInfo()
        {
            // Used when monitoring stops, so the status line stops showing the version of the
            // board that was last connected.
            StatusLineBoardInfo = "Firmware Version: DISCONNECTED : Protocol Version: DISCONNECTED";
        }

        /// <summary>
        /// Builds a new list on each call by walking indices 0 up to the 30001 signal table's
        /// count. The list therefore follows signal-definition order and skips gaps. Stored keys at
        /// or beyond that count never appear, whatever the connected model is.
        /// </summary>
        private List<SignalValue> GetSortedSignalValues()
        {
            List<SignalValue> retList = [];
            for (int i = 0; i < TELDEMEXCommonSignalDefinitions.TELDEMEX30001SignalTable.Count; i++)
            {
                SignalValue? val;
                _signalValues.TryGetValue(i, out val);
                if (val is not null)
                {
                    retList.Add(val);
                }
            }
            return retList;
        }

        public List<SignalValue> SignalValues { get { return GetSortedSignalValues(); } }
        /// <summary>
        /// Converts the stored values of the signals defined in Kelvin on that model from
        /// lastUnits to newUnits through Kelvin. Example: 32 F becomes 273.15 K, then 0 C. Volts
        /// and ohms stay as they are.
        /// </summary>
        public void UpdateUnits(TELDEMEXModelID modId, PlotTempUnits lastUnits, PlotTempUnits newUnits)
        {
            // Each stored key is used as an index into the model's definition table, so every key
            // must be a valid index of that table.
            var teldemexDefTable = TELDEMEXCommon.GetDefTableFromModId(modId);
            foreach( var index in _signalValues.Keys)
            {
                if (teldemexDefTable[index].Unit != TELDEMEXUnit.KELVIN) { continue; }
                var currentValF = _signalValues[index].SigVal;
                var k = PeltevanViewConfigUtils.ToKelvin(lastUnits, currentValF);
                switch (newUnits)
                {
                    case PlotTempUnits.F:
                        k = PeltevanViewConfigUtils.KtoF(k);
                        break;
                    case PlotTempUnits.C:
                        k = PeltevanViewConfigUtils.KtoC(k);
                        break;
                    case PlotTempUnits.K:
                        break;
                    default:
                        // Thrown after any earlier keys in the loop have already been converted,
                        // so a bad newUnits can leave the table partly converted.
                        throw new Exception("Invalid Units type");
                }
                // A new SignalValue replaces the old one, keeping its name and fault flag and
                // holding only the converted number.
                _signalValues[index] = new SignalValue(_signalValues[index].Name, k, _signalValues[index].Faulted);
            }
            NotifyPropertyChanged(nameof(SignalValues));
        }

        private bool showValsOnHover;
        public bool ShowValsOnHover
        {
            get { return showValsOnHover; }
            set
            {
                showValsOnHover = value;
                NotifyPropertyChanged(nameof(ShowValsOnHover));
                // Also passed on to the plot when one is attached; with no plot set, only the flag
                // and the binding change.
                _plotView?.SetShowValuesOnHover(showValsOnHover);
            }
        }

        /// <summary>
        /// Assigned from outside after construction. StartMonitoring, HandlePeltevanMessage,
        /// AnalyzeCSVFile and StopMonitoring (when monitoring is active) throw
        /// ArgumentNullException while it is null.
        /// </summary>
        public IPlotView _plotView { get; set; }
        /// <summary>
        /// Keyed by signal-definition index. Values are in the plot's current temperature unit for
        /// Kelvin signals and in native units for all others.
        /// </summary>
        private Dictionary<int, SignalValue> _signalValues;

        private void CleanupApp()
        {
            var peltevan = DAppData.GetPeltevan(false);
            // The prompt appears only while the device is logging; answering No leaves the
            // application running. With no device, or a device that is not logging, the
            // application shuts down at once.
            if (peltevan?.Logging == true)
            {
                var ret = MessageBox.Show("There is still unsaved data. Are you sure you want to exit?", "Peltevan Hub", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (ret == MessageBoxResult.No)
                {
                    return;
                }
            }
            Application.Current.Shutdown();
        }

        private void HandleUnexpectedDisconnect(object sender, PeltevanDisconnectArgs args)
        {
            // _monitoring is checked before StopMonitoring clears it. The plot switches to
            // analysing the collected data only if a session was live, and that call is queued on
            // the application's dispatcher.
            if (_monitoring)
            {
                Application.Current.Dispatcher.BeginInvoke(() => _plotView?.AnalyzeData(args.DevInfo.ModId));
            }

            StopMonitoring();
            // The serial service is released after the handlers are removed, so the next start has
            // to set up the connection again.
            DAppData.ReleaseSerialService();
            MessageBox.Show("Peltevan unexpectadly disconnected", "IxneNia", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        private void HandlePeltevanMessage(object sender, PeltevanNewDataArgs e)
        {
            var peltevan = DAppData.GetPeltevan(false);
            var info = peltevan?.GetDeviceInfo();
            // Messages are dropped when there is no device or it returns no info. The model comes
            // from the live device, not from the message.
            if (info is null)
            {
                return;
            }
            var teldemexDefTable = TELDEMEXCommon.GetDefTableFromModId(info.ModId);

            ArgumentNullException.ThrowIfNull(_plotView);
            var unit = _plotView.GetTempUnits();
            foreach (var signal in e.Data.Signals)
            {
                // Invalid signals are skipped completely: no table entry, no plot point and no
                // count.
                if (signal.ValueValid)
                {
                    var shortName = teldemexDefTable[signal.TELDEMEXSignalDefIndex].ShortName;
                    var longName = teldemexDefTable[signal.TELDEMEXSignalDefIndex].LongName;
                    var val = signal.GetSigVal();
                    var faulted = signal.SigFaulting;
                    var sigVal = new SignalValue(
                        longName
                        , val
                        , faulted);
                    // The plot gets the raw value while the table gets the converted one. For
                    // example, 300 K is plotted as 300, and with C selected the table shows 26.85.
                    var sigData = new PlotSignalData(signal.TELDEMEXSignalDefIndex, val, shortName, faulted);

                    if (teldemexDefTable[signal.TELDEMEXSignalDefIndex].Unit == TELDEMEXUnit.KELVIN)
                    {
                        // Kelvin is the native unit, so K and any other unit fall to the default
                        // case and keep the raw value.
                        switch (unit)
                        {
                            case PlotTempUnits.F:
                                sigVal.SigVal = PeltevanViewConfigUtils.KtoF(val);
                                break;
                            case PlotTempUnits.C:
                                sigVal.SigVal = PeltevanViewConfigUtils.KtoC(val);
                                break;
                            default:
                                break;
                        }
                    }

                    // Inserts the signal the first time it appears, and after that replaces the
                    // entry with the newest value.
                    if (_signalValues.ContainsKey(signal.TELDEMEXSignalDefIndex))
                    {
                        _signalValues[signal.TELDEMEXSignalDefIndex] = sigVal;
                    }
                    else
                    {
                        _signalValues.TryAdd(signal.TELDEMEXSignalDefIndex, sigVal);
                    }
                    _numLogged += 1;
                    // The status text is rewritten for every valid signal, not once per message.
                    StatusLineText = $"Points Logged: {_numLogged}";

                    _plotView.AddData(info.ModId, sigData);
                }
            }

            // Raised once per message after all signals are handled, so the bound list is rebuilt
            // only once.
            NotifyPropertyChanged(nameof(SignalValues));
        }

        public void StartMonitoring()
        {
            if(_monitoring)
            {
                return;
            }

            var peltevan = DAppData.GetPeltevanWithDialog(true);
            var info = peltevan?.GetDeviceInfo();
            // Set before the device check, so a failed connection leaves this text on the status
            // line.
            StatusLineText = "Waiting for device connection...";
            if (info is null || peltevan is null)
            {
                return;
            }
            ArgumentNullException.ThrowIfNull(_plotView, "Plot view must not be null here.");
            if ( _plotView.GetIsLiveLogging() )
            {
                StopMonitoring();
            }

            try
            {
                // The parsed config is not kept here. The call serves as a check that the device
                // answers, and any exception is reported as a timeout and aborts the start before
                // anything is subscribed.
                peltevan.GetParsedConfig();
            } 
            catch (Exception)
            {
                MessageBox.Show("Connection request timed out. Check your connection and configuration again and retry.", "Peltevan Hub", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            UpdateBoardInfo(info.FirmwareVersion, info.ProtocolVersion);

            StatusLineText = "Connected to Peltevan";
            SignalValues.Clear();
            // The flag is set before the handlers go on, so a message that arrives at once is
            // handled as part of a live session.
            _monitoring = true;
            // Handlers are added on every start; StopMonitoring removes both.
            peltevan.OnNewData += this.HandlePeltevanMessage;
            peltevan.OnUnexpectedDC += this.HandleUnexpectedDisconnect;
            peltevan.StartLogging();
            // The count starts from zero for each session.
            _numLogged = 0;
            // The null-conditional never fires here, since the ThrowIfNull above has already
            // ensured a plot view.
            _plotView?.StartPlotting();
        }

        public void StopMonitoring()
        {
            if (!_monitoring)
            {
                return;
            }
            ArgumentNullException.ThrowIfNull(_plotView);
            UpdateBoardInfo();
            var peltevan = DAppData.GetPeltevan(false);
            // With no device, logging is not stopped and no handlers are removed, but the flag,
            // table and status are still reset.
            peltevan?.StopLogging();
            if (peltevan is not null)
            {
                // Assigning null removes every handler on OnNewData, not only this view model's.
                // The disconnect handler is removed singly.
                peltevan.OnNewData = null;
                peltevan.OnUnexpectedDC -= this.HandleUnexpectedDisconnect;
            }
            _signalValues.Clear();
            NotifyPropertyChanged(nameof(SignalValues));
            StatusLineText = "Peltevan Disconnected";

            _monitoring = false;
        }

        /// <summary>
        /// Expected layout: any lines up to one containing ".HEAD", then a "MODID=&lt;model&gt;"
        /// line, then a line that is exactly ".DATA", a header row, and data rows whose first
        /// column is the timestamp. Example: header "timestamp,T1" with T1 matching definition 0
        /// and row "0.5,300" gives bulkData[-1] = [0.5] and bulkData[0] = [300]. Any format error
        /// shows a message and aborts before anything is plotted.
        /// </summary>
        private void AnalyzeCSVFile(string filename = "")
        {
            // The table is cleared before the dialog opens, so cancelling still empties the live
            // value list.
            _signalValues.Clear();
            NotifyPropertyChanged(nameof(SignalValues));

            // Shows the given text, or a generic format message when called with no argument.
            var ShowError = (string? msg = null) =>
            {
                string myMsg = "Invalid log file format";
                if (msg != null)
                {
                    myMsg = msg;
                }
                MessageBox.Show(myMsg, "Peltevan Hub", MessageBoxButton.OK, MessageBoxImage.Error);
            };


            ArgumentNullException.ThrowIfNull(_plotView, "PlotView should not be null here");
            // A filename passed in skips both the dialog and the existence check. Only
            // SaveDataToCSV does this, with the file it has just written.
            if (string.IsNullOrEmpty(filename))
            {
                var dlg = new System.Windows.Forms.OpenFileDialog
                {
                    Filter = "CSV Files (*.csv)|*.csv",
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    Multiselect = false
                };

                var result = dlg.ShowDialog();
                if (result != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                filename = dlg.FileName;
                if (!System.IO.File.Exists(filename))
                {
                    ShowError("Cannot open requested file. Aborting read.");
                    return;
                }
            }
            // The reader is closed by hand on each exit path, and at the end of the method on any
            // other.
            using var fp = new System.IO.StreamReader(filename);

            // scan for the .HEAD word. 
            int delimIndex = -1;
            while (delimIndex == -1)
            {
                var tempLine = fp.ReadLine();
                if (tempLine is null)
                {
                    ShowError();
                    fp.Close();
                    return;
                }
                // ".HEAD" may appear anywhere in a line; every line before it is ignored. A file
                // without it fails at end of file.
                delimIndex = tempLine.IndexOf(".HEAD");
            }
            // The model line has to come right after the .HEAD line.
            var modIdLine = fp.ReadLine();
            if ( modIdLine is null || !modIdLine.Contains("MODID="))
            {
                ShowError();
                fp.Close();
                return;
            }

            // Skips the six characters of "MODID=". The text after it must name a TELDEMEXModelID
            // member exactly.
            string modIdStr = modIdLine.Substring(6);
            TELDEMEXModelID modId;
            try
            {
                // Enum.Parse is case-sensitive and also accepts numeric text or comma-separated
                // member names.
                modId = Enum.Parse<TELDEMEXModelID>(modIdStr);

            }
            catch (Exception)
            {
                ShowError();
                fp.Close();
                return;
            }


            var dataLine = fp.ReadLine();
            // Must match exactly, so trailing spaces or other text make the file invalid.
            if (dataLine is null || dataLine != ".DATA")
            {
                ShowError();
                fp.Close();
                return;
            }

            var headerLine = fp.ReadLine();
            if (headerLine is null)
            {
                ShowError();
                fp.Close();
                return;
            }

            // A semicolon anywhere in the header selects ';' as the delimiter for the whole file;
            // otherwise ',' is used.
            var delimeter = headerLine.Contains(';') ? ";" : ",";
            var headers = headerLine.Split(delimeter).ToList();

            Dictionary<int, int> headerIndexToTELDEMEXIndex = [];
            var teldemexDefTable = TELDEMEXCommon.GetDefTableFromModId(modId);
            // Headers are matched by exact short name, and "timestamp" is skipped. If several
            // definitions share a short name, the one with the highest index wins.
            for (int i = 0; i < headers.Count; i++)
            {
                if (headers[i] == "timestamp")
                {
                    continue;
                }
                for (int j = 0; j < teldemexDefTable.Count; j++)
                {
                    if (teldemexDefTable[j].ShortName == headers[i])
                    {
                        headerIndexToTELDEMEXIndex[i] = j;
                    }
                }
            }

            // Key -1 holds the timestamps; every other key is a signal-definition index with that
            // signal's values in row order.
            Dictionary<int, List<double>> bulkData = [];
            var line = fp.ReadLine();
            while (line != null) { 
                var strSignals = line.Split(delimeter).ToList();
                try
                {
                    // The first column is always read as the timestamp, whatever its header says.
                    // double.Parse follows the current culture's number format, and a single bad
                    // row aborts the whole load.
                    var ts = double.Parse(strSignals[0]);
                    if (!bulkData.TryAdd(-1, [ts]))
                    {
                        bulkData[-1].Add(ts);
                    }
                }
                catch (Exception)
                {
                    ShowError();
                    fp.Close();
                    return;
                }

                // Limited by both the row's and the header's column count. A short row adds no
                // value to the missing columns, so columns can end up with different lengths.
                for (int i = 1; i < strSignals.Count && i < headers.Count; i++)
                {
                    // A column whose header matched no signal is skipped.
                    if (!headerIndexToTELDEMEXIndex.ContainsKey(i))
                    {
                        continue;
                    }
                    double signal;
                    try
                    {
                        signal = double.Parse(strSignals[i]);
                    }
                    catch (Exception)
                    {
                        ShowError();
                        fp.Close();
                        return;

                    }
                    // Starts a column on its first value and appends after that.
                    if (!bulkData.TryAdd(headerIndexToTELDEMEXIndex[i], [signal]))
                    {
                        bulkData[headerIndexToTELDEMEXIndex[i]].Add(signal);
                    }
                }

                line = fp.ReadLine();
            }
            fp.Close();

            StatusLineText = "Analyzing Log File: " + filename;
            // Only the model and the parsed columns reach the plot; the file name is shown in the
            // status line.
            _plotView.AnalyzeData(modId, bulkData);
        }

        private void SaveDataToCSV()
        {
            var peltevan = DAppData.GetPeltevan(false);
            var info = peltevan?.GetDeviceInfo();
            if (peltevan is null || info is null)
            {
                MessageBox.Show("Must connect to Peltevan and log some data first.", "IxneNia", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Saving while logging needs confirmation and stops the session first.
            if (peltevan.Logging)
            {
                var r = MessageBox.Show("Already logging data, stop logging and save data?", "IxneNia", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (r == MessageBoxResult.No)
                {
                    return;
                }
                StopMonitoring();
            }
            var dlg = new System.Windows.Forms.SaveFileDialog
            {
                ExpandedMode = false,
                OverwritePrompt = true,
                Filter = "CSV Files (*.csv)|*.csv",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                FileName = ($"rlog_{PeltevanViewConfigUtils.GetCurrentTimeFilename()}.csv")
            };
            var result = dlg.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                // Cancelling the save still calls the plot's no-argument AnalyzeData, so the plot
                // leaves live mode even though nothing was written.
                _plotView?.AnalyzeData();
                return;
            }

            var filename = dlg.FileName;
            // The device writes its own log to the chosen file. That file is then read back
            // through AnalyzeCSVFile, so the plot shows what was saved.
            peltevan.SaveLogToFile(filename);
            StopMonitoring();
            AnalyzeCSVFile(filename);
        }

        private void ShowSerialConfig()
        {
            // Ignored while monitoring, so the port cannot be changed under a live session.
            if (_monitoring)
            {
                return;
            }
            var peltevan = DAppData.GetPeltevanWithDialog(false);
            if (peltevan is not null)
            {
                // A device returned by the dialog starts monitoring at once.
                StartMonitoring();
            }
            else
            {
                StopMonitoring();
            }
        }
        public RelayCommand Configure { get; set; }
        public RelayCommand ShowSerialConfigCommand { get; set; }
        public RelayCommand ShowFlashDialog { get; set; }
        public RelayCommand ShowAboutDialog { get; set; }

        #region Events
        public RelayCommand DebugCommand { get; set; }
        public RelayCommand RTDWireDiagramCommand { get; set; }
        public RelayCommand StartMonitoringCommand { get; set; }
        public RelayCommand StopMonitoringCommand { get; set; }
        public RelayCommand AnalyzeFileCommand { get; set; }
        public RelayCommand SaveCSVDataCommand { get; set; }
        public RelayCommand AppExitCommand { get; set; }
        public RelayCommand ThrowExceptionCommand { get; set; }
        public RelayCommand NotImplementedCommand { get; set; }
        #endregion

        public MonitorVM()
        {
            showValsOnHover = false;
            _monitoring = false;
            statusLineText = "";
            _signalValues = [];
            Configure = new((o) =>
            {
                // If the user agrees, a live session is stopped before the config dialog opens and
                // started again once the dialog closes. A session that was not running is not
                // started.
                var wasLogging = false;
                if (_monitoring)
                {
                    var ret = MessageBox.Show("Reconfiguring Peltevan board will discard all logged data. Would you like to continue?", "Peltevan Hub", MessageBoxButton.YesNo, MessageBoxImage.Error);
                    if (ret == MessageBoxResult.No)
                    {
                        return;
                    }
                    StopMonitoring();
                    wasLogging = true;
                }
                var diag = new ConfigDialog();
                diag.ShowDialog();
                if (wasLogging)
                {
                    StartMonitoring();
                }

            });

            ShowSerialConfigCommand = new((o) =>
            {
                ShowSerialConfig();
            });

            ShowFlashDialog = new((o) =>
            {
                if (_monitoring)
                {
                    var result = MessageBox.Show("Logging in progress. Stop and flash device?", "IxneNia", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        StopMonitoring();
                        _plotView?.AnalyzeData();
                    }
                    else { return; }
                }
                var diag = new FlashDialog();
                diag.ShowDialog();
            });

            ShowAboutDialog = new((o) =>
            {
                var diag = new AboutDialog();
                diag.ShowDialog();
            });

            DebugCommand = new((o) =>
            {
                MessageBox.Show("Hello from debug!");
            });

            RTDWireDiagramCommand = new((o) =>
            {
                var diag = new ImageViewerDialog("pack://application:,,,/IxneNia;component/Images/rtd_wiring_diagram.png"
                    , "Above is a wiring diagram for connecting RTDs to a TELDEMEX-30012 Peltevan Core RTD board. Note that closed solder jumpers are displayed with a dark circle over them to indicate closing the jumper.", 650){ Title = "TELDEMEX-30002 RTD Wiring Diagrams" };
                diag.ShowDialog();
            });
            StartMonitoringCommand = new((o) => {
                StartMonitoring();
            });
            StopMonitoringCommand = new((o) => {
                StopMonitoring();
            });
            ThrowExceptionCommand = new ((o) =>
            {
                throw new Exception("I'm an exception that was forced to be thrown to show shutdown behavior.");
            });
            NotImplementedCommand = new((o) =>
            {
                throw new NotImplementedException("The control you just clicked is not implemented");
            });
            AnalyzeFileCommand = new((o) =>
            {
                // Any live session is stopped before a file is loaded, so incoming data cannot mix
                // with the loaded log.
                StopMonitoring();
                AnalyzeCSVFile();
            });
            SaveCSVDataCommand = new((o) =>
            {
                SaveDataToCSV();
            });
            AppExitCommand = new((o) =>
            {
                CleanupApp();
            });
        }
    }
}
