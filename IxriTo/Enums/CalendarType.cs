/*
 * Two calendar modes, with WEEKLY as zero and so the default, each tagged with a Description
 * string.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum CalendarType
    {
        [Description("Weekly")]WEEKLY = 0,
        [Description("TimeRange")]TIME_RANGE = 1
    }
}
