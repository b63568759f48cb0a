/*
 * Lists the three states a plot can be in.
 */
namespace IxneNia 
{
    public enum PlotState
    {
        MONITORING,
        ANALYZING,
        WAITING
    }
}
