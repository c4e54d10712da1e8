/*
 * Extension methods that create every missing directory along a remote path, one level at a time,
 * for an SFTP client and for an FTP client.
 */
using FluentFTP;
using Renci.SshNet;
using System;

namespace CalraRa.Ftp
{
    public static class FtpUtils
    {
        /// <summary>
        /// Example: "/a/b/c" and "a/b/c" both check "/a", then "/a/b", then "/a/b/c", so a path
        /// without a leading slash is still built from the root. An empty string throws on path[0],
        /// and a trailing slash adds no extra level.
        /// </summary>
        public static void CreateDirectoryRecursively(this SftpClient client, string path)
        {
            string current = "";

            if (path[0] == '/')
            {
                path = path.Substring(1);
            }

            while (!string.IsNullOrEmpty(path))
            {
                int p = path.IndexOf('/');
                current += '/';
                if (p >= 0)
                {
                    current += path.Substring(0, p);
                    path = path.Substring(p + 1);
                }
                else
                {
                    current += path;
                    path = "";
                }

                try
                {
                    // A missing level raises SftpPathNotFoundException and is created. An existing
                    // entry that is not a directory throws an exception that is not caught here
                    // and stops the walk.
                    if (!client.GetAttributes(current).IsDirectory)
                    {
                        throw new Exception("not directory");
                    }
                }
                catch (Renci.SshNet.Common.SftpPathNotFoundException)
                {
                    client.CreateDirectory(current);
                }
            }
        }

        /// <summary>
        /// Walks the levels the same way as the SFTP version, but asks DirectoryExists instead of
        /// catching an exception for each missing level.
        /// </summary>
        public static void CreateDirectoryRecursively(this FtpClient client, string path)
        {
            string current = "";

            if (path[0] == '/')
            {
                path = path.Substring(1);
            }

            while (!string.IsNullOrEmpty(path))
            {
                int p = path.IndexOf('/');
                current += '/';
                if (p >= 0)
                {
                    current += path.Substring(0, p);
                    path = path.Substring(p + 1);
                }
                else
                {
                    current += path;
                    path = "";
                }
                if (!client.DirectoryExists(current))
                {
                    client.CreateDirectory(current);
                }
            }
        }

    }
}
