using System.ComponentModel;

namespace SelveRen.Utils
{
    /// <summary>
    /// Connection state of the client (Disconnected to ConnectingPlayer), and of the player's
    /// listener and central-server link (Offline, Online, Connecting). Disconnected comes first,
    /// so it is the default value.
    /// </summary>
    public enum StatusEnum {
        [Description("Disconnected")]
        Disconnected,
        [Description("Connecting")]
        Connecting,
        [Description("Connected")]
        Connected,
        ErrorConnecting,
        ConnectingServer,
        ConnectingPlayer,
        [Description("Disconnecting")]
        Disconnecting,
        /// <summary>
        /// Its Description reads "Authentication", not the member name.
        /// </summary>
        [Description("Authentication")]
        ServerLogging,
        Offline,
        Online,
    }
}
