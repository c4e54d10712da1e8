using System;

namespace CalraRa.Utils
{
    /// <summary>
    /// Records when content last changed, so the main window can restart the player when none came
    /// for too long.
    /// </summary>
    public class Watchdog
    {
        public static Watchdog Instance { get; } = new Watchdog();

        public DateTime LastHeartbeat { get; private set; } = DateTime.Now;

        public void Heartbeat()
        {
            LastHeartbeat = DateTime.Now;
        }
    }
}
