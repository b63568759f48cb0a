/*
 * Temperature units a plot reports: Fahrenheit, kelvin or Celsius.
 */
namespace IxneNia.Utilities
{
    public enum PlotTempUnits
    {
        F,
        K,
        C
    }
}
