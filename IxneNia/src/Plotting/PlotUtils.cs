/*
 * Applies a PlotViewType to a ScottPlot DataLogger, using width as the visible span for JUMP and
 * SLIDE.
 */
using ScottPlot.Plottables;

namespace IxneNia.Plotting
{
    public static class PlotUtils
    {
        public static void ApplyViewType(DataLogger d, PlotViewType v, double width = 50)
        {
            switch(v)
            {
                case PlotViewType.FULL:
                    d.ViewFull();
                    break;
                case PlotViewType.JUMP:
                    d.ViewJump(width, 0.5);
                    break;
                case PlotViewType.SLIDE:
                    d.ViewSlide(width);
                    // Any other value leaves the view unchanged.
                    break;
            }


        }
    }
}
