/*
 * Plays live streams (internet radio, IP cameras, DirectShow capture devices) and local video or
 * music files through a libvlc player, with the frames shown in an Image bound to the player's
 * VideoSource. The host checks IsSupported, calls Open to load the media and prepare the text
 * overlay, then Start to begin playback and Stop to end it, while polling IsFinished with tick
 * counts. Player events are moved onto the UI thread, where they set the finished flag and clear
 * currentUri. A lock-guarded counter keeps a queued background stop from halting a newer stream.
 * The background region (0) listens for mute messages, such as those that non-background instances
 * send when they start and stop audio files.
 */
using IxriTo.Enums;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using CalraRa.Animations;
using CalraRa.Surface.Helpers;
using CalraRa.Utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Vlc.DotNet.Wpf;
using MibeFen.Config;
using MibeFen.Logging;
using Vlc.DotNet.Core;
using Vlc.DotNet.Core.Interops.Signatures;
using System.Threading.Tasks;

namespace CalraRa.Surface
{
    public partial class VlcCameraImageSurface : UserControl, ISurface
    {
        /// <summary>
        /// Address or file name of what is open; empty means nothing is open. Open compares against
        /// it to skip reopening the same live stream, and Stop and the player's stop and fail
        /// events reset it.
        /// </summary>
        private string currentUri = string.Empty;
        private int region;
        private bool isFinished;
        private bool hasError;
        private SurfaceWithTextHelper surfaceHelper;
        private BackImageAnimator backImageAnimator;

        private PlaylistItem currPlaylistItem = null;
        private VlcVideoSourceProvider sourceProvider = null;

        private int maxDisplayTimeSec;

        private bool muted = false;
        private int itemVolumeLevel = 100; // 0...200

        /// <summary>
        /// Last playback position in milliseconds seen by CheckTimeIsStopped; -1 makes the first
        /// check after Start always record a change. _lastUpdateTime is when that position last
        /// moved.
        /// </summary>
        private long _lastCheckedTime = -1;
        private DateTime _lastUpdateTime;

        // Counts the streams Open starts; a stop queued by Stop before a newer stream started
        // leaves the player alone.
        private readonly object playerLock = new object();
        private int playCount;

        /// <summary>
        /// Both lists are matched against the file extension after it is lowercased and stripped of
        /// its dot, so entries are expected in that form.
        /// </summary>
        private static string[] supExtensions = IxriTo.Constants.MediaSurfaceExtensions;
        private static string[] supExtensionsMusic = IxriTo.Constants.MusicSurfaceExtensions;

        public VlcCameraImageSurface(int region)
        {
            this.InitializeComponent();
            this.region = region;
            // The libvlc folder sits beside the entry assembly, and the subfolder follows the
            // pointer size: 4 bytes means a 32-bit process and picks win-x86, otherwise win-x64.
            string VLC_LIBS_PATH = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), "libvlc", (IntPtr.Size == 4) ? "win-x86" : "win-x64");
            var libDirectory = new System.IO.DirectoryInfo(VLC_LIBS_PATH);

            var initializationOptions = new string[] { };

            sourceProvider = new VlcVideoSourceProvider(this.Dispatcher);
            sourceProvider.CreatePlayer(libDirectory, initializationOptions);
            // libvlc raises its events on its own thread; the handler runs on the UI thread.
            RoutedEventHandler playerEvent = (s, e) => { if (Dispatcher.CheckAccess()) HandlePlayerEvent(s, e); else Dispatcher.BeginInvoke(new Action(() => HandlePlayerEvent(s, e))); };
            sourceProvider.MediaPlayer.StreamStarted += playerEvent;
            sourceProvider.MediaPlayer.StreamStopped += playerEvent;
            sourceProvider.MediaPlayer.StreamFailed += playerEvent;
            
            // Binding the Image to the provider's VideoSource makes each decoded frame appear
            // without further code; Open sets the same binding again for each item.
            var b = new Binding("VideoSource");
            b.Source = sourceProvider;

            image.SetBinding(Image.SourceProperty, b);

            surfaceHelper = new SurfaceWithTextHelper(this.mainCanv);
            surfaceHelper.AddTitleTextBox(textTitle);
			surfaceHelper.AddDescTextBoxAllNotTitle();

            backImageAnimator = new BackImageAnimator(this.image);

