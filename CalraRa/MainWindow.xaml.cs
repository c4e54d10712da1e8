using CalraRa.Ftp;
using CalraRa.Layout;
using CalraRa.Utils;
using IxriTo;
using IxriTo.Enums;
using IxriTo.License;
using IxriTo.XmlTypes;
using MibeFen.ArtNet;
using MibeFen.Config;
using MibeFen.Logging;
using MibeFen.SQLite;
using MibeFen.Utils;
using SelveRen;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace CalraRa {
    /// <summary>
    /// The player's window: the layouts draw on the canvas, which is kept at the window's client
    /// size; the clock and the logo sit on the same canvas.
    /// </summary>
    public partial class MainWindow : Window {

        private bool fullScreenMode;
        private bool layoutBuilt;
        private bool restartTriggered;
        private readonly DateTime startTime = DateTime.Now;
        private CommServer commServer;
        private DispatcherTimer slowTimer;

        public MainWindow() {
            InitializeComponent();

            // ConfigManager reads everything from the data folder, so it is asked for once first.
            if (String.IsNullOrEmpty(RegistrySettings.DataPath)) {
                InputDialog dialog = new InputDialog(Translator.Instance.Translate("EnterContentDirectoryPrompt"));
                if (dialog.ShowDialog() != true || String.IsNullOrWhiteSpace(dialog.Answer)) {
                    Environment.Exit(0);
                }
                RegistrySettings.DataPath = dialog.Answer.Trim();
            }

            ApplyFullScreen();

            // Play history is recorded from the first item on, so the database comes first.
            SqlLite.Instance.Initialize();
            SqlLite.Instance.ClearItemsHistory();
            ConfigManager.Instance.PublishDate = SysUtilsLoc.GetBuildDate(DateTime.Now);
            ApplyLicense();

            commServer = new CommServer();
            commServer.Start();

            ArtNetEngine.Instance.DmxReceived += (s, packet) => Dispatcher.BeginInvoke(new Action(() => LayoutManager.Instance.ArtnetDmxReceived(packet)));
            ApplyArtnet();

            LayoutManager.Instance.Set(canvas, clock, logo);

            slowTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(Constants.MAIN_WND_SLOW_TMR_MSEC) };
            slowTimer.Tick += SlowTimer_Tick;
            slowTimer.Start();
        }

        private void ApplyFullScreen() {
            fullScreenMode = ConfigManager.Instance.GetFullScreen();
            WindowStyle = fullScreenMode ? WindowStyle.None : WindowStyle.SingleBorderWindow;
            ResizeMode = fullScreenMode ? ResizeMode.NoResize : ResizeMode.CanResize;
            WindowState = fullScreenMode ? WindowState.Maximized : WindowState.Normal;
        }

        /// <summary>
        /// The licence gates read ConfigManager.LicenseKeyData; it stays null, and the lowest plan
        /// applies, unless the key is valid for this computer.
        /// </summary>
        private void ApplyLicense() {
            ConfigManager.Instance.LicenseKeyData = LicenseUtils.GetLicenseKeyData(ConfigManager.Instance.GetGeneralConfigData().LicenseKey);
        }

        private void ApplyArtnet() {
            GeneralConfigData gcd = ConfigManager.Instance.GetGeneralConfigData();
            ArtNetEngine.Instance.Stop();
            try {
                if (gcd.ArtnetEnabled && LicensePlanUtils.IsArtnetAvaliable(ConfigManager.Instance.LicenseKeyData?.Plan ?? LicensePlan.BASIC)) {
                    ArtNetEngine.Instance.Start(gcd.ArtnetPort, gcd.ArtnetBroadcast);
                }
            } catch (Exception e) {
                LogWriter.Instance.ExceptionLog("Art-Net", e);
            }
        }

        /// <summary>
        /// Re-applies what a remote manager changed, runs the FTP sync, and restarts the computer as
        /// App does when no content change came for too long or when the automatic restart is due.
        /// </summary>
        private void SlowTimer_Tick(object sender, EventArgs e) {
            if (ConfigManager.Instance.GeneralConfigChanged) {
                ApplyLicense();
                ApplyFullScreen();
                ApplyArtnet();
            }

            GeneralConfigData gcd = ConfigManager.Instance.GetGeneralConfigData();
            if (gcd.FtpSyncType != FtpSyncType.NONE && !ConfigManager.Instance.FtpSyncIsWorking) {
                _ = FtpSync.Instance.SyncAsync();
            }

            bool noContent = gcd.NoContentChangeRestart && Watchdog.Instance.LastHeartbeat.AddMinutes(gcd.NoContentRestartAfterMinutes) < DateTime.Now;
            bool autoRestart = gcd.AutoRestart && startTime.AddHours(gcd.AutoRestartFrequencyHours) < DateTime.Now;
            if (!restartTriggered && (noContent || autoRestart)) {
                restartTriggered = true;
                SysUtils.Restart(false);
            }
        }

        /// <summary>
        /// The layout is built once the window has its size, so the regions start from the real
        /// canvas size; the first resize also places the clock and the logo.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            LayoutManager.Instance.BuildLayout();
            LayoutManager.Instance.Start();
            LayoutManager.Instance.ResizeLayout();
            layoutBuilt = true;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e) {
            LayoutManager.Instance.KeyDown(sender, e);
        }

        private void Window_KeyUp(object sender, KeyEventArgs e) {
            LayoutManager.Instance.KeyUp(sender, e);
        }

        private void Window_Closing(object sender, CancelEventArgs e) {
            slowTimer.Stop();
            LayoutManager.Instance.Stop(true);
            commServer.Stop();
            ArtNetEngine.Instance.Stop();
        }

        public bool IsFullScreenMode() {
            return fullScreenMode;
        }

        private void root_SizeChanged(object sender, SizeChangedEventArgs e) {
            canvas.Width = root.ActualWidth;
            canvas.Height = root.ActualHeight;
            if (layoutBuilt) {
                LayoutManager.Instance.ResizeLayout();
            }
        }
    }
}
