using FluentFTP;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using MibeFen.Config;
using MibeFen.Logging;
using MibeFen.SQLite;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace CalraRa.Ftp
{
    /// <summary>
    /// Syncs the content path with the FTP/SFTP folder of the general config: DOWNLOAD brings the
    /// remote files, UPLOAD sends the local ones, UPLOAD_SCREENSHOT sends only the screenshots. A file
    /// is copied when it is missing on the other side or differs in size or modification time; the
    /// copy then gets the source's time. Playlists marked FtpSyncDisabled and the data folder's own
    /// files are left out.
    /// </summary>
    public sealed class FtpSync
    {
        public static FtpSync Instance { get; } = new FtpSync();

        /// <summary>The few remote operations a sync needs, bound to an FTP or an SFTP client.</summary>
        private sealed class Remote
        {
            public IDisposable Client;
            public Func<string, IEnumerable<(string Path, long Size, DateTime Time)>> List;
            public Action<string, string> Get, Put;
            public Action<string, DateTime> SetTime;
            public Action<string> MakeDir;
        }

        /// <summary>
        /// Runs one sync on a pool thread; FtpSyncIsWorking is true until it ends, and LastFtpSync
        /// is set only when it ends without error. The fetched files are then handed to
        /// ConfigManager.FileHasChanged on the thread that started the sync (MainWindow's UI
        /// thread), so playlists are not reloaded while its timers walk them.
        /// </summary>
        public async Task SyncAsync()
        {
            ConfigManager.Instance.FtpSyncIsWorking = true;
            var fetched = new List<string>();
            try
            {
                await Task.Run(() => Sync(ConfigManager.Instance.GetGeneralConfigData(), fetched));
                ConfigManager.Instance.LastFtpSync = DateTime.Now;
            }
            catch (Exception e)
            {
                LogWriter.Instance.ExceptionLog("FtpSync", e);
            }
            finally
            {
                ConfigManager.Instance.FtpSyncIsWorking = false;
            }
            foreach (string local in fetched)
                ConfigManager.Instance.FileHasChanged(local);
        }

        private static void Sync(GeneralConfigData gcd, List<string> fetched)
        {
            string content = ConfigManager.Instance.GetContentPath();
            string root = "/" + (gcd.FtpFolder ?? "").Trim().Trim('/');
            string[] own = OwnFiles();
            Remote remote = Open(gcd);
            using (remote.Client)
            {
                if (gcd.FtpSyncType == FtpSyncType.DOWNLOAD)
                {
                    foreach (var f in remote.List(root))
                    {
                        string rel = f.Path.Substring(root.Length).TrimStart('/');
                        string local = Path.Combine(content, rel.Replace('/', Path.DirectorySeparatorChar));
                        if (Skipped(rel) || IsOwn(own, local) || Same(new FileInfo(local), f.Size, f.Time))
                            continue;
                        Directory.CreateDirectory(Path.GetDirectoryName(local));
                        remote.Get(f.Path, local);
                        File.SetLastWriteTimeUtc(local, f.Time);
                        fetched.Add(local);
                    }
                    return;
                }

                remote.MakeDir(root);
                var remoteFiles = remote.List(root).ToDictionary(f => f.Path.Substring(root.Length).TrimStart('/'));
                var localFiles = gcd.FtpSyncType == FtpSyncType.UPLOAD_SCREENSHOT
                    ? Directory.GetFiles(content, "screenshot*.png")
                    : Directory.GetFiles(content, "*", SearchOption.AllDirectories);
                foreach (string local in localFiles)
                {
                    string rel = local.Substring(content.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
                    string path = root.TrimEnd('/') + "/" + rel;
                    var info = new FileInfo(local);
                    if (Skipped(rel) || IsOwn(own, local) || (remoteFiles.TryGetValue(rel, out var f) && Same(info, f.Size, f.Time)))
                        continue;
                    if (rel.Contains("/"))
                        remote.MakeDir(path.Substring(0, path.LastIndexOf('/')));
                    remote.Put(local, path);
                    remote.SetTime(path, info.LastWriteTimeUtc);
                }
            }
        }

        private static Remote Open(GeneralConfigData gcd)
        {
            if (gcd.FtpProtocolType == FtpProtocolType.SFTP)
            {
                var sftp = new SftpClient(gcd.FtpServer, gcd.FtpPort, gcd.FtpUser, gcd.FtpPassword);
                sftp.Connect();
                return new Remote
                {
                    Client = sftp,
                    List = folder => SftpFiles(sftp, folder),
                    Get = (path, local) => { using (var s = File.Create(local)) sftp.DownloadFile(path, s); },
                    Put = (local, path) => { using (var s = File.OpenRead(local)) sftp.UploadFile(s, path, true); },
                    SetTime = sftp.SetLastWriteTimeUtc,
                    MakeDir = sftp.CreateDirectoryRecursively
                };
            }

            var ftp = new FtpClient(gcd.FtpServer, gcd.FtpPort, gcd.FtpUser, gcd.FtpPassword);
            ftp.Connect();
            return new Remote
            {
                Client = ftp,
                List = folder => ftp.GetListing(folder, FtpListOption.Recursive).Where(i => i.Type == FtpFileSystemObjectType.File).Select(i => (i.FullName, i.Size, i.Modified)),
                Get = (path, local) => Check(ftp.DownloadFile(local, path, FtpLocalExists.Overwrite), path),
                Put = (local, path) => Check(ftp.UploadFile(local, path, FtpRemoteExists.Overwrite), path),
                SetTime = ftp.SetModifiedTime,
                MakeDir = ftp.CreateDirectoryRecursively
            };
        }

        private static IEnumerable<(string Path, long Size, DateTime Time)> SftpFiles(SftpClient sftp, string folder)
        {
            foreach (var f in sftp.ListDirectory(folder))
            {
                if (f.IsDirectory && f.Name != "." && f.Name != "..")
                    foreach (var sub in SftpFiles(sftp, f.FullName))
                        yield return sub;
                else if (f.IsRegularFile)
                    yield return (f.FullName, f.Length, f.LastWriteTimeUtc);
            }
        }

        private static void Check(FtpStatus status, string path)
        {
            if (status != FtpStatus.Success)
                throw new IOException("FTP transfer failed: " + path);
        }

        /// <summary>Times are compared to the second, the precision FTP listings give.</summary>
        private static bool Same(FileInfo local, long size, DateTime time)
        {
            return local.Exists && local.Length == size
                && local.LastWriteTimeUtc.Ticks / TimeSpan.TicksPerSecond == time.Ticks / TimeSpan.TicksPerSecond;
        }

        /// <summary>
        /// The full paths of the data folder's own files (settings, remote connection, users, log,
        /// play history), which are not content even where the content path is the data folder.
        /// </summary>
        private static string[] OwnFiles()
        {
            return new[] { ConfigManager.Instance.GetGeneralConfigFileName(), ConfigManager.Instance.GetRemConnectionFileName(),
                ConfigManager.Instance.GetUsersFileName(), LogWriter.Instance.FullFileName(), SqlLite.Instance.DbFileName }
                .Where(own => own != null).Select(Path.GetFullPath).ToArray();
        }

        /// <summary>True for one of those files (or one named after it, such as a journal).</summary>
        private static bool IsOwn(string[] own, string local)
        {
            string full = Path.GetFullPath(local);
            return own.Any(o => full.StartsWith(o, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>True for files of a playlist whose region marks it FtpSyncDisabled.</summary>
        private static bool Skipped(string rel)
        {
            Match m = Regex.Match(rel, @"^Region(\d+)/Playlist(\d+)/");
            int region = m.Success ? int.Parse(m.Groups[1].Value) : 0;
            return region >= 1 && region <= 20
                && ConfigManager.Instance.GetRegionData(region).GetPlaylistsByNo(int.Parse(m.Groups[2].Value))?.FtpSyncDisabled == true;
        }
    }
}
