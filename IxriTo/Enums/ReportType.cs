/*
 * Four report kinds for items: grouped by day, detailed, grouped by playlist, or grouped by
 * region.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum ReportType
    {
        [Description("ItemGroupedByDayReport")]ItemGroupedByDayReport = 0,
        [Description("ItemDetailedReport")]ItemDetailedReport = 1,
        [Description("ItemsPlaylistGroupedReport")]ItemsPlaylistGroupedReport = 2,
        [Description("ItemsRegionGroupedReport")]ItemsRegionGroupedReport = 3
    }
}
