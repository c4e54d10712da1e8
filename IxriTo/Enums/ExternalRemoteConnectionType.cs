/*
 * Selects which external remote connection kind is used, with NONE at zero and thus the default.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum ExternalRemoteConnectionType
    {
        [Description("None")]NONE = 0,
        [Description("Anydesk")]ANYDESK = 1,
        [Description("TeamViewer")]TEAMVIEWER = 2
    }
}
