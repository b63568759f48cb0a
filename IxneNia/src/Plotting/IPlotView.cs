/*
 * Contract for a plot view: adding samples per model ID, resetting, setting view width, analyzing
 * data with or without int-keyed CSV columns, hover values, live-logging state and temperature
 * units.
 */
using IxneNia.Utilities;
using TELDEMEX_Common;

namespace IxneNia.Plotting
{
    public interface IPlotView
    {
        public void AddData(TELDEMEXModelID modId, PlotSignalData y);
        void ResetPlot();
        public void SetViewWidth(double width);
        public void AnalyzeData(TELDEMEXModelID modId, Dictionary<int, List<double>> csvColumns);
        public void AnalyzeData(TELDEMEXModelID? modId = null);
        public void StartPlotting();
        public bool GetIsLiveLogging();
        public void SetShowValuesOnHover(bool showMarkers);
        public PlotTempUnits GetTempUnits();
    }
}
