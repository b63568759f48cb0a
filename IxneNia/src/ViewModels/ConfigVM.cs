/*
 * Backs a board configuration editor. It holds a board-wide sample rate, a chosen controller, up
 * to two shields and four channel lists (analog, controller, shield, second shield) that a bound
 * view shows and edits. Choosing a board through its setter replaces that board's list with
 * defaults for its thermal type, and the shield setters also recompute which panels show. To
 * write, the lists are joined in that order, converted row by row to library configs and rendered
 * as one string, which goes to the attached device or to a file. Reading runs the other way: a
 * device string is parsed, split by slot (0-5 analog, 6-9 controller, 10-13 shield, 14-17 second
 * shield) and loaded into the lists and selections.
 */
using PeltevanLib;
using PeltevanLib.Constants;
using PeltevanLib.PeltevanConfigure;
using CommunityToolkit.Mvvm.Input;
using IxneNia.Models;
using IxneNia.Utilities;
using System.Collections.ObjectModel;
using System.Windows;
using System.IO;
using IxneNia.Data;
using Microsoft.Win32;
using PeltevanLib.PeltevanSerial;
using RelayCommand = IxneNia.Utilities.RelayCommand;

namespace IxneNia.ViewModels
{
    /// <summary>
    /// Several methods below write the backing fields directly and skip the setters' side effects.
    /// Those methods then raise NotifyPropertyChanged themselves for each property they touched.
    /// </summary>
    public class ConfigVM : ViewModelBase
    {

        /// <summary>
        /// Milliseconds per sample. It is copied into every channel config built by
        /// UserToGeneratorConfigType and ConfigApplyAll, and ConfigDoneFunction refuses to write
        /// while it is below 200.
        /// </summary>
        private int sampleRate;
        /// <summary>
        /// Kept in step with sampleRate only by the SampleRateText setter, the constructor and
        /// UpdateConfigsFromString. The SampleRate setter alone does not update it.
        /// </summary>
        private string sampleRateText;

        /// <summary>
        /// Read by ConfigDoneFunction to compare its ModelID with the attached device before
        /// writing.
        /// </summary>
        private PeltevanBoardView selectedController;
        /// <summary>
        /// False once TryLockControllerToConnected has matched the selector to an attached device.
        /// </summary>
        private bool controllerEnabled;

        private PeltevanBoardView selectedShield;
        private Visibility shieldConfigVisible;

        private PeltevanBoardView selectedAuxShield;
        /// <summary>
        /// Covers the second shield's channel panel only. Its selector has its own flag below.
        /// </summary>
        private Visibility auxShieldConfigVisible;
        private Visibility auxShieldComboVisible;

        /// <summary>
        /// Each list is replaced wholesale by the board setters, so the view must bind to the
        /// property rather than keep one collection instance. GetConfigString joins the lists in
        /// the declared order, and that order fixes the slot index each row gets in the written
        /// string.
        /// </summary>
        private ObservableCollection<SignalUserConfig> analogConfigs;
        private ObservableCollection<SignalUserConfig> controllerConfigs;
        private ObservableCollection<SignalUserConfig> shieldConfigs;
        private ObservableCollection<SignalUserConfig> auxShieldConfigs;

        /// <summary>
        /// Passed to GetConfigString when writing, and loaded from the parsed config when reading.
        /// </summary>
        private bool logVbatt;

        /// <summary>
        /// The sample rate to use on the Peltevan (ms per sample). This is the same across the entire board, on all channels.
        /// </summary>
        public int SampleRate
        {
            get
            {
                return sampleRate;
            }
            set
            {
                sampleRate = value;
                NotifyPropertyChanged(nameof(SampleRate));
            }
        }

        /// <summary>
        /// The text entered in the config text field for the sample rate
        /// </summary>
        public string SampleRateText
        {
            get
            {
                return sampleRateText;
            }
            set
            {
                // Text that int.Parse rejects (empty, letters, beyond int range) is dropped
                // silently, and neither the text nor the rate changes. Negative text such as "-5"
                // parses and is accepted here. It is refused only later by the 200 ms check in
                // ConfigDoneFunction.
                try
                {
                    int.Parse(value);
                }
                catch
                {
                    return;
                }

                sampleRateText = value;
                // The rate is set through the SampleRate setter, so both properties announce the
                // change.
                SampleRate = int.Parse(sampleRateText);
                NotifyPropertyChanged(nameof(SampleRateText));
            }
        }

        /// <summary>
        /// List of available Peltevan controllers
        /// </summary>
        public List<PeltevanBoardView> AvailableControllers { get; set; }
        /// <summary>
        /// List of available Peltevan shields
        /// </summary>
        public List<PeltevanBoardView> AvailableShields { get; set; }

        /// <summary>
        /// The selected controller type. Changing this updates the default configurations for the thermal channels
        /// </summary>
        public PeltevanBoardView SelectedController
        {
            get
            {
                return selectedController;
            }
            set
            {
                // Every assignment discards the controller rows, even re-selecting the same board.
                // The new rows are defaults sized to the board's NumChannels.
                selectedController = value;
                ControllerConfigs = new ObservableCollection<SignalUserConfig>(GetDefaultThermalConfigs(selectedController));
                NotifyPropertyChanged(nameof(SelectedController));
            }
        }

        /// <summary>
        /// Whether or not the conroller selection is enabled by the user. Prevents users from changing the controller type when they've connected to a board.
        /// </summary>
        public bool ControllerEnabled
        {
            get
            {
                return controllerEnabled;
            }
            set
            {
                controllerEnabled = value;
                NotifyPropertyChanged(nameof(ControllerEnabled));
            }
        }

