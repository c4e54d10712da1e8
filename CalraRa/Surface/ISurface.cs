/*
 * Contract for a playable surface. It checks whether it supports a playlist item, opens that item
 * from a files path with a default static display time, starts and stops, and exposes state flags
 * and speech text.
 */
using System.Windows.Controls;
using IxriTo.XmlTypes;

namespace CalraRa.Surface
{
    interface ISurface
    {
        bool HasError { get; }

        bool HasDuration { get; }

        bool IsStatic { get; }

        bool IsFinished(ulong lastPlayTC, ulong currentTC);

        bool HasAudio { get; }

        bool AnimationSupported { get; }
        
        bool IsSupported(PlaylistItem playlistItem);

        void WasHidden();

        void Stop();

        bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec);

        void Start();


        string GetSpeechText { get; }
    }
}