            // Only the background region reacts to mute messages, so its audio is the only one
            // lowered while other regions play sound.
            if (region == 0) // Background
            {
                MuteMusicEventDispatcher.Instance.MuteMessageSent += HandleMessage;
            }
        }

        /// <summary>
        /// Name sent with mute messages, e.g. region 2 with Name "main" gives "R2 main".
        /// </summary>
        private string uniqName()
        {
            return "R" + region.ToString() + " " + this.Name;
        }

        #region ISurface
        public bool IsSupported(PlaylistItem playlistItem)
        {
            RegionLayoutData currentRegionLayoutData = Layout.LayoutUtils.GetRegionLayoutData(region);

            // Live stream and capture types are always accepted; files are accepted only by their
            // extension.
            switch (playlistItem.PlaylistItemType)
            {
                case PlaylistItemType.InternetRadio:
                case PlaylistItemType.CaptureDevice:
                    return true;

                case PlaylistItemType.IP_Camer:
                    // A region set to play video without the image surface leaves IP cameras and
                    // video files to another surface; radio streams and capture devices stay here.
                    return !currentRegionLayoutData.UseVideoVlcWithoutImage;

                case PlaylistItemType.Video:
                    {
                        // For "Clip.MP4", GetExtension gives ".MP4", which becomes "mp4" before
                        // the lookup. A region set to UseVideoVlcWithoutImage rejects every video.
                        return !currentRegionLayoutData.UseVideoVlcWithoutImage && supExtensions.Contains(System.IO.Path.GetExtension(playlistItem.FileName).ToLower().Replace(".", ""));
                    }

                case PlaylistItemType.Music:
                    {
                        // Music ignores UseVideoVlcWithoutImage, so audio files stay on this
                        // surface in every region.
                        return supExtensionsMusic.Contains(System.IO.Path.GetExtension(playlistItem.FileName).ToLower().Replace(".", ""));
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Sets maxDisplayTimeSec instead of returning it. A nonzero static time is used as is;
        /// otherwise the stored play time gets 30% headroom, rounded up: 100 becomes 130, and 7
        /// becomes 9.1 and then 10. When nothing is stored the value stays 0, which IsFinished
        /// treats as no time limit.
        /// </summary>
        private void GetMaxDisplayTimeSec(PlaylistItem playlistItem)
        {
            maxDisplayTimeSec = playlistItem.StaticDisplayTimeSec;

            // Interactive screen regions never get a derived limit and rely on their own item times or
            // the stall check.
            if (maxDisplayTimeSec == 0 && ConfigManager.Instance.GetRegionData(region).RegionType != RegionType.INTERACTIVE_SCREEN)
            {
                int playTime = MibeFen.SQLite.SqlLite.Instance.GetPlayTimeSingle(playlistItem.GuidId);
                if (playTime > 0)
                {
                    maxDisplayTimeSec = (int)Math.Ceiling(playTime * 1.3);
                }
            }
        }

        public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        {
            // Kept for Start and HasDuration, which decide by the item type.
            currPlaylistItem = playlistItem;

            GetMaxDisplayTimeSec(playlistItem);
            LogWriter.Instance.Msg(region, this, $"Open {maxDisplayTimeSec}: {playlistItem.ExtraDataString}");

            hasError = false;
            TextSurfaceLayoutData textSurfaceLayoutData = ConfigManager.Instance.GetTextSurfaceLayoutData(region);
            // The item's own text layout replaces the region defaults only when it is flagged for
            // use.
            if (playlistItem.textSurfaceLayoutData != null && playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
            {
                textSurfaceLayoutData = playlistItem.textSurfaceLayoutData;
            }
            surfaceHelper.Prepare(textSurfaceLayoutData,
                    (ParamImage)playlistItem.PlaylistItemTypeParam, playlistItem.Title, playlistItem.Description);
            surfaceHelper.SetBordersSemiTransparent(textSurfaceLayoutData);
            surfaceHelper.DataIsSet(0);

            try
            {
                RegionData regionData = ConfigManager.Instance.GetRegionData(region);

                // VLC Setup
                if (playlistItem.Volume < -100 || playlistItem.Volume > 0)
                {
                    playlistItem.Volume = 0;
                }
                itemVolumeLevel = regionData.AudioVolume + playlistItem.Volume + 100;
                sourceProvider.MediaPlayer.Audio.Volume = muted ? 0 : itemVolumeLevel;
            }
            catch (Exception)
            {
            }

            try
            {
                image.SetBinding(Image.SourceProperty, new Binding("VideoSource") { Source = sourceProvider });

                // PROPORTIONAL maps to Uniform and UNIFORM_TO_FILL to UniformToFill; every other
                // value stretches to fill.
                switch (textSurfaceLayoutData.AspectRatioType)
                {
                    case AspectRatioType.PROPORTIONAL:
                        image.Stretch = Stretch.Uniform;
                        break;
                    case AspectRatioType.UNIFORM_TO_FILL:
                        image.Stretch = Stretch.UniformToFill;
                        break;
                    default:
                        image.Stretch = Stretch.Fill;
                        break;
                }

                // Open
                switch (playlistItem.PlaylistItemType)
                {
                    case PlaylistItemType.InternetRadio:
                    case PlaylistItemType.CaptureDevice:
                    case PlaylistItemType.IP_Camer:
                        {
                            // With no address in ExtraDataString, the file name is moved there and
                            // FileName is cleared. This changes the item itself, so later opens of
                            // the same item take the address from ExtraDataString.
                            if (string.IsNullOrEmpty(playlistItem.ExtraDataString))
                            {
                                playlistItem.ExtraDataString = playlistItem.FileName;
                                playlistItem.FileName = "";
                            }

                            // Opening the same address again leaves the running stream alone and
                            // still returns true, so a live source keeps playing across
                            // consecutive items.
                            if (!currentUri.Equals(playlistItem.ExtraDataString))
                            {
                                if (currentUri != string.Empty)
                                {
                                    // Stop clears currentUri and may queue a background stop. The
                                    // playCount increment before Play below makes that queued stop
                                    // see a different count and leave the new stream playing.
                                    Stop();
                                }

                                LogWriter.Instance.Msg(region, this, "Open: " + playlistItem.ExtraDataString);
                                if (playlistItem.PlaylistItemType == PlaylistItemType.CaptureDevice)
                                {
                                    lock (playerLock) playCount++;
                                    // A capture device is opened through DirectShow, with
                                    // ExtraDataString naming the video device.
                                    sourceProvider.MediaPlayer.Play("dshow://", ":dshow-vdev=" + playlistItem.ExtraDataString);
                                }
                                else
                                {
                                    // An address that is not a valid absolute URI throws here, and
                                    // the catch below sets hasError and returns false.
                                    Uri uri = new Uri(playlistItem.ExtraDataString);

                                    lock (playerLock) playCount++;
                                    sourceProvider.MediaPlayer.Play(uri, "--http-reconnect");
                                }
                                SetEffects(playlistItem);

                                // Stays hidden until Start shows it.
                                image.Visibility = Visibility.Hidden;

                                currentUri = playlistItem.ExtraDataString;
                            }
                            else
                            {
                                LogWriter.Instance.Msg(region, this, "Is open / no action: " + playlistItem.ExtraDataString);
                            }

                            return true;
                        }
                    case PlaylistItemType.Video:
                        {
                            // Files are only loaded here and start playing in Start. They skip the
                            // currentUri check, so the same file is reloaded each time, and
                            // currentUri records the file name rather than the full path.
                            string fullFileName = ConfigManager.Instance.FindFilePathOrRepo(playlistItem.FileName, region, filesPath);

							LogWriter.Instance.Msg(region, this, "Open: " + fullFileName);
							sourceProvider.MediaPlayer.SetMedia(new Uri(fullFileName));

							currentUri = playlistItem.FileName;

                            return true;
                        }
                    case PlaylistItemType.Music:
                        {
                            // FileName2 can name a background image for music. Its animation runs
                            // only when the image opened and animations are enabled in the text
                            // layout.
                            string fileName = ConfigManager.Instance.GetBackgroundFileName(playlistItem.FileName2, region, filesPath, true);

                            if (!string.IsNullOrEmpty(fileName))
                            {
                                var fullFileName = ConfigManager.Instance.FindFilePathOrRepo(fileName, region, filesPath);
                                if (backImageAnimator.OpenImage(fullFileName, AspectRatioType.FILL, textSurfaceLayoutData.AutoBackground, mainCanv, textSurfaceLayoutData.BackgroundOpacity, Stretch.UniformToFill))
                                {
                                    if (textSurfaceLayoutData.ImageAnimations)
                                    {
                                        backImageAnimator.RunAnimation(textSurfaceLayoutData.ImageAnimationsV2);
                                    }
                                }
                            }

                            var fullMusicFileName = ConfigManager.Instance.FindFilePathOrRepo(playlistItem.FileName, region, filesPath);

                            LogWriter.Instance.Msg(region, this, "Open: " + fullMusicFileName);
                            sourceProvider.MediaPlayer.SetMedia(new Uri(fullMusicFileName));

                            currentUri = playlistItem.FileName;

                            return true;
                        }
                }
            }
            catch (Exception exp)
            {
                hasError = true;
                LogWriter.Instance.Msg(region, this, exp.Message);
            }

            return false;
        }

        /// <summary>
        /// Muting takes effect at once, while unmuting waits, so back-to-back mute and unmute
        /// messages do not make the sound jump.
        /// </summary>
        private void HandleMessage(object sender, bool message)
        {
            muted = message;
            if (muted)
            {
                sourceProvider.MediaPlayer.Audio.Volume = 0;
            }
            else
            {
                ExecuteUnmuteDelay();
            }
        }

        /// <summary>
        /// After the one-second wait the flag is checked again, so a mute that arrives during the
        /// wait wins and the volume stays at 0.
        /// </summary>
        private async void ExecuteUnmuteDelay()
        {
            await Task.Delay(1000);

            if (!muted)
            {
                sourceProvider.MediaPlayer.Audio.Volume = itemVolumeLevel;
            }

        }

        /// <summary>
        /// Brightness, contrast and saturation are offset by 100 and scaled, so 0 gives 1.0, -50
        /// gives 0.5 and 100 gives 2.0. Gamma is divided by 10, so 10 gives 1.0, and hue is passed
        /// unchanged.
        /// </summary>
        private void SetEffects(PlaylistItem playlistItem)
        {
            sourceProvider.MediaPlayer.Video.Adjustments.Enabled = playlistItem.Adjustments;
            if (playlistItem.Adjustments)
            {
                sourceProvider.MediaPlayer.Video.Adjustments.Hue = playlistItem.Hue;
                sourceProvider.MediaPlayer.Video.Adjustments.Brightness = (playlistItem.Brightness + 100) / 100.0f;
                sourceProvider.MediaPlayer.Video.Adjustments.Contrast = (playlistItem.Contrast + 100) / 100.0f;
                sourceProvider.MediaPlayer.Video.Adjustments.Saturation = (playlistItem.Saturation + 100) / 100.0f;
                sourceProvider.MediaPlayer.Video.Adjustments.Gamma = (float)(playlistItem.Gamma / 10.0);
            }
        }

        public void Start()
        {
			LogWriter.Instance.Msg(region, this, "Start");

			// Clearing the finished flag and the stall tracking here means IsFinished measures
			// only from this start.
			isFinished = false;
            _lastCheckedTime = -1;
            _lastUpdateTime = DateTime.Now;

            if (currPlaylistItem != null)
            {
                // Live streams already started playing in Open, so only files need Play here.
                if (currPlaylistItem.PlaylistItemType == PlaylistItemType.Video || currPlaylistItem.PlaylistItemType == PlaylistItemType.Music)
                {
                    try
                    {
                        // A file that is already playing is not restarted.
                        if (!sourceProvider.MediaPlayer.IsPlaying())
                        {
                            // When such a region starts a file, it asks the background to mute;
                            // Stop sends the matching unmute.
                            if (region > 0)
                            {
                                if (ConfigManager.Instance.GetRegionData(region).MuteBackgroundWhenAudio)
                                {
                                    //Mute background music
                                    MuteMusicEventDispatcher.Instance.SendMuteMessage(true, uniqName());
                                }
                            }

                            sourceProvider.MediaPlayer.Play();
							LogWriter.Instance.Msg(region, this, "Started");
						}
                    }
                    catch (Exception exp)
                    {
                        LogWriter.Instance.Msg(region, this, exp.Message);
                        hasError = true;
                    }
                }
            }

            // Shows the image that Open hid for live streams.
            ShowMediaElement();
        }

        public void Stop()
        {
            try
            {
                hasError = false;
                MibeFen.Logging.LogWriter.Instance.Msg(region, this, "Stop");

				// Cleared first, so the next Open restarts even the same address.
				currentUri = string.Empty;

				if (sourceProvider.MediaPlayer.IsPlaying())
                {
                    // The stop runs on a pool thread instead of blocking the UI thread, so the
                    // player may still be stopping when this method returns. It is skipped when
                    // Open has started another stream since, so the new stream keeps playing.
                    int playing = playCount;
                    System.Threading.ThreadPool.QueueUserWorkItem(stateInfo => { lock (playerLock) { if (playing == playCount) sourceProvider.MediaPlayer.Stop(); } });
                    MibeFen.Logging.LogWriter.Instance.Msg(region, this, "Stopped");
                }

                // The unmute is sent on every Stop in such regions, including after live streams,
                // for which Start sent no mute.
                if (region > 0)
                {
                    if (ConfigManager.Instance.GetRegionData(region).MuteBackgroundWhenAudio)
                    {
                        //Unmute background music
                        MuteMusicEventDispatcher.Instance.SendMuteMessage(false, uniqName());
                    }
                }

                backImageAnimator.Stop();
            }
            catch (Exception)
            {
            }
        }

        public void WasHidden()
        {
            backImageAnimator.WasHidden();
        }

        /// <summary>
        /// Saves the current frame to the given path using libvlc.
        /// </summary>
        public void Snapshot(string filename)
        {
            System.IO.FileInfo fi = new System.IO.FileInfo(filename);
            sourceProvider.MediaPlayer.TakeSnapshot(fi);
        }

        public bool HasError => hasError;

        /// <summary>
        /// Only files report a duration; live streams and capture devices do not.
        /// </summary>
        public bool HasDuration
        {
            get
            {
                return currPlaylistItem != null && (currPlaylistItem.PlaylistItemType == PlaylistItemType.Video ||
                    currPlaylistItem.PlaylistItemType == PlaylistItemType.Music);
            }
        }

        public String GetSpeechText
        {
            get { return "" ; }
        }

		/// <summary>
		/// Detects a stalled player. While the state is Playing, any change in Time moves the
		/// timestamp forward; if Time stays the same for more than 2 seconds, the method returns
		/// true. For example, Time stuck at 5000 since Start returns true on the first poll more
		/// than 2 seconds later. In any other state it returns false and leaves the timestamp
		/// untouched.
		/// </summary>
		private bool CheckTimeIsStopped()
		{
			if (sourceProvider.MediaPlayer.State == MediaStates.Playing)
			{
				long newCheckedTime = sourceProvider.MediaPlayer.Time;
				if (newCheckedTime != _lastCheckedTime)
				{
					_lastUpdateTime = DateTime.Now;
					_lastCheckedTime = newCheckedTime;
				}
				else if ((DateTime.Now - _lastUpdateTime).TotalSeconds > 2)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Tick counts are in milliseconds. With a limit of 130 and lastPlayTC at 1,000,000, the
		/// time runs out once currentTC passes 1,130,000. The non-short-circuit | makes
		/// CheckTimeIsStopped run on every poll, which keeps its timestamps current.
		/// </summary>
		public bool IsFinished(ulong lastPlayTC, ulong currentTC)
		{
			//Max time 
			bool isTimeOver = (maxDisplayTimeSec > 0) && lastPlayTC + Convert.ToUInt64((maxDisplayTimeSec * 1000)) < currentTC;
            return isFinished | isTimeOver | CheckTimeIsStopped();
        }

        private void CopyToBitmap(bool show)
        {
            if (show)
            {
                ShowBitmap();
            }
        }

        private void ShowBitmap()
        {
            image.Visibility = Visibility.Visible;
            image.Opacity = 1;
        }

        private void ShowMediaElement()
        {
            image.Visibility = Visibility.Visible;
            image.Opacity = 1;
        }

        /// <summary>
        /// Events are told apart by routed event name. Stopped and failed streams both mark the
        /// item finished and clear currentUri, so the next Open of the same address starts it
        /// again; StreamStarted only gets logged.
        /// </summary>
        void HandlePlayerEvent(object sender, RoutedEventArgs e)
        {
            MibeFen.Logging.LogWriter.Instance.Msg(region, this, e.RoutedEvent.Name);

            if (e.RoutedEvent.Name == "StreamStarted")
            {
            }
            else if (e.RoutedEvent.Name == "StreamFailed")
            {
                isFinished = true;
                currentUri = "";
            }
            else if (e.RoutedEvent.Name == "StreamStopped")
            {
                isFinished = true;
                currentUri = "";
            }
        }

        #endregion

        /// <summary>
        /// Keeps the text canvas width and the image size matched to the main canvas, and lets the
        /// helper place the text grid for the new height.
        /// </summary>
        private void mainCanv_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            canvas.Width = mainCanv.ActualWidth;
            surfaceHelper.SetGridWithMenuDistance(region, canvas, mainCanv.ActualHeight);

            image.Width = mainCanv.ActualWidth;
            image.Height = mainCanv.ActualHeight;
        }

		/// <summary>
		/// True when the player reports at least one audio track; an exception is treated as having
		/// audio.
		/// </summary>
		public bool HasAudio
		{
			get
			{
				try
				{
					if (sourceProvider != null && sourceProvider.MediaPlayer != null && sourceProvider.MediaPlayer.Audio != null)
					{
                        return sourceProvider.MediaPlayer.Audio.Tracks.Count > 0;
					}

					return false;
				}
				catch (Exception)
				{
					return true;
				}
			}
		}

        public bool IsStatic => true;
        public bool AnimationSupported => true;
    }
}
