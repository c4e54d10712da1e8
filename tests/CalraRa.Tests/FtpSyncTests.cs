/*
 * Runs the player's FTP and SFTP sync against real local servers and checks download, upload,
 * screenshot upload, SFTP, a wrong password and file listing. FtpServers is an xUnit class
 * fixture. Its constructor writes a Python script into a fresh temp folder, starts python3 with
 * the two ports and the two served folders as arguments, and blocks until both ports accept TCP
 * connections. Every test in FtpSyncTests then shares those servers and folders. Each test goes
 * through Sync, which writes the connection settings into the shared GeneralConfigData and awaits
 * FtpSync.Instance.SyncAsync.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CalraRa.Ftp;
using CalraRa.Utils;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using MibeFen.Config;
using MibeFen.Logging;
using MibeFen.Security;
using MibeFen.Tests;
using Xunit;

namespace CalraRa.Tests
{
    /// <summary>
    /// An FTP server (pyftpdlib) and an SFTP server (asyncssh) on 127.0.0.1 over temp folders, in one
    /// process that ends when its input closes, so a test run that dies takes it along.
    /// </summary>
    public sealed class FtpServers : IDisposable
    {
        /// <summary>
        /// The script adds one DummyAuthorizer user with full permissions, rooted at argv[3], and
        /// serves FTP on argv[1] from a daemon thread. It runs an asyncssh server on argv[2] with a
        /// freshly generated ed25519 host key, password auth for the same user, and SFTP chrooted
        /// to argv[4]. Its last line blocks reading stdin to the end, so closing stdin lets the
        /// script return, and the daemon FTP thread ends with the process.
        /// </summary>
        private const string Script = @"import asyncio, asyncssh, sys, threading
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer
FTPHandler.authorizer = DummyAuthorizer()
FTPHandler.authorizer.add_user('player', 'secret', sys.argv[3], perm='elradfmwMT')
threading.Thread(target=FTPServer(('127.0.0.1', int(sys.argv[1])), FTPHandler).serve_forever, daemon=True).start()
class Server(asyncssh.SSHServer):
    def begin_auth(self, username): return True
    def password_auth_supported(self): return True
    def validate_password(self, username, password): return (username, password) == ('player', 'secret')
loop = asyncio.new_event_loop()
asyncio.set_event_loop(loop)
loop.run_until_complete(asyncssh.listen('127.0.0.1', int(sys.argv[2]), server_host_keys=[asyncssh.generate_private_key('ssh-ed25519')],
    server_factory=Server, sftp_factory=lambda chan: asyncssh.SFTPServer(chan, chroot=sys.argv[4])))
loop.run_until_complete(loop.run_in_executor(None, sys.stdin.read))
";
        /// <summary>
        /// A new GUID in "N" form (32 hex digits, no dashes) gives every fixture instance its own
        /// folder, so separate runs never share server files.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "calrara-ftp-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Both ports are fixed when the fixture is built and handed to the script on its command
        /// line; Sync reads them back to point the config at the matching server.
        /// </summary>
        public readonly int FtpPort = Env.FreePort(), SftpPort = Env.FreePort();
        private readonly Process process;

        /// <summary>
        /// These are the roots the two servers expose, so tests write "remote" files straight into
        /// them and read uploads back from them.
        /// </summary>
        public string Ftp => Path.Combine(Root, "ftp");
        public string Sftp => Path.Combine(Root, "sftp");

        public FtpServers()
        {
            Directory.CreateDirectory(Ftp);
            Directory.CreateDirectory(Sftp);
            File.WriteAllText(Path.Combine(Root, "servers.py"), Script);
            // The argument order must match the script's sys.argv: 1 is the FTP port, 2 the SFTP
            // port, 3 the FTP folder and 4 the SFTP folder. The paths are quoted because the temp
            // path may contain spaces. Stdin is redirected so that Dispose can close it.
            process = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-W ignore \"{Path.Combine(Root, "servers.py")}\" {FtpPort} {SftpPort} \"{Ftp}\" \"{Sftp}\"")
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true });
            // Stderr is read asynchronously and discarded, so Python's error output cannot fill
            // the pipe and stall the child.
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            // Each port is probed every 100 ms. A SocketException is swallowed only while i < 100
            // and python is still alive. After about 10 s (100 tries × 100 ms), or once the
            // process has exited, the exception escapes and the fixture fails instead of hanging.
            foreach (int port in new[] { FtpPort, SftpPort })
                for (int i = 0; ; i++, Thread.Sleep(100))
                {
                    // A successful connect means the server is listening; the using block closes
                    // the probe connection and break moves on to the next port.
                    try { using (new TcpClient("127.0.0.1", port)) break; }
                    catch (SocketException) when (i < 100 && !process.HasExited) { }
                }
        }

        public void Dispose()
        {
            // Closing stdin ends the script's blocking read. If the process has not exited within
            // 5 s it is killed. The temp root is then deleted, and an IOException from that is
            // ignored so teardown never fails the run.
            process.StandardInput.Close();
            if (!process.WaitForExit(5000))
                process.Kill();
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Tests in the "env" collection share the ConfigManager, UserManager and LogWriter singletons,
    /// and xUnit runs tests in one collection one at a time.
    /// </summary>
    [Collection("env")]
    public class FtpSyncTests : IClassFixture<FtpServers>
    {
        /// <summary>
        /// Before is the value LastFtpSync is reset to, so a later value proves a sync finished.
        /// Time is a fixed UTC stamp placed on files to check that timestamps carry across a
        /// transfer.
        /// </summary>
        private static readonly DateTime Before = new DateTime(2000, 1, 1), Time = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private readonly FtpServers servers;
        private readonly string content;

        /// <summary>
        /// xUnit builds a new instance for every test, so this reset of LastFtpSync runs before
        /// each one while the servers stay shared. The content path is the local side of every
        /// sync.
        /// </summary>
        public FtpSyncTests(FtpServers servers)
        {
            this.servers = servers;
            content = ConfigManager.Instance.GetContentPath();
            ConfigManager.Instance.LastFtpSync = Before;
        }

        /// <summary>Runs a sync as the player's timer starts it.</summary>
        private async Task Sync(FtpProtocolType protocol, FtpSyncType type, string folder, string password = "secret")
        {
            // Sync edits the shared GeneralConfigData object in place and picks the port from the
            // protocol, so one helper drives both servers.
            GeneralConfigData gcd = ConfigManager.Instance.GetGeneralConfigData();
            gcd.FtpProtocolType = protocol;
            gcd.FtpSyncType = type;
            gcd.FtpServer = "127.0.0.1";
            gcd.FtpPort = protocol == FtpProtocolType.FTP ? servers.FtpPort : servers.SftpPort;
            gcd.FtpFolder = folder;
            gcd.FtpUser = "player";
            gcd.FtpPassword = password;
            // The test expects SyncAsync to raise FtpSyncIsWorking before the returned task is
            // first awaited and to clear it once the task completes.
            Task sync = FtpSync.Instance.SyncAsync();
            Assert.True(ConfigManager.Instance.FtpSyncIsWorking);
            await sync;
            Assert.False(ConfigManager.Instance.FtpSyncIsWorking);
        }

        /// <summary>
        /// Write creates any missing parent folders and returns the path so that a caller can keep
        /// using it, as the upload test does with local.
        /// </summary>
        private static string Write(string path, params byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>
        /// The playlist is always constructed as PlaylistData(1, 1) whatever path it is saved to;
        /// only the item GUIDs change between calls.
        /// </summary>
        private static void WritePlaylist(string path, params string[] guids)
        {
            var playlist = new PlaylistData(1, 1);
            foreach (string guid in guids)
                playlist.Items.Add(new PlaylistItem { GuidId = guid });
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            playlist.ToFile(path);
        }

        /// <summary>
        /// The remote tree holds a playlist for Region1/Playlist1 stamped with Time, a file under
        /// Playlist2, which the region marks FtpSyncDisabled, and a ticker and a layout file at the
        /// remote root.
        /// </summary>
        [Fact]
        public async Task DownloadBringsNewAndChangedFilesAndReloadsThePlaylist()
        {
            string remote = Path.Combine(servers.Ftp, "media", "Region1", "Playlist1", "playlist.xml");
            WritePlaylist(remote, "new");
            File.SetLastWriteTimeUtc(remote, Time);
            Write(Path.Combine(servers.Ftp, "media", "Region1", "Playlist2", "skip.jpg"), 1);
            Directory.CreateDirectory(Path.Combine(content, "Region1"));
            var region = new RegionData(1);
            region.GetPlaylistsByNo(2).FtpSyncDisabled = true;
            ConfigManager.Instance.SetRegionData(region);
            // cached is fetched before the sync; the later checks on its Items show that the sync
            // reloads into this same object and does not only replace the file.
            PlaylistData cached = ConfigManager.Instance.GetPlaylistData(1, 1);
            new TickerData(4).ToFile(Path.Combine(servers.Ftp, "media", "TickerB4.xml"));
            new LayoutData().ToFile(Path.Combine(servers.Ftp, "media", "layout3.xml"));
            // Both flags are read before the sync, and the non-short-circuit | makes each getter
            // run even when the first is true.
            _ = ConfigManager.Instance.TickersChanged | ConfigManager.Instance.LayoutChanged;

            await Sync(FtpProtocolType.FTP, FtpSyncType.DOWNLOAD, "media");
            Assert.Equal(new[] { "new" }, cached.Items.Select(i => i.GuidId));
            Assert.True(ConfigManager.Instance.TickersChanged);
            Assert.True(ConfigManager.Instance.LayoutChanged);
            // The copy takes the remote time, so the next sync leaves it alone.
            Assert.Equal(Time, File.GetLastWriteTimeUtc(ConfigManager.Instance.GetPlaylistConfigFileName(1, 1)));
            Assert.True(ConfigManager.Instance.LastFtpSync > Before);
            // Playlist 2 is left out of the sync.
            Assert.False(File.Exists(Path.Combine(content, "Region1", "Playlist2", "skip.jpg")));

            // Rewriting the playlist gives it a fresh write time, newer than the local copy's
            // Time, so the next download takes it. "/media/" with its extra slashes is expected to
            // reach the same folder as "media".
            WritePlaylist(remote, "new", "changed");
            await Sync(FtpProtocolType.FTP, FtpSyncType.DOWNLOAD, "/media/");
            Assert.Equal(new[] { "new", "changed" }, cached.Items.Select(i => i.GuidId));
        }

        [Fact]
        public async Task UploadSendsNewFilesIntoNestedFoldersAndScreenshotUploadOnlyTheScreenshots()
        {
            string local = Write(Path.Combine(content, "Region2", "Playlist3", "clip.mp4"), 1, 2, 3);
            string remote = Path.Combine(servers.Ftp, "up", "Region2", "Playlist3", "clip.mp4");
            // The local file gets Time so the test can check that the remote copy receives the
            // same stamp.
            File.SetLastWriteTimeUtc(local, Time);
            await Sync(FtpProtocolType.FTP, FtpSyncType.UPLOAD, "up");
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(remote));
            Assert.True(ConfigManager.Instance.LastFtpSync > Before);

            // The upload gave the remote copy the local time, so the unchanged file is not sent again.
            Assert.Equal(Time, File.GetLastWriteTimeUtc(remote));
            // The remote copy now has different bytes but still has Time. The third upload leaves
            // it as is, which shows the sync compares timestamps and not content.
            File.WriteAllBytes(remote, new byte[] { 9, 9, 9 });
            File.SetLastWriteTimeUtc(remote, Time);
            await Sync(FtpProtocolType.FTP, FtpSyncType.UPLOAD, "up");
            Assert.Equal(new byte[] { 9, 9, 9 }, File.ReadAllBytes(remote));

            // The content path is the data folder here; the player's own files stay on the player.
            ConfigManager.Instance.SetFullScreen(false);
            UserManager.Instance.SetUsersData(UserManager.Instance.usersData);
            Assert.True(File.Exists(Path.Combine(content, "player.xml")) && File.Exists(Path.Combine(content, "users.xml")));
            await Sync(FtpProtocolType.FTP, FtpSyncType.UPLOAD, "up");
            Assert.False(File.Exists(Path.Combine(servers.Ftp, "up", "player.xml")) || File.Exists(Path.Combine(servers.Ftp, "up", "users.xml")));

            Write(Path.Combine(content, "screenshot1.png"), 1);
            Write(Path.Combine(content, "screenshot_cam1.png"), 2);
            // UPLOAD_SCREENSHOT must send only the two screenshot files and none of the content
            // uploaded earlier; sorting by ordinal makes the comparison independent of listing
            // order.
            await Sync(FtpProtocolType.FTP, FtpSyncType.UPLOAD_SCREENSHOT, "shots");
            Assert.Equal(new[] { "screenshot1.png", "screenshot_cam1.png" },
                Directory.GetFiles(Path.Combine(servers.Ftp, "shots"), "*", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public async Task SftpDownloadsAndUploadsThroughTheSameEngine()
        {
            // This is the same Region/Playlist layout as the FTP test. The nested "up/player"
            // target below must be created on the server during the upload.
            Write(Path.Combine(servers.Sftp, "media", "Region3", "Playlist1", "a.jpg"), 4, 5);
            await Sync(FtpProtocolType.SFTP, FtpSyncType.DOWNLOAD, "media");
            Assert.Equal(new byte[] { 4, 5 }, File.ReadAllBytes(Path.Combine(content, "Region3", "Playlist1", "a.jpg")));

            Write(Path.Combine(content, "Region4", "Playlist1", "b.jpg"), 6);
            await Sync(FtpProtocolType.SFTP, FtpSyncType.UPLOAD, "up/player");
            Assert.Equal(new byte[] { 6 }, File.ReadAllBytes(Path.Combine(servers.Sftp, "up", "player", "Region4", "Playlist1", "b.jpg")));
            Assert.True(ConfigManager.Instance.LastFtpSync > Before);
        }

        [Fact]
        public async Task WrongPasswordLeavesLastFtpSyncAndLogsTheFailure()
        {
            // For both protocols the sync must complete without throwing, leave LastFtpSync at
            // Before, and produce a log entry that mentions FtpSync. The folder "" points at the
            // server root.
            foreach (FtpProtocolType protocol in new[] { FtpProtocolType.FTP, FtpProtocolType.SFTP })
            {
                await Sync(protocol, FtpSyncType.DOWNLOAD, "", "wrong");
                Assert.Equal(Before, ConfigManager.Instance.LastFtpSync);
                Assert.Contains("FtpSync", LogWriter.Instance.GetLog(1, true).Single());
            }
        }

        [Fact]
        public void ListFilesAsksTheGivenPortAndHandsTheNamesBack()
        {
            Write(Path.Combine(servers.Ftp, "list", "a.jpg"), 1);
            Write(Path.Combine(servers.Ftp, "list", "b.mp4"), 2);
            var files = new List<string>();
            // The list is filled through ref. It is sorted by ordinal before the comparison
            // because the server's listing order is not fixed.
            FtpClientTest.ListFiles("ftp://127.0.0.1", "list", "player", "secret", servers.FtpPort, ref files);
            Assert.Equal(new[] { "a.jpg", "b.mp4" }, files.OrderBy(n => n, StringComparer.Ordinal));
        }
    }
}
