/*
 * Arrangement for air quality data: table, horizontal or vertical, with TableLayout as the zero
 * default.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum ParamAirQuality
    {
        [Description("TableLayout")]TableLayout = 0,
        [Description("HorizontalLayout")]HorizontalLayout = 1,
        [Description("VerticalLayout")]VerticalLayout = 2
    }
}
