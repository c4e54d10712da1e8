/*
 * Holds seven TimeItem entries indexed by (int)DayOfWeek, with Sunday as 0. It answers time-window
 * questions: whether now falls inside today's window, what today's turn-off time is, and when the
 * next turn-on time is. Every day accessor goes through CheckDaysLimitInit, which brings the list
 * to exactly seven entries, so an empty list from the constructor or from deserialization is
 * filled with disabled defaults on first use. When no day is enabled, IsNowDaysLimitsEnabled
 * imposes no limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxriTo.Utils;

namespace IxriTo.XmlTypes
{
    [Serializable]
    public class WeekSchedule
    {
        public List<TimeItem> DaysLimits { get; set; }

        public WeekSchedule()
        {
            DaysLimits = new List<TimeItem>();
        }

        /// <summary>
        /// A list with fewer than seven entries is replaced whole by seven defaults, discarding any
        /// partial entries; a list with more than seven is trimmed to the first seven.
        /// </summary>
        void CheckDaysLimitInit()
        {
            if (DaysLimits == null || DaysLimits.Count < 7)
            {
                DaysLimits = new List<TimeItem>();
                for(int i=0; i < 7; i++)
                    DaysLimits.Add(new TimeItem());
            }

            if (DaysLimits.Count > 7)
                DaysLimits.RemoveRange(7, DaysLimits.Count - 7);

        }

        /// <summary>
        /// After Clear, the list holds copies of exactly the source's entries, so its count matches
        /// the source's. If that count is under seven, the next accessor call replaces the copies
        /// with defaults. A null copiedItem throws.
        /// </summary>
        public void Copy(WeekSchedule copiedItem)
        {
            CheckDaysLimitInit();

            DaysLimits.Clear();

            for (int i = 0; i < copiedItem.DaysLimits.Count; i++)
            {
                TimeItem newItem = new TimeItem();
                newItem.Copy(copiedItem.DaysLimits[i]);
                DaysLimits.Add(newItem);

            }


        }

        /// <summary>
        /// The day getters and setters index by dayOfWeek directly; values outside 0 to 6 throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int GetDaysLimitsFromHour(int dayOfWeek)
        {
            CheckDaysLimitInit();
            return DaysLimits[dayOfWeek].FromHour;
        }

        public int GetDaysLimitsFromMinute(int dayOfWeek)
        {
            CheckDaysLimitInit();
            return DaysLimits[dayOfWeek].FromMin;
        }

        public int GetDaysLimitsToHour(int dayOfWeek)
        {
            CheckDaysLimitInit();
            return DaysLimits[dayOfWeek].ToHour;
        }

        public int GetDaysLimitsToMinute(int dayOfWeek)
        {
            CheckDaysLimitInit();
            return DaysLimits[dayOfWeek].ToMin;
        }

        public bool GetDaysLimitsEnabled(int dayOfWeek)
        {
            CheckDaysLimitInit();
            return DaysLimits[dayOfWeek].Enabled;
        }

        public bool DaysLimitsEnabled()
        {
            CheckDaysLimitInit();
            foreach (TimeItem timeItem in DaysLimits)
                if (timeItem.Enabled)
                    return true;

            return false;
        }

        /// <summary>
        /// Returns true when no day is enabled and false when today is disabled. Otherwise it
        /// returns whether the current time lies in today's window, inclusive, from HH:MM:00 to
        /// HH:MM:59. Example: a window of 08:00 to 17:30 allows 08:00:00 through 17:30:59. The
        /// window does not wrap past midnight, so a from time later than the to time never matches.
        /// </summary>
        public bool IsNowDaysLimitsEnabled()
        {
            if (!DaysLimitsEnabled()) 
                return true;
            if (!GetDaysLimitsEnabled((int) DateTime.Now.DayOfWeek))
                return false;

            DateTime from = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                GetDaysLimitsFromHour((int) DateTime.Now.DayOfWeek), GetDaysLimitsFromMinute((int) DateTime.Now.DayOfWeek), 0);
            DateTime to = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                GetDaysLimitsToHour((int) DateTime.Now.DayOfWeek), GetDaysLimitsToMinute((int) DateTime.Now.DayOfWeek), 59);

            return from <= DateTime.Now && to >= DateTime.Now;
        }

        /// <summary>
        /// Sets turnOffDateTime to the given day's to time with seconds 0, even when that day is
        /// disabled, and returns whether the day is enabled.
        /// </summary>
        public bool GetTurnOffTime(DateTime dateTime, out DateTime turnOffDateTime)
        {
            int dayOfWeek = (int) dateTime.DayOfWeek;
            turnOffDateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,
                GetDaysLimitsToHour(dayOfWeek), GetDaysLimitsToMinute(dayOfWeek), 0);

            return GetDaysLimitsEnabled(dayOfWeek);

        }

        /// <summary>
        /// Returns the given day's from time if that day is enabled and the time is still ahead.
        /// Otherwise it returns the from time on the first enabled day among the next seven, the
        /// seventh being the same weekday a week later. Example: Friday 18:00, with Friday from
        /// 08:00, Saturday off and Sunday from 09:30, gives Sunday 09:30. With no day enabled it
        /// returns false and leaves the given day's from time in turnOnDateTime.
        /// </summary>
        public bool GetNextTurnOnTime(DateTime afterDateTime, out DateTime turnOnDateTime)
        {
            int dayOfWeek = (int) afterDateTime.DayOfWeek;
            DateTime from = afterDateTime.Date;
            from = from.AddHours(GetDaysLimitsFromHour(dayOfWeek));
            turnOnDateTime = from.AddMinutes(GetDaysLimitsFromMinute(dayOfWeek));

            if (GetDaysLimitsEnabled(dayOfWeek))
                if (turnOnDateTime > afterDateTime)
                    return true;

            for (int i = 0; i < 7; i++)
            {
                afterDateTime = afterDateTime.AddDays(1);
                dayOfWeek = (int) afterDateTime.DayOfWeek;
                if (GetDaysLimitsEnabled(dayOfWeek))
                {
                    from = afterDateTime.Date;
                    from = from.AddHours(GetDaysLimitsFromHour(dayOfWeek));
                    turnOnDateTime = from.AddMinutes(GetDaysLimitsFromMinute(dayOfWeek));
                    return true;
                }
            }


            return false;

        }


        /// <summary>
        /// Only the hour and minute of date are used; its date part is ignored.
        /// </summary>
        public void SetDaysLimitsFrom(int dayOfWeek, DateTime date)
        {
            CheckDaysLimitInit();
            DaysLimits[dayOfWeek].FromHour = date.Hour;
            DaysLimits[dayOfWeek].FromMin = date.Minute;
        }

        public void SetDaysLimitsTo(int dayOfWeek, DateTime date)
        {
            CheckDaysLimitInit();
            DaysLimits[dayOfWeek].ToHour = date.Hour;
            DaysLimits[dayOfWeek].ToMin = date.Minute;
        }

        public void SetDaysLimitsEnabled(int dayOfWeek, bool Enabled)
        {
            CheckDaysLimitInit();
            DaysLimits[dayOfWeek].Enabled = Enabled;
        }
    }
}
