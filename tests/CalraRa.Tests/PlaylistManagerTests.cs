using System;
using System.IO;
using CalraRa.Playlist;
using IxriTo.XmlTypes;
using MibeFen.Config;
using MibeFen.SQLite;
using Xunit;

namespace CalraRa.Tests
{
    [Collection("env")]
    public class PlaylistManagerTests
    {

        [Fact]
        public void NextItemPutsDueFrequencyItemsFirstAndSkipsInactiveOnes()
        {
            SqlLite.Instance.Initialize();
            Directory.CreateDirectory(ConfigManager.Instance.GetPlaylistDataPath(1, 1));
            var playlist = new PlaylistData(1, 1);
            playlist.Items.Add(new PlaylistItem { GuidId = "a" });
            playlist.Items.Add(new PlaylistItem { GuidId = "b", Enabled = false });
            playlist.Items.Add(new PlaylistItem { GuidId = "c", NumberOfPlaysLimit = 1 });
            playlist.Items.Add(new PlaylistItem { GuidId = "f", PlaybackFrequency = 600 });
            playlist.Items.Add(new PlaylistItem { GuidId = "g", PlaybackFrequency = 600 });
            ConfigManager.Instance.SetPlaylistData(playlist);
            Action<string> played = guid => SqlLite.Instance.LogItemHistory(DateTime.Now, 5, 1, 1, guid, "", guid, guid);
            played("g");

            var manager = new PlaylistManager(1, 1);
            // f has never played, so it is due; g played just now and waits its 600 s.
            Assert.Equal("f", manager.GetNextItem("").GuidId);
            played("f");
            // Frequency items stay out of the plain rotation, which skips the disabled b.
            Assert.Equal("a", manager.GetNextItem("f").GuidId);
            Assert.Equal("c", manager.GetNextItem("a").GuidId);
            played("c");
            Assert.Equal("a", manager.GetNextItem("c").GuidId);
            // c has reached its limit of one play.
            Assert.Equal("a", manager.GetNextItem("a").GuidId);
        }

        [Fact]
        public void PriorItemAfterTheListShrankWrapsToItsLastItem()
        {
            SqlLite.Instance.Initialize();
            Directory.CreateDirectory(ConfigManager.Instance.GetPlaylistDataPath(1, 2));
            var playlist = new PlaylistData(1, 2);
            foreach (string guid in new[] { "a", "b", "c", "d" })
                playlist.Items.Add(new PlaylistItem { GuidId = guid });
            ConfigManager.Instance.SetPlaylistData(playlist);

            var manager = new PlaylistManager(1, 2);
            foreach (string guid in new[] { "a", "b", "c", "d" })
                Assert.Equal(guid, manager.GetNextItem("").GuidId);
            // The list is cut to two items while the position stands on the fourth.
            playlist.Items.RemoveRange(2, 2);
            ConfigManager.Instance.SetPlaylistData(playlist);
            Assert.Equal("b", manager.GetPriorItem().GuidId);
        }
    }
}
