/*
 * Drives a running player over its TCP message protocol through the shared Player fixture, using
 * Ask or AskAll. Each test checks both the reply and what the player changed on disk or in its
 * singletons. The fixture is built once for the class, so all tests share one server, one
 * logged-in client and one data folder, and the files and settings one test writes remain for the
 * others. Some tests open their own sockets or clients instead, to see how each end treats
 * unauthenticated, closed, failing or hostile peers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using MibeFen.Config;
using MibeFen.License;
using MibeFen.Logging;
using MibeFen.SQLite;
using MibeFen.Tests;
using SelveRen.Messages;
using SelveRen.Utils;
using Xunit;

namespace SelveRen.Tests
{
    /// <summary>
    /// IClassFixture makes xUnit create one Player for every test in this class and dispose it
    /// after the last one.
    /// </summary>
    public class RemoteTests : IClassFixture<Player>
    {
        private readonly Player player;

        public RemoteTests(Player player)
        {
            this.player = player;
        }

        [Fact]
        public void LoginWithDefaultAdminAndWrongPassword()
        {
            // The Tag set on a request comes back unchanged on its reply. A successful login also
            // carries a non-empty SessionId and the user's data.
            var ok = player.Ask<ValidationResponse>(new ValidationRequest { Name = "admin", Password = "admin", Tag = 7 });
            Assert.True(ok.IsValid);
            Assert.False(ok.HasError);
            Assert.NotEqual(Guid.Empty, ok.SessionId);
            Assert.Equal("admin", ok.userData.Name);
            Assert.Equal(7, ok.Tag);

            // A wrong password still gets a ValidationResponse rather than a dropped connection.
            // It has IsValid false, an AuthenticationException in Exception and no user data.
            var wrong = player.Ask<ValidationResponse>(new ValidationRequest { Name = "admin", Password = "nimda" });
            Assert.False(wrong.IsValid);
            Assert.True(wrong.HasError);
            Assert.IsType<AuthenticationException>(wrong.Exception);
            Assert.Null(wrong.userData);
        }

        [Fact]
        public void PlaylistGetAndSet()
        {
            // The fetched playlist is edited and sent back whole, and the set reply echoes the
            // stored items.
            var playlist = player.Ask<PlaylistResponse>(new PlaylistRequest { Region = 1, Playlist = 1 }).PlaylistData;
            playlist.Items.Add(new PlaylistItem { Title = "Menu", FileName = "menu.jpg" });
            Assert.Equal("menu.jpg", player.Ask<PlaylistSetResponse>(new PlaylistSetRequest { PlaylistData = playlist }).PlaylistData.Items.Last().FileName);

            var read = player.Ask<PlaylistResponse>(new PlaylistRequest { Region = 1, Playlist = 1 });
            // Single requires the added item to be the only one now held in region 1, playlist 1.
            Assert.Equal("Menu", Assert.Single(read.PlaylistData.Items).Title);
            Assert.Equal(1, read.regionPlayerStatus.Region);
            Assert.NotNull(read.DBItems);
            // Saving writes the playlist's config file at the path ConfigManager gives for region
            // 1, playlist 1.
            Assert.True(File.Exists(ConfigManager.Instance.GetPlaylistConfigFileName(1, 1)));
        }

        [Fact]
        public void RegionGetSetAndRegionsInfo()
        {
            var region = player.Ask<RegionResponse>(new RegionRequest { Region = 2 });
            Assert.Equal(2, region.RegionData.Region);
            Assert.NotNull(region.RepositoryData);
            // The test expects 21 playlist summaries for the region.
            Assert.Equal(21, region.RegionPlaylistsSummary.PlaylistsSummary.Count);

            region.RegionData.DefaultPlaylist = 3;
            Assert.Equal(3, player.Ask<RegionSetResponse>(new RegionSetRequest { RegionData = region.RegionData }).RegionData.DefaultPlaylist);
            Assert.Equal(3, player.Ask<RegionResponse>(new RegionRequest { Region = 2 }).RegionData.DefaultPlaylist);
            // Loading the region file straight from disk shows the set reached storage and not
            // only memory.
            var stored = new RegionData(2);
            stored.FromFile(ConfigManager.Instance.GetRegionConfigFileName(2));
            Assert.Equal(3, stored.DefaultPlaylist);

            var info = player.Ask<RegionsInfoResponse>(new RegionsInfoRequest { LayoutNumber = 0 }).RegionsInfoData;
            // The reply lists 20 layouts and one region entry for each region item in the chosen
            // layout's data.
            Assert.Equal(20, info.LayoutsInfo.Count);
            Assert.Equal(info.layoutData.RegionLayoutDataItems.Count, info.RegionsInfo.Count);
        }

        [Fact]
        public void TickerGetAndSet()
        {
            var ticker = player.Ask<TickerResponse>(new TickerRequest { Number = 3 }).TickerData;
            ticker.Data = "News";
            // The set reply and a fresh get must both show the new ticker text.
            Assert.Equal("News", player.Ask<TickerSetResponse>(new TickerSetRequest { TickerData = ticker }).TickerData.Data);
            Assert.Equal("News", player.Ask<TickerResponse>(new TickerRequest { Number = 3 }).TickerData.Data);
        }

        [Fact]
        public void LayoutGetAndSet()
        {
            var layout = player.Ask<LayoutResponse>(new LayoutRequest { Number = 3 }).LayoutData;
            layout.Name = "Three";
            Assert.Equal("Three", player.Ask<LayoutSetResponse>(new LayoutSetRequest { LayoutData = layout }).LayoutData.Name);
            Assert.Equal("Three", player.Ask<LayoutResponse>(new LayoutRequest { Number = 3 }).LayoutData.Name);
        }

        [Fact]
        public void GeneralConfigSet()
        {
            // The general config travels inside the status reply, so it is edited there and sent
            // back.
            var config = player.Ask<StatusResponse>(new StatusRequest()).GeneralConfigData;
            config.PlayerName = "Hall";
            Assert.Equal("Hall", player.Ask<GeneralConfigSetResponse>(new GeneralConfigSetRequest { GeneralConfigData = config }).GeneralConfigData.PlayerName);
            // The change must reach both player.xml in the data folder and ConfigManager's
            // in-memory copy.
            Assert.Equal("Hall", GeneralConfigData.FromFile(Path.Combine(Env.DataPath, "player.xml")).PlayerName);
            Assert.Equal("Hall", ConfigManager.Instance.GetGeneralConfigData().PlayerName);
        }

        [Fact]
        public void UsersGetAndSet()
        {
            var users = player.Ask<UsersResponse>(new UsersRequest()).UsersData;
            Assert.Contains(users.Users, u => u.Name == "admin");
            // The new user is given a fresh GuidId. The set reply must hold as many users as were
            // sent, so none is dropped.
            users.Users.Add(new UserData { GuidId = Guid.NewGuid().ToString(), Name = "editor", Password = "pass" });
            Assert.Equal(users.Users.Count, player.Ask<UsersSetResponse>(new UsersSetRequest { UsersData = users }).UsersData.Users.Count);

            // The added user can log in straight after the set, and its name appears in users.xml
            // on disk.
            Assert.True(player.Ask<ValidationResponse>(new ValidationRequest { Name = "editor", Password = "pass" }).IsValid);
            Assert.Contains(player.Ask<UsersResponse>(new UsersRequest()).UsersData.Users, u => u.Name == "editor");
            Assert.Contains("editor", File.ReadAllText(Path.Combine(Env.DataPath, "users.xml")));
        }

        [Fact]
        public void LicenceKeyIsStoredAndGivesNoHigherPlan()
        {
            // A key that is not a valid licence is still echoed and saved to player.xml, but
            // LicenseKeyData stays null.
            Assert.Equal("not-a-licence-key", player.Ask<LicenseSetResponse>(new LicenseSetRequest { LicenseKey = "not-a-licence-key" }).LicenseKey);
            Assert.Equal("not-a-licence-key", GeneralConfigData.FromFile(Path.Combine(Env.DataPath, "player.xml")).LicenseKey);
            Assert.Null(ConfigManager.Instance.LicenseKeyData);
        }

        [Fact]
        public void FileIsSentInPartsUnderAFreeNameAndDeleted()
        {
            // A file called clip.bin already sits in region 3, playlist 1's folder, so the
            // transfer has to pick another name.
            string dir = ConfigManager.Instance.GetPlaylistDataPath(3, 1);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "clip.bin"), "already there");
            // Two full buffers plus 100 bytes go out as three parts, which is why PartIndex runs
            // 1, 2, 3. The fixed seed keeps the data the same on every run.
            var bytes = new byte[Consts.FILE_BUFFER_SIZE * 2 + 100];
            new Random(1).NextBytes(bytes);
            string source = Path.Combine(Env.Root, "clip.bin");
            File.WriteAllBytes(source, bytes);

            // AskAll gathers the FileSendResponse that names the stored file, then one
            // FileBodySendResponse per part. It stops once PartIndex reaches PartCount.
            var replies = player.AskAll(new FileSendRequest { FileNameWithPath = source, Region = 3, Playlist = 1 });
            // Because clip.bin is taken, "(1)" goes in before the extension.
            Assert.Equal("clip(1).bin", Assert.IsType<FileSendResponse>(replies[0]).FileNameOnPlayer);
            Assert.Equal(new[] { 1, 2, 3 }, replies.Skip(1).Cast<FileBodySendResponse>().Select(r => r.PartIndex));
            Assert.DoesNotContain(replies, r => r.HasError);
            string stored = Path.Combine(dir, "clip(1).bin");
            Assert.Equal(bytes, File.ReadAllBytes(stored));
            Assert.Equal("already there", File.ReadAllText(Path.Combine(dir, "clip.bin")));

            // A path inside the content folder is deleted and Done comes back true.
            Assert.True(player.Ask<FileDeleteResponse>(new FileDeleteRequest { FullFilenameList = new[] { stored }.ToList() }).Done);
            Assert.False(File.Exists(stored));

            // Only files in the content folder are deleted.
            Assert.False(player.Ask<FileDeleteResponse>(new FileDeleteRequest { FullFilenameList = new List<string>(), FullFilename = source }).Done);
            Assert.True(File.Exists(source));
        }

        [Fact]
        public void FileSentWithoutACallbackArrivesWhole()
        {
            // The destination playlist folder is created before the send.
            Directory.CreateDirectory(ConfigManager.Instance.GetPlaylistDataPath(3, 2));
            string source = Path.Combine(Env.Root, "note.txt");
            File.WriteAllText(source, "note");
            // With a null callback there is no reply to wait for, so the test polls the
            // destination file instead.
            player.Client.SendMessage(new FileSendRequest { FileNameWithPath = source, Region = 3, Playlist = 2 }, null);
            string stored = Path.Combine(ConfigManager.Instance.GetPlaylistDataPath(3, 2), "note.txt");
            // Reading can throw IOException while the player still holds the file open. That case
            // counts as not yet arrived.
            Assert.True(SpinWait.SpinUntil(() => { try { return File.ReadAllText(stored) == "note"; } catch (IOException) { return false; } }, 5000));
        }

        [Fact]
        public void RequestsWaitForALoginOnTheirConnection()
        {
            // A second connection that has not logged in, because login is tracked per connection.
            var other = new CommClient { Address = "127.0.0.1", Port = player.Client.Port, isConnectionToServer = false };
            other.Start();
            try
            {
                string kept = Path.Combine(ConfigManager.Instance.GetContentPath(), "kept.txt");
                File.WriteAllText(kept, "");
                // The refusal is read as ResponseMessageBase because it need not be a
                // FileDeleteResponse. The delete fails with AuthenticationException and the file
                // stays.
                var delete = player.Ask<ResponseMessageBase>(new FileDeleteRequest { FullFilenameList = new List<string> { kept } }, other);
                Assert.IsType<AuthenticationException>(delete.Exception);
                Assert.True(File.Exists(kept));
                var status = player.Ask<ResponseMessageBase>(new StatusRequest(), other);
                Assert.True(status.HasError);
                // A refused status request comes back as a plain error reply, not as a
                // StatusResponse.
                Assert.IsNotType<StatusResponse>(status);

                // Once this connection logs in, the same status request succeeds.
                Assert.True(player.Ask<ValidationResponse>(new ValidationRequest { Name = "admin", Password = "admin" }, other).IsValid);
                Assert.False(player.Ask<StatusResponse>(new StatusRequest(), other).HasError);
            }
            finally
            {
                // Stopping in finally closes the extra connection even when an assertion fails.
                other.Stop();
            }
        }

        /// <summary>
        /// A serializable type with an OnDeserialized hook that sets a static event. If either end
        /// deserializes one from the wire, the test sees it.
        /// </summary>
        [Serializable]
        private class NotAMessage
        {
            public static readonly ManualResetEventSlim Made = new ManualResetEventSlim();

            [OnDeserialized]
            private void OnMade(StreamingContext context) { Made.Set(); }
        }

        [Fact]
        public void NeitherEndMakesATypeThatIsNotPartOfAMessage()
        {
            // A raw socket writes a BinaryFormatter stream of NotAMessage to the player's port. If
            // the player built the object, the hook would fire within 1.5 s.
            using (var raw = new TcpClient("127.0.0.1", player.Client.Port))
            {
                new BinaryFormatter().Serialize(raw.GetStream(), new NotAMessage());
                Assert.False(NotAMessage.Made.Wait(1500), "the player made it");
            }

            // Port 0 lets the OS choose a free port, which is read back from LocalEndpoint for the
            // client.
            var peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            var client = new CommClient { Address = "127.0.0.1", Port = ((IPEndPoint)peer.LocalEndpoint).Port, isConnectionToServer = false };
            client.Start();
            try
            {
                using (var link = peer.AcceptTcpClient())
                {
                    // The same check in the other direction: a listener acting as the far end
                    // sends the object to a CommClient.
                    new BinaryFormatter().Serialize(link.GetStream(), new NotAMessage());
                    Assert.False(NotAMessage.Made.Wait(1500), "the client made it");
                }
            }
            finally
            {
                client.Stop();
                peer.Stop();
            }
        }

        [Fact]
        public void ThePlayerClosesAConnectionThatTheOtherEndClosed()
        {
            using (var raw = new TcpClient("127.0.0.1", player.Client.Port))
            {
                // Shutting down only the send side tells the player the stream has ended. A Read
                // returning 0 within the 5 s timeout shows the player closed its side too.
                raw.Client.Shutdown(SocketShutdown.Send);
                raw.ReceiveTimeout = 5000;
                Assert.Equal(0, raw.GetStream().Read(new byte[1], 0, 1));
            }
        }

        [Fact]
        public void ClientStopsWhenItsWriteFails()
        {
            var peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            var client = new CommClient { Address = "127.0.0.1", Port = ((IPEndPoint)peer.LocalEndpoint).Port, isConnectionToServer = false };
            client.Start();
            // The peer accepts, closes at once and stops listening, leaving the client's
            // connection dead.
            peer.AcceptTcpClient().Close();
            peer.Stop();
            // The first write may still go out; a later one fails and the client stops itself.
            Assert.True(SpinWait.SpinUntil(() =>
            {
                client.SendMessage(new StatusRequest(), null);
                Thread.Sleep(100);
                // Disconnected status together with IsStarted false shows the client stopped
                // itself, not just that it noticed the failure.
                return client.Status == StatusEnum.Disconnected && !client.IsStarted();
            }, 5000));
        }

        [Fact]
        public void RequestsSentFromManyThreadsAreAllAnswered()
        {
            // 300 sends go through one client from parallel threads. Each reply callback signals
            // once, so the count reaches zero only when every request is answered, and
            // CurrentCount reports how many were missed.
            using (var answered = new CountdownEvent(300))
            {
                Parallel.For(0, 300, i => player.Client.SendMessage(new LogRequest { Count = 1 }, reply => answered.Signal()));
                Assert.True(answered.Wait(20000), answered.CurrentCount + " requests not answered");
            }
        }

        [Fact]
        public void StatusCarriesRegionStatusesConfigAndMachineCode()
        {
            // Setting region 2's active playlist through HistoryManager must show up in the status
            // reply.
            HistoryManager.Instance.SetRegionPlayerStatus(2, 5);
            var status = player.Ask<StatusResponse>(new StatusRequest { RegionsInfoData = true });
            Assert.False(status.HasError);
            Assert.Equal(5, status.region2PlayerStatus.ActivePlaylist);
            // The four region statuses carry Regions 1 to 4 in field order.
            Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { status.region1PlayerStatus, status.region2PlayerStatus, status.region3PlayerStatus, status.region4PlayerStatus }.Select(r => r.Region));
            Assert.Equal(ConfigManager.Instance.GetGeneralConfigData().PlayerName, status.GeneralConfigData.PlayerName);
            // MachineCode joins the two computer codes, the false one first, with "/".
            Assert.Equal(LicenseKey.GetComputerCodeStr(false) + "/" + LicenseKey.GetComputerCodeStr(true), status.MachineCode);
            // Asking with RegionsInfoData = true fills RegionsInfoData in the reply.
            Assert.NotNull(status.RegionsInfoData);
            Assert.NotEmpty(status.PlayerVersion);
        }

        [Fact]
        public void LogGivesTheLastLines()
        {
            // One plain message and one exception are logged. The OnlyErrors filter must keep the
            // exception text and drop the plain line.
            LogWriter.Instance.Msg("remote log line");
            LogWriter.Instance.ExceptionLog("Remote", new Exception("remote failure"));
            var all = player.Ask<LogResponse>(new LogRequest { Count = 10 }).logs;
            Assert.Contains(all, l => l.Contains("remote log line"));
            var errors = player.Ask<LogResponse>(new LogRequest { Count = 10, OnlyErrors = true }).logs;
            Assert.Contains(errors, l => l.Contains("remote failure"));
            Assert.DoesNotContain(errors, l => l.Contains("remote log line"));
        }

        [Fact]
        public void CommandGetSysInfoAndUnknownCommand()
        {
            var info = player.Ask<CommandResponse>(new CommandRequest { CommandType = PlayerCommandType.GetSysInfo });
            Assert.False(info.HasError);
            // GetSysInfo answers with text that starts with "IP address: " and includes "RAM used:
            // ".
            Assert.StartsWith("IP address: ", info.ResponceData);
            Assert.Contains("RAM used: ", info.ResponceData);

            // A command type the player does not handle comes back as an error whose message
            // contains "Unknown command type".
            var unknown = player.Ask<ResponseMessageBase>(new CommandRequest { CommandType = (PlayerCommandType)99 });
            Assert.True(unknown.HasError);
            Assert.Contains("Unknown command type", unknown.Exception.Message);
        }

        [Fact]
        public void EachReportType()
        {
            // rep-a is played twice in region 4, playlist 2, on one day and the next, and rep-b
            // once in playlist 3 of the same region. From and To are those two calendar days.
            var end = new DateTime(2026, 2, 10, 12, 0, 0);
            SqlLite.Instance.LogItemHistory(end, 30, 4, 2, "rep-a", "a.jpg", "A", "item A");
            SqlLite.Instance.LogItemHistory(end.AddDays(1), 10, 4, 2, "rep-a", "a.jpg", "A", "item A");
            SqlLite.Instance.LogItemHistory(end, 5, 4, 3, "rep-b", "b.jpg", "B", "item B");
            DateTime from = end.Date, to = end.Date.AddDays(1);
            // Every report asks about rep-a in region 4, playlist 2 over the same range, changing
            // only the type.
            Func<ReportType, ReportResponse> report = type => player.Ask<ReportResponse>(new ReportRequest { ReportType = type, GuidId = "rep-a", Region = 4, Playlist = 2, From = from, To = to });

            var detailed = report(ReportType.ItemDetailedReport);
            Assert.Equal("rep-a", detailed.dbItem.GuidId);
            // The detailed report lists each play of rep-a in time order: 30 s, then 10 s.
            Assert.Equal(new[] { 30, 10 }, detailed.dbItemHistory.Select(r => r.PlayTimeSec));
            // Grouping by day gives one row per date, here From and To.
            Assert.Equal(new[] { from, to }, report(ReportType.ItemGroupedByDayReport).dbItemHistory.Select(r => r.GroupDate));
            // Grouping by playlist gives a single row for playlist 2 that counts both plays.
            // rep-b, in playlist 3, is left out.
            Assert.Equal(2, Assert.Single(report(ReportType.ItemsPlaylistGroupedReport).dbItemHistory).NumberOfPlays);
            // Grouping by region takes in both items of region 4 whatever their playlist, A before
            // B.
            Assert.Equal(new[] { "item A", "item B" }, report(ReportType.ItemsRegionGroupedReport).dbItemHistory.Select(r => r.Desc));
        }

        [Fact]
        public void PrintScreenSendsRegionOnesScreenshotTakenAfterTheRequest()
        {
            // A screenshot older than the request is not sent; with nothing taking a new one the
            // request fails after its wait.
            string shot1 = Path.Combine(ConfigManager.Instance.GetContentPath(), "screenshot1.png");
            // A one-byte file that was written before the request.
            File.WriteAllBytes(shot1, new byte[] { 1 });
            Assert.True(player.Ask<FilePrintScreenResponse>(new FilePrintScreenRequest()).HasError);
            // The failed request still leaves ScreenshotRequested set.
            Assert.True(ConfigManager.Instance.ScreenshotRequested);

            // The layout's tick, played here, takes the screenshots the request asks for.
            var tick = Task.Run(() =>
            {
                Assert.True(SpinWait.SpinUntil(() => ConfigManager.Instance.ScreenshotRequested, 5000));
                // The new bytes, {2}, let the reply be told apart from the older {1}.
                File.WriteAllBytes(shot1, new byte[] { 2 });
            });
            var shot = player.Ask<FilePrintScreenResponse>(new FilePrintScreenRequest());
            // Waiting on the task brings any assertion failure inside it out to the test.
            tick.Wait();
            Assert.False(shot.HasError);
            Assert.Equal(new byte[] { 2 }, shot.buffer);
            // Along with region 1's screenshot, the reply carries region 4's status.
            Assert.Equal(4, shot.region4PlayerStatus.Region);
        }

        [Fact]
        public void UnknownRequestTypeIsAnsweredWithAnError()
        {
            // The player does not handle this request type, yet the error reply keeps Tag 5 and
            // its message says "Unknown query type".
            var reply = player.Ask<ResponseMessageBase>(new ServerUserLoginRequest { Email = "a@b.c", Tag = 5 });
            Assert.True(reply.HasError);
            Assert.Equal(5, reply.Tag);
            Assert.Contains("Unknown query type", reply.Exception.Message);
        }

        [Fact]
        public void CentralServerLinkStoresIdAndPassword()
        {
            // The player's first login goes out 30 s after it connects to the central server.
            string file = Path.Combine(Env.DataPath, "RemConnection.xml");
            // The 45 s poll leaves margin past that delay. ServerId above 0 shows the login
            // finished and was written to RemConnection.xml.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(file) && RemConnection.FromFile(file).ServerId > 0, 45000), "no login from the central server");
            var stored = RemConnection.FromFile(file);
            Assert.NotEmpty(RegistrySettings.ServerPassword);
            // The id and password in the registry must match those stored in the file.
            Assert.Equal(RegistrySettings.ServerId, stored.ServerId);
            Assert.Equal(RegistrySettings.ServerPassword, stored.ServerPassword);
        }
    }
}
