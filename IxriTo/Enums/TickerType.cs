/*
 * Ticker modes: scrolling text at zero, text that replaces itself, or date and time.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum TickerType
    {
        [Description("TickerTypeScrolling")]TEXT = 0,
        [Description("TickerTypeRepleacing")]TEXT_REPLACE = 1,
        [Description("TickerTypeDateAndTime")]TEXT_DATE_TIME = 2
    }
}
