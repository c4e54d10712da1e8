using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using IxriTo;
using MibeFen.Types;

namespace CalraRa.Utils
{
    /// <summary>
    /// Reads RSS 2.0 channels from a URL or a local file, keeping each result so that calls within
    /// the refresh time don't read the source again.
    /// </summary>
    public class RssReader
    {
        public static RssReader Instance { get; } = new RssReader();

        private readonly Dictionary<string, Tuple<DateTime, RssChannelData>> cache = new Dictionary<string, Tuple<DateTime, RssChannelData>>();

        /// <summary>
        /// The channel at url, read again only when the last read of it (a failed one too) is older
        /// than refreshMinutes. Success is false when it can't be read.
        /// </summary>
        public RssChannelData GetRssData(string url, int refreshMinutes)
        {
            lock (cache)
            {
                if (cache.TryGetValue(url, out Tuple<DateTime, RssChannelData> cached) && cached.Item1.AddMinutes(refreshMinutes) > DateTime.Now)
                    return cached.Item2;
            }
            RssChannelData data = Read(url);
            lock (cache)
            {
                cache[url] = Tuple.Create(DateTime.Now, data);
            }
            return data;
        }

        /// <summary>
        /// Reads on a pool thread, refreshing every Constants.DEF_RSS_REFRESH_MIN minutes, and hands
        /// the channel to callback on that thread.
        /// </summary>
        public Task GetRssDataAsync(string url, Action<RssChannelData> callback)
        {
            return Task.Run(() => callback(GetRssData(url, Constants.DEF_RSS_REFRESH_MIN)));
        }

        private static RssChannelData Read(string url)
        {
            RssChannelData data = new RssChannelData();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(url);
                XmlNode channel = doc.SelectSingleNode("/rss/channel");
                if (channel == null)
                    return data;
                data.title = Text(channel["title"]);
                data.description = Text(channel["description"]);
                foreach (XmlNode item in channel.SelectNodes("item"))
                {
                    // A date that can't be read is left out (DateTime.MinValue), so the item shows
                    // whatever the date filter.
                    DateTimeOffset.TryParse(Text(item["pubDate"]), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTimeOffset pubDate);
                    data.Items.Add(new RssChannelItem { title = Text(item["title"]), description = Text(item["description"]), pubDate = pubDate == default ? DateTime.MinValue : pubDate.LocalDateTime });
                }
                data.Success = true;
            }
            catch (Exception)
            {
            }
            return data;
        }

        /// <summary>
        /// The element's text without HTML tags and entities.
        /// </summary>
        private static string Text(XmlNode node)
        {
            return node == null ? "" : WebUtility.HtmlDecode(Regex.Replace(node.InnerText, "<[^>]*>", "")).Trim();
        }
    }
}
