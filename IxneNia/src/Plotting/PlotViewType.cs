namespace IxneNia.Plotting
{
    public enum PlotViewType
    {
        FULL, // view entire signal
        JUMP, // view of specific time frame.. jump to next view when time frame has passed
        SLIDE // view of of specific time frame.. view next frame progressivly as time passes
    }
}
