using System;
using System.Collections.Generic;
using System.Globalization;
using IxriTo.Enums;

namespace MibeFen.Types
{
    public class RssChannelItem
    {
        public string title { get; set; }
        public string description { get; set; }
        public DateTime pubDate { get; set; }
    }

    /// <summary>
    /// A read RSS channel: its title and description and its items.
    /// </summary>
    public class RssChannelData
    {
        public bool Success { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public List<RssChannelItem> Items { get; set; } = new List<RssChannelItem>();

        private int position = -1;

        /// <summary>
        /// The item after the one given last time, going round the list; only items published
        /// in the current month, week or day count when the display type asks for it (items without
        /// a date always count). Null when no item counts.
        /// </summary>
        public RssChannelItem GetNextItem(EduChannelDisplayType displayType)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                position = (position + 1) % Items.Count;
                if (IsShown(Items[position].pubDate.Date, displayType))
                    return Items[position];
            }
            return null;
        }

        private static bool IsShown(DateTime date, EduChannelDisplayType displayType)
        {
            DateTime today = DateTime.Today;
            if (date == DateTime.MinValue)
                return true;
            switch (displayType)
            {
                case EduChannelDisplayType.DISPLAY_THIS_MONTH:
                    return date.Year == today.Year && date.Month == today.Month;
                case EduChannelDisplayType.DISPLAY_THIS_WEEK:
                    int fromWeekStart = ((int)today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
                    DateTime weekStart = today.AddDays(-fromWeekStart);
                    return date >= weekStart && date < weekStart.AddDays(7);
                case EduChannelDisplayType.DISPLAY_THIS_DAY:
                    return date == today;
                default:
                    return true;
            }
        }
    }
}
