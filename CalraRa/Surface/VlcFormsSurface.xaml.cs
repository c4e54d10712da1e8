/*
 * Shows video files and IP-camera streams in one layout region through a VLC WinForms control
 * hosted in WPF, with title and description text laid over the same canvas by a helper. Open loads
 * media: a file is only set, while a camera stream starts at once but stays hidden. Start plays a
 * loaded file and shows the player, IsFinished is polled to end the item, and Stop halts playback
 * off the calling thread. Player events from libvlc are marshalled to the UI thread, where they
 * set the shared error and finished flags and clear the current URI. A play counter under a lock
 * lets a stop queued by Stop be dropped once Open has handed the player newer media.
 */
using Microsoft.Win32;
using CalraRa.Layout;
using CalraRa.Surface.Helpers;
using MibeFen.Config;
using MibeFen.Logging;
using MibeFen.SQLite;
using IxriTo;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Vlc.DotNet.Core.Interops.Signatures;
using Vlc.DotNet.Forms;

namespace CalraRa.Surface
{
    /// <summary>
    /// Interaction logic for VlcFormsSurface.xaml
    /// </summary>
    public partial class VlcFormsSurface : UserControl, ISurface
    {
        /// <summary>
        /// Lower-case extensions without the dot, matched against file names in IsSupported.
        /// </summary>
        private static string[] supExtensions = Constants.MediaSurfaceExtensions;
        private int region;
        /// <summary>
        /// Set by Open to the file name for videos or the stream URI for cameras, and cleared by
        /// Stop and by failed or stopped events. Open restarts a camera only when this differs from
        /// the item's URI.
        /// </summary>
        private string currentUri = string.Empty;
        /// <summary>
        /// Last player time seen by CheckTimeIsStopped; -1 after Start, so the first reading counts
        /// as progress.
        /// </summary>
        private long _lastCheckedTime = -1;
        /// <summary>
        /// Set by the StreamStopped event and cleared by Start; one of the three conditions
        /// IsFinished reports.
        /// </summary>
        private bool isFinished;
        private SurfaceWithTextHelper surfaceHelper;
        private PlaylistItem currPlaylistItem;

        private VlcControl vlcForms;

        /// <summary>
        /// Set on failed streams and on exceptions in Open, Start and ShowMediaElement; cleared at
        /// the start of Open and Stop.
        /// </summary>
        private bool hasError;

        // Counts the media Open hands the player; a stop queued by Stop before newer media was
        // set leaves the player alone.
        private readonly object playerLock = new object();
        private int playCount;

        /// <summary>
        /// Builds the VLC control, places it in the host element, points it at the bundled libvlc,
        /// subscribes to stream events and sets up the title and description text boxes.
        /// </summary>
        public VlcFormsSurface(int region)
        {
            InitializeComponent();
            this.region = region;

            vlcForms = new VlcControl();
            host.Child = vlcForms;

            // The native libraries load from a libvlc folder beside the entry assembly: win-x86
            // for a 32-bit process (pointer size 4), win-x64 otherwise.
            DirectoryInfo libDirectory = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "libvlc", IntPtr.Size == 4 ? "win-x86" : "win-x64"));
            // The directory is assigned between BeginInit and EndInit so it is in place when the
            // control finishes initializing.
            vlcForms.BeginInit();
            vlcForms.VlcLibDirectory = libDirectory;
            vlcForms.EndInit();
            // libvlc raises its events on its own thread; the handler runs on the UI thread.
            RoutedEventHandler playerEvent = (s, e) => { if (Dispatcher.CheckAccess()) HandlePlayerEvent(s, e); else Dispatcher.BeginInvoke(new Action(() => HandlePlayerEvent(s, e))); };
            // One handler serves all three events; HandlePlayerEvent tells them apart by routed
            // event name.
            vlcForms.StreamStarted += playerEvent;
            vlcForms.StreamStopped += playerEvent;
            vlcForms.StreamFailed += playerEvent;

