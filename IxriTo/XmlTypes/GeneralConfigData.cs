/*
 * Player-wide settings are kept as public properties and stored as one XML file through
 * XmlSerializer. They cover name, layout, power-off and brightness times, restarts, the
 * full-screen window, FTP sync, Art-Net and location. The constructor sets defaults for most
 * properties, and XmlSerializer runs it before applying the elements it finds, so a file that
 * lacks some elements yields those defaults. ToFile writes the whole object and FromFile reads it
 * back, falling back to a new default instance. Init only ensures that WeekSchedule is not null.
 */
using IxriTo.Enums;
using System;
using System.IO;
using System.Xml.Serialization;

namespace IxriTo.XmlTypes
{
    [Serializable()]
    public class GeneralConfigData
    {
        public string PlayerName { get; set; }
        public string PlayerGroup { get; set; }
        public int DefaultLayout { get; set; }

        public bool TurnOffEnabled { get; set; }
        public DateTime TurnOffTime { get; set; }
        public DateTime TurnOnTime { get; set; }
        public int TurnOffMode { get; set; }
        public bool RunInFullScreenMode { get; set; }

        public bool MicrophoneWhenNoAudio { get; set; }

        public bool BrightnessSet { get; set; }
        public DateTime BrightnessHighTime { get; set; }
        public DateTime BrightnessLowTime { get; set; }
        public int DarknessLevel { get; set; }

        public bool AutoRestart { get; set; }
        public int AutoRestartFrequencyHours { get; set; }

        public bool NoContentChangeRestart { get; set; }
        public int NoContentRestartAfterMinutes { get; set; }

        /// <summary>
        /// Serialized as a nested element, and replaced by a fresh instance in Init when it is
        /// null.
        /// </summary>
        public WeekSchedule WeekSchedule { get; set; }

        public bool FullScreenNotMouseHide { get; set; }
        public bool FullScreenNotTopMost { get; set; }
        public bool FullScreenNotTaskbarHide { get; set; }
        public int FullScreenSelectMonitor { get; set; }
        public bool FullScreenSizeSet { get; set; }
        public int FullScreenX { get; set; }
        public int FullScreenY { get; set; }
        public int FullScreenWidth { get; set; }
        public int FullScreenHeight { get; set; }
        public bool FullScreenDisableEsc { get; set; }
        public bool FullScreenDisableDblClick { get; set; }
        public string FullScreenExitPassword { get; set; }
        public string LicenseKey { get; set; }
        public bool FullScreenMode { get; set; }
        public FtpSyncType FtpSyncType { get; set; }

        public string FtpServer { get; set; }
        public string FtpFolder { get; set; }
        public string FtpUser { get; set; }
        public string FtpPassword { get; set; }
        public int FtpPort { get; set; }
        public FtpProtocolType FtpProtocolType { get; set; }

        public bool ArtnetEnabled { get; set; }
        public int ArtnetPort { get; set; }
        public string ArtnetBroadcast { get; set; }
        public int HoursShift { get; set; }
        public string LocStreet { get; set; }
        public string LocCity { get; set; }
        public string LocZip { get; set; }

        //latitude and longitude
        public double LocLatitude { get; set; }
        public double LocLongitude { get; set; }

        /// <summary>
        /// PlayerName, PlayerGroup, LicenseKey and FullScreenMode are not set here, so they start
        /// as null or false. TurnOffTime and TurnOnTime start as DateTime.MinValue.
        /// </summary>
        public GeneralConfigData()
        {
            this.DefaultLayout = 0;
            this.TurnOffEnabled = false;
            this.TurnOffMode = 0;
            this.MicrophoneWhenNoAudio = false;

            this.BrightnessSet = false;
            this.DarknessLevel = 5;
            // The date part is the day of construction, so these values are saved with that date
            // alongside the 06:00 and 20:00 times.
            BrightnessHighTime = DateTime.Now.Date.AddHours(6);
            BrightnessLowTime = DateTime.Now.Date.AddHours(20);

            this.AutoRestart = false;
            this.AutoRestartFrequencyHours = 1;
            this.NoContentChangeRestart = false;
            this.NoContentRestartAfterMinutes = 20;

            this.WeekSchedule = new WeekSchedule();

            FullScreenNotMouseHide = false;
            FullScreenNotTopMost = false;
            FullScreenSizeSet = false;
            FullScreenNotTaskbarHide = false;
            FullScreenSelectMonitor = 0;
            FullScreenX = 0;
            FullScreenY = 0;
            FullScreenWidth = 400;
            FullScreenHeight = 300;
            FullScreenDisableEsc = false;
            FullScreenDisableDblClick = false;
            FullScreenExitPassword = "";

            RunInFullScreenMode = true;
            FtpSyncType = FtpSyncType.NONE;
            FtpProtocolType = FtpProtocolType.FTP;
            FtpServer = "";
            FtpFolder = "";
            FtpUser = "";
            FtpPassword = "";
            // 21 is the standard FTP control port. The 6454 below is the Art-Net UDP port, and the
            // broadcast default is the limited broadcast address.
            FtpPort = 21;

            LocStreet = "";
            LocCity = "";
            LocZip = "";

            LocLatitude = 0;
            LocLongitude = 0;

            ArtnetEnabled = false;
            ArtnetPort = 6454;
            ArtnetBroadcast = "255.255.255.255";
            HoursShift = 0;
        }

        /// <summary>
        /// FromFile does not call this, so callers call it after loading and before reading
        /// WeekSchedule.
        /// </summary>
        public void Init()
        {
            if (WeekSchedule == null)
                WeekSchedule = new WeekSchedule();
        }

        /// <summary>
        /// StreamWriter replaces any existing file. Exceptions from opening or serializing reach
        /// the caller, and the using block closes the file in either case.
        /// </summary>
        public void ToFile(string fileName)
        {
            using (StreamWriter Writer = new System.IO.StreamWriter(fileName))
            {
                XmlSerializer Serializer = new XmlSerializer(this.GetType());
                Serializer.Serialize(Writer, this);
                Writer.Flush();
            }
        }

        public static GeneralConfigData FromFile(string fileName)
        {
            // A missing file and any exception while opening or parsing both end at the default
            // instance below. XmlSerializer reports bad XML as InvalidOperationException. Nothing
            // tells these cases apart.
            if (File.Exists(fileName))
            {
                try
                {
                    using (FileStream file = File.OpenRead(fileName))
                    {

                        XmlSerializer Serializer = new XmlSerializer(typeof(GeneralConfigData));
                        return Serializer.Deserialize(file) as GeneralConfigData;
                    }

                }
                catch(Exception)
                {

                }
            }

            return new GeneralConfigData();
        }

    }
}
