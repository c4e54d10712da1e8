// Stand-in for the Vlc.DotNet media player (libvlc), without decoding: a local file ends 10 s after it starts, a stream on Stop.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using Vlc.DotNet.Core.Interops.Signatures;

namespace Vlc.DotNet.Core.Interops.Signatures
{
    public enum MediaStates
    {
        NothingSpecial,
        Playing,
        Paused,
        Stopped,
        Ended,
        Error
    }
}

namespace Vlc.DotNet.Core
{
    public interface IAudioManagement
    {
        int Volume { get; set; }
        IAudioTracksManagement Tracks { get; }
    }

    public interface IAudioTracksManagement
    {
        int Count { get; }
    }

    public interface IVideoManagement
    {
        string CropGeometry { get; set; }
        IAdjustmentsManagement Adjustments { get; }
    }

    public interface IAdjustmentsManagement
    {
        bool Enabled { get; set; }
        float Hue { get; set; }
        float Brightness { get; set; }
        float Contrast { get; set; }
        float Saturation { get; set; }
        float Gamma { get; set; }
    }

    /// <summary>
    /// Plays nothing, but keeps the player's state and time. Play raises StreamStarted (or StreamFailed for a
    /// local file that does not exist); a local file reaches its end FileLength after it started playing
    /// (pauses not counted) and a stream plays until Stop; the end and Stop raise StreamStopped. Events are
    /// raised on a pool thread or the caller's, as libvlc raises them on its own thread.
    /// </summary>
    public sealed class VlcMediaPlayer
    {
        private static readonly TimeSpan FileLength = TimeSpan.FromSeconds(10);

        private static readonly RoutedEvent StartedEvent = Register("StreamStarted");
        private static readonly RoutedEvent StoppedEvent = Register("StreamStopped");
        private static readonly RoutedEvent FailedEvent = Register("StreamFailed");

        private readonly object sync = new object();
        private readonly Stopwatch clock = new Stopwatch();
        private bool hasMedia;
        private string file;
        private Timer endTimer;
        private object endRun;

        internal VlcMediaPlayer()
        {
        }

        public event RoutedEventHandler StreamStarted;
        public event RoutedEventHandler StreamStopped;
        public event RoutedEventHandler StreamFailed;

        public MediaStates State { get; private set; }
        /// <summary>Milliseconds played of the current media.</summary>
        public long Time => clock.ElapsedMilliseconds;
        public IAudioManagement Audio { get; } = new AudioManagement();
        public IVideoManagement Video { get; } = new VideoManagement();

        public bool IsPlaying() => State == MediaStates.Playing;

        public void SetMedia(Uri uri, params string[] options)
        {
            Stop();
            lock (sync)
            {
                hasMedia = true;
                file = uri.IsFile ? uri.LocalPath : null;
                State = MediaStates.NothingSpecial;
                clock.Reset();
            }
        }

        public void SetMedia(string mrl, params string[] options) => SetMedia(new Uri(mrl), options);

        public void Play(Uri uri, params string[] options)
        {
            SetMedia(uri, options);
            Play();
        }

        public void Play(string mrl, params string[] options)
        {
            SetMedia(mrl, options);
            Play();
        }

        public void Play()
        {
            RoutedEvent raised;
            lock (sync)
            {
                if (!hasMedia || State == MediaStates.Playing)
                    return;
                if (file != null && !File.Exists(file))
                {
                    State = MediaStates.Error;
                    raised = FailedEvent;
                }
                else
                {
                    if (State != MediaStates.Paused)
                        clock.Reset();
                    clock.Start();
                    State = MediaStates.Playing;
                    if (file != null)
                    {
                        object run = endRun = new object();
                        TimeSpan left = TimeSpan.FromTicks(Math.Max(0, (FileLength - clock.Elapsed).Ticks));
                        endTimer = new Timer(_ => End(MediaStates.Ended, run), null, left, Timeout.InfiniteTimeSpan);
                    }
                    raised = StartedEvent;
                }
            }
            Raise(raised);
        }

        public void Pause()
        {
            lock (sync)
            {
                if (State != MediaStates.Playing)
                    return;
                StopClock();
                State = MediaStates.Paused;
            }
        }

        public void Stop() => End(MediaStates.Stopped, null);

        /// <summary>No frame is ever decoded, so no snapshot is written.</summary>
        public bool TakeSnapshot(FileInfo file) => false;

        /// <summary>Ends playing or paused media; the end timer passes its run, which must still be the current one.</summary>
        private void End(MediaStates state, object run)
        {
            lock (sync)
            {
                if ((State != MediaStates.Playing && State != MediaStates.Paused) || (run != null && run != endRun))
                    return;
                StopClock();
                State = state;
            }
            Raise(StoppedEvent);
        }

        private void StopClock()
        {
            clock.Stop();
            endTimer?.Dispose();
            endTimer = null;
            endRun = null;
        }

        private void Raise(RoutedEvent routedEvent)
        {
            RoutedEventHandler handler = routedEvent == StartedEvent ? StreamStarted : routedEvent == StoppedEvent ? StreamStopped : StreamFailed;
            handler?.Invoke(this, new RoutedEventArgs(routedEvent, this));
        }

        private static RoutedEvent Register(string name) =>
            EventManager.RegisterRoutedEvent(name, RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(VlcMediaPlayer));

        private sealed class AudioManagement : IAudioManagement, IAudioTracksManagement
        {
            public int Volume { get; set; } = 100;
            public IAudioTracksManagement Tracks => this;
            /// <summary>Nothing is decoded, so no audio track is known.</summary>
            public int Count => 0;
        }

        private sealed class VideoManagement : IVideoManagement, IAdjustmentsManagement
        {
            public string CropGeometry { get; set; } = "";
            public IAdjustmentsManagement Adjustments => this;
            public bool Enabled { get; set; }
            public float Hue { get; set; }
            public float Brightness { get; set; } = 1;
            public float Contrast { get; set; } = 1;
            public float Saturation { get; set; } = 1;
            public float Gamma { get; set; } = 1;
        }
    }
}
