/*
 * Holds one day's enabled flag and its from and to times as separate hour and minute values. The
 * defaults are disabled over 00:00 to 23:59, and the class has copy and XML read and write
 * helpers. WeekSchedule keeps one of these per weekday.
 */
using System;
using System.Xml;
using IxriTo.Utils;

namespace IxriTo.XmlTypes
{
    [Serializable]
    public class TimeItem
    {

        public bool Enabled { get; set; }
        public int FromHour { get; set; }
        public int FromMin { get; set; }
        public int ToHour { get; set; }
        public int ToMin { get; set; }

        public TimeItem()
        {
            Enabled = false;
            FromHour = 0;
            FromMin = 0;
            ToHour = 23;
            ToMin = 59;
        }

        /// <summary>
        /// Copies the five values into this instance; a null copiedItem throws
        /// NullReferenceException.
        /// </summary>
        public void Copy(TimeItem copiedItem)
        {
            Enabled = copiedItem.Enabled;
            FromHour = copiedItem.FromHour;
            FromMin = copiedItem.FromMin;
            ToHour = copiedItem.ToHour;
            ToMin = copiedItem.ToMin;
        }
        public void SetFromTime()
        {
        }

        /// <summary>
        /// Passes each property's current value as the fallback argument, unlike TickerRssData,
        /// which passes fixed literals.
        /// </summary>
        public void FromXml(XmlNode node)
        {
            Enabled = XmlUtils.GetBool(node, "Enabled", Enabled);
            FromHour = XmlUtils.GetInt(node, "FromHour", FromHour);
            FromMin = XmlUtils.GetInt(node, "FromMin", FromMin);
            ToHour = XmlUtils.GetInt(node, "ToHour", ToHour);
            ToMin = XmlUtils.GetInt(node, "ToMin", ToMin);
        }

        public void ToXml(XmlNode node)
        {
            XmlUtils.SetBool(node, "Enabled", Enabled);
            XmlUtils.SetInt(node, "FromHour", FromHour);
            XmlUtils.SetInt(node, "FromMin", FromMin);
            XmlUtils.SetInt(node, "ToHour", ToHour);
            XmlUtils.SetInt(node, "ToMin", ToMin);
        }
    }
}
