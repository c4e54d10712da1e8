/*
 * Collects ticker text from the configured lines and from RSS feeds into a list. The list is
 * rebuilt on Start and then every 15 seconds by a timer. Readers either walk it by index with
 * Count and GetItem, as the marquee does, or take one item per call in rotation with GetNext, as
 * the replace ticker does. Stop halts the refresh and empties the list.
 */
using MibeFen.Config;
using System;
using System.Collections;
using System.Linq;
using IxriTo.Utils;
using IxriTo.XmlTypes;
using System.Windows.Threading;
using MibeFen.Types;

namespace CalraRa.Ticker
{
    class TextTicker : TickerDataInterface
    {

        /// <summary>
        /// Sets the refresh period in seconds; it is applied to the timer interval on each Start.
        /// </summary>
        int TICKER_REFRESH_SEC = 15;
        private TickerData tickerData;
        private int nextItem;
        private DispatcherTimer dispatcherTimer;
        private ArrayList textList = new ArrayList();

        public void Prepare(TickerData tickerData)
        {
            this.tickerData = tickerData;
        }

        public void Start()
        {
            // The first build runs at once, so items are there when the caller reads them right
            // after Start; ReplaceTickerUC calls GetNext immediately afterwards.
            dispatcherTimer_Tick(null, null);
            if (this.dispatcherTimer == null)
            {
                this.dispatcherTimer = new DispatcherTimer();
                this.dispatcherTimer.Tick += new EventHandler(this.dispatcherTimer_Tick);
            }

            this.dispatcherTimer.Interval = TimeSpan.FromSeconds(TICKER_REFRESH_SEC);
            this.dispatcherTimer.Start();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Each pass starts from a new list, so items from an earlier pass never carry over.
            textList = new ArrayList();

            // Splits on Environment.NewLine. StringSplitOptions.None keeps blank lines, and
            // AddTextIfNotEmpty then drops any that stay empty. Each line is passed through
            // TextMarkupUtil.ReplaceText with the configured hours shift.
            var lines = tickerData.Data.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            foreach (var line in lines)
            {
                AddTextIfNotEmpty(TextMarkupUtil.ReplaceText(line, ConfigManager.Instance.GetGeneralConfigData().HoursShift));
            }

            foreach (var RssData in this.tickerData.RssItems)
            {

                // A disabled feed is skipped. A feed whose fetch reports no success adds nothing
                // this pass.
                if (!RssData.Disabled)
                {
                    RssChannelData channelData = Utils.RssReader.Instance.GetRssData(RssData.RssUrl, RssData.RefreshTime);
                    if (channelData.Success)
                    {

                        // Channel-level text is added once, before that channel's items. A show
                        // value outside these three cases adds no channel text.
                        switch (RssData.RssChannelDataShow)
                        {
                            case IxriTo.Enums.RssItemDataShow.RSS_SHOW_TITLE:
                                AddTextIfNotEmpty(channelData.title);
                                break;
                            case IxriTo.Enums.RssItemDataShow.RSS_SHOW_DESCRIPTION:
                                AddTextIfNotEmpty(channelData.description);
                                break;
                            case IxriTo.Enums.RssItemDataShow.RSS_SHOW_TITLE_AND_DESC:
                                AddTextIfNotEmpty(channelData.title + ": " + channelData.description);
                                break;
                        }

                        // With AddTitleBeforeEveryContent set, a feed titled "News" and an item
                        // titled "Rain" give "News: Rain".
                        var descriptionPrefix = (RssData.AddTitleBeforeEveryContent) ? RssData.Title + ": " : "";

                        for (var i = 0; i < channelData.Items.Count(); i++)
                        {
                            switch (RssData.RssItemDataShow)
                            {
                                case IxriTo.Enums.RssItemDataShow.RSS_SHOW_TITLE:
                                    AddTextIfNotEmpty(descriptionPrefix + channelData.Items[i].title);
                                    break;
                                case IxriTo.Enums.RssItemDataShow.RSS_SHOW_DESCRIPTION:
                                    AddTextIfNotEmpty(descriptionPrefix + channelData.Items[i].description);
                                    break;
                                case IxriTo.Enums.RssItemDataShow.RSS_SHOW_TITLE_AND_DESC:
                                    AddTextIfNotEmpty(descriptionPrefix + channelData.Items[i].title + ": " + channelData.Items[i].description);
                                    break;
                            }
                        }
                    }
                }
            }

        }

        private void AddTextIfNotEmpty(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // Only null and empty are rejected before trimming, so whitespace-only text such
                // as "  " is added as an empty string.
                textList.Add(text.Trim());
            }
        }

        public void Stop()
        {
            if (this.dispatcherTimer != null)
            {
                this.dispatcherTimer.Stop();
            }
            textList.Clear();
        }

        public int Count()
        {
            return textList.Count;
        }

        public string GetItem(int index)
        {
            // An index at or past the end returns an empty string, as does any index on an empty
            // list.
            if (textList.Count > 0 && index < textList.Count)
            {
                return (string)textList[index];
            }
            else
            {
                return "";
            }
        }

        public string GetNext()
        {
            // Wraps to the start. With three items, calls return items 0, 1, 2, 0 and so on. If a
            // refresh shrinks the list below nextItem, the next call starts again at 0; on an
            // empty list every call returns an empty string.
            if (nextItem >= textList.Count)
            {
                nextItem = 0;
            }

            var result = GetItem(nextItem);
            nextItem++;

            return result;
        }

        public bool HasItems()
        {
            return textList.Count > 0;
        }
    }
}
