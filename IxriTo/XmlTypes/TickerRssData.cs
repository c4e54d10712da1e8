/*
 * Holds one RSS ticker feed's settings and reads and writes them as named values under an XmlNode
 * through XmlUtils, storing the two enum fields as integers.
 */
using System;
using System.Text;
using System.Xml;
using IxriTo.Enums;
using IxriTo.Utils;

namespace IxriTo.XmlTypes
{
    [Serializable]
    public class TickerRssData
    {
        public string Title { get; set; }
        public bool Disabled { get; set; }
        public bool AddTitleBeforeEveryContent { get; set; }
        public string RssUrl { get; set; }
        public int RefreshTime { get; set; }
        public RssItemDataShow RssItemDataShow{ get; set; }
        public RssItemDataShow RssChannelDataShow { get; set; }

        public TickerRssData()
        {
            Title = "";
            RssUrl = "";
            RefreshTime = 60;
            Disabled = false;
            AddTitleBeforeEveryContent = false;
            RssItemDataShow = RssItemDataShow.RSS_SHOW_TITLE;
            RssChannelDataShow = RssItemDataShow.RSS_SHOW_NONE;
        }

        /// <summary>
        /// Passes fixed fallbacks rather than current values. The two display enums therefore fall
        /// back to 0 rather than to the constructor's RSS_SHOW_TITLE and RSS_SHOW_NONE, and
        /// RefreshTime falls back to 60.
        /// </summary>
        public void FromXml(XmlNode node)
        {
            Title = XmlUtils.GetString(node, "Title", "");
            Disabled = XmlUtils.GetBool(node, "Disabled", false);
            AddTitleBeforeEveryContent = XmlUtils.GetBool(node, "AddTitleBeforeEveryContent", false);
            RssUrl = XmlUtils.GetString(node, "RssUrl", "");
            RefreshTime = XmlUtils.GetInt(node, "RefreshTime", 60);
            // The int is cast with no range check, so any stored number becomes an enum value,
            // whether defined or not.
            RssItemDataShow = (RssItemDataShow)XmlUtils.GetInt(node, "RssItemDataShow", 0);
            RssChannelDataShow = (RssItemDataShow)XmlUtils.GetInt(node, "RssChannelDataShow", 0);
        }

        /// <summary>
        /// Writes the same names that FromXml reads, so the pair round-trips; enums are written as
        /// their integer values.
        /// </summary>
        public void ToXml(XmlNode node)
        {
            XmlUtils.SetString(node, "Title", Title);
            XmlUtils.SetBool(node, "Disabled", Disabled);
            XmlUtils.SetBool(node, "AddTitleBeforeEveryContent", AddTitleBeforeEveryContent);
            XmlUtils.SetString(node, "RssUrl", RssUrl);
            XmlUtils.SetInt(node, "RefreshTime", RefreshTime);
            XmlUtils.SetInt(node, "RssItemDataShow", (int)RssItemDataShow);
            XmlUtils.SetInt(node, "RssChannelDataShow", (int)RssChannelDataShow);
        }
    }
}
