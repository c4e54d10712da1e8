/*
 * Chooses how many entries are shown, from all entries down to just the current day, with
 * DISPLAY_ALL as the zero default.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum EduChannelDisplayType
    {
        [Description("EntriesAll")]DISPLAY_ALL = 0,
        [Description("EntriesPerMonth")]DISPLAY_THIS_MONTH = 1,
        [Description("EntriesPerWeek")]DISPLAY_THIS_WEEK = 2,
        [Description("EntriesPerDay")]DISPLAY_THIS_DAY = 3
    }
}
