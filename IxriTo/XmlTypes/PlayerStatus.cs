/*
 * Plain status record made only of auto-properties, with no behaviour. FtpSyncType is held here as
 * an int, not as the enum used in GeneralConfigData.
 */
using System;

namespace IxriTo.XmlTypes
{
    [Serializable()]
    public class PlayerStatus
    {
        public long ServerId{get;set;}
        public bool Connected { get; set; }
        public string Version{get;set;}
        public DateTime LastItemChangeDate{get;set;}
        public DateTime LastConnectionDate { get; set; }
        public DateTime LastConfigurationChange { get; set; }

        public DateTime LastFtpSync { get; set; }

        public string LicenseKey{get;set;}
        public int FtpSyncType { get; set; }
    }
}
