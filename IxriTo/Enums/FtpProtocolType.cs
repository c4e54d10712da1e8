/*
 * Picks plain FTP or SFTP for transfers, with FTP at zero and therefore the default.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum FtpProtocolType
    {
        [Description("FTP")] FTP = 0,
        [Description("SFTP")] SFTP = 1
    }
}
