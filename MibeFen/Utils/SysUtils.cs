using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;

namespace MibeFen.Utils
{
    /// <summary>
    /// Restarts or shuts down the computer and reports system information as plain text.
    /// </summary>
    public static class SysUtils
    {
        /// <summary>
        /// Seconds before a scheduled restart runs; until then "shutdown /a" aborts it.
        /// </summary>
        private const int RESTART_DELAY_SEC = 60;

        /// <summary>
        /// Restarts the computer at once, or after RESTART_DELAY_SEC when not immediately.
        /// </summary>
        public static void Restart(bool immediately)
        {
            RunShutdown("/r /t " + (immediately ? 0 : RESTART_DELAY_SEC));
        }

        public static void ShutDown()
        {
            RunShutdown("/s /t 0");
        }

        /// <summary>
        /// The arguments are those of the Windows shutdown command; elsewhere a command of that
        /// name takes other arguments, so nothing is run there.
        /// </summary>
        private static void RunShutdown(string args)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;
            Process.Start(new ProcessStartInfo("shutdown", args) { CreateNoWindow = true, UseShellExecute = false });
        }

        /// <summary>
        /// The first IPv4 address of a working network interface other than loopback, or "".
        /// </summary>
        public static string GetLocalIPAddress()
        {
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                    .Select(a => a.Address)
                    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork)?.ToString() ?? "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Memory used by the application, as one line.
        /// </summary>
        public static string GetRamUsage()
        {
            try
            {
                return "RAM used: " + (Process.GetCurrentProcess().WorkingSet64 >> 20) + " MB" + Environment.NewLine;
            }
            catch (Exception e)
            {
                return "RAM used: " + e.Message + Environment.NewLine;
            }
        }

        /// <summary>
        /// Free and total space of the disc the application runs from, as one line.
        /// </summary>
        public static string GetDiscUsage()
        {
            try
            {
                var drive = new DriveInfo(Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory));
                return "Disc " + drive.Name + ": " + (drive.AvailableFreeSpace >> 30) + " GB free of " + (drive.TotalSize >> 30) + " GB" + Environment.NewLine;
            }
            catch (Exception e)
            {
                return "Disc: " + e.Message + Environment.NewLine;
            }
        }

        /// <summary>
        /// Size of the primary screen in pixels, as one line.
        /// </summary>
        public static string GetScreenResolution()
        {
            try
            {
                var bounds = Screen.PrimaryScreen.Bounds;
                return "Screen: " + bounds.Width + " x " + bounds.Height + Environment.NewLine;
            }
            catch (Exception e)
            {
                return "Screen: " + e.Message + Environment.NewLine;
            }
        }

        public static string GetAppStartTime()
        {
            try
            {
                return "Application started: " + Process.GetCurrentProcess().StartTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch (Exception e)
            {
                return "Application started: " + e.Message;
            }
        }
    }
}