        /// <summary>
        /// The shield the user, or rather, the configure window user, has selected.
        /// </summary>
        public PeltevanBoardView SelectedShield
        {
            get
            {
                return selectedShield;
            }
            set
            {
                selectedShield = value;
                // Visibility is recomputed before the defaults load. It also reads
                // selectedAuxShield, so that field must already hold a board.
                UpdateShieldConfigVisibility();
                ShieldConfigs = new ObservableCollection<SignalUserConfig>(GetDefaultThermalConfigs(selectedShield));
                // With no first shield there is no second shield either.
                if (selectedShield.Type == PeltevanBoardType.PELTEVAN_NONE)
                {
                    // Index 0 is the entry this class treats as NONE. Assigning it through the
                    // setter empties AuxShieldConfigs and recomputes visibility again.
                    SelectedAuxShield = DPeltevanBoards.PeltevanShields[0];
                }
                NotifyPropertyChanged(nameof(SelectedShield));
            }
        }

        /// <summary>
        /// The setter here raises no notification. UpdateShieldConfigVisibility and
        /// UpdateConfigsFromString write the field directly and announce this property themselves.
        /// </summary>
        public Visibility ShieldConfigVisibile
        {
            get
            {
                return shieldConfigVisible;
            }
            set
            {
                shieldConfigVisible = value;
            }
        }

        /// <summary>
        /// The second shield the user, or rather, the configure window user, has selected
        /// </summary>
        public PeltevanBoardView SelectedAuxShield
        {
            get
            {
                return selectedAuxShield;
            }
            set
            {
                // As with the first shield, any selection replaces the rows with fresh defaults
                // and drops earlier edits to the second shield.
                selectedAuxShield = value;
                UpdateShieldConfigVisibility();
                AuxShieldConfigs = new ObservableCollection<SignalUserConfig>(GetDefaultThermalConfigs(selectedAuxShield));
                NotifyPropertyChanged(nameof(SelectedAuxShield));
            }
        }

        public Visibility AuxShieldConfigVisible
        {
            get
            {
                return auxShieldConfigVisible;
            }
            set
            {
                auxShieldConfigVisible = value;
                NotifyPropertyChanged(nameof(AuxShieldConfigVisible));
            }
        }

        /// <summary>
        /// Governs the second shield's selector. It copies the first shield's panel visibility, so
        /// a second shield can be picked only after a first shield is chosen.
        /// </summary>
        public Visibility AuxShieldComboVisible
        {
            get
            {
                return auxShieldComboVisible;
            }
            set
            {
                auxShieldComboVisible = value;
                NotifyPropertyChanged(nameof(AuxShieldComboVisible));
            }
        }

        /// <summary>
        /// The collection of config characteristics for the analog channels
        /// </summary>
        public ObservableCollection<SignalUserConfig> AnalogConfigs
        {
            get
            {
                return analogConfigs;
            }
            set
            {
                analogConfigs = value;
                NotifyPropertyChanged(nameof(AnalogConfigs));
            }
        }

        /// <summary>
        /// The collection of config characteristics for the configured controller, being either thermo-couple (TC) or resistance temperature device (RTD)
        /// </summary>
        public ObservableCollection<SignalUserConfig> ControllerConfigs 
        { 
            get
            {
                return controllerConfigs;
            }
            set
            {
                controllerConfigs = value;
                NotifyPropertyChanged(nameof(ControllerConfigs));
            }
        }

        /// <summary>
        /// The collection of config characteristics for the configured shield, being either thermo-couple (TC), or resistance temperature device (RTD)
        /// </summary>
        public ObservableCollection<SignalUserConfig> ShieldConfigs
        {
            get
            {
                return shieldConfigs;
            }
            set
            {
                shieldConfigs = value;
                NotifyPropertyChanged(nameof(ShieldConfigs));
            }
        }

        /// <summary>
        /// The collection of config characteristics for the configured auxiliary shield, being either thermo-couple (TC) or resistance temperature device (RTD)
        /// </summary>
        public ObservableCollection<SignalUserConfig> AuxShieldConfigs
        {
            get
            {
                return auxShieldConfigs;
            }
            set
            {
                auxShieldConfigs = value;
                NotifyPropertyChanged(nameof(AuxShieldConfigs));
            }
        }

        /// <summary>
        /// Whether or not the Peltevan should log vBatt
        /// </summary>
        public bool LogVbatt
        {
            get
            {
                return logVbatt;
            }
            set
            {
                logVbatt = value;
                NotifyPropertyChanged(nameof(LogVbatt));
            }
        }

        private void TryLockControllerToConnected()
        {
            // The result is null both when no device is attached and when the device returns no
            // model id. In either case the user may pick the controller freely.
            TELDEMEX_Common.TELDEMEXModelID? id = DAppData.GetPeltevan()?.GetModelId();

            if (id is null)
            {
                ControllerEnabled = true;
                return;
            }

            // PeltevanControllers[0] pairs with model 30001 and [1] with 30002, the same mapping
            // TryReadConfiguration uses. Assigning through the setter reloads the controller
            // defaults.
            switch (id)
            {
                case TELDEMEX_Common.TELDEMEXModelID.MODID_TELDEMEX30001:
                    SelectedController = DPeltevanBoards.PeltevanControllers[0];
                    break;
                case TELDEMEX_Common.TELDEMEXModelID.MODID_TELDEMEX30002:
                    SelectedController = DPeltevanBoards.PeltevanControllers[1];
                    break;
                default:
                    // An unmatched model throws before ControllerEnabled is touched, so the
                    // selector keeps its earlier enabled state.
                    throw new Exception("Only Peltevan thermal measurement products supported");
            }

            // Locks the selector so the editor cannot be set up for a board other than the one
            // attached.
            ControllerEnabled = false;
        }

        public void AskUserToReadConfig()
        {
            // The question is asked first, but the controller is matched to any attached device
            // whatever the answer.
            MessageBoxResult response = MessageBox.Show("Connect to attached Peltevan and read configuration?", "Read Peltevan Config", MessageBoxButton.YesNo, MessageBoxImage.Question);
            TryLockControllerToConnected();
            if (response == MessageBoxResult.Yes)
            {
                // Null is passed because TryReadConfiguration does not use its command parameter.
                TryReadConfiguration(null);
            }
        }

