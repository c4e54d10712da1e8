/*
 * Round-trips the IxriTo XML configuration types through files in a temporary folder. Each test
 * fills an object, writes it with ToFile, reads it into another object and compares fields;
 * several tests also feed broken or older XML to check the fallbacks. xUnit makes a new class
 * instance per test, so each test gets its own TempDir, which Dispose removes. Reading differs by
 * type: some types have a static FromFile that returns a new object, while others fill an existing
 * instance and return a success flag or an error value.
 */
using System;
using System.IO;
using System.Xml;
using IxriTo.Enums;
using IxriTo.Utils;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using Xunit;

namespace IxriTo.Tests
{
    public class XmlTypesTests : IDisposable
    {
        private readonly TempDir dir = new TempDir();

        public void Dispose() { dir.Dispose(); }

        [Fact]
        public void GeneralConfigRoundTrip()
        {
            // The values differ from the defaults, so a field lost on the round trip shows up;
            // port 2121 is distinct from the 21 that the broken file below gives.
            var config = new GeneralConfigData { PlayerName = "Hall", FtpSyncType = FtpSyncType.UPLOAD, FtpPort = 2121, LocLatitude = 52.25, ArtnetEnabled = true };
            config.ToFile(dir.File("player.xml"));
            var read = GeneralConfigData.FromFile(dir.File("player.xml"));
            Assert.Equal("Hall", read.PlayerName);
            Assert.Equal(FtpSyncType.UPLOAD, read.FtpSyncType);
            Assert.Equal(2121, read.FtpPort);
            Assert.Equal(52.25, read.LocLatitude);
            Assert.True(read.ArtnetEnabled);

            // A truncated document with a non-numeric port must not throw; FromFile gives back
            // data whose FtpPort is 21.
            File.WriteAllText(dir.File("bad.xml"), "<GeneralConfigData><FtpPort>x");
            Assert.Equal(21, GeneralConfigData.FromFile(dir.File("bad.xml")).FtpPort);
        }

