/*
 * Weather view: the two-day default or a simplified current forecast.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum ParamWeather
    {
        [Description("TwoDaysForcast")]Default = 0,
        [Description("SimplifiedCurrentForecast")]SimpleCurent = 1
    }
}
