/*
 * Plays video files or IP camera streams through a VLC player control, with title and description
 * text overlaid by a SurfaceWithTextHelper. The constructor loads libvlc from a folder next to the
 * entry assembly and routes the player's stream events to the UI thread. Open configures the text
 * overlay, then either sets the video media or starts the camera stream with the player hidden.
 * Start plays a video if needed and shows the player. currentUri records what is open so that a
 * second Open of the same camera doesn't restart it; Stop and stream stop or failure events clear
 * it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Vlc.DotNet.Core;
using Vlc.DotNet.Wpf;
using MibeFen;
using MibeFen.Config;
using MibeFen.Logging;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;

namespace CalraRa.Surface
{
    /// <summary>
    /// Interaction logic for VlcCameraSurface.xaml
    /// </summary>
    public partial class VlcCameraSurface : UserControl, ISurface
    {
        private int region;

        /// <summary>
        /// Set when Start fails to play or the stream stops or fails, reset by each Start.
        /// IsFinished reports it.
        /// </summary>
        private bool isFinished = false;
        private bool hasError = false;

        private static readonly String[] supExtensions = IxriTo.Constants.MediaSurfaceExtensions;
        private Surface.Helpers.SurfaceWithTextHelper surfaceHelper;

        private PlaylistItem currPlaylistItem = null;
        /// <summary>
        /// The camera URL, or for videos the playlist file name. Empty means nothing is open.
        /// </summary>
        private string currentUri = string.Empty;

        public VlcCameraSurface(int region)
        {
            InitializeComponent();

            this.region = region;

            // Chooses win-x86 for a 32-bit process (4-byte pointers), otherwise win-x64.
            var path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "libvlc", System.IntPtr.Size == 4 ? "win-x86" : "win-x64");

            var di = new DirectoryInfo(path);
            // Creates the player with no extra libvlc options.
            string[] optionsToStreamPlayer = { };
            _streamPlayerControl.SourceProvider.CreatePlayer(di, optionsToStreamPlayer);
            // libvlc raises its events on its own thread; the handler runs on the UI thread.
            RoutedEventHandler playerEvent = (s, e) => { if (Dispatcher.CheckAccess()) HandlePlayerEvent(s, e); else Dispatcher.BeginInvoke(new Action(() => HandlePlayerEvent(s, e))); };
            _streamPlayerControl.SourceProvider.MediaPlayer.StreamStarted += playerEvent;
            _streamPlayerControl.SourceProvider.MediaPlayer.StreamStopped += playerEvent;
            _streamPlayerControl.SourceProvider.MediaPlayer.StreamFailed += playerEvent;

            surfaceHelper = new Surface.Helpers.SurfaceWithTextHelper(canvas);
            surfaceHelper.AddTitleTextBox(textTitle);
            surfaceHelper.AddDescTextBoxAllNotTitle();
        }

        #region Interface Implementation

        public bool IsSupported(PlaylistItem playlistItem)
        {
            // Nothing is accepted unless the region layout enables VLC video without image.
            if (!CalraRa.Layout.LayoutUtils.GetRegionLayoutData(region).UseVideoVlcWithoutImage)
                return false;

            if (playlistItem.PlaylistItemType == IxriTo.Enums.PlaylistItemType.Video)
                return supExtensions.Contains(System.IO.Path.GetExtension(playlistItem.FileName).ToLower().Replace(".", ""));
            if (playlistItem.PlaylistItemType == IxriTo.Enums.PlaylistItemType.IP_Camer)
                return true;
            return false;
        }

        public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        {
            this.hasError = false;

            this.currPlaylistItem = playlistItem;

            TextSurfaceLayoutData textSurfaceLayoutData = ConfigManager.Instance.GetTextSurfaceLayoutData(region);
            if (playlistItem.textSurfaceLayoutData != null && playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
                textSurfaceLayoutData = playlistItem.textSurfaceLayoutData;

            // The text overlay is set up for every item type before the media is opened, even if
            // opening then fails.
            surfaceHelper.Prepare(textSurfaceLayoutData, (IxriTo.Enums.ParamImage) playlistItem.PlaylistItemTypeParam, playlistItem.Title, playlistItem.Description, null);
            surfaceHelper.SetBordersSemiTransparent(textSurfaceLayoutData);
            surfaceHelper.DataIsSet(0);

            try
            {
                if (playlistItem.PlaylistItemType == IxriTo.Enums.PlaylistItemType.Video)
                { 
                    // Resolves the playlist file name to a full local path, which becomes the
                    // media Uri. SetMedia only loads it; Start begins playback.
                    String devMediaDir = ConfigManager.Instance.FindFilePathOrRepo(playlistItem.FileName, region, filesPath);
                    LogWriter.Instance.Msg(region, this, String.Format("Open: {0}", devMediaDir));

                    Uri p = new Uri(devMediaDir);
                    this._streamPlayerControl.SourceProvider.MediaPlayer.SetMedia(p);
                    currentUri = playlistItem.FileName;
                    return true;
                } else
                    if (playlistItem.PlaylistItemType == IxriTo.Enums.PlaylistItemType.IP_Camer)
                    {
                        // Moves the URL from FileName into ExtraDataString and blanks FileName.
                        // This changes the shared playlist item, so later Opens find the URL in
                        // ExtraDataString.
                        if (string.IsNullOrEmpty(playlistItem.ExtraDataString))
                        {
                            playlistItem.ExtraDataString = playlistItem.FileName;
                            playlistItem.FileName = "";
                        }

                        // When the same URL is already open, for example after PrepareBackSurface
                        // has opened it, the running stream is left alone.
                        if (!currentUri.Equals(playlistItem.ExtraDataString))
                        {
                            //if during play (after prepareBackSurface) playlist is loaded again -> this surface is already playing -> have to stop it first! To avoid: "Operation is not valid due to the current state of the object"
                            if (currentUri != string.Empty)
                                Stop();

                            LogWriter.Instance.Msg(region, this, "Open: " + playlistItem.ExtraDataString);
                        
                            Uri p = new Uri(playlistItem.ExtraDataString);
                            // Starts the stream right away with HTTP reconnect enabled. The player
                            // stays hidden until Start calls ShowMediaElement.
                            this._streamPlayerControl.SourceProvider.MediaPlayer.Play(p, new String[] { "--http-reconnect" });

                            this._streamPlayerControl.Visibility = Visibility.Hidden;
                            currentUri = playlistItem.ExtraDataString;
                        }
                        else
                              LogWriter.Instance.Msg(region, this, "Is open / no action: " + playlistItem.ExtraDataString);

                        return true;
                    }
            }
            catch (Exception ex)
            {
                this.hasError = true;
                LogWriter.Instance.Msg(region, this, ex.Message);
            }
            // Also reached for item types other than video and IP camera, in which case hasError
            // stays false.
            return false;
        }

        public void Start()
        {
            LogWriter.Instance.Msg(region, this, String.Format("Start"));

            isFinished = false;

            // Camera streams were already started in Open, so only videos are played here, and
            // only if they aren't playing already.
            if (this.currPlaylistItem != null && this.currPlaylistItem.PlaylistItemType == IxriTo.Enums.PlaylistItemType.Video)
            {
            try
                {
                    if (!this._streamPlayerControl.SourceProvider.MediaPlayer.IsPlaying())
                        this._streamPlayerControl.SourceProvider.MediaPlayer.Play();
                }
                catch (Exception e)
                {
                    LogWriter.Instance.Msg(region, this, e.Message);
                    // Marks the item finished so the caller's IsFinished check moves past a video
                    // that won't play.
                    isFinished = true;
                }
            }
            ShowMediaElement();

        }

        public void Stop()
        {
            try
            {
                this.hasError = false;

                LogWriter.Instance.Msg(region, this, "Stop");

                // Clearing currentUri makes the next Open with the same camera URL start the
                // stream again.
                currentUri = string.Empty;
                if (this._streamPlayerControl.SourceProvider.MediaPlayer.IsPlaying())
                {
                    // Pauses rather than stops the player.
                    this._streamPlayerControl.SourceProvider.MediaPlayer.Pause();

                    LogWriter.Instance.Msg(region, this, "Stopped");
                }
            }
            catch (Exception) //Exception if e.g. 1: user changes animation speed during play  2: vlc has error  3: surface stop during error (exception occurs)
            {}
        }

        public void WasHidden()
        {
        }

        public bool HasError => hasError;

        public bool HasDuration
        {
            get
            {
                // Only videos report a duration; camera streams run until they stop or fail.
                if (currPlaylistItem != null && currPlaylistItem.PlaylistItemType == IxriTo.Enums.PlaylistItemType.Video)
                    return true;
                return false;
            }
        }

        public string GetSpeechText { get => ""; }

        public bool IsFinished(ulong lastPlayTC, ulong currentTC)
        {
            return isFinished;
        }

        private void CopyToBitmap(bool show)
        {
            // Does nothing when show is false.
            if (show)
                ShowBitmap();
        }

        private void ShowBitmap()
        {
            // Opacity 0 hides the player while it keeps its place in the layout; ShowMediaElement
            // sets it back to 1.
            this._streamPlayerControl.Opacity = 0;
        }

        private void ShowMediaElement()
        {
            this._streamPlayerControl.Visibility = Visibility.Visible;
            this._streamPlayerControl.Opacity = 1;
        }

        private void HandlePlayerEvent(object sender, RoutedEventArgs e)
        {
            LogWriter.Instance.Msg(region, this, e.RoutedEvent.Name);

            // StreamStarted is only logged. A failed or stopped stream ends the item and clears
            // currentUri, so the next Open reopens it.
            if (e.RoutedEvent.Name == "StreamFailed")
            {
                this.isFinished = true;
                currentUri = "";
            }
            if (e.RoutedEvent.Name == "StreamStopped")
            {
                this.isFinished = true;
                currentUri = "";
            }
        }


        public bool HasAudio
        {
            get
            {
                try
                {
                    if (_streamPlayerControl != null && _streamPlayerControl.SourceProvider != null 
                        && _streamPlayerControl.SourceProvider.MediaPlayer != null && _streamPlayerControl.SourceProvider.MediaPlayer.Audio != null)
                        return (_streamPlayerControl.SourceProvider.MediaPlayer.Audio.Tracks).Count > 0;
                    return false;
                }
                catch (Exception)
                {
                    return true;
                }
            }
        }

        public bool IsStatic
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// With true, SurfaceUC.Play skips the extra NO_ANIMATION pass and runs only the chosen
        /// transition.
        /// </summary>
        public bool AnimationSupported { get => true; }

        public void Snapshot(string filename)
        {
            FileInfo fi = new FileInfo(filename);
            // The player writes the current frame to the given path.
            this._streamPlayerControl.SourceProvider.MediaPlayer.TakeSnapshot(fi);
        }
        #endregion

    }
}