        /// <summary>
        /// Gets the default thermal configs. Default shield is NONE, which has an empty configuration
        /// </summary>
        /// <param name="b">The config currently selected in the user configuration screen (NONE for none, TC or RTD for controller) </param>
        /// <returns>A list of the default configs, or an empty list if there is no default configuration</returns>
        public static List<SignalUserConfig> GetDefaultThermalConfigs(PeltevanBoardView b)
        {
            // The list starts empty, so NONE and any unlisted type return zero rows rather than
            // null.
            List<SignalUserConfig> newList = new List<SignalUserConfig>();

            switch (b.ThermalType)
            {
                case PeltevanChanType.TC:
                    // The count comes from the board's NumChannels. It sets how many rows the
                    // panel shows and how many slots the board takes in the written string.
                    newList = DDefaultConfigs.GetDefaultTCConfigs(b.NumChannels);
                    break;
                case PeltevanChanType.RTD:
                    newList = DDefaultConfigs.GetDefaultRTDConfigs(b.NumChannels);
                    break;
                case PeltevanChanType.NONE:
                    break;
                default:
                    break;
            }

            return newList;
        }

        /// <summary>
        /// Shared error dialog for file writes; SaveConfigToFile shows it when WriteConfigToFile
        /// returns false.
        /// </summary>
        public static void ShowFailedToSaveDialog()
        {
            MessageBox.Show("Failed to write configuration to file", DStrings.SaveErrorDialogTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowSuccessfullySavedFileDialog(string path)
        {
            MessageBox.Show($"Saved File to Directory {path}", DStrings.SaveFileDialogTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// writes config to filename.
        /// </summary>
        /// <param name="filename">The filename to write config to</param>
        /// <param name="config">The configuration file to write</param>
        /// <returns>true on success, false  on failure</returns>
        public bool WriteConfigToFile(string filename, string config)
        {
            // Any exception from opening or writing, such as a bad path or a denied folder,
            // becomes false. StreamWriter replaces an existing file. The using block disposes and
            // flushes the writer before true is returned.
            try
            {
                using (StreamWriter outFile = new StreamWriter(filename))
                {
                    outFile.Write(config);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Updates visibility of the shield selctors and configs to whether or not the shield is set to PELTEVAN_NONE
        /// </summary>
        public void UpdateShieldConfigVisibility()
        {
            // Hidden rather than Collapsed, so WPF keeps the layout space of the hidden shield
            // areas.
            shieldConfigVisible = selectedShield.Type == PeltevanBoardType.PELTEVAN_NONE ? Visibility.Hidden : Visibility.Visible;
            // The second shield's selector follows the first shield's panel. For example, a first
            // shield of NONE hides both the first panel and the second selector.
            auxShieldComboVisible = shieldConfigVisible;
            auxShieldConfigVisible = selectedAuxShield.Type == PeltevanBoardType.PELTEVAN_NONE ? Visibility.Hidden : Visibility.Visible;
            // The fields were written directly above, so all three properties are announced here.
            // That includes ShieldConfigVisibile, whose own setter announces nothing.
            NotifyPropertyChanged(nameof(ShieldConfigVisibile));
            NotifyPropertyChanged(nameof(AuxShieldConfigVisible));
            NotifyPropertyChanged(nameof(AuxShieldComboVisible));
        }

        /// <summary>
        /// Converts a SignalUserConfig (generic config for the user editor) to it's more specific PeltevanLib config counterpart.
        /// </summary>
        /// <param name="userConfig">The config to convert</param>
        /// <returns>The converted configuration</returns>
        /// <exception cref="ArgumentException">On an input that is of ChannelType CHANNEL_TYPE_MAX</exception>
        public IChannelConfig UserToGeneratorConfigType(SignalUserConfig userConfig)
        {
            // A disabled row of any type, analog included, becomes a NoneConfig that carries only
            // the sample rate. It still takes its place in the generator's list, so later rows
            // keep their slot indices.
            if (userConfig.IsEnabled == false)
            {
                return new NoneConfig(SampleRate);
            }

            // The casts assume ChannelType matches the row's concrete class. A mismatch throws
            // InvalidCastException instead of the ArgumentException below.
            switch (userConfig.ChannelType)
            {
                case PeltevanChanType.TC:
                    TCUserConfig tmpTC = (TCUserConfig)userConfig;
                    return new TCConfig(tmpTC.TCType, tmpTC.FilterFrequency, tmpTC.AverageMode, tmpTC.ConversionMode, SampleRate);
                case PeltevanChanType.RTD:
                    RTDUserConfig tmpRTD = (RTDUserConfig)userConfig;
                    return new RTDConfig(tmpRTD.RTDType, tmpRTD.RTDWireType, SampleRate);
                case PeltevanChanType.AN:
                    AnalogUserConfig tmpAnalog = (AnalogUserConfig)userConfig;
                    // Analog rows pass their own AnalogEnabled flag. Reaching this line already
                    // requires IsEnabled to be true.
                    return new AnalogConfig(SampleRate, tmpAnalog.AnalogEnabled);
                case PeltevanChanType.NONE:
                default:
                    throw new ArgumentException("Passed invalid user config");
            }
        }

        /// <summary>
        /// Converts the PeltevanLib config type to the SignalUserConfig format used in the UI
        /// </summary>
        /// <param name="genConfig">The config to convert</param>
        /// <param name="index">The channel of the config, used mainly in computing the channel name</param>
        /// <param name="viewChanType">The channel type used to configure the many fields not present in PeltevanLib config types</param>
        /// <returns>The converted SignalUserConfig format</returns>
        /// <exception cref="ArgumentException">On configuration type that is neither RTD, TC, nor analog</exception>
        public SignalUserConfig GeneratorToUserType(IChannelConfig genConfig, int index, PeltevanChanType viewChanType)
        {
            // A NONE library config marks a disabled slot. It is rebuilt below as a disabled row
            // of the view's type with default settings.
            bool isConfigChannel = true;
            if (genConfig.Type == PeltevanChanType.NONE)
            {
                isConfigChannel = false;
            }

            // Between Group1Offset and Group2Offset, an enabled config whose type differs from the
            // expected view type is rejected. A NONE config passes because isConfigChannel is
            // false.
            if (index >= TELDEMEX_Common.TELDEMEXCommonSignalDefinitions.Group1Offset && index < TELDEMEX_Common.TELDEMEXCommonSignalDefinitions.Group2Offset && isConfigChannel && genConfig.Type != viewChanType)
            {
                throw new Exception("Configuration is within controller signal group, but has invalid type.");
            }

            switch (viewChanType)
            {
                case PeltevanChanType.TC:
                    // A disabled TC slot gets K type, NOTCH_60HZ, AVERAGE_1 and AUTO at the
                    // current rate, so the row already holds valid values if the user enables it.
                    TCConfig tcCfg = isConfigChannel ? (TCConfig)genConfig : new TCConfig(TCType.K, FilterFrequency.NOTCH_60HZ, SampleAverage.AVERAGE_1, ConversionMode.AUTO, sampleRate);
                    // index - 6 shifts the slot past the six analog slots before naming. For
                    // example, slot 10, the first shield channel, is named as 4. GetChannelName
                    // decides the final text.
                    return new TCUserConfig(PeltevanViewConfigUtils.GetChannelName(viewChanType, index - 6), tcCfg, isConfigChannel);
                case PeltevanChanType.RTD:
                    RTDConfig rtdCfg = isConfigChannel ? (RTDConfig)genConfig : new RTDConfig(RTDType.PT100, RTDWireType.THREE, sampleRate);
                    return new RTDUserConfig(PeltevanViewConfigUtils.GetChannelName(viewChanType, index - 6), rtdCfg, isConfigChannel);
                case PeltevanChanType.AN:
                    // Analog rows are always created enabled at the row level. Their on/off state
                    // travels in the Enabled flag copied from the config, and the name uses the
                    // raw slot index.
                    AnalogConfig analogCfg = ((AnalogConfig)genConfig);
                    return new AnalogUserConfig(PeltevanViewConfigUtils.GetChannelName(viewChanType, index), analogCfg.Enabled, true);
                default:
                    throw new ArgumentException("Generator to user must ONLY be tc or rtd");
            }
        }


        /// <summary>
        /// Converts a list of PeltevanLib config types to a list of user editor configs as used in GUI
        /// </summary>
        /// <param name="genCfgs">The generator configs to convert</param>
        /// <param name="id">The model of the controller, so we know if we're using RTD or TC for the controller measure</param>
        /// <returns>The converted configuration list</returns>
        /// <exception cref="ArgumentException">On failing to parse configuration string</exception>
        /// <exception cref="NotSupportedException">The device is not an Peltevan thermal model</exception>
        public List<SignalUserConfig> GeneratorToUserType(List<IChannelConfig> genCfgs, TELDEMEX_Common.TELDEMEXModelID id)
        {
            // Conversion runs slot by slot in order, so result index i always corresponds to
            // genCfgs[i].
            List<SignalUserConfig> configs = new List<SignalUserConfig>();
            configs.EnsureCapacity(genCfgs.Count);
            PeltevanChanType controllerType;
            PeltevanChanType? shieldType;

            shieldType = null;
            bool shieldTCDetected = false;
            bool shieldRTDDetected = false;
            
            // The controller's thermal type depends only on the model id: 30001 gives TC rows and
            // 30002 gives RTD rows.
            switch (id)
            {
                case TELDEMEX_Common.TELDEMEXModelID.MODID_TELDEMEX30001:
                    controllerType = PeltevanChanType.TC;
                    break;
                case TELDEMEX_Common.TELDEMEXModelID.MODID_TELDEMEX30002:
                    controllerType = PeltevanChanType.RTD;
                    break;
                default:
                    throw new NotSupportedException("Peltevan Hub only supports TELDEMEX-30001 and TELDEMEX-30002 controllers");
            }


            // Shield type is inferred from slots 10-13 only; a second shield at 14-17 takes the type
            // of its first configured channel in the loop below, whose cast to the shield type
            // relies on this block having set it whenever there are more than 10 entries.
            if (genCfgs.Count > 10)
            {
                // Only slots 10 to 13 are inspected, so any list longer than 10 must hold at least
                // 14 entries. A list of 11 to 13 entries throws ArgumentOutOfRangeException here.
                for (int i = 10; i < 14; i++)
                {
                    if (genCfgs[i].Type == PeltevanChanType.TC)
                    {
                        shieldTCDetected = true;
                    }
                    else if (genCfgs[i].Type == PeltevanChanType.RTD)
                    {
                        shieldRTDDetected = true;
                    }
                    // We don't care about none, because it's default value.
                }

                // A shield with mixed types is refused, for example TC at slot 10 and RTD at slot
                // 12.
                if (shieldTCDetected && shieldRTDDetected)
                {
                    throw new ArgumentException("Invalid configuration: both TC and RTD configs for shield.");
                }

                // An all-NONE shield is also refused, because nothing tells TC from RTD. NONE
                // slots mixed with one thermal type are allowed.
                if (!shieldTCDetected && !shieldRTDDetected)
                {
                    throw new ArgumentException("Invalid configuration: All shield channels are \"NONE\" cannot determine shield type");
                }

                if (shieldTCDetected)
                {
                    shieldType = PeltevanChanType.TC;
                }
                else
                {
                    shieldType = PeltevanChanType.RTD;
                }
            }

            // For slots 14 and up, the Skip/First search is rerun for each slot. It throws
            // InvalidOperationException when every config after slot 13 is NONE.
            for (int i = 0; i < genCfgs.Count; i++)
            {
                // Slots 0-5 become analog rows, 6-9 controller rows and 10 onward shield rows.
                if (i < 6)
                {
                    configs.Add(GeneratorToUserType(genCfgs[i], i, PeltevanChanType.AN));
                }
                else if (i < 10)
                {
                    // Controller
                    configs.Add(GeneratorToUserType(genCfgs[i], i, controllerType));
                }
                else
                {
                    // Shield, then second shield
                    configs.Add(GeneratorToUserType(genCfgs[i], i, i < 14 ? (PeltevanChanType)shieldType : genCfgs.Skip(14).First(c => c.Type != PeltevanChanType.NONE).Type));
                }
            }
            return configs;
        }

        /// <summary>
        /// Gets the PeltevanLib config string to write to device, as per the configurations built within the GUI
        /// </summary>
        /// <param name="vbatt">Whether or not vbatt is enabled</param>
        /// <returns>The configuration string</returns>
        /// <exception cref="ArgumentException">On internal failures to convert from UI to PeltevanLib config, also specified by getConfigString</exception>
        public string GetConfigString(bool vbatt)
        {
            // The generator instance is shared, so its channel list is emptied first and each call
            // builds the string from the current rows alone.
            _configGen.ChannelConfigs.Clear();
            List<SignalUserConfig> allConfigs = new List<SignalUserConfig>();
            // The join order sets the slot indices. With 6 analog rows, a 4-row controller and one
            // 4-row shield, the result covers slots 0-13, which is the 14-entry shape
            // UpdateConfigsFromString reads back.
            allConfigs.AddRange(analogConfigs);
            allConfigs.AddRange(controllerConfigs);
            allConfigs.AddRange(shieldConfigs);
            allConfigs.AddRange(auxShieldConfigs);

            foreach (SignalUserConfig cfg in allConfigs)
            {
                IChannelConfig tmp = UserToGeneratorConfigType(cfg);
                // Guards against a null conversion; a row that cannot be converted normally throws
                // inside UserToGeneratorConfigType before reaching here.
                ArgumentNullException.ThrowIfNull(tmp, "Unable to convert user config to generator config type");
                _configGen.ChannelConfigs.Add(tmp);
            }
            // vbatt is passed through unchanged; the generator decides how it appears in the
            // string.
            return _configGen.GetConfigString(vbatt);
        }

        /// <summary>
        /// This function attempts to write the configuration to device and shows a message box stating success or failure.
        /// It may open a dialog to get user to connect to a valid connection 
        /// </summary>
        /// <param name="closable">The Window that the event occured from, calls Close() on it if configuration was successful</param>
        /// <exception cref="ArgumentException">Uncaught parsing error in case of errors from PeltevanLib config</exception>
        private void ConfigDoneFunction(IClosable closable)
        {
            // One message covers every write failure below: an empty string, no device picked and
            // a failed SetConfig.
            void ShowErrorBox()
            {
                MessageBox.Show("Failed to write configuration to Peltevan. Check connection, as well as ensuring the SD card is inserted.", "Config Write Fail", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // An empty shield list means no shield is chosen and skips the check. A non-empty list
            // needs at least one enabled row, so four disabled rows stop the write here.
            if (shieldConfigs.Count > 0)
            {
                bool oneEnabledFound = false;
                foreach (SignalUserConfig cfg in shieldConfigs)
                {
                    // The |= keeps the flag true once any row is enabled, while the loop still
                    // visits every row.
                    oneEnabledFound |= cfg.IsEnabled;
                }
                if (oneEnabledFound == false)
                {
                    MessageBox.Show("You must configure at least one enabled shield 1 channel.", "Configuration Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            // Same rule for the second shield, checked only after the first shield passes, so the
            // user sees one error per attempt.
            if (auxShieldConfigs.Count > 0)
            {
                bool oneEnabledFound = false;
                foreach (SignalUserConfig cfg in auxShieldConfigs)
                {
                    oneEnabledFound |= cfg.IsEnabled;
                }
                if (oneEnabledFound == false)
                {
                    MessageBox.Show("You must configure at least one enabled shield 2 channel.", "Configuration Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            // Values below 200 are refused, including negative ones that SampleRateText accepts.
            if (sampleRate < 200)
            {
                MessageBox.Show("Enter a sample rate greater than or equal to 200", "Configuration Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // A null result is folded into empty, so one check covers both.
            string config = GetConfigString(logVbatt) ?? String.Empty;
            if (string.IsNullOrEmpty(config))
            {
                ShowErrorBox();
                return;
            }

            // With no device attached, Yes opens the connection dialog, No builds the string again
            // and saves it to a file, and Cancel stops without closing the window.
            Peltevan? worker = DAppData.GetPeltevan();
            if (worker is null)
            {
                MessageBoxResult response = MessageBox.Show("No Peltevan connected to app yet. Would you like to connect to a Peltevan board? Selecting \"No\" will allow you to save the configuration to a file.",
                    "Peltevan Hub",
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question);
                if (response == MessageBoxResult.No)
                {
                    SaveConfigToFile();
                    return;
                }
                else if (response == MessageBoxResult.Cancel)
                {
                    return;
                }
                else if ((worker = DAppData.GetPeltevanWithDialog()) is null)
                {
                    // Reached when the user answered Yes but the connection dialog yielded no
                    // device. Otherwise the device picked in that dialog is used for the steps
                    // below.
                    ShowErrorBox();
                    return;
                }
            }

            // A null device info and a missing ModId both end here.
            TELDEMEX_Common.TELDEMEXModelID? deviceId = worker.GetDeviceInfo()?.ModId;
            if (!deviceId.HasValue)
            {
                MessageBox.Show("Failed to retrieve device ID", "Config Write Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The string was built for the selected controller, so a different attached model is
            // refused.
            if (deviceId != selectedController.ModelID)
            {
                MessageBox.Show($"Invalid board configured ({selectedController.ModelID}), please re-configure with connected board type ({deviceId})", "Config Write Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                // Re-locking selects the attached model through the setter, which reloads
                // controller defaults and discards the user's controller edits.
                TryLockControllerToConnected();
                return;
            }

            // SetConfig's boolean result alone decides which message is shown.
            if (worker.SetConfig(config))
            {
                MessageBox.Show("Successfully wrote configuration to connected Peltevan", "IxneNia", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                ShowErrorBox();
            }

            // The window closes after any write attempt, successful or not. Every earlier return
            // leaves it open.
            closable?.Close();
        }
        private void UpdateConfigsFromString(string cfg, TELDEMEX_Common.TELDEMEXModelID modId)
        {
            // Runs only when the converted list has an unexpected length. Parse and conversion
            // errors propagate as exceptions, and TryReadConfiguration catches them.
            Action onDone = () =>
            {
                MessageBox.Show("Failed to parse configuration from string", "Config Update Fail", MessageBoxButton.OK, MessageBoxImage.Error);
            };

            // The parsed configs feed GeneratorToUserType below, and its first entry also provides
            // the sample rate at the end.
            ParsedConfigResult result = PeltevanConfig.ParseConfigs(cfg);
            // Fields are written directly throughout this method, so the board setters load no
            // defaults over the parsed rows. All notifications are raised together at the end.
            this.logVbatt = result.VBattEnabled;
            
            // This call can throw ArgumentException or NotSupportedException. By then logVbatt is
            // already set, but no list has been replaced.
            List<SignalUserConfig> results = GeneratorToUserType(result.Configs, modId);
            // 10 entries means analog and controller only, with no shield.
            if (results.Count == 10)
            {
                analogConfigs = new ObservableCollection<SignalUserConfig>(results.Take(6));
                controllerConfigs = new ObservableCollection<SignalUserConfig>(results.Skip(6).Take(4).ToList());
                // The shield collections are cleared in place rather than replaced.
                shieldConfigs.Clear();
                auxShieldConfigs.Clear();
                // Both selections are set to NONE directly, so their setters do not run and no
                // empty default lists are built.
                shieldConfigVisible = Visibility.Hidden;
                selectedShield = DPeltevanBoards.PeltevanShields[0]; // NONE
                selectedAuxShield = DPeltevanBoards.PeltevanShields[0]; // NONE
                auxShieldConfigVisible = Visibility.Hidden;
                auxShieldComboVisible = Visibility.Hidden;
            }
            else if (results.Count == 14)
            {
                // 14 entries means one shield. The second shield's selector shows but its panel
                // stays hidden.
                analogConfigs = new ObservableCollection<SignalUserConfig>(results.Take(6));
                controllerConfigs = new ObservableCollection<SignalUserConfig>(results.Skip(6).Take(4).ToList());
                shieldConfigs = new ObservableCollection<SignalUserConfig>(results.Skip(10).Take(4).ToList());
                auxShieldConfigs.Clear();
                selectedAuxShield = DPeltevanBoards.PeltevanShields[0]; // NONE
                shieldConfigVisible = Visibility.Visible;
                auxShieldConfigVisible = Visibility.Hidden;
                auxShieldComboVisible = Visibility.Visible; // Combo box ONLY
                // The shield board follows the first shield row's type: PeltevanShields[1] is used
                // for TC rows and [2] for RTD rows.
                switch (shieldConfigs[0].ChannelType)
                {
                    case PeltevanChanType.TC:
                        selectedShield = DPeltevanBoards.PeltevanShields[1];
                        break;
                    case PeltevanChanType.RTD:
                        selectedShield = DPeltevanBoards.PeltevanShields[2];
                        break;
                    case PeltevanChanType.NONE:
                        selectedShield = DPeltevanBoards.PeltevanShields[0];
                        break;
                    case PeltevanChanType.AN:
                    case PeltevanChanType.NUM_TYPES:
                    default:
                        throw new ArgumentException("Invalid channel type for shield");
                }
            }
            else if (results.Count == 18)
            {
                // 18 entries means two shields, and both panels and the second selector are shown.
                analogConfigs = new ObservableCollection<SignalUserConfig>(results.Take(6));
                controllerConfigs = new ObservableCollection<SignalUserConfig>(results.Skip(6).Take(4).ToList());
                shieldConfigs = new ObservableCollection<SignalUserConfig>(results.Skip(10).Take(4).ToList());
                auxShieldConfigs = new ObservableCollection<SignalUserConfig>(results.Skip(14).Take(4).ToList());
                shieldConfigVisible = Visibility.Visible;
                auxShieldConfigVisible = Visibility.Visible;
                auxShieldComboVisible = Visibility.Visible;

                switch (shieldConfigs[0].ChannelType)
                {
                    case PeltevanChanType.TC:
                        selectedShield = DPeltevanBoards.PeltevanShields[1];
                        break;
                    case PeltevanChanType.RTD:
                        selectedShield = DPeltevanBoards.PeltevanShields[2];
                        break;
                    case PeltevanChanType.NONE:
                        selectedShield = DPeltevanBoards.PeltevanShields[0];
                        break;
                    case PeltevanChanType.AN:
                    case PeltevanChanType.NUM_TYPES:
                    default:
                        throw new ArgumentException("Invalid channel type for shield");
                }
                // The second shield's board is chosen the same way, from its own first row.
                switch (auxShieldConfigs[0].ChannelType)
                {
                    case PeltevanChanType.TC:
                        selectedAuxShield = DPeltevanBoards.PeltevanShields[1];
                        break;
                    case PeltevanChanType.RTD:
                        selectedAuxShield = DPeltevanBoards.PeltevanShields[2];
                        break;
                    case PeltevanChanType.NONE:
                        selectedAuxShield = DPeltevanBoards.PeltevanShields[0];
                        break;
                    case PeltevanChanType.AN:
                    case PeltevanChanType.NUM_TYPES:
                    default:
                        throw new ArgumentException("Invalid channel type for shield");
                }
            }
            else
            {
                // Any other count, such as 12 or 16, shows the parse error and returns before the
                // sample rate or any notification changes.
                onDone.Invoke();
                return; // invalid
            }

            // The rate is taken from the first config only, since one rate applies to the whole
            // board. The text field is refreshed to match.
            this.sampleRate = result.Configs[0].SampleRateMs;
            this.sampleRateText = sampleRate.ToString();

            // Every property touched above is announced here, because none of the writes went
            // through a setter.
            NotifyPropertyChanged(nameof(AnalogConfigs));
            NotifyPropertyChanged(nameof(ControllerConfigs));
            NotifyPropertyChanged(nameof(ShieldConfigs));
            NotifyPropertyChanged(nameof(LogVbatt));
            NotifyPropertyChanged(nameof(SampleRate));
            NotifyPropertyChanged(nameof(SampleRateText));
            NotifyPropertyChanged(nameof(SelectedController));
            NotifyPropertyChanged(nameof(SelectedShield));
            NotifyPropertyChanged(nameof(ShieldConfigVisibile));
            NotifyPropertyChanged(nameof(SelectedAuxShield));
            NotifyPropertyChanged(nameof(AuxShieldConfigVisible));
            NotifyPropertyChanged(nameof(AuxShieldConfigs));
            NotifyPropertyChanged(nameof(AuxShieldComboVisible));
        }


        public RelayCommand ReadConfigCommand { get; set; }
        private void TryReadConfiguration(object? o)
        {
            void ShowErrorBox(string msg)
            {
                MessageBox.Show("Failed to read configuration:\n" + msg, "Peltevan Read Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // A missing device and missing device info both stop here with the same message.
            Peltevan? peltevan = DAppData.GetPeltevanWithDialog(true);
            PeltevanDeviceInfo? info = peltevan?.GetDeviceInfo();
            string cfg = String.Empty;
            if (peltevan is null || info is null)
            {
                ShowErrorBox("No COM port configured");
                return;
            }

            // The assignment inside the test keeps the fetched string, and null means the read
            // failed.
            if ((cfg = peltevan.GetConfigString()) is null)
            {
                ShowErrorBox("Failed to fetch configuration");
                return;
            }
            // The controller is set through the setter, so its channels are of the device's type
            // even when the device's config below does not load.
            switch (info.ModId)
            {
                // Unlike TryLockControllerToConnected, this does not disable the selector.
                case TELDEMEX_Common.TELDEMEXModelID.MODID_TELDEMEX30001:
                    SelectedController = DPeltevanBoards.PeltevanControllers[0];
                    break;
                case TELDEMEX_Common.TELDEMEXModelID.MODID_TELDEMEX30002:
                    SelectedController = DPeltevanBoards.PeltevanControllers[1];
                    break;
                case TELDEMEX_Common.TELDEMEXModelID.MODID_CTRL:
                case TELDEMEX_Common.TELDEMEXModelID.MODID_MI8:
                    throw new NotSupportedException("Connected device is not supported");
                default:
                    throw new ArgumentException("Invalid model ID");
            }
            // Any failure while loading the string, in parsing or conversion, is treated as an
            // invalid stored config. The user is then offered a write of the model's default
            // string.
            try
            {
                UpdateConfigsFromString(cfg, info.ModId);
            }
            catch (Exception)
            {
                // Fields written before the exception stay as they were set, for example logVbatt,
                // or the analog and controller rows when a shield type throws.
                if (MessageBox.Show("The attached Peltevan is loaded with an invalid configuration. Try to overwrite with the default configuration?", "Peltevan Hub", MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
                {
                    string defaultCfg = String.Empty;
                    switch (info.ModId)
                    {
                        case TELDEMEX_Common.TELDEMEXModelID.MODID_TELDEMEX30001:
                            defaultCfg = DefaultPeltevanConfigs.TELDEMEX30001DefaultConfig;
                            break;
                        case TELDEMEX_Common.TELDEMEXModelID.MODID_TELDEMEX30002:
                            defaultCfg = DefaultPeltevanConfigs.TELDEMEX30002DefaultConfig;
                            break;
                        case TELDEMEX_Common.TELDEMEXModelID.MODID_CTRL:
                        case TELDEMEX_Common.TELDEMEXModelID.MODID_MI8:
                        default:
                            throw new Exception($"Only Peltevan products supported, not {info.ModId}");
                    }
                    // After the default string is written, the editor lists are not reloaded from
                    // it. A further read is needed to show the defaults.
                    peltevan.SetConfig(defaultCfg);
                }
                return;
            }
        }
        private void SaveConfigToFile()
        {
            // OverwritePrompt asks before replacing an existing file, and CreateTestFile makes the
            // dialog test that the chosen path can be created.
            SaveFileDialog saveFileDialog = new SaveFileDialog() { DefaultExt = ".TXT", FileName = "RCONF", CreateTestFile = true, OverwritePrompt = true };

            // ShowDialog returns false or null when the dialog is cancelled. Only true goes on to
            // save.
            bool? result = saveFileDialog.ShowDialog();

            if (result == true)
            {
                // The string is rebuilt from the rows as they stand when the user confirms the
                // dialog.
                string? configString = GetConfigString(logVbatt);
                ArgumentNullException.ThrowIfNull(configString, nameof(configString));
                if (!WriteConfigToFile(saveFileDialog.FileName, configString))
                {
                    ShowFailedToSaveDialog();
                    return;
                }
                ShowSuccessfullySavedFileDialog(saveFileDialog.FileName);
            }
        }

        public RelayCommand ConfigApplyAllCommand { get; set; }
        /// <summary>
        /// Copies one row's TC or RTD settings to all four rows of the list that holds it. Each row
        /// keeps its own name and enabled state.
        /// </summary>
        private void ConfigApplyAll(SignalUserConfig cfg)
        {
            int fromShield = -1;
            int fromAuxShield = -1;
            int fromController = -1;
            ArgumentNullException.ThrowIfNull(cfg, "Config apply all command parameter must not be null");

            SignalUserConfig from = cfg;
            SignalUserConfig to = null;

            // All three lists are searched, and the checks below give priority to controller, then
            // shield, then second shield. A row found in none of them throws.
            fromController = ControllerConfigs.IndexOf(from);
            fromShield = ShieldConfigs.IndexOf(from);
            fromAuxShield = AuxShieldConfigs.IndexOf(from);
            if (fromController != -1)
            {
                to = ControllerConfigs[fromController];
            }
            else if (fromShield != -1)
            {
                to = ShieldConfigs[fromShield];
            }
            else if (fromAuxShield != -1)
            {
                to = AuxShieldConfigs[fromAuxShield];
            }
            else
            {
                throw new ArgumentException("Config passed to apply all does not match any current active configurations");
            }

            // The copy is limited to rows of the same channel type.
            if (from.ChannelType != to.ChannelType)
            {
                throw new ArgumentException("Config passed to apply all must have same type as it's target config");
            }

            // Each row is replaced by a new object rather than edited in place, so the collection
            // reports a replacement at every index. Four rows are assumed, and a shorter list
            // throws ArgumentOutOfRangeException.
            Action<SignalUserConfig, ObservableCollection<SignalUserConfig>> listFillHelper = (SignalUserConfig @as, ObservableCollection<SignalUserConfig> collection) =>
            {
                if (@as.ChannelType == PeltevanChanType.TC)
                {
                    TCUserConfig cfg = (TCUserConfig)@as;
                    // For example, if the chosen row is K with NOTCH_60HZ, all four rows become K
                    // with NOTCH_60HZ at the current SampleRate, each under its own name and with
                    // its own on/off state.
                    for (int i = 0; i < 4; i++)
                    {
                        collection[i] = new TCUserConfig(collection[i].SignalName, new TCConfig(cfg.TCType, cfg.FilterFrequency, cfg.AverageMode, cfg.ConversionMode, SampleRate), collection[i].IsEnabled);
                    }
                }
                else
                {
                    RTDUserConfig cfg = (RTDUserConfig)@as;
                    for (int i = 0; i < 4; i++)
                    {
                        collection[i] = new RTDUserConfig(collection[i].SignalName, new RTDConfig(cfg.RTDType, cfg.RTDWireType, SampleRate), collection[i].IsEnabled);
                    }
                }
            };

            // Chooses the target list from the indices captured by the search above, with the same
            // controller-first order.
            Action<SignalUserConfig> saveHelper = (SignalUserConfig o) =>
            {
                if (fromController != -1)
                {
                    listFillHelper(o, ControllerConfigs);
                }
                else if (fromShield != -1)
                {
                    listFillHelper(o, ShieldConfigs);
                }
                else
                {
                    listFillHelper(o, AuxShieldConfigs);
                }
            };

            // Only TC and RTD rows can be spread; analog, NONE and other rows throw.
            switch (from.ChannelType)
            {
                case PeltevanChanType.TC:
                    TCUserConfig fromTC = (TCUserConfig)from;
                    TCUserConfig toTC = (TCUserConfig)to;
                    toTC.TCType = fromTC.TCType;
                    toTC.FilterFrequency = fromTC.FilterFrequency;
                    toTC.AverageMode = fromTC.AverageMode;
                    toTC.ConversionMode = fromTC.ConversionMode;
                    saveHelper(toTC);
                    break;
                case PeltevanChanType.RTD:
                    RTDUserConfig fromRTD = (RTDUserConfig)from;
                    RTDUserConfig toRTD = (RTDUserConfig)to;
                    toRTD.RTDType = fromRTD.RTDType;
                    toRTD.RTDWireType = fromRTD.RTDWireType;
                    saveHelper(toRTD);
                    break;
                case PeltevanChanType.NONE:
                case PeltevanChanType.AN:
                case PeltevanChanType.NUM_TYPES:
                default:
                    throw new ArgumentException("Invalid config type passed to apply all command");
            }
        }

        public RelayCommand<IClosable> ConfigDoneCommand { get; set; }

        /// <summary>
        /// Shared by every GetConfigString call, which empties its ChannelConfigs first.
        /// </summary>
        private PeltevanConfig _configGen = new PeltevanConfig(new List<IChannelConfig>());

        public ConfigVM()
        {
            // Starts at 1000 ms, above the 200 ms minimum that ConfigDoneFunction enforces.
            this.sampleRate = 1000;
            this.sampleRateText = this.SampleRate.ToString();

            this.AvailableControllers = DPeltevanBoards.PeltevanControllers;
            this.AvailableShields = DPeltevanBoards.PeltevanShields;

            // Fields are assigned directly because the shield setters call
            // UpdateShieldConfigVisibility, which reads selectedAuxShield, and the lists are built
            // explicitly below.
            this.selectedController = DPeltevanBoards.PeltevanControllers[0];
            this.selectedShield = DPeltevanBoards.PeltevanShields[0];
            this.selectedAuxShield = DPeltevanBoards.PeltevanShields[0];

            this.controllerEnabled = true;

            this.shieldConfigVisible = this.selectedShield.Type == PeltevanBoardType.PELTEVAN_NONE ? Visibility.Hidden : Visibility.Visible;
            this.auxShieldConfigVisible = this.selectedShield.Type == PeltevanBoardType.PELTEVAN_NONE ? Visibility.Hidden : Visibility.Visible;
            this.auxShieldComboVisible = Visibility.Hidden;

            // The analog rows come from the analog defaults, and each thermal list from the
            // default for its initial board. With both shields at index 0 the shield lists start
            // empty.
            this.analogConfigs = new ObservableCollection<SignalUserConfig>(DDefaultConfigs.GetDefaultAnalogConfigs());
            this.controllerConfigs = new ObservableCollection<SignalUserConfig>(GetDefaultThermalConfigs(this.SelectedController));
            this.shieldConfigs = new ObservableCollection<SignalUserConfig>(GetDefaultThermalConfigs(this.SelectedShield));
            this.auxShieldConfigs = new ObservableCollection<SignalUserConfig>(GetDefaultThermalConfigs(this.SelectedAuxShield));
            this.logVbatt = true;


            // TryReadConfiguration ignores its parameter, so the command works whatever the view
            // passes.
            this.ReadConfigCommand = new RelayCommand(TryReadConfiguration);
            this.ConfigDoneCommand = new RelayCommand<IClosable>(ConfigDoneFunction);
            // The view passes the row as an object. A null parameter throws here, and a non-row
            // parameter throws InvalidCastException at the cast.
            this.ConfigApplyAllCommand = new RelayCommand((o) =>
            {
                ArgumentNullException.ThrowIfNull(o, "Apply all argument cannot be null");
                ConfigApplyAll((SignalUserConfig)o);
            });
        }
    }
}
