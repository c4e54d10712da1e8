// Stand-in for the Vlc.DotNet WPF and WinForms player controls: they hold a media player that decodes nothing and draw nothing.
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Vlc.DotNet.Core;
using Vlc.DotNet.Core.Interops.Signatures;

namespace Vlc.DotNet.Wpf
{
    /// <summary>Gives the media player and its picture; with no decoding the picture stays empty.</summary>
    public class VlcVideoSourceProvider
    {
        /// <summary>The dispatcher would own the picture; none is drawn, so it is not kept.</summary>
        public VlcVideoSourceProvider(Dispatcher dispatcher)
        {
        }

        public VlcMediaPlayer MediaPlayer { get; private set; }
        public ImageSource VideoSource => null;

        /// <summary>The libvlc folder and options are not needed: nothing is decoded.</summary>
        public void CreatePlayer(DirectoryInfo vlcLibDirectory, params string[] options)
        {
            MediaPlayer = new VlcMediaPlayer();
        }
    }

    public class VlcControl : UserControl
    {
        public VlcControl()
        {
            SourceProvider = new VlcVideoSourceProvider(Dispatcher);
        }

        public VlcVideoSourceProvider SourceProvider { get; }
    }
}

namespace Vlc.DotNet.Forms
{
    public class VlcControl : System.Windows.Forms.Control, ISupportInitialize
    {
        private readonly VlcMediaPlayer player = new VlcMediaPlayer();

        public event RoutedEventHandler StreamStarted { add { player.StreamStarted += value; } remove { player.StreamStarted -= value; } }
        public event RoutedEventHandler StreamStopped { add { player.StreamStopped += value; } remove { player.StreamStopped -= value; } }
        public event RoutedEventHandler StreamFailed { add { player.StreamFailed += value; } remove { player.StreamFailed -= value; } }

        /// <summary>The libvlc folder is kept but not needed: nothing is decoded.</summary>
        public DirectoryInfo VlcLibDirectory { get; set; }
        public IAudioManagement Audio => player.Audio;
        public IVideoManagement Video => player.Video;
        public bool IsPlaying => player.IsPlaying();
        public MediaStates State => player.State;
        public long Time => player.Time;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void SetMedia(Uri uri, params string[] options) => player.SetMedia(uri, options);
        public void Play() => player.Play();
        public void Play(Uri uri, params string[] options) => player.Play(uri, options);
        public void Stop() => player.Stop();
        public bool TakeSnapshot(FileInfo file) => player.TakeSnapshot(file);
    }
}
