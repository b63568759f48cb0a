/*
 * Runs a two-mode plot window over measurement signals. While monitoring, AddData appends
 * timestamped readings to one DataLogger per signal ID in Signals, and a DispatcherTimer rescales
 * and redraws when any logger reports new data. Analysis is entered from the stop button or from
 * CSV columns. AnalyzeData builds coordinate lists, and AnalyzeState keeps only in-limit points,
 * plots them as SignalXY series, and stores them in AnalysisData and AnalyzePlots for hover
 * lookup. PlotState moves from WAITING to MONITORING to ANALYZING. A temperature unit change
 * rebuilds every plottable by converting values through Kelvin.
 */
using TELDEMEX_Common;
using IxneNia.Utilities;
using PeltevanLib;
using ScottPlot;
using ScottPlot.Plottables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxneNia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, Plotting.IPlotView
    {

        /// <summary>
        /// Indexed directly by signal ID. AnalyzeState reads PlotColors[key] as is, so an ID past
        /// the end throws there. GetColorFromID instead falls back to black.
        /// </summary>
        public static List<Color> PlotColors = new([
            new Color("#255482"),
                    new Color("#AF9164"),
                    new Color("#4278a6"),
                    new Color("#89043dff"),
                    new Color("#4daa57ff"),
                    new Color("#7bcdbaff"),
                    new Color("#0d160bff"),
                    new Color("#fdbe14ff"),
                    new Color("#fa8334ff"),
                    new Color("#c81d25ff"),
                    new Color("#5c164eff"),
                    new Color("#a4288bff"),
                    new Color("#6fa64eff"),
                    new Color("#41612eff"),
                    new Color("#6c5737ff"),
                    new Color("#a27702ff"),
                    new Color("#e0afa0ff"),
                    new Color("#823329ff"),
                    new Color("#607688ff"),
                    new Color("#c8d5b9ff"),
                    new Color("#f1b5cbff"),
                    new Color("#ce2764ff"),
                    new Color("#e49273ff"),
                    new Color("#9a3f1dff"),
                    Colors.Aqua, Colors.Beige, Colors.Blue, Colors.Green, Colors.Orange,
                    Colors.Purple, Colors.Orchid, Colors.Purple, Colors.Black,
                    Colors.Crimson, Colors.Red, Colors.Wheat, Colors.Violet,
                    Colors.Brown, Colors.DarkGreen, Colors.DarkBlue,
                    Colors.DarkMagenta, Colors.DarkOliveGreen, Colors.FireBrick,
                    Colors.DodgerBlue, Colors.LawnGreen, Colors.LightGreen,
                    Colors.LemonChiffon,

                    Colors.DarkBlue, Colors.DarkMagenta, Colors.DarkOliveGreen,
                    Colors.FireBrick, Colors.DodgerBlue, Colors.LawnGreen,
                    Colors.LightGreen, Colors.LemonChiffon
        ]);
        /// <summary>
        /// Live loggers keyed by signal ID. The same ID indexes the model's definition table, the
        /// color list and the legend name table.
        /// </summary>
        public Dictionary<int, DataLogger> Signals { get; set; }
        /// <summary>
        /// In-range analysis coordinates in display units. ApplyNewUnits rewrites them in place, so
        /// each change of units converts from the values left by the previous one.
        /// </summary>
        public Dictionary<int, List<Coordinates>> AnalysisData { get; set; }
        /// <summary>
        /// One SignalXY per signal ID while analyzing. HoverMouseMove searches these for the point
        /// nearest the mouse.
        /// </summary>
        public Dictionary<int, SignalXY> AnalyzePlots { get; set; }

        /// <summary>
        /// The temperature axis reuses the default left axis, while volts and ohms get extra left
        /// axes added in the constructor. Each starts hidden and is shown when a signal with that
        /// unit is plotted.
        /// </summary>
        public IYAxis AnalogAxis,
            TemperatureAxis,
            ResistanceAxis;
        /// <summary>
        /// Set only by AnalyzeState and cleared by MonitorState. HoverMouseMove dereferences it
        /// with the null-forgiving operator and runs only in the analyzing state, where it has been
        /// set.
        /// </summary>
        public TELDEMEXModelID? BoardModelID { get; set; }
        /// <summary>
        /// Starts as WAITING, so ApplyNewUnits and the stop-button AnalyzeData return at once until
        /// MonitorState has run.
        /// </summary>
        private PlotState PlotState { get; set; } = PlotState.WAITING;
        Plotting.PlotViewType viewType { get; set; }
        /// <summary>
        /// Setting this only toggles the width input. The new type reaches existing loggers when
        /// UpdatePlotView or SetViewWidth is called, and new loggers get it in AddData.
        /// </summary>
        public Plotting.PlotViewType ViewType
        {
            get { return viewType; }
            set
            {
                // FULL disables the width box and its button; every other view type enables them.
                if (value == Plotting.PlotViewType.FULL)
                {
                    plot_width_box.IsEnabled = false;
                    plot_width_button.IsEnabled = false;
                }
                else
                {
                    plot_width_box.IsEnabled = true;
                    plot_width_button.IsEnabled = true;
                }
                viewType = value;
            }
        }
        public int Sample { get; set; }
        /// <summary>
        /// Width of the x axis in seconds. The constructor writes it into the width box, and each
        /// logger created in AddData or ApplyNewUnits is given it.
        /// </summary>
        public double ViewWidth { get; set; } = 60;
        public PlotTempUnits TempUnits { get; set; }
        /// <summary>
        /// Runs while monitoring. AnalyzeState and the stop-button AnalyzeData stop it so analysis
        /// plottables are not rescaled by its tick, and MonitorState restarts it.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer UpdatePlotTimer = new()
        {
            Interval = TimeSpan.FromMilliseconds(Constants.Graph.RefreshRate)
        };
        /// <summary>
        /// Used to highlight the required point on the graph
        /// </summary>
        Crosshair HoverCrosshair = new();
        /// <summary>
        /// Used to print the point highlighted
        /// </summary>
        Text HoverText = new();
        /// <summary>
        /// Sets on all the plots in the signal dictionary if the view type is not full
        /// </summary>
        /// <param name="width">The width of the x axis (seconds)</param>
        public void SetViewWidth(double width)
        {
            // ViewWidth is stored even with no signals yet, since new signals take it.
            ViewWidth = width;
            foreach (DataLogger log in Signals.Values)
            {
                // Each logger receives the current ViewType together with the new width.
                Plotting.PlotUtils.ApplyViewType(log, ViewType, width);
            }
        }

        /// <summary>
        /// Anchored at both ends, so only a whole string of one or more digits matches. Signs,
        /// decimal points, spaces and the empty string fail.
        /// </summary>
        private Regex onlyNumbers = new("^\\d+$");
        /// <summary>
        /// Inclusive bounds for the width accepted by Apply_Button_Click; for example, "0" is
        /// rejected and "1" is accepted.
        /// </summary>
        long minWidth = 1;
        long maxWidth = 200000000000;
        /// <summary>
        /// InitializeComponent must run first, because the ViewType setter and the width text touch
        /// XAML controls.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            plot_width_box.Text = $"{ViewWidth}";

            Signals = [];
            AnalysisData = [];
            AnalyzePlots = [];
            ViewType = Plotting.PlotViewType.SLIDE;
            TempUnits = PlotTempUnits.F;

            show_vals_on_hover.IsEnabled = false;

            // Get the viewmodel and set this as the plot view object
            ViewModels.MonitorVM model = (ViewModels.MonitorVM)DataContext;
            // Assumes the XAML sets DataContext to a MonitorVM; otherwise the cast throws. The
            // view model then reaches this window through the IPlotView interface.
            model._plotView = this;

            // Disable the axis drag option
            LivePlot.UserInputProcessor.Disable();

            // Legend options
            LivePlot.Plot.Legend.Alignment = Alignment.UpperLeft;
            LivePlot.Plot.ShowLegend();

            // One pass per tick. Every logger with new data triggers its own rescale and refresh,
            // so several updated loggers cause several redraws in one tick.
            UpdatePlotTimer.Tick += (object? o, EventArgs e) =>
            {
                foreach (DataLogger log in Signals.Values)
                {
                    if (log.HasNewData)
                    {
                        LivePlot.Plot.Axes.AutoScaleY();
                        LivePlot.Refresh();

                    }
                }
            };


            // Axis visibility is switched on later by AddData, AnalyzeState or HoverMouseMove's
            // callers, so an empty plot shows none of the three labels.
            TemperatureAxis = LivePlot.Plot.Axes.Left;
            TemperatureAxis.Label.Text = "F";
            TemperatureAxis.IsVisible = false;

            AnalogAxis = LivePlot.Plot.Axes.AddLeftAxis();
            AnalogAxis.Label.Text = "Volts";
            AnalogAxis.IsVisible = false;

            ResistanceAxis = LivePlot.Plot.Axes.AddLeftAxis();
            ResistanceAxis.Label.Text = "Ohms";
            ResistanceAxis.IsVisible = false;

            // The timer starts here, so refreshes happen as soon as any logger exists, even before
            // MonitorState has run.
            UpdatePlotTimer.Start();
        }
        /// <summary>
        /// Clears the plottables added to the plot when hovering
        /// </summary>
        private void ClearHoverPlottables()
        {
            // Remove from the plot but keep for future use
            LivePlot.Plot.Remove(HoverCrosshair);
            // The objects are only taken off the plot. HoverMouseMove replaces them with freshly
            // added ones each time it shows a point.
            LivePlot.Plot.Remove(HoverText);

            HoverCrosshair.IsVisible = false;
            HoverText.IsVisible = false;
        }
        /// <summary>
        /// Handles the mouse movement with the plottables
        /// </summary>
        private void HoverMouseMove(object sender, MouseEventArgs e)
        {
            // Does nothing outside analysis or when the show-values option is off, so hovering
            // while monitoring never adds marks.
            if (PlotState == PlotState.ANALYZING && showValuesOnHover)
            {
                ScottPlot.Pixel mousePixel = new(e.GetPosition(LivePlot).X, e.GetPosition(LivePlot).Y);

                // The table is indexed by signal ID, the same key used in AnalyzePlots.
                List<TELDEMEXSignalDefinition> sigDef = TELDEMEXCommon.GetDefTableFromModId(BoardModelID!.Value);

                // This keeps track of the axes for each plottable found
                // Needed, since each of these might be on different axes
                Dictionary<int, Tuple<IYAxis, Coordinates>> NearestProspectDict = [];

                foreach (int key in AnalyzePlots.Keys)
                {
                    IYAxis axisToUse;
                    // The axis matches the one AnalyzeState assigned for that unit. A unit other
                    // than volt, kelvin or ohm is skipped and cannot be hovered.
                    switch (sigDef[key].Unit)
                    {
                        case TELDEMEXUnit.VOLT:
                            axisToUse = AnalogAxis;
                            break;
                        case TELDEMEXUnit.KELVIN:
                            axisToUse = TemperatureAxis;
                            break;
                        case TELDEMEXUnit.OHM:
                            axisToUse = ResistanceAxis;
                            break;
                        default:
                            continue;
                    }

                    // The same pixel maps to a different Y value on each axis, so the mouse is
                    // converted separately for each signal's axis.
                    Coordinates mouseCoordinates = LivePlot.Plot.GetCoordinates(mousePixel, null, axisToUse);

                    // See if the nearest point is in a certain distance radius
                    try
                    {
                        // Searches within 15 pixels of the last render. An
                        // IndexOutOfRangeException is caught and leaves this signal without a
                        // candidate.
                        DataPoint nearest = AnalyzePlots[key].GetNearestX(mouseCoordinates, LivePlot.Plot.LastRender, 15);

                        NearestProspectDict.Add(key, new(axisToUse, nearest.Coordinates));
                    }
                    catch (IndexOutOfRangeException)
                    {
                    }

                }

                // Find the nearest plottable to the mouse.
                // Compares pixel coordinates
                int? NearestKey = null;
                double closestDistance = double.MaxValue;
                // Distances are compared in pixels because candidates live on axes with different
                // units. For example, with the mouse at (100,100), a candidate at (103,104) is 5
                // px away and beats one at (110,100), which is 10 px away.
                foreach (int key in NearestProspectDict.Keys)
                {
                    Pixel refPixel = mousePixel;
                    Pixel prosPixel = LivePlot.Plot.GetPixel(NearestProspectDict[key].Item2, LivePlot.Plot.Axes.Bottom, NearestProspectDict[key].Item1);

                    double dist = refPixel.DistanceFrom(prosPixel);

                    if (dist < closestDistance)
                    {
                        NearestKey = key;
                        closestDistance = dist;
                    }
                }

                // There is no values close to the mouse
                // Or the distance is the max distance there could be
                if (closestDistance > 15)
                {
                    // Reached when the best candidate is farther than 15 px, or when there are no
                    // candidates and closestDistance is still double.MaxValue. The old marks are
                    // removed and the plot is redrawn.
                    NearestKey = null;
                    ClearHoverPlottables();
                    LivePlot.Refresh();
                    return;
                }

                if (NearestKey != null)
                {
                    SignalXY nearSignal = AnalyzePlots[NearestKey.Value];
                    IYAxis axisToUse = NearestProspectDict[NearestKey.Value].Item1;
                    Coordinates nearPoint = NearestProspectDict[NearestKey.Value].Item2;

                    // Remove the current plottables for the hover
                    ClearHoverPlottables();


                    // Add crosshair
                    HoverCrosshair = LivePlot.Plot.Add.Crosshair(0, 0);
                    // A new crosshair is added on every qualifying move. The previous one was
                    // removed by ClearHoverPlottables just before.
                    HoverCrosshair.IsVisible = false;

                    HoverCrosshair.MarkerShape = MarkerShape.Cross;
                    HoverCrosshair.MarkerLineWidth = 2;
                    HoverCrosshair.MarkerSize = 15;
                    // Binding to the signal's own Y axis makes Position use that axis's units, so
                    // the cross lands on the plotted point.
                    HoverCrosshair.Axes.YAxis = axisToUse;

                    HoverCrosshair.IsVisible = true;
                    HoverCrosshair.Position = nearPoint;
                    // Uses the marker fill color, which AnalyzeState and ApplyNewUnits set to the
                    // line color, so the marks match the hovered series.
                    HoverCrosshair.LineColor = nearSignal.MarkerStyle.FillColor;
                    HoverCrosshair.MarkerLineColor = nearSignal.MarkerStyle.FillColor;

                    // Add text
                    HoverText = LivePlot.Plot.Add.Text("", 0, 0);
                    HoverText.LabelAlignment = Alignment.LowerLeft;
                    HoverText.LabelBold = true;
                    HoverText.OffsetX = 7;
                    // These offsets shift the label 7 pixels away from the point so it does not
                    // sit on the cross marker.
                    HoverText.OffsetY = -7;
                    HoverText.Axes.YAxis = axisToUse;

                    HoverText.IsVisible = true;
                    HoverText.Location = nearPoint;
                    // Formats up to two decimals; for example, X 12.3456 and Y 300 give "12.35,
                    // 300".
                    HoverText.LabelText = $"{nearPoint.X:0.##}, {nearPoint.Y:0.##}";
                    HoverText.LabelFontColor = nearSignal.MarkerStyle.FillColor;


                    LivePlot.Refresh();
                }
                else
                {
                    ClearHoverPlottables();
                }
            }
        }

        /// <summary>
        /// Legend names come only from the two listed model tables; any other model throws. The
        /// signal ID indexes the table directly, so an ID past its end throws as well.
        /// </summary>
        private static string GetLegendNameFromID(TELDEMEXModelID modId, int id)
        {
            List<TELDEMEXSignalDefinition> table = new();
            switch (modId)
            {
                case TELDEMEXModelID.MODID_TELDEMEX30001:
                    table = TELDEMEXCommonSignalDefinitions.TELDEMEX30001SignalTable;
                    break;
                case TELDEMEXModelID.MODID_TELDEMEX30002:
                    table = TELDEMEXCommonSignalDefinitions.TELDEMEX30002SignalTable;
                    break;
                default:
                    throw new Exception("Only Peltevan thermal measurement boards are supported with Peltevan Hub");
            }

            return table[id].ShortName;
        }

        /// <summary>
        /// Expand-only scaling widens limits to fit data but never shrinks them. The analog axis
        /// joins only while analyzing.
        /// </summary>
        private void AutoScaleExpandY()
        {
            LivePlot.Plot.Axes.AutoScaleExpandY(TemperatureAxis);
            LivePlot.Plot.Axes.AutoScaleExpandY(ResistanceAxis);
            if (PlotState == PlotState.ANALYZING)
                LivePlot.Plot.Axes.AutoScaleExpandY(AnalogAxis);
        }

        /// <summary>
        /// After autoscaling, a voltage span under 5 is replaced by a fixed 0 to 5 range. For
        /// example, analog data from 1.2 to 1.4 (span 0.2) shows as 0 to 5.
        /// </summary>
        private void AutoScaleY()
        {
            LivePlot.Plot.Axes.AutoScaleY(TemperatureAxis);
            LivePlot.Plot.Axes.AutoScaleY(ResistanceAxis);
            if (PlotState == PlotState.ANALYZING)
                LivePlot.Plot.Axes.AutoScaleY(AnalogAxis);

            // bad voltage scale exclusion
            if (AnalogAxis.Range.Span < 5)
            {
                LivePlot.Plot.Axes.SetLimitsY(0, 5, AnalogAxis); // Lock the axis to 0V then scale
            }
        }

        private void AutoScaleX()
        {
            LivePlot.Plot.Axes.AutoScaleX();
        }

        private void Home()
        {
            // Rescales every axis to fit all data. It is used for fitData in AnalyzeState and
            // after a unit change while analyzing.
            LivePlot.Plot.Axes.AutoScale();
        }

        /// <summary>
        /// Refresh the entire plot
        /// </summary>
        private void UpdatePlotView()
        {
            foreach (var log in Signals.Values)
            {
                // Reapplies the current view type and stored width to every live logger after a
                // view button changes ViewType.
                Plotting.PlotUtils.ApplyViewType(log, ViewType, ViewWidth);
            }

            LivePlot.Refresh();
            LivePlot.Plot.Axes.AutoScaleY();
            LivePlot.Refresh();
        }

        /// <summary>
        /// Builds the analysis view. It stops the timer, clears all plottables, hides the axes,
        /// filters each signal to in-limit points, and plots the remaining points as SignalXY on
        /// the axis for its unit. It then stores the results and switches to ANALYZING with hover
        /// attached. plotData is modified: its lists are replaced by the filtered ones and the
        /// dictionary itself becomes AnalysisData.
        /// </summary>
        public void AnalyzeState(TELDEMEXModelID modId, Dictionary<int, List<Coordinates>> plotData, bool fitData = false)
        {
            UpdatePlotTimer.Stop();

            // Clears every plottable, including the live loggers and any hover marks, before the
            // static series are added.
            ResetPlot();

            TemperatureAxis.IsVisible = false;
            AnalogAxis.IsVisible = false;
            ResistanceAxis.IsVisible = false;

            List<TELDEMEXSignalDefinition> sigDef = TELDEMEXCommon.GetDefTableFromModId(modId);
            Dictionary<int, SignalXY> signals = [];

            foreach (var key in plotData.Keys)
            {
                List<Coordinates> inRange = [];

                foreach (var coord in plotData[key])
                {
                    double yVal = coord.Y;

                    // Convert yval from seletected units to kelvin for proper comparison between in-range and out-of-range for G1's
                    // Only do this when the unit is temperature
                    if (sigDef[key].Unit == TELDEMEXUnit.KELVIN)
                    {
                        if (!TemperatureAxis.IsVisible)
                            TemperatureAxis.IsVisible = true;

                        // Only the comparison value is converted to Kelvin from the current
                        // display units; the stored coordinate keeps its display units. For
                        // example, a 77 °F point is checked as its Kelvin equivalent.
                        yVal = PeltevanViewConfigUtils.ToKelvin(GetTempUnits(), coord.Y);
                    }

                    // Use kelvin to compare
                    if (TELDEMEXCommon.SigInLimits(yVal, sigDef[key]))
                    {
                        inRange.Add(coord);
                    }
                }

                // Overwrite out-of-range data
                plotData[key].Clear();
                // The caller's original list was just emptied, and the entry now holds a new list
                // with only the in-range points.
                plotData[key] = [.. inRange];

                PeltevanViewConfigUtils.CoordinatesToXY(plotData[key], out List<double> x, out List<double> y);

                // The coordinates are copied into new arrays, so later edits to the list do not
                // move the plotted series.
                SignalXY newSignal = LivePlot.Plot.Add.SignalXY(x.ToArray(), y.ToArray());

                // Decide which units should be affected
                if (sigDef[key].Unit == TELDEMEXUnit.VOLT)
                {
                    // Volt signals go on the analog axis, ohm signals on the resistance axis, and
                    // everything else on the temperature axis.
                    if (!AnalogAxis.IsVisible)
                        AnalogAxis.IsVisible = true;
                    newSignal.Axes.YAxis = AnalogAxis;
                }
                else if (sigDef[key].Unit == TELDEMEXUnit.OHM)
                {
                    newSignal.Axes.YAxis = ResistanceAxis;
                    ResistanceAxis.IsVisible = true;
                }
                else
                    newSignal.Axes.YAxis = TemperatureAxis;

                // The color comes straight from PlotColors by ID, and the marker is filled with
                // the same color, which hover later reads.
                newSignal.LineColor = PlotColors[key];
                newSignal.MarkerStyle = new(MarkerShape.FilledCircle, 5, newSignal.LineColor);
                newSignal.LegendText = GetLegendNameFromID(modId, key);

                signals.Add(key, newSignal);
            }

            // Fix limits onto the graph and lock the axies (since the plot is not working otherwise)
            if (fitData)
                Home();

            AnalysisData.Clear();
            // AnalysisData now refers to the same dictionary object the caller passed in.
            AnalysisData = plotData;

            AnalyzePlots = signals;

            // Pan and zoom are allowed only while analyzing; MonitorState disables them again.
            LivePlot.UserInputProcessor.Enable();

            // Might not render otherwise
            LivePlot.Plot.ShowLegend();
            LivePlot.Refresh();
            // Runs after Home, so even with fitData the analog axis ends up fixed at 0 to 5.
            LivePlot.Plot.Axes.SetLimitsY(0, 5, AnalogAxis); // Lock the axis to 0V then scale


            BoardModelID = modId;
            // ANALYZING enables hover and sends ApplyNewUnits down its analysis branch.
            PlotState = PlotState.ANALYZING;

            show_vals_on_hover.IsEnabled = true;
            // The hover handler is tied to analysis, once. MonitorState detaches it again.
            LivePlot.MouseMove -= HoverMouseMove;
            LivePlot.MouseMove += HoverMouseMove;
        }

        /// <summary>
        /// Returns to live plotting. It clears plottables and logger data so AddData starts new
        /// loggers, restarts the timer, disables mouse input and detaches hover. BoardModelID is
        /// cleared so ApplyNewUnits asks the board for its model.
        /// </summary>
        public void MonitorState()
        {
            ResetPlot();
            ClearData();
            UpdatePlotTimer.Start();

            BoardModelID = null;
            LivePlot.UserInputProcessor.Disable();


            LivePlot.MouseMove -= HoverMouseMove;

            TemperatureAxis.IsVisible = false;
            AnalogAxis.IsVisible = false;
            ResistanceAxis.IsVisible = false;

            PlotState = PlotState.MONITORING;
            show_vals_on_hover.IsEnabled = false;
        }

        /// <summary>
        /// Gets the value that follows current plot unit setting
        /// </summary>
        private double GetValueInUnits(double val)
        {
            // The input is taken as Kelvin and returned in the current TempUnits; an undefined
            // enum value throws.
            switch (TempUnits)
            {
                case PlotTempUnits.F:
                    return PeltevanViewConfigUtils.KtoF(val);
                case PlotTempUnits.K:
                    return val;
                case PlotTempUnits.C:
                    return PeltevanViewConfigUtils.KtoC(val);
                default:
                    throw new Exception("Temp units is invalid");
            }
        }

        private static Color GetColorFromID(int id)
        {
            try
            {
                // An ID outside the list raises an exception that is caught here, and black is
                // returned instead.
                return PlotColors[id];
            }
            catch (Exception)
            {
                return Colors.Black;
            }
        }

        private void SetAxisLabelUnits(PlotTempUnits unit)
        {
            // The label follows the TempUnits property; the only caller passes TempUnits, so both
            // agree.
            switch (TempUnits)
            {
                case PlotTempUnits.F:
                    TemperatureAxis.Label.Text = $"°F";
                    break;
                case PlotTempUnits.K:
                    TemperatureAxis.Label.Text = $"°K";
                    break;
                case PlotTempUnits.C:
                    TemperatureAxis.Label.Text = $"°C";
                    break;
                default:
                    throw new ArgumentException("Invalid temperature units");
            }
        }

        /// <summary>
        /// Rebuilds every plottable after TempUnits changes. Each temperature value goes from
        /// lastUnits to Kelvin and then to the new units; other units are copied unchanged. For
        /// example, a 25 °C reading becomes its Kelvin value and then 77 °F.
        /// </summary>
        private void ApplyNewUnits(PlotTempUnits lastUnits)
        {
            // Nothing has been plotted yet while WAITING.
            if (PlotState == PlotState.WAITING)
                return;

            // The model comes from the analysis state or else from the connected board. If both
            // are null, .Value throws InvalidOperationException.
            TELDEMEXModelID modId = (BoardModelID ?? Data.DAppData.GetPeltevan(false)?.GetModelId()).Value;
            List<TELDEMEXSignalDefinition> defList = TELDEMEXCommon.GetDefTableFromModId(modId);

            // monitoring
            if (PlotState == PlotState.MONITORING)
            {
                foreach (var key in Signals.Keys)
                {
                    // A fresh logger is filled with converted copies of the old points, so the
                    // live series keeps its full history in the new units.
                    DataLogger dl = LivePlot.Plot.Add.DataLogger();

                    for (int i = 0; i < Signals[key].Data.Coordinates.Count; i++)
                    {
                        double val = Signals[key].Data.Coordinates[i].Y;

                        // Only for kelvin/fahreneheit/celcius axis
                        if (defList[key].Unit == TELDEMEXUnit.KELVIN)
                        {
                            // Figure out what the original unit was and uncovert it to a fundamental unit
                            double currentVal = PeltevanViewConfigUtils.ToKelvin(lastUnits, val);
                            val = GetValueInUnits(currentVal);
                        }

                        dl.Add(Signals[key].Data.Coordinates[i].X, val);
                    }

                    if (defList[key].Unit == TELDEMEXUnit.KELVIN)
                        dl.Axes.YAxis = TemperatureAxis;
                    else if (defList[key].Unit == TELDEMEXUnit.OHM)
                        dl.Axes.YAxis = ResistanceAxis;
                    else
                        dl.Axes.YAxis = AnalogAxis;

                    dl.Color = GetColorFromID(key);
                    dl.LegendText = GetLegendNameFromID(modId, key);
                    dl.MarkerStyle = new(MarkerShape.FilledCircle, 5, dl.Color);

                    // viewType is the backing field of ViewType, so the rebuilt logger keeps the
                    // current view and width.
                    Plotting.PlotUtils.ApplyViewType(dl, viewType, ViewWidth);

                    // The old logger is taken off the plot before its dictionary entry is
                    // replaced, so AddData appends only to the new one.
                    LivePlot.Plot.Remove(Signals[key]);
                    Signals[key] = dl;
                }

            }
            else // when analyzing, that means the coordinate data is also in a double list (since it needs to be a list rather than a ref)
            {
                LivePlot.Plot.Clear();

                foreach (var key in AnalysisData.Keys)
                {
                    // Convert logger data into coordinates
                    PeltevanViewConfigUtils.CoordinatesToXY(AnalysisData[key], out var x, out var y);
                    // Each series is dropped and then rebuilt from AnalysisData, keeping its axis,
                    // color and legend name.
                    LivePlot.Plot.Remove(AnalyzePlots[key]);
                    AnalyzePlots.Remove(key);

                    // Convert all y coordinates into the next unit
                    for (int i = 0; i < y.Count; i++)
                    {
                        double newVal = y[i];

                        if (defList[key].Unit == TELDEMEXUnit.KELVIN)
                        {
                            double currentVal = PeltevanViewConfigUtils.ToKelvin(lastUnits, y[i]);
                            newVal = GetValueInUnits(currentVal);
                        }

                        // Both the plotted array and the stored AnalysisData are rewritten, so the
                        // next unit change converts from these values.
                        y[i] = newVal;
                        AnalysisData[key][i] = new(AnalysisData[key][i].X, newVal);
                        // Update the analysis data to the new format
                        // Please note that this must be a list (not an IEnumerable or a ref)
                    }

                    SignalXY newPlot = LivePlot.Plot.Add.SignalXY(x.ToArray(), y.ToArray());

                    if (defList[key].Unit == TELDEMEXUnit.KELVIN)
                        newPlot.Axes.YAxis = TemperatureAxis;
                    else if (defList[key].Unit == TELDEMEXUnit.OHM)
                        newPlot.Axes.YAxis = ResistanceAxis;
                    else
                        newPlot.Axes.YAxis = AnalogAxis;

                    newPlot.LineColor = GetColorFromID(key);
                    newPlot.MarkerStyle = new(MarkerShape.FilledCircle, 5, newPlot.LineColor);
                    newPlot.LegendText = GetLegendNameFromID(modId, key);

                    AnalyzePlots.Add(key, newPlot);
                }
            }

            // Updates the axis label and then tells the view model so its temperature header uses
            // the same units.
            SetAxisLabelUnits(TempUnits);
            // Fixes the temperature header
            ((IxneNia.ViewModels.MonitorVM)DataContext).UpdateUnits(modId, lastUnits, TempUnits);


            // Monitoring only widens the Y limits, keeping the live window. Analysis rescales
            // everything to fit the converted data.
            if (PlotState == PlotState.MONITORING)
            {
                AutoScaleExpandY();
            }
            else
            {
                Home();
            }

            LivePlot.Plot.ShowLegend();
            LivePlot.Refresh();
        }

        /// <summary>
        /// Records one reading at the current Unix time, rounded to one decimal (for example,
        /// 23.456 becomes 23.5). Temperature readings are taken as Kelvin and shown in the display
        /// units. A faulted reading is dropped after the temperature axis may already have been
        /// made visible.
        /// </summary>
        public void AddData(TELDEMEXModelID modId, Plotting.PlotSignalData d)
        {
            double time = PeltevanViewConfigUtils.GetUnixTimestamp();

            // Round to one decimal place
            d.Value = Math.Round(d.Value, 1);

            List<TELDEMEXSignalDefinition> defList = TELDEMEXCommon.GetDefTableFromModId(modId);

            double value = d.Value;
            if (defList[d.ID].Unit == TELDEMEXUnit.KELVIN)
            {
                if (!TemperatureAxis.IsVisible)
                    TemperatureAxis.IsVisible = true;

                value = GetValueInUnits(d.Value);
            }

            if (d.Faulted)
                return;

            // The first reading for an ID creates its logger, with axis, color, legend and view
            // settings; later readings are appended.
            if (!Signals.ContainsKey(d.ID))
            {
                DataLogger logger = LivePlot.Plot.Add.DataLogger();
                IYAxis axisToUse;

                if (defList[d.ID].Unit == TELDEMEXUnit.VOLT)
                {
                    if (!AnalogAxis.IsVisible)
                        AnalogAxis.IsVisible = true;
                    axisToUse = AnalogAxis;
                }
                else if (defList[d.ID].Unit == TELDEMEXUnit.OHM)
                {
                    axisToUse = ResistanceAxis;
                    ResistanceAxis.IsVisible = true;
                }
                else
                    axisToUse = TemperatureAxis;


                logger.Axes.YAxis = axisToUse;
                logger.Color = GetColorFromID(d.ID);
                logger.LegendText = GetLegendNameFromID(modId, d.ID);
                logger.MarkerStyle = new(MarkerShape.FilledCircle, 5, logger.Color);

                Plotting.PlotUtils.ApplyViewType(logger, ViewType, ViewWidth);

                logger.Add(time, value);
                Signals.Add(d.ID, logger);
            }
            else
            {
                Signals[d.ID].Add(time, value);
            }
        }

        /// <summary>
        /// Empties each logger's stored points and then forgets the loggers. Removing them from the
        /// plot is left to ResetPlot, which MonitorState calls first.
        /// </summary>
        public void ClearData()
        {
            foreach (DataLogger log in Signals.Values)
                log.Data.Coordinates.Clear();

            Signals.Clear();
        }


        /// <summary>
        /// Clears the plottables only, not the data
        /// </summary>
        public void ResetPlot()
        {
            // Plot.Clear removes every plottable, including loggers, analysis series and hover
            // marks, while the Signals and AnalysisData dictionaries keep their contents.
            LivePlot.Plot.Clear();
            LivePlot.Refresh();
        }

        /// <summary>
        /// Column key -1 holds timestamps, and every other column is paired with them by index. For
        /// example, times [0,1,2] and column [20.1,20.2] give (0,20.1) and (1,20.2). A column
        /// longer than the time column throws when it runs out of timestamps.
        /// </summary>
        public void AnalyzeData(TELDEMEXModelID modId, Dictionary<int, List<double>> csvColumns)
        {
            Dictionary<int, List<Coordinates>> plot = [];

            csvColumns.TryGetValue(-1, out List<double>? timeVals); // the time column is required, since other IDs use this timestamp

            // Without the time column there is nothing to align values against, so an error box is
            // shown and the view is left unchanged.
            if (timeVals == null)
            {
                MessageBox.Show("Invalid Peltevan log file", "Peltevan Hub", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            foreach (int id in csvColumns.Keys)
            {
                if (id != -1)
                {
                    List<Coordinates> vals2 = [];

                    for (int i = 0; i < csvColumns[id].Count; i++)
                    {
                        vals2.Add(new Coordinates(timeVals[i], csvColumns[id][i]));
                    }

                    plot.Add(id, vals2);

                }
            }

            // TempUnits is K during AnalyzeState, so the limit check treats file temperatures as
            // Kelvin unchanged. Afterwards, switching to F and calling ApplyNewUnits with K
            // converts the plotted values to Fahrenheit to match the checked F radio button.
            TempUnits = PlotTempUnits.K;
            radio_units_c.IsChecked = false;
            radio_units_f.IsChecked = true;
            radio_units_k.IsChecked = false;

            AnalyzeState(modId, plot, true); // fixes limits so all of the data is visible

            // Update graph units
            TempUnits = PlotTempUnits.F;
            ApplyNewUnits(PlotTempUnits.K);
        }

        /// <summary>
        /// Convert monitoring state into analysis state (used normally when the stop button is pushed)
        /// </summary>
        public void AnalyzeData(TELDEMEXModelID? modId = null)
        {
            // Only a live MONITORING session can be turned into analysis.
            if (PlotState == PlotState.WAITING || PlotState == PlotState.ANALYZING)
                return;

            Dictionary<int, List<Coordinates>> plot = [];

            // Stop any pending updates to the plot
            UpdatePlotTimer.Stop();

            foreach (int key in Signals.Keys)
            {
                plot.Add(key, [.. Signals[key].Data.Coordinates]); // Need to create a COPY of the data, since the old plottables need to be replaced
            }

            // Resolves the issue when the user stops the emulator and the hardware wrapper is unable to find the board
            // Thus the user can not communicate with the board to read through all of the data in the log file
            if (modId == null)
            {
                // Falls back to the connected board's model when the caller gives none.
                modId = Data.DAppData.GetPeltevan(false)?.GetModelId();
            }

            // If neither the caller nor the board supplies a model, this throws before any plot
            // state changes.
            ArgumentNullException.ThrowIfNull(modId, "modelId");

            AnalyzeState(modId.Value, plot);
        }

        public void StartPlotting()
        {
            MonitorState();
        }

        public bool GetIsLiveLogging()
        {
            return PlotState == PlotState.MONITORING;
        }

        public PlotTempUnits GetTempUnits()
        {
            return TempUnits;
        }

        private void Jump_Click(object sender, RoutedEventArgs e)
        {
            // The Jump, Slide and Full handlers set ViewType and then reapply it with the current
            // width to every live logger.
            ViewType = Plotting.PlotViewType.JUMP;
            UpdatePlotView();
        }

        private void Slide_Click(object sender, RoutedEventArgs e)
        {
            ViewType = Plotting.PlotViewType.SLIDE;
            UpdatePlotView();
        }

        private void Full_Click(object sender, RoutedEventArgs e)
        {
            ViewType = Plotting.PlotViewType.FULL;
            UpdatePlotView();
        }

        private void Scale_Y_Click(object sender, RoutedEventArgs e)
        {
            // The Scale and Home handlers rescale and then refresh, since the rescale helpers do
            // not redraw on their own.
            AutoScaleY();
            LivePlot.Refresh();
        }

        private void Scale_X_Click(object sender, RoutedEventArgs e)
        {
            AutoScaleX();
            LivePlot.Refresh();
        }

        private void Home_Click(object sender, RoutedEventArgs e)
        {
            Home();
            LivePlot.Refresh();
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            AnalyzeData();
        }

        void Plotting.IPlotView.SetShowValuesOnHover(bool showMarkers)
        {
            // Turning the option either way removes any current hover marks and redraws.
            showValuesOnHover = showMarkers;
            ClearHoverPlottables();
            LivePlot.Refresh();
        }

        bool showValuesOnHover = false;

        private bool TextOK(string text)
        {
            // Shared by typing and pasting, so both accept digits only.
            return onlyNumbers.IsMatch(text);
        }

        /// <summary>
        /// Validates the width text: empty, unparsable or out-of-range input marks the box red and
        /// changes nothing. For example, "300" resets the border to light gray and sets a 300
        /// second width. Int64.Parse throws on a value too large for a long, and that is caught as
        /// wrong input.
        /// </summary>
        private void Apply_Button_Click(object sender, RoutedEventArgs e)
        {
            string text = plot_width_box.Text;

            Action wronginput = new(() => { plot_width_box.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red); });

            if (string.IsNullOrEmpty(text))
            {
                wronginput();
                return;
            }

            long res;
            try
            {
                res = Int64.Parse(text);
            }
            catch (Exception)
            {
                wronginput();
                return;
            }

            if (res > maxWidth || res < minWidth)
            {
                wronginput();
                return;
            }

            plot_width_box.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);

            SetViewWidth(res);
            LivePlot.Plot.Axes.AutoScaleY(); // Avoids the issue where the axis is out of scale
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled rejects any typed text that is not digits.
            e.Handled = !TextOK(e.Text);
        }

        private void TextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Only string data can be pasted, and only when every character is a digit; anything
            // else is cancelled.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = (String)e.DataObject.GetData(typeof(string));
                if (!TextOK(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        // This is what is needed to deselect the tab control selection after clicking
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((FrameworkElement)sender).Focus();
        }

        /// <summary>
        /// Reads the checked radio button; none checked throws. The plot is rebuilt only when the
        /// units actually change, with the previous units passed so values convert from them.
        /// </summary>
        private void Units_Changed_Click(object sender, RoutedEventArgs e)
        {
            PlotTempUnits lastPlotTemp = TempUnits;

            if (radio_units_c.IsChecked == true)
                TempUnits = PlotTempUnits.C;
            else if (radio_units_f.IsChecked == true)
                TempUnits = PlotTempUnits.F;
            else if (radio_units_k.IsChecked == true)
                TempUnits = PlotTempUnits.K;
            else
                throw new Exception("Radio button selection options cannot be all null");

            if (lastPlotTemp != TempUnits)
                ApplyNewUnits(lastPlotTemp);
        }
    }
}
