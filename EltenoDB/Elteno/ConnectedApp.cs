/*
 * Persistent XPO entity for one connected application instance. It holds the instance's connection
 * ID and password, machine codes, timestamps, version, naming and FTP sync settings. It references
 * at most one Player and owns collections of UserPlayer links and LicenseActivation records. The
 * activations are aggregated, so XPO deletes them together with this object. Online status is not
 * stored; it is derived from LastConnectionDate.
 */
using System;
using DevExpress.Xpo;

namespace EltenoDB.Elteno
{
    public class ConnectedApp : XPObject
    {
        public ConnectedApp(Session session) : base(session) { }
        /// <summary>
        /// XPO calls AfterConstruction only for newly created objects, not for objects loaded from
        /// the database. No defaults are assigned here.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        private long fServerId;
        [DisplayName("ID połączenia")]
        public long ServerId
        {
            get { return fServerId; }
            // SetPropertyValue stores the value and raises change notification, so the owning
            // session tracks it for the next commit. The string must match the property name.
            set { SetPropertyValue("ServerId", ref fServerId, value); }
        }

        private string fServerPassword;
        [DisplayName("Hasło")]
        public string ServerPassword
        {
            get { return fServerPassword; }
            set { SetPropertyValue("ServerPassword", ref fServerPassword, value); }
        }

        private DateTime fCreateDate;
        [DisplayName("Czas utworzenia")]
        public DateTime CreateDate
        {
            get { return fCreateDate; }
            set { SetPropertyValue("CreateDate", ref fCreateDate, value); }
        }

        private DateTime fLastConnectionDate;
        [DisplayName("Ostatnie połączenie")]
        public DateTime LastConnectionDate
        {
            get { return fLastConnectionDate; }
            set { SetPropertyValue("LastConnectionDate", ref fLastConnectionDate, value); }
        }

        private string fMachineCode;
        [DisplayName("Kod komputera")]
        public string MachineCode
        {
            get { return fMachineCode; }
            set { SetPropertyValue("MachineCode", ref fMachineCode, value); }
        }

        private string fMachineCode2;
        [DisplayName("Kod komputera 2")]
        public string MachineCode2
        {
            get { return fMachineCode2; }
            set { SetPropertyValue("MachineCode2", ref fMachineCode2, value); }
        }

        /// <summary>
        /// Not stored; it is computed from LastConnectionDate, either in memory through
        /// EvaluateAlias or inside query criteria. Example: with the last connection at 12:00:00,
        /// the app counts as online at 12:01:59. Because the comparison is strict, it is offline
        /// from 12:02:00.
        /// </summary>
        [PersistentAlias("Now() < AddSeconds([LastConnectionDate], 120)"), DisplayName("Online")]
        public bool IsOnline
        {
            get { return (bool)EvaluateAlias("IsOnline"); }
        }

        private bool fIsPlayer;
        [DisplayName("Odtwarzacz")]
        public bool IsPlayer
        {
            get { return fIsPlayer; }
            set { SetPropertyValue("IsPlayer", ref fIsPlayer, value); }
        }

        private string fVersion;
        [DisplayName("Wersja odtwarzacza")]
        public string Version
        {
            get { return fVersion; }
            set { SetPropertyValue("Version", ref fVersion, value); }
        }

        private string fLocalName;
        /// <summary>
        /// The column is widened to 300 characters; the other string properties use XPO's default
        /// length of 100.
        /// </summary>
        [Size(300), DisplayName("Nazwa własna")]
        public string LocalName
        {
            get { return fLocalName; }
            set { SetPropertyValue("LocalName", ref fLocalName, value); }
        }

        private  string fLocalGroup;
        [DisplayName("Grupa")]
        public  string LocalGroup
        {
            get { return fLocalGroup; }
            set { SetPropertyValue("LocalGroup", ref fLocalGroup, value); }
        }

        private  string fLicenseKey;
        [DisplayName("Klucz licencyjny")]
        public string LicenseKey
        {
            get { return fLicenseKey; }
            set { SetPropertyValue("LicenseKey", ref fLicenseKey, value); }
        }

        /// <summary>
        /// This is the reference end of a one-to-many link; the other end is Player.ConnectedApps.
        /// Assigning it also updates that collection. The backing field fPlayer is declared further
        /// down.
        /// </summary>
        [Association("ConnectedAppReferencesPlayer"), DisplayName("Odtwarzacz")]
        public Player Player
        {
            get { return fPlayer; }
            set { SetPropertyValue("Player", ref fPlayer, value); }
        }

        /// <summary>
        /// Pairs with UserPlayer.Player; each entry links one User to this app.
        /// </summary>
        [Association("UserPlayerReferencesConnectedApp")]
        public XPCollection<UserPlayer> UserPlayers
        {
            get { return GetCollection<UserPlayer>("UserPlayers"); }
        }

        /// <summary>
        /// Aggregated: deleting this app also deletes its activations. Each activation's
        /// ConnectedApp property points back here.
        /// </summary>
        [Association("LicenseActivationReferencesConnectedApp"), Aggregated]
        public XPCollection<LicenseActivation> LicenseActivations
        {
            get { return GetCollection<LicenseActivation>("LicenseActivations"); }
        }

        private Player fPlayer;

        private DateTime fLastConfigurationChange;
        [DisplayName("Ostatnie konfiguracja")]
        public DateTime LastConfigurationChange
        {
            get { return fLastConfigurationChange; }
            set { SetPropertyValue("LastConfigurationChange", ref fLastConfigurationChange, value); }
        }

        private DateTime fLastFtpSync;
        [DisplayName("Synchronizacja FTP")]
        public DateTime LastFtpSync
        {
            get { return fLastFtpSync; }
            set { SetPropertyValue("LastFtpSync", ref fLastFtpSync, value); }
        }

        private int fFtpSyncType;
        [DisplayName("Rodzaj synchronizacji")]
        public int FtpSyncType
        {
            get { return fFtpSyncType; }
            set { SetPropertyValue("FtpSyncType", ref fFtpSyncType, value); }
        }

        /// <summary>
        /// Unlike the other properties it has no DisplayName, so UI bound through that attribute
        /// shows the raw property name.
        /// </summary>
        private DateTime fLastItemChangeDate;
        public DateTime LastItemChangeDate
        {
            get { return fLastItemChangeDate; }
            set { SetPropertyValue("LastItemChangeDate", ref fLastItemChangeDate, value); }
        }
    }
}