        [Fact]
        public void RegionRoundTripWithCalendarAndPlaylistConfig()
        {
            // RegionData takes its number in the constructor, and the reader below is built with
            // the same number 2 before FromFile fills it.
            var region = new RegionData(2) { DefaultPlaylist = 3, AnimationType = AnimationType.FROM_LEFT, InteractiveMenuButtonText = "Go" };
            // DateFrom has non-zero hours, minutes and seconds, so a date-only or minute-rounded
            // format would fail the check of DateFrom below.
            region.CalendarWeekItems.Add(new CalendarWeekItem { Playlist = 4, CalendarType = CalendarType.TIME_RANGE, DateFrom = new DateTime(2026, 1, 2, 3, 4, 5), DateTo = new DateTime(2026, 2, 1) });
            region.ToFile(dir.File("region.xml"));

            var read = new RegionData(2);
            read.FromFile(dir.File("region.xml"));
            Assert.Equal(3, read.DefaultPlaylist);
            Assert.Equal(AnimationType.FROM_LEFT, read.AnimationType);
            Assert.Equal("Go", read.InteractiveMenuButtonText);
            // Assert.Single checks that there is exactly one calendar item and returns it for the
            // field checks.
            var item = Assert.Single(read.CalendarWeekItems);
            Assert.Equal(4, item.Playlist);
            Assert.Equal(CalendarType.TIME_RANGE, item.CalendarType);
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), item.DateFrom);
        }

        [Fact]
        public void PlaylistWithItemsRoundTrip()
        {
            var playlist = new PlaylistData(1, 1);
            // GuidId is not set here, yet the read item must carry the same id, so the id is
            // written to the file rather than made afresh on load.
            var item = new PlaylistItem { Title = "Menu", FileName = "a.jpg", PlaylistItemType = PlaylistItemType.Image, StaticDisplayTimeSec = 7, DateTo = new DateTime(2030, 5, 6) };
            // A new item already has its DaysLimits entries; only entry 0 is changed, enabled with
            // ToHour 16.
            item.DaysLimits[0].Enabled = true;
            item.DaysLimits[0].ToHour = 16;
            playlist.Items.Add(item);
            // A second item of another type checks that item order and each item's type survive.
            playlist.Items.Add(new PlaylistItem { Title = "Second", PlaylistItemType = PlaylistItemType.Text });
            playlist.ToFile(dir.File("playlist.xml"));

            var read = new PlaylistData(1, 1);
            // FromFile on a playlist returns true when the file was read.
            Assert.True(read.FromFile(dir.File("playlist.xml")));
            Assert.Equal(2, read.Items.Count);
            Assert.Equal(item.GuidId, read.Items[0].GuidId);
            Assert.Equal("a.jpg", read.Items[0].FileName);
            Assert.Equal(PlaylistItemType.Image, read.Items[0].PlaylistItemType);
            Assert.Equal(7, read.Items[0].StaticDisplayTimeSec);
            Assert.Equal(new DateTime(2030, 5, 6), read.Items[0].DateTo);
            Assert.True(read.Items[0].DaysLimits[0].Enabled);
            Assert.Equal(16, read.Items[0].DaysLimits[0].ToHour);
            Assert.Equal(PlaylistItemType.Text, read.Items[1].PlaylistItemType);
        }

        [Fact]
        public void TickerRoundTripAndOldRssUrl()
        {
            // The ticker is built with number 2 and saved as TickerB2.xml; the spaces around the
            // separator must survive the round trip.
            var ticker = new TickerData(2) { Data = "News", Separator = " | " };
            ticker.RssItems.Add(new TickerRssData { RssUrl = "http://127.0.0.1/feed" });
            ticker.ToFile(dir.File("TickerB2.xml"));
            var read = new TickerData(2);
            read.FromFile(dir.File("TickerB2.xml"));
            Assert.Equal("News", read.Data);
            Assert.Equal(" | ", read.Separator);
            Assert.Equal("http://127.0.0.1/feed", Assert.Single(read.RssItems).RssUrl);

            // The older format has a single RssUrl element and no list; it is read as one RSS
            // item, and the missing Separator gives " +++ ".
            File.WriteAllText(dir.File("old.xml"), "<Ticker><RssUrl>http://old/</RssUrl></Ticker>");
            var old = new TickerData(1);
            old.FromFile(dir.File("old.xml"));
            Assert.Equal("http://old/", Assert.Single(old.RssItems).RssUrl);
            Assert.Equal(" +++ ", old.Separator);
        }

        [Fact]
        public void TextAndTickerLayoutRoundTrip()
        {
            // BackColor, CornerRadius and the nested TitleFont are set, so values from a nested
            // font element must be read back as well.
            var text = new TextSurfaceLayoutData { BackColor = "Red", CornerRadius = 9 };
            text.TitleFont.Name = "Arial";
            text.TitleFont.Size = 31;
            text.ToFile(dir.File("text.xml"));
            var readText = new TextSurfaceLayoutData();
            // Here FromFile returns an error value that is null when the file was read.
            Assert.Null(readText.FromFile(dir.File("text.xml")));
            Assert.Equal("Red", readText.BackColor);
            Assert.Equal(9, readText.CornerRadius);
            Assert.Equal("Arial", readText.TitleFont.Name);
            Assert.Equal(31, readText.TitleFont.Size);

            // An unclosed root element gives a non-null error value instead of an exception.
            File.WriteAllText(dir.File("broken.xml"), "<SurfaceLayoutData>");
            Assert.NotNull(new TextSurfaceLayoutData().FromFile(dir.File("broken.xml")));

            var ticker = new TickerLayoutData { Active = true, TickerType = TickerType.TEXT_DATE_TIME, Speed = 33 };
            ticker.ToFile(dir.File("ticker.xml"));
            var readTicker = new TickerLayoutData();
            readTicker.FromFile(dir.File("ticker.xml"));
            Assert.True(readTicker.Active);
            Assert.Equal(TickerType.TEXT_DATE_TIME, readTicker.TickerType);
            Assert.Equal(33, readTicker.Speed);
        }

        [Fact]
        public void LayoutRoundTripAndMissingFile()
        {
            // The static FromFile takes the layout number as a second argument, which matters when
            // the file is missing, as the last line shows.
            var layout = new LayoutData { Number = 2, Name = "Two", layoutType = LayoutType.LEFT_AND_CENTER_REGION, ShowClock = true };
            // The first nested ticker layout is switched on to check that nested data is saved
            // with the layout.
            layout.tickerLayoutData1.Active = true;
            layout.ToFile(dir.File("layout2.xml"));
            var read = LayoutData.FromFile(dir.File("layout2.xml"), 2);
            Assert.Equal("Two", read.Name);
            Assert.Equal(LayoutType.LEFT_AND_CENTER_REGION, read.layoutType);
            Assert.True(read.ShowClock);
            Assert.True(read.tickerLayoutData1.Active);
            // A missing file gives a layout object instead of null or an exception, with Number
            // taken from the argument, 5 here.
            Assert.Equal(5, LayoutData.FromFile(dir.File("none.xml"), 5).Number);
        }

        [Fact]
        public void UsersRoundTrip()
        {
            var users = new UsersData();
            // DisableItemTypes is a long, and 1L << 40 lies beyond 32 bits, so reading or writing
            // it as an int would lose it.
            users.Users.Add(new UserData { Name = "ann", Password = "pw", Region2 = true, DisableItemTypes = 1L << 40 });
            users.ToFile(dir.File("users.xml"));
            var read = new UsersData();
            read.FromFile(dir.File("users.xml"));
            // One user was added, yet two are read back, so the save and load put one more user in
            // the list.
            Assert.Equal(2, read.Users.Count);
            // GetUser matches on both name and password; a wrong password gives null.
            var ann = read.GetUser("ann", "pw");
            Assert.True(ann.Region2);
            Assert.False(ann.Region1);
            Assert.Equal(1L << 40, ann.DisableItemTypes);
            Assert.Null(read.GetUser("ann", "wrong"));
        }

        [Fact]
        public void FontValuesAndFallbacks()
        {
            var doc = new XmlDocument();
            var node = doc.AppendChild(doc.CreateElement("Font"));
            // FontData writes its values as child elements of the given node; Size 10.5 checks
            // that a fractional size survives.
            new FontData { Name = "Tahoma", Style = FontStyleType.Bold, Size = 10.5, Color = "Green" }.ToXml(node);
            var read = new FontData();
            read.FromXml(node);
            Assert.Equal("Tahoma", read.Name);
            Assert.Equal(FontStyleType.Bold, read.Style);
            Assert.Equal(10.5, read.Size);

            // Size is made non-numeric and Color is removed; reading into the same object gives 24
            // and "White", so missing values reset to defaults instead of keeping "Green" from the
            // earlier read.
            node["Size"].InnerText = "big";
            node.RemoveChild(node["Color"]);
            read.FromXml(node);
            Assert.Equal(24, read.Size);
            Assert.Equal("White", read.Color);

            // GetInt gives the default for a null node, and GetDate, called as an extension on the
            // node, gives the default for a missing element.
            Assert.Equal(7, XmlUtils.GetInt(null, "Size", 7));
            Assert.Equal(DateTime.MaxValue, node.GetDate("Missing", DateTime.MaxValue));
        }
    }
}
