/*
 * Describes one scheduled time window that selects a playlist. The window either recurs every
 * week, as minute offsets from the start of the week, or runs over a fixed range between DateFrom
 * and DateTo. GetStartDateTime and GetEndDateTime turn the stored values into concrete times, and
 * IsNowActive tests the current clock against them. The Set and Get helpers convert between minute
 * counts and day, hour and minute parts, and FromXml and ToXml persist every property.
 */
using IxriTo.Enums;
using IxriTo.Utils;
using System;
using System.Xml;

namespace IxriTo.XmlTypes
{
    [Serializable()]
    public class CalendarWeekItem
    {
        public int Playlist {get;set;}

        public CalendarType CalendarType { get; set; }

        /// <summary>
        /// Minutes counted from the anchor Monday 00:00 computed in GetStartDateTime, so day 0 is
        /// that Monday.
        /// </summary>
        public int StartMinuteOfWeek { get; set; }
        public int TimeSpanMinute { get; set; } //enter 10 mins for 10:00-10:10 time, value will be 10

        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }

        public bool Disabled { get; set; }

        public bool IsNowActive()
        {
            if (Disabled)
                return false;

            DateTime now = System.DateTime.Now;
            DateTime start = GetStartDateTime();
            DateTime end = GetEndDateTime();

            // For weekly items the window is also tried one week earlier. This covers a window
            // that started last week and runs past the anchor. It also covers Sunday, when the
            // anchor computed below is the following Monday and the current week's window sits 7
            // days back.
            return ((now >= start && now <= end) || (CalendarType == CalendarType.WEEKLY && now >= start.AddDays(-7) && now <= end.AddDays(-7)));
        }

        public DateTime GetStartDateTime()
        {
            if (CalendarType == CalendarType.WEEKLY)
            {
                // DayOfWeek counts Sunday as 0. From Monday to Saturday the anchor is this week's
                // Monday: Wednesday gives -3 + 1 = -2 days. Sunday gives -0 + 1 = +1, the
                // following Monday.
                DateTime startDate = (DateTime.Today).AddDays(-(int)DateTime.Today.DayOfWeek + 1);
                return startDate.AddMinutes(StartMinuteOfWeek);
            }
            else
                return DateFrom;
        }

        public DateTime GetEndDateTime()
        {
            if (CalendarType == CalendarType.WEEKLY)
            {
                DateTime startDate = (DateTime.Today).AddDays(-(int)DateTime.Today.DayOfWeek + 1); 
                return startDate.AddMinutes(StartMinuteOfWeek + TimeSpanMinute);
            }
            else
                return DateTo;
        }

        public TimeSpan GetTimeSpan()
        {
            // Only the hour and minute parts of the span are used. TimeSpanMinute 1500 (1 day and
            // 60 minutes) gives 01:00:00, and the day part is read separately through
            // GetTimeSpanDay.
            return new TimeSpan(GetTimeSpanHour(), GetTimeSpanMinute(), 0);
        }

        /// <summary>
        /// Example: SetStartMinuteOfWeek(2, 9, 30) stores 2*1440 + 540 + 30 = 3450.
        /// GetStartWeekDay, GetStartHour and GetStartMinute read this back as 3450/1440 = 2, 570/60
        /// = 9 and 570%60 = 30.
        /// </summary>
        public void SetStartMinuteOfWeek(int DayOfWeek, int Hour, int Minute)
        {
            StartMinuteOfWeek = DayOfWeek * 24 * 60 + Hour* 60 + Minute;
        }

         public void SetTimeSpan(int Days, int Hours, int Minutes)
        {
            TimeSpanMinute = Days * 24 * 60 + Hours * 60 + Minutes;
        }
        
        public int GetStartWeekDay()
        {
            return StartMinuteOfWeek / (24 * 60);
        }

        public int GetStartHour()
        {
            return (StartMinuteOfWeek % (24 * 60)) / 60;
        }

        public int GetStartMinute()
        {
            return (StartMinuteOfWeek % (24 * 60)) % 60;
        }



        public int GetTimeSpanDay()
        {
            return TimeSpanMinute / (24 * 60);
        }

        public int GetTimeSpanHour()
        {
            return (TimeSpanMinute % (24 * 60)) / 60;
        }
        public int GetTimeSpanMinute()
        {
            return (TimeSpanMinute % (24 * 60)) % 60;
        }


        public void FromXml(XmlNode node)
        {
            // Keys come from nameof, so renaming a property also changes the name it is stored
            // under in the XML, and values saved under the old name would fall back to these
            // defaults.
            this.Disabled = XmlUtils.GetBool(node, nameof(Disabled), false);
            this.Playlist = XmlUtils.GetInt(node, nameof(Playlist), 1);
            this.CalendarType = (CalendarType)XmlUtils.GetInt(node, nameof(CalendarType), (int)CalendarType.WEEKLY);
            this.StartMinuteOfWeek = XmlUtils.GetInt(node, nameof(StartMinuteOfWeek), 0);
            this.TimeSpanMinute = XmlUtils.GetInt(node, nameof(TimeSpanMinute), 0);
            // A failure reading either date resets both dates to the full range from MinValue to
            // MaxValue, even if DateFrom was already read.
            try
            {
                this.DateFrom = XmlUtils.GetDate(node, nameof(DateFrom), DateTime.MinValue);
                this.DateTo = XmlUtils.GetDate(node, nameof(DateTo), DateTime.MaxValue);
            }
            catch(Exception)
            {
                this.DateFrom = DateTime.MinValue;
                this.DateTo = DateTime.MaxValue;
            }
        }
        public void ToXml(XmlNode node)
        {
            XmlUtils.SetBool(node, nameof(Disabled), this.Disabled);
            XmlUtils.SetInt(node, nameof(Playlist), this.Playlist);
            XmlUtils.SetInt(node, nameof(CalendarType), (int)this.CalendarType);
            XmlUtils.SetInt(node, nameof(StartMinuteOfWeek), this.StartMinuteOfWeek);
            XmlUtils.SetInt(node, nameof(TimeSpanMinute), this.TimeSpanMinute);
            XmlUtils.SetDate(node, nameof(DateFrom), this.DateFrom);
            XmlUtils.SetDate(node, nameof(DateTo), this.DateTo);
        }
    }
}
