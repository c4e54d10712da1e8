using System;
using System.Collections.Generic;

namespace CalraRa.Utils
{
    /// <summary>
    /// Passes mute requests from regions that play audio to the background music. Each sender is
    /// kept until it unmutes, so the music stays muted while any sender still plays.
    /// </summary>
    public class MuteMusicEventDispatcher
    {
        public static MuteMusicEventDispatcher Instance { get; } = new MuteMusicEventDispatcher();

        private readonly HashSet<string> muting = new HashSet<string>();

        /// <summary>
        /// Raised on every message with the sender's name and whether the music must be muted.
        /// </summary>
        public event EventHandler<bool> MuteMessageSent;

        public void SendMuteMessage(bool mute, string sender)
        {
            bool muted;
            lock (muting)
            {
                if (mute)
                    muting.Add(sender);
                else
                    muting.Remove(sender);
                muted = muting.Count > 0;
            }
            MuteMessageSent?.Invoke(sender, muted);
        }
    }
}
