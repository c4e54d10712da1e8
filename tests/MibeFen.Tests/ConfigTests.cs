/*
 * Tests ConfigManager, UserManager and RegistrySettings against the temporary data folder and
 * registry that the "env" collection fixture sets up. Each setter is expected to write its file
 * under Env.DataPath and raise the matching changed flag. FileHasChanged makes the manager read a
 * file again before the next get. The singletons and the folder are shared by the whole
 * collection, so some checks expect nothing to have been saved before, such as users.xml and the
 * stored TCP port.
 */
using System;
using System.IO;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using MibeFen.Config;
using MibeFen.Security;
using Xunit;

namespace MibeFen.Tests
{
    [Collection("env")]
    public class ConfigTests
    {
        [Fact]
        public void ConfigStoreSavesAndReloads()
        {
            var cm = ConfigManager.Instance;
            cm.GetGeneralConfigData();
            // DefaultLayout 2 raises LayoutChanged as well as GeneralConfigChanged, and player.xml
            // is written at once, as the file read shows.
            cm.SetGeneralConfigData(new GeneralConfigData { PlayerName = "Hall", DefaultLayout = 2 });
            Assert.True(cm.GeneralConfigChanged);
            Assert.True(cm.LayoutChanged);
            Assert.Equal("Hall", GeneralConfigData.FromFile(Path.Combine(Env.DataPath, "player.xml")).PlayerName);

            // The folder for region 1, playlist 1 is created before the setters that write region
            // and playlist data.
            Directory.CreateDirectory(cm.GetPlaylistDataPath(1, 1));
            cm.SetRegionData(new RegionData(1) { DefaultPlaylist = 3 });
            Assert.True(cm.RegionsChanged);
            // FileHasChanged with the region file name makes GetRegionData read the saved region
            // again, giving DefaultPlaylist 3.
            cm.FileHasChanged(cm.GetRegionConfigFileName(1));
            Assert.Equal(3, cm.GetRegionData(1).DefaultPlaylist);

            var playlist = new PlaylistData(1, 1);
            playlist.Items.Add(new PlaylistItem { Title = "Menu", FileName = "menu.jpg" });
            cm.SetPlaylistData(playlist);
            Assert.Equal("menu.jpg", Assert.Single(cm.GetPlaylistData(1, 1, true).Items).FileName);

            cm.SetTickerData(new TickerData(2) { Data = "News" });
            Assert.True(cm.TickersChanged);
            Assert.Equal("News", cm.GetTickerData(2).Data);

            // Layout 2 was made the default by the general config above, so GetCurrentLayoutData
            // returns this layout.
            cm.SetLayoutData(new LayoutData { Number = 2, Name = "Two" });
            Assert.Equal("Two", cm.GetLayoutData(2).Name);
            Assert.Equal("Two", cm.GetCurrentLayoutData().Name);
            Assert.True(File.Exists(Path.Combine(Env.DataPath, "layout2.xml")));
            // Saving configuration stamps LastConfigurationChange with the current time, checked
            // here as falling within the last minute.
            Assert.True(RegistrySettings.LastConfigurationChange > DateTime.Now.AddMinutes(-1));
        }

        [Fact]
        public void ChangedRepositoryPlaylistIsReread()
        {
            var cm = ConfigManager.Instance;
            // Playlist 0 of repository 5 is written straight to its file, past the manager, with
            // an item titled DEF:OPENINGSOUND that GetItemShowSoundFile reads.
            Directory.CreateDirectory(cm.GetRepositoryPath(5));
            var repository = new PlaylistData(5, 0);
            repository.Items.Add(new PlaylistItem { Title = "DEF:OPENINGSOUND", FileName = "old.wav" });
            repository.ToFile(cm.GetPlaylistConfigFileName(5, 0));
            Assert.EndsWith("old.wav", cm.GetItemShowSoundFile(5));

            repository.Items[0].FileName = "new.wav";
            repository.ToFile(cm.GetPlaylistConfigFileName(5, 0));
            // After FileHasChanged the manager reads the file again, and the new file name is
            // returned.
            cm.FileHasChanged(cm.GetPlaylistConfigFileName(5, 0));
            Assert.EndsWith("new.wav", cm.GetItemShowSoundFile(5));
        }

        [Fact]
        public void UsersDefaultAdminUntilSaved()
        {
            string file = Path.Combine(Env.DataPath, "users.xml");
            // users.xml must not exist yet; until users are saved, UserManager accepts admin with
            // password admin.
            Assert.False(File.Exists(file));
            Assert.NotNull(UserManager.Instance.GetUser("admin", "admin"));

            var users = new UsersData();
            users.Users.Add(new UserData { Name = "anna", Password = "s3cret" });
            // SetUsersData writes users.xml, and the file is then read back with a separate
            // UsersData.
            UserManager.Instance.SetUsersData(users);

            var saved = new UsersData();
            saved.FromFile(file);
            Assert.NotNull(saved.GetUser("anna", "s3cret"));
            Assert.Null(saved.GetUser("anna", "wrong"));
            Assert.Null(UserManager.Instance.GetUser("anna", "wrong"));
        }

        [Fact]
        public void SettingsRoundTrip()
        {
            // 6003 is the TcpPort read when none is stored, so this expects no earlier test in the
            // collection to have set it.
            Assert.Equal(6003, RegistrySettings.TcpPort);
            RegistrySettings.TcpPort = 7001;
            RegistrySettings.ServerAddress = "127.0.0.1";
            RegistrySettings.GroupPlaylistItems = true;
            // The two times differ by a day, so mixing up the two settings would fail the checks.
            var when = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Local);
            RegistrySettings.LastConfigurationChange = when;
            RegistrySettings.LastFtpSync = when.AddDays(1);

            Assert.Equal(7001, RegistrySettings.TcpPort);
            Assert.Equal("127.0.0.1", RegistrySettings.ServerAddress);
            Assert.True(RegistrySettings.GroupPlaylistItems);
            Assert.Equal(when, RegistrySettings.LastConfigurationChange);
            Assert.Equal(when.AddDays(1), RegistrySettings.LastFtpSync);
        }
    }
}
