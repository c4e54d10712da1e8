/*
 * Sets the direction of FTP synchronization, with NONE (described as Disabled) at zero, so a
 * default value is the disabled state.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum FtpSyncType
    {
        [Description("Disabled")]NONE = 0,
        [Description("DownloadFromFtp")]DOWNLOAD = 1,
        [Description("UploadToFtp")]UPLOAD = 2,
        [Description("UploadScreenshotToFtp")]UPLOAD_SCREENSHOT = 3
    }
}
