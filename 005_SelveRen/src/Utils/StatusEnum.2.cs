using System.ComponentModel;

namespace SelveRen.Utils
{
    /// <summary>
    /// Values run 0 to 4 in declaration order, so Disconnected is the default value.
    /// </summary>
    public enum StatusEnum { 
        [Description("Disconnected")]
        Disconnected, 
        [Description("Connected")]
        Connected, 
        [Description("Connecting")]
        Connecting,
        [Description("Disconnecting")]
        Disconnecting,
        /// <summary>
        /// Its Description reads "Authentication", not the member name.
        /// </summary>
        [Description("Authentication")]
        ServerLogging,
    }
}
