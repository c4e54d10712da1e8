/*
 * Tests RssReader against a local HttpListener that serves the feed at /feed, a 404 at /missing
 * and an HTML page on any other path. The listener counts requests so the test can tell a cached
 * channel from a fresh fetch. The serving loop runs on a pool thread and returns once GetContext
 * throws after the listener stops. The second test checks the key strings ShortcutUtils builds.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CalraRa.Utils;
using MibeFen.Tests;
using MibeFen.Types;
using System.Windows.Input;
using Xunit;

namespace CalraRa.Tests
{
    public class RssAndShortcutTests
    {
        /// <summary>
        /// The first item has a CDATA description containing HTML tags and an entity, and an RFC
        /// 822 date with a +0200 offset. The second item has neither, which covers the defaults.
        /// </summary>
        private const string Feed = @"<?xml version=""1.0"" encoding=""utf-8""?>
<rss version=""2.0""><channel><title>Wiadomości</title><description>Z regionu</description>
<item><title>Pierwsza</title><pubDate>Tue, 10 Jun 2003 04:00:00 +0200</pubDate><description><![CDATA[<p>Treść &amp; <b>więcej</b></p>]]></description></item>
<item><title>Druga</title><description>Krótko</description></item>
</channel></rss>";

        [Fact]
        public void RssReaderReadsTheFeedAndKeepsItForTheRefreshTime()
        {
            string root = "http://127.0.0.1:" + Env.FreePort() + "/";
            int requests = 0;
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(root);
                listener.Start();
                Task.Run(() =>
                {
                    while (true)
                    {
                        HttpListenerContext context;
                        try { context = listener.GetContext(); } catch (Exception) { return; }
                        // The request count is incremented atomically because the handler runs on
                        // another thread from the assertions that read it.
                        Interlocked.Increment(ref requests);
                        string path = context.Request.Url.AbsolutePath;
                        // Only /feed returns RSS. /missing combines a 404 with the HTML body, and
                        // every other path returns the HTML page with status 200.
                        byte[] body = Encoding.UTF8.GetBytes(path == "/feed" ? Feed : "<html><body>no feed</body></html>");
                        context.Response.StatusCode = path == "/missing" ? 404 : 200;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });

                RssChannelData data = RssReader.Instance.GetRssData(root + "feed", 5);
                Assert.True(data.Success);
                Assert.Equal("Wiadomości", data.title);
                Assert.Equal("Z regionu", data.description);
                Assert.Equal(new[] { "Pierwsza", "Druga" }, data.Items.Select(i => i.title));
                // The expected descriptions show that tags are stripped and "&amp;" is decoded.
                Assert.Equal(new[] { "Treść & więcej", "Krótko" }, data.Items.Select(i => i.description));
                // The +02:00 time is expected converted to local time, and the item without a date
                // gets DateTime.MinValue.
                Assert.Equal(new[] { new DateTimeOffset(2003, 6, 10, 4, 0, 0, TimeSpan.FromHours(2)).LocalDateTime, DateTime.MinValue }, data.Items.Select(i => i.pubDate));

                // Within the refresh time the kept channel comes back, also to the async callers;
                // with no refresh time the feed is read again.
                Assert.Same(data, RssReader.Instance.GetRssData(root + "feed", 5));
                RssChannelData fromCallback = null;
                // The 10 s Wait bounds the async call, which must hand the very same cached object
                // to its callback.
                Assert.True(RssReader.Instance.GetRssDataAsync(root + "feed", d => fromCallback = d).Wait(10000));
                Assert.Same(data, fromCallback);
                // A single request so far proves that the second GetRssData call and the async
                // call were both answered from the cache.
                Assert.Equal(1, requests);
                // A refresh time of 0 forces a new read, so the count rises to 2.
                Assert.True(RssReader.Instance.GetRssData(root + "feed", 0).Success);
                Assert.Equal(2, requests);

                // Both the 404 and an HTML page with status 200 must come back with Success false.
                Assert.False(RssReader.Instance.GetRssData(root + "missing", 5).Success);
                Assert.False(RssReader.Instance.GetRssData(root + "page", 5).Success);
                listener.Stop();
            }
        }

        [Fact]
        public void ShortcutStringsHaveTheFormThePlaylistShortcutsUse()
        {
            // The expected order of modifiers is Ctrl, then Shift or Alt, and keys keep their enum
            // names such as D1 and F5.
            Assert.Equal("Ctrl+Shift+D1", ShortcutUtils.GetString(Key.D1, ModifierKeys.Shift | ModifierKeys.Control));
            Assert.Equal("Right", ShortcutUtils.GetString(Key.Right, ModifierKeys.None));
            Assert.Equal("Ctrl+Alt+F5", ShortcutUtils.GetString(Key.F5, ModifierKeys.Alt | ModifierKeys.Control));
            // A modifier pressed alone is no shortcut yet.
            Assert.Equal("", ShortcutUtils.GetString(Key.LeftCtrl, ModifierKeys.Control));
        }
    }
}