            this.surfaceHelper = new SurfaceWithTextHelper(this.canvas);
            this.surfaceHelper.AddTitleTextBox(this.textTitle);
            this.surfaceHelper.AddDescTextBoxAllNotTitle();
        }

        public bool IsSupported(PlaylistItem playlistItem)
        {
            // Only regions set to use the VLC video surface accept items. Files must have one of
            // the supported extensions, compared in lower case without the dot. Every IP camera item is
            // accepted.
            if (!LayoutUtils.GetRegionLayoutData(region).UseVideoVlcWithoutImage)
                return false;

            switch (playlistItem.PlaylistItemType)
            {
                case PlaylistItemType.Video:
                    // Example: "Clip.MP4" gives ".MP4", then "mp4" for the lookup.
                    return supExtensions.Contains(Path.GetExtension(playlistItem.FileName).ToLower().Replace(".", ""));

                case PlaylistItemType.IP_Camer:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Limit used by IsFinished; 0 means no time limit, so only a stop event or a stall ends
        /// the item.
        /// </summary>
        private int maxDisplayTimeSec;

        private void GetMaxDisplayTimeSec(PlaylistItem playlistItem)
        {
            this.maxDisplayTimeSec = playlistItem.StaticDisplayTimeSec;

            // A static display time set on the item wins. The play-time estimate is only used when
            // it is 0 and the region is not an interactive screen.
            if (this.maxDisplayTimeSec == 0 && ConfigManager.Instance.GetRegionData(region).RegionType != IxriTo.Enums.RegionType.INTERACTIVE_SCREEN)
            {
                int videoTimeSec = SqlLite.Instance.GetPlayTimeSingle(playlistItem.GuidId);

                if (videoTimeSec > 0)
                {
                    // Example: a stored play time of 100 s gives ceil(130.0) = 130, and 7 s gives
                    // ceil(9.1) = 10. A stored time of 0 or less leaves the limit at 0.
                    this.maxDisplayTimeSec = (int)Math.Ceiling(videoTimeSec * 1.3); // + 30%
                }
            }
        }

        public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        {
            // Computed first so the log line below and later IsFinished calls use this item's
            // limit.
            GetMaxDisplayTimeSec(playlistItem);

            LogWriter.Instance.Msg(region, this, string.Format("Open {0}: {1}", this.maxDisplayTimeSec, playlistItem.ExtraDataString));
            hasError = false;
            currPlaylistItem = playlistItem;

            IxriTo.XmlTypes.Layout.TextSurfaceLayoutData tsld = ConfigManager.Instance.GetTextSurfaceLayoutData(region);
            // The item's own text layout replaces the region default only when the item carries
            // one and marks it for use.
            if (playlistItem.textSurfaceLayoutData != null && playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
                tsld = playlistItem.textSurfaceLayoutData;

            this.surfaceHelper.Prepare(tsld, (ParamImage)playlistItem.PlaylistItemTypeParam, playlistItem.Title, playlistItem.Description, null);
            this.surfaceHelper.SetBordersSemiTransparent(tsld);
            this.surfaceHelper.DataIsSet(0);

            try
            {
                RegionData rd = ConfigManager.Instance.GetRegionData(region);

                // Item volume is an offset from -100 to 0; values outside that range are reset to
                // 0 on the item itself. Example: region volume 0 with item -30 gives 0 - 30 + 100
                // = 70. Failures here are swallowed so opening continues.
                if (playlistItem.Volume < -100 || playlistItem.Volume > 0)
                    playlistItem.Volume = 0;

                this.vlcForms.Audio.Volume = rd.AudioVolume + playlistItem.Volume + 100;
            }
            catch (Exception) { }

            try
            {
                switch (playlistItem.PlaylistItemType)
                {
                    case PlaylistItemType.Video:

                        string fullFilePath = Path.Combine(filesPath, playlistItem.FileName);
                        LogWriter.Instance.Msg(region, this, "Open Video: " + fullFilePath);

                        Uri vid = new Uri(fullFilePath);
                        lock (playerLock) playCount++;
                        // SetMedia only loads the file; playback begins when Start calls Play.
                        this.vlcForms.SetMedia(vid);
                        currentUri = playlistItem.FileName;
                        return true;

                    case PlaylistItemType.IP_Camer:

                        // When no stream URI is set, the file name is moved into ExtraDataString
                        // and cleared, so later Opens of the same item find the URI there.
                        if (string.IsNullOrEmpty(playlistItem.ExtraDataString))
                        {
                            playlistItem.ExtraDataString = playlistItem.FileName;
                            playlistItem.FileName = "";
                        }

                        // Opening the camera that is already playing keeps its stream running
                        // without a restart.
                        if (!currentUri.Equals(playlistItem.ExtraDataString))
                        {
                            // A different stream is playing, so it is stopped first. The stop
                            // queued there captured the counter before the increment below, so if
                            // it runs late it skips rather than stopping the new stream.
                            if (currentUri != string.Empty)
                                this.Stop();

                            LogWriter.Instance.Msg(region, this, "Open IP_Camer: " + playlistItem.ExtraDataString);
                            Uri cam = new Uri(playlistItem.ExtraDataString);
                            lock (playerLock) playCount++;
                            // The stream plays at once with HTTP reconnect enabled, but the host
                            // stays hidden until Start makes it visible.
                            this.vlcForms.Play(cam, new[] { "--http-reconnect" });
                            this.host.Visibility = Visibility.Hidden;
                            currentUri = playlistItem.ExtraDataString;

                            // Crop and colour settings are applied only to camera streams, after
                            // Play.
                            SetEffects(playlistItem);
                        }
                        else
                        {
                            LogWriter.Instance.Msg(region, this, "Is open / no action: " + playlistItem.ExtraDataString);
                        }

                        return true;
                }

            }
            catch (Exception ex)
            {
                hasError = true;
                LogWriter.Instance.Msg(region, this, ex.Message);
            }

            // Reached for item types other than video and camera, or after an exception; only the
            // exception path sets the error flag.
            return false;
        }

        private void SetEffects(PlaylistItem playlistItem)
        {
            LogWriter.Instance.Msg(region, this, "SetEffects");
            if (playlistItem.Crop)
            {
                int cropX = playlistItem.CropLeft;
                int cropY = playlistItem.CropTop;
                int width = playlistItem.CropWidth;
                int height = playlistItem.CropHeight;


                // Offsets below 0 are raised to 0 and sizes below 100 are raised to 100.
                if (cropX < 0)
                    cropX = 0;

                if (cropY < 0)
                    cropY = 0;

                if (width < 100)
                    width = 100;

                if (height < 100)
                    height = 100;


                try
                {
                    // The first two numbers are the sizes plus the offsets. Example: left 10, top
                    // 20, width 50, height 300 gives width 100 after the clamp and
                    // "110x320+10+20".
                    string cropgeometry = string.Format("{0}x{1}+{2}+{3}", width + cropX, height + cropY, cropX, cropY);
                    LogWriter.Instance.Msg(region, this, "SetEffects crop: " + cropgeometry);
                    vlcForms.Video.CropGeometry = cropgeometry;

                }
                catch (Exception ex)
                {
                    LogWriter.Instance.Msg(region, this, "SetEffects ex: " + ex.Message);
                }

                LogWriter.Instance.Msg(region, this, "SetEffects 2");
            }
            else
            {
                LogWriter.Instance.Msg(region, this, "SetEffects 3");
                // An empty geometry turns cropping off for items without crop.
                vlcForms.Video.CropGeometry = "";
                LogWriter.Instance.Msg(region, this, "SetEffects 4");
            }

            LogWriter.Instance.Msg(region, this, "SetEffects 5");
            // Adjustments are switched on or off per item; the individual values are written only
            // when enabled.
            vlcForms.Video.Adjustments.Enabled = playlistItem.Adjustments;
            if (playlistItem.Adjustments)
            {
                vlcForms.Video.Adjustments.Hue = playlistItem.Hue;
                // Item values are offsets around 0. Example: brightness 0 gives 1.0 and brightness
                // 50 gives 1.5. Gamma is divided by 10, so 15 gives 1.5.
                vlcForms.Video.Adjustments.Brightness = (playlistItem.Brightness + 100) / 100f;
                vlcForms.Video.Adjustments.Contrast = (playlistItem.Contrast + 100) / 100f;
                vlcForms.Video.Adjustments.Saturation = (playlistItem.Saturation + 100) / 100f;
                vlcForms.Video.Adjustments.Gamma = playlistItem.Gamma / 10f;
            }
        }

        public void Start()
        {
            LogWriter.Instance.Msg(region, this, "Start");

            this.isFinished = false;

            // Resetting the stall tracker keeps a gap from an earlier item from counting as a
            // stall in the first checks after Start.
            this._lastCheckedTime = -1;
            this._lastUpdateTime = DateTime.Now;

            if (currPlaylistItem != null &&
                currPlaylistItem.PlaylistItemType == PlaylistItemType.Video)
            {
                try
                {
                    // Only file items are played here, since a camera was already started in Open.
                    // The IsPlaying check avoids restarting a file that is already running.
                    if (!vlcForms.IsPlaying)
                        vlcForms.Play();
                }
                catch (Exception ex)
                {
                    LogWriter.Instance.ExceptionLog(region, this, ex);
                    hasError = true;
                }
            }

            // Makes the host visible again, which also reveals a camera stream that Open hid.
            ShowMediaElement();
        }

        public void Stop()
        {
            try
            {
                hasError = false;

                LogWriter.Instance.Msg(region, this, "Stop");
                this.currentUri = string.Empty;
                if (vlcForms.IsPlaying)
                {
                    // The player is stopped on a thread-pool thread, so the calling thread does
                    // not wait for it. The URI is cleared at once, so the next Open treats any
                    // stream as new. The stop is skipped when Open has set newer media since, so
                    // the new stream or file keeps playing.
                    int playing = playCount;
                    // Example: Stop captures count 3; if Open raises it to 4 before the worker
                    // takes the lock, the worker sees 3 ≠ 4 and does nothing.
                    ThreadPool.QueueUserWorkItem((stateInfo) =>
                    {
                        lock (playerLock)
                        {
                            if (playing == playCount)
                                vlcForms.Stop();
                        }
                    });

                    LogWriter.Instance.Msg(region, this, "Stop");
                }
            }
            catch (Exception exx)
            {
                LogWriter.Instance.Msg(region, this, "Stop exception: " + exx.Message);
            }
        }

        public void WasHidden()
        {
        }

        public bool HasError => hasError;

        /// <summary>
        /// True only for file items; camera streams run until they stop, stall or reach the time
        /// limit.
        /// </summary>
        public bool HasDuration
        {
            get
            {
                if (currPlaylistItem != null &&
                    currPlaylistItem.PlaylistItemType == PlaylistItemType.Video)
                    return true;
                return false;
            }
        }

        public string GetSpeechText
        {
            get
            {
                return string.Empty;
            }
        }

        private DateTime _lastUpdateTime;

        /// <summary>
        /// Detects a stall: while the state is Playing, a player time unchanged for more than 2
        /// seconds of wall-clock time returns true. Example: a poll 2.5 s after the last change
        /// returns true. In any other state it returns false and leaves the tracker unchanged.
        /// </summary>
        private bool CheckTimeIsStopped()
        {
            if (vlcForms.State == MediaStates.Playing)
            {
                long newTime = vlcForms.Time;
                if (newTime != _lastCheckedTime)
                {
                    _lastUpdateTime = DateTime.Now;
                    _lastCheckedTime = newTime;
                }
                else
                {
                    double time = (DateTime.Now - _lastUpdateTime).TotalSeconds;
                    if (time > 2)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finishes when a stopped event was seen, playback stalled, or the limit in seconds has
        /// passed since lastPlayTC. The tick counts are taken to be in milliseconds. Example: 130 s adds 130000.
        /// </summary>
        public bool IsFinished(UInt64 lastPlayTC, UInt64 currentTC)
        {
            bool isMax = false;
            if (maxDisplayTimeSec > 0)
            {
                var timeToStop = lastPlayTC + Convert.ToUInt64(maxDisplayTimeSec * 1000);
                isMax = (timeToStop < currentTC);
            }

            // The non-short-circuit | runs CheckTimeIsStopped on every poll, so its tracker keeps
            // updating even when another condition is already true.
            return isFinished | isMax | CheckTimeIsStopped();
        }


        /// <summary>
        /// ShowBitmap only hides the host by setting opacity 0, keeping it in layout;
        /// ShowMediaElement restores opacity 1.
        /// </summary>
        private void CopyToBitmap(bool show)
        {
            if (show)
            {
                ShowBitmap();
            }
        }

        private void ShowBitmap()
        {
            host.Opacity = 0;
        }

        private void ShowMediaElement()
        {
            try
            {
                host.Visibility = Visibility.Visible;
                host.Opacity = 1;
            }
            catch (Exception ex)
            {
                LogWriter.Instance.ExceptionLog(region, this, ex);
                hasError = true;
            }
        }

        /// <summary>
        /// Runs on the UI thread through the dispatcher wrapper set up in the constructor.
        /// </summary>
        private void HandlePlayerEvent(object sender, RoutedEventArgs e)
        {
            LogWriter.Instance.Msg(region, this, e.RoutedEvent.Name);

            switch (e.RoutedEvent.Name)
            {
                case "StreamStarted":
                    break;
                case "StreamFailed":
                    // Clearing the URI makes the next Open of the same camera start it again
                    // instead of treating it as already open.
                    hasError = true;
                    currentUri = "";

                    break;

                case "StreamStopped":
                    // IsFinished reports true from now on until Start clears the flag.
                    this.isFinished = true;
                    currentUri = "";

                    break;

                default:
                    break;

            }
        }

        public bool HasAudio
        {
            get
            {
                try
                {
                    // If any of these reads throws, the surface reports that audio is present.
                    return this.vlcForms != null && this.vlcForms.Audio != null && this.vlcForms.Audio.Tracks.Count > 0;
                }
                catch (Exception)
                {
                    return true;
                };
            }
        }

        public bool IsStatic
        {
            get { return true; }
        }

        public bool AnimationSupported
        {
            get { return false; }
        }

        public void Snapshot(string filename)
        {
            FileInfo fl = new FileInfo(filename);
            vlcForms.TakeSnapshot(fl);
        }
    }
}
