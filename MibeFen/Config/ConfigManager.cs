using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using IxriTo.License;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;

// ReSharper disable InconsistentNaming

namespace MibeFen.Config
{
    /// <summary>
    /// Es el administrador de la configuración global
    /// Solo hay una instancia de este objeto y se modifica en el directorio
    /// </summary>
    public sealed class ConfigManager
    {
        ArrayList playlists = new ArrayList(); // PlaylistData

        // Propiedades
        private string dataPath;

        private string contentDir;

        private string contentPath;

        private DateTime lastConfigurationChangeDT;
        
        private DateTime lastFtpSyncDT;

        private bool ftpSyncIsWorking;

        public LicenseKeyData LicenseKeyData;

        public DateTime PublishDate { get; set; }

        public DateTime LastConfigurationChange
        {
            get { return lastConfigurationChangeDT; }
            set
            {
                lastConfigurationChangeDT = value;
                RegistrySettings.LastConfigurationChange = value;
            }
        }

        public DateTime LastFtpSync
        {
            get { return lastFtpSyncDT; }
            set
            {
                lastFtpSyncDT = value;
                RegistrySettings.LastFtpSync = value;
            }
        }

        public bool FtpSyncIsWorking
        {
            get { return ftpSyncIsWorking; }
            set { ftpSyncIsWorking = value; }
        }

        private GeneralConfigData generalConfigData;
        private RemConnection remConnection;
        private UsersData usersData;

        private bool regionsChanged = false;
        private List<RegionData> regionDataList;
        private RegionData musicRegionData;

        private bool tickersChanged = false;

        private bool generalConfigChanged = false;

        private LayoutData currentLayoutData = null;
        private PlaylistConfigData mainRegionPlaylistConfigData = null;

        private bool layoutChanged = false;

        private bool screenshotRequested = false;


        #region Constructor

        private static ConfigManager m_oInstance = null;
        private static readonly object m_oPadLock = new object();

        public static ConfigManager Instance
        {
            get
            {
                lock (m_oPadLock)
                {
                    if (m_oInstance == null)
                    {
                        m_oInstance = new ConfigManager();

                        m_oInstance.dataPath = RegistrySettings.DataPath;
                        m_oInstance.contentDir = RegistrySettings.ContentDir;
                        m_oInstance.contentPath = RegistrySettings.ContentPath;
                        m_oInstance.LastConfigurationChange = RegistrySettings.LastConfigurationChange;
                        m_oInstance.LastFtpSync = RegistrySettings.LastFtpSync;
                        m_oInstance.regionDataList = new List<RegionData>(20);
                        for (int i = 0; i < 20; i++)
                        {
                            m_oInstance.regionDataList.Add(null);
                        }
                    }
                    return m_oInstance;
                }
            }
        }

        public void RefreshContentDirAndFolder()
        {
            m_oInstance.contentDir = RegistrySettings.ContentDir;
            m_oInstance.contentPath = RegistrySettings.ContentPath;
        }

        /// <summary>
        /// Si dentro de la configuración de la central hay un archivo que ha cambiado, para los
        /// remotos
        /// </summary>
        /// <param name="changedFilePath"></param>
        public void FileHasChanged(string changedFilePath)
        {
            // Only XML files can change the configuration; any other changed file (images, sounds)
            // is ignored here, and the extension check is case-insensitive.
            if (!Path.GetExtension(changedFilePath).ToUpper().Equals(".XML"))
            {
                return;
            }

            // Regions are numbered 1 to 20 and map to regionDataList slots 0 to 19.
            for (int region = 1; region <= 20; region++)
            {
                // Comprueba si la región ha cambiado
                if (GetRegionConfigFileName(region).Equals(changedFilePath))
                {
                    // Clearing the cached slot makes the next GetRegionData call reload region.xml
                    // from disk.
                    regionDataList[region - 1] = null;
                    regionsChanged = true;
                    // A path can match only one region file, so the playlist checks for the
                    // remaining regions are skipped once a region file has matched.
                    break;
                }

                // Comprueba si una playlist ha cambiado; playlist 0 is the region's repository.
                for (int playlist = 0; playlist <= 20; playlist++)
                {
                    if (GetPlaylistConfigFileName(region, playlist).Equals(changedFilePath))
                    {
                        // The playlist is already cached, so it is reloaded in place. Objects
                        // handed out earlier therefore see the new contents.
                        GetPlaylistData(region, playlist, true); // solo se refresca
                    }
                }
            }

            // Tickers 1 to 4.
            for (int tk = 1; tk <= 4; tk++)
            {
                if (GetTickerConfigFileName(tk).Equals(changedFilePath))
                {
                    tickersChanged = true;
                    break;
                }
            }

            // Comprueba si los layouts han cambiado
            for (int i = 0; i < 20; i++)
            {
                // Layout index 0 maps to "layout.xml" and 1 to 19 map to "layoutN.xml". A match
                // drops the cached current layout so GetCurrentLayoutData rereads it, and raises
                // LayoutChanged.
                if (GetLayoutFileName(i).Equals(changedFilePath))
                {
                    currentLayoutData = null;
                    layoutChanged = true;
                }
            }
        }

        public string GetDataPath()
        {
            // A configured content directory takes priority over the data path; with no content
            // directory, content lives beside the XML configuration files.
            return string.IsNullOrEmpty(contentDir) ? dataPath : contentDir;
        }

        /// <summary>
        /// Devuelve el path de directorio de content seleccionado
        /// </summary>
        /// <returns></returns>
        public string GetContentPath()
        {
            // Fallback chain: ContentPath, then ContentDir, then DataPath. The first non-empty
            // value wins.
            return string.IsNullOrEmpty(contentPath) ? GetDataPath() : contentPath;
        }

        /// <summary>
        /// Devuelve el directorio de la región
        /// </summary>
        /// <param name="region"></param>
        /// <returns></returns>
        private string GetRegionDataPath(int region)
        {
            return Path.Combine(GetContentPath(), "Region" + region);
        }

        /// <summary>
        /// Devuelve el directorio de la playlist
        /// </summary>
        /// <param name="region"></param>
        /// <returns></returns>
        public string GetPlaylistDataPath(int region, int playlist)
        {
            return Path.Combine(Path.Combine(GetContentPath(), "Region" + region), "Playlist" + playlist);
        }

        /// <summary>
        /// Devuelve el nombre de un archivo de configuración de playlist
        /// </summary>
        /// <param name="region"></param>
        /// <param name="playlist"></param>
        /// <returns></returns>
        public string GetPlaylistConfigFileName(int region, int playlist)
        {
            // Example: content path "C:\Data", region 2, playlist 3 gives
            // "C:\Data\Region2\Playlist3\playlist.xml". Playlist 0 is the region's repository.
            return Path.Combine(new string[]
            {
                Path.Combine(Path.Combine(GetContentPath(), "Region" + region), "Playlist" + playlist),
                "playlist.xml"
            });
        }

        /// <summary>
        /// Devuelve el nombre de un archivo de configuración de una región
        /// </summary>
        /// <param name="region"></param>
        /// <returns></returns>
        public string GetRegionConfigFileName(int region)
        {
            return Path.Combine(Path.Combine(GetContentPath(), "Region" + region), "region.xml");
        }

        public string GetLogoFileName()
        {
            var filename = GetCurrentLayoutData().LogoFileName;
            // A file name set in the layout is resolved against the content path. Without one,
            // "logo.png" in the content path is used.
            return !string.IsNullOrEmpty(filename) ? Path.Combine(GetContentPath(), filename) : Path.Combine(GetContentPath(), "logo.png");
        }

        public string GetButtonClickFileName()
        {
            var filename = GetCurrentLayoutData().ClickSoundFileName;
            return !string.IsNullOrEmpty(filename) ? Path.Combine(GetContentPath(), filename) : Path.Combine(GetContentPath(), "click.wav");
        }

        public string GetLogoFilePath()
        {
            return GetContentPath();
        }

        public string GetGeneralConfigFileName()
        {
            // General, connection and user files always live under dataPath, even when a separate
            // content path is configured.
            return Path.Combine(dataPath, "player.xml");
        }

        public string GetRemConnectionFileName()
        {
            return Path.Combine(dataPath, "RemConnection.xml");
        }

        public string GetUsersFileName()
        {
            return Path.Combine(dataPath, "users.xml");
        }

        private string GetLayoutFileName(int Number)
        {
            // Numbers 0 and below share "layout.xml". Example: 3 gives "layout3.xml".
            return Number > 0 ? Path.Combine(GetContentPath(), "layout" + Number + ".xml") : Path.Combine(GetContentPath(), "layout.xml");
        }

        public string GetTickerConfigFileName(int Number)
        {
            return Path.Combine(GetContentPath(), "TickerB" + Number + ".xml");
        }

        /// <summary>
        /// Devuelve los datos de una playlist o null si no existe.
        /// </summary>
        /// <param name="region"></param>
        /// <param name="playlist"></param>
        /// <param name="forceUpdateFromDisc"></param>
        /// <returns></returns>
        public PlaylistData GetPlaylistData(int region, int playlist, bool forceUpdateFromDisc = false)
        {
            // Playlists are cached in memory and identified by their (region, playlist) pair. At
            // most one entry exists per pair because new entries are only added when no match is
            // found.
            PlaylistData playlistData = (from PlaylistData data in playlists where data.Region == region && data.Playlist == playlist select data).FirstOrDefault();

            if (playlistData == null)
            {
                // A missing entry is created and read from disk at once. The summary says null
                // when missing, but this method never returns null.
                playlistData = new PlaylistData(region, playlist) {FilesPath = Instance.GetPlaylistDataPath(region, playlist)};
                playlists.Add(playlistData);
                forceUpdateFromDisc = true;
            }

            if (forceUpdateFromDisc)
            {
                // The same object is refilled, so references callers already hold stay valid.
                playlistData.FromFile(GetPlaylistConfigFileName(region, playlist));
                if (region == 1 && playlist == 1)
                {
                    var count = playlistData.Items.Count;
                }
            }

            return playlistData;
        }

        /// <summary>
        /// Devuelve un resumen de contenidos de playlists de la región
        /// </summary>
        /// <param name="region"></param>
        /// <returns></returns>
        public RegionPlaylistsSummary GetRegionPlaylistsSummary(int region)
        {
            RegionPlaylistsSummary regionPlaylistsSummary = new RegionPlaylistsSummary {Region = region};

            // Starts at 0 so the region's repository is listed ahead of playlists 1 to 20, giving
            // 21 entries.
            for (int playlist = 0; playlist <= 20; playlist++)
            {
                var rps = new RegionPlaylistSummary(playlist);
                var playlistData = GetPlaylistData(region, playlist);
                if (playlistData != null)
                {
                    rps.SetPlaylistData(playlistData);
                }
                regionPlaylistsSummary.PlaylistsSummary.Add(rps);
            }

            return regionPlaylistsSummary;
        }

        /// <summary>
        /// Devuelve un resumen de configuración de la región de configuración
        /// </summary>
        /// <returns></returns>
        public RegionsInfoData GetRegionsInfoData(int layoutNumber)
        {
            RegionsInfoData regionsInfoData = new RegionsInfoData();

            LayoutData layout;
            // A negative layoutNumber means the layout currently in use.
            if (layoutNumber > -1)
            {
                layout = GetLayoutData(layoutNumber);
            }
            else
            {
                layout = GetCurrentLayoutData();
            }

            // The region count is refreshed before RegionLayoutDataItems is read below.
            layout.RefreshRegionCount();

            regionsInfoData.layoutData = layout;


            regionsInfoData.LayoutNumer = layout.Number;
            regionsInfoData.LayoutName = layout.Name;

            for (int i = 0; i < layout.RegionLayoutDataItems.Count; i++)
            {
                // Layout item i describes region i + 1.
                RegionInfoData regionInfoData = new RegionInfoData(GetRegionData(i + 1)) { Name = layout.RegionLayoutDataItems[i].Name };

                // Unlike the region summary, this list leaves out the repository (playlist 0).
                for (int playlist = 1; playlist <= 20; playlist++)
                {
                    var rps = new RegionPlaylistSummary(playlist);
                    var playlistData = GetPlaylistData(i + 1, playlist);
                    if (playlistData != null)
                    {
                        rps.SetPlaylistData(playlistData);
                    }
                    regionInfoData.RegionPlaylistsSummary.PlaylistsSummary.Add(rps);
                }

                regionsInfoData.RegionsInfo.Add(regionInfoData);
            }

            // Every layout slot, 0 to 19, is listed whether or not it is current.
            for (var i = 0; i < 20; i++)
            {
                regionsInfoData.LayoutsInfo.Add(new LayoutInfoData(GetLayoutData(i)));
            }

            return regionsInfoData;
        }

        /// <summary>
        /// Guarda los datos de una playlist del sistema de archivos y la playlist en memoria
        /// </summary>
        /// <param name="playlistData"></param>
        /// <returns></returns>
        public PlaylistData SetPlaylistData(PlaylistData playlistData)
        {
            // The timestamp is written to the registry through the property setter before the file
            // is saved.
            LastConfigurationChange = DateTime.Now;

            playlistData.ToFile(GetPlaylistConfigFileName(playlistData.Region, playlistData.Playlist));

            // If the playlist is cached, the cache entry is replaced by the saved instance. A
            // playlist that was never loaded stays uncached until read.
            for (int i = 0; i < playlists.Count; i++)
            {
                PlaylistData pl = (PlaylistData)playlists[i];
                if (pl.Region == playlistData.Region && pl.Playlist == playlistData.Playlist)
                {
                    playlists[i] = playlistData;
                    break;
                }
            }
            return playlistData;
        }

        /// <summary>
        /// Devuelve los datos de un Ticker
        /// </summary>
        /// <param name="Number"></param>
        /// <returns></returns>
        public TickerData GetTickerData(int Number)
        {
            var result = new TickerData(Number);
            result.FromFile(GetTickerConfigFileName(Number));
            return result;
        }

        /// <summary>
        /// Devuelve los datos de configuración general
        /// </summary>
        /// <returns></returns>
        public GeneralConfigData GetGeneralConfigData()
        {
            if (generalConfigData == null)
            {
                // Loaded lazily once. Later edits must go through the setters so the cache and the
                // file stay in step.
                generalConfigData = GeneralConfigData.FromFile(GetGeneralConfigFileName());
                generalConfigData.Init();
            }
            return generalConfigData;
        }

        /// <summary>
        /// Devuelve la configuración de la shell
        /// </summary>
        /// <returns></returns>
        public RemConnection GetRemConnection()
        {
            if (remConnection == null)
            {
                remConnection = RemConnection.FromFile(GetRemConnectionFileName());
            }
            return remConnection;
        }

        /// <summary>
        /// Devuelve los datos de configuración de la shell
        /// </summary>
        /// <param name="remConnection"></param>
        /// <returns></returns>
        public RemConnection SetRemConnection(RemConnection remConnection)
        {
            this.remConnection = remConnection;
            remConnection.ToFile(GetRemConnectionFileName());
            return remConnection;
        }

        public UsersData GetUsersData()
        {
            if (usersData == null)
            {
                usersData = new UsersData();
                usersData.FromFile(GetUsersFileName());
            }
            return usersData;
        }

        /// <summary>
        /// Guarda los datos de configuración general
        /// </summary>
        /// <param name="generalConfigData"></param>
        /// <returns></returns>
        public GeneralConfigData SetGeneralConfigData(GeneralConfigData generalConfigData)
        {
            // Reads the cached instance, so GetGeneralConfigData must have run first or this field
            // is null.
            int previousDefaultLayout = this.generalConfigData.DefaultLayout;

            LastConfigurationChange = DateTime.Now;
            this.generalConfigData = generalConfigData;
            generalConfigData.ToFile(GetGeneralConfigFileName());


            generalConfigChanged = true;

            // A new default layout forces the current layout to reload and raises LayoutChanged.
            if (previousDefaultLayout != this.generalConfigData.DefaultLayout)
            {
                currentLayoutData = null;
                layoutChanged = true;
            }

            return generalConfigData;
        }


		/// <summary>
        /// Guarda los datos id de la clave
        /// </summary>
        /// <param name="licenseKey"></param>
        /// <returns></returns>
		public GeneralConfigData SetLicenseKey(string licenseKey)
		{
			LastConfigurationChange = DateTime.Now;
			// Uses the cached instance directly, so the general configuration must already be
			// loaded.
			generalConfigData.LicenseKey = licenseKey;
			generalConfigData.ToFile(GetGeneralConfigFileName());

			generalConfigChanged = true;

			return generalConfigData;
		}

        /// <summary>
        /// Guarda el modo pantalla completo
        /// </summary>
        /// <param name="value">modo pantalla completo activado o no</param>
        public void SetFullScreen(bool value)
        {
            // Full-screen mode is saved to the file without changing LastConfigurationChange or
            // GeneralConfigChanged.
            var gcd = GetGeneralConfigData();
            gcd.FullScreenMode = value;
            gcd.ToFile(GetGeneralConfigFileName());
        }

        /// <summary>
        /// Devuelve si está activado el modo pantalla completo
        /// </summary>
        /// <returns></returns>
        public bool GetFullScreen()
        {
            return GetGeneralConfigData().FullScreenMode;
        }

        /// <summary>
        /// Guarda los datos de una región
        /// </summary>
        /// <param name="regionData"></param>
        /// <returns></returns>
        public RegionData SetRegionData(RegionData regionData)
        {
            LastConfigurationChange = DateTime.Now;

            regionData.ToFile(GetRegionConfigFileName(regionData.Region));
            regionsChanged = true;

            // Region 0 is the music region and is kept apart from the 20-slot list. Other regions
            // must be 1 to 20 or the index is out of range.
            if (regionData.Region == 0)
            {
                musicRegionData = regionData;
            }
            else
            {
                regionDataList[regionData.Region - 1] = regionData;
            }

            // When the main region changes, the active main-region playlist selection is looked up
            // again by its number, which can also switch the layout.
            if (regionData.IsMainRegion() && mainRegionPlaylistConfigData != null)
            {
                SetMainRegionPlaylistConfigData(regionData.GetPlaylistsByNo(mainRegionPlaylistConfigData.No));
            }
            return regionData;
        }

        /// <summary>
        /// Devuelve los datos de configuración de la región
        /// </summary>
        /// <param name="region"></param>
        /// <returns></returns>
        public RegionData GetRegionData(int region)
        {
            // A cache miss is read from disk each time; the result is not stored in the cache
            // here.
            RegionData regionData = region == 0 ? musicRegionData : regionDataList[region - 1];
            if (regionData == null)
            {
                regionData = new RegionData(region);
                regionData.FromFile(GetRegionConfigFileName(region));
            }

            return regionData;
        }

        /// <summary>
        /// Search order: the playlist's own folder, then the region repository (Playlist0), then,
        /// if allowed, the repository item titled "DEF:BACKGROUND". An empty string means nothing
        /// was found.
        /// </summary>
        public string GetBackgroundFileName(string fileName, int region, string filesPath, bool canGetDefault = true)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                // 1. Seguro que está en la lista de archivos de la playlist a la que pertenece?
                var full = Path.Combine(filesPath, fileName);
                if (File.Exists(full))
                {
                    return full;
                }

                // 2. seguro que está en el repositorio de esta región?
                full = Path.Combine(GetPlaylistDataPath(region, 0), fileName);
                if (File.Exists(full))
                {
                    return full;
                }
            }

            if (!canGetDefault)
            {
                return "";
            }

            // 2.1 return Default que se llama BACKGROUND del repositorio ppal de la región
            fileName = GetRepositoryPlaylistData(region).GetFileByItemTitle("DEF:BACKGROUND");
            return !string.IsNullOrEmpty(fileName) ? Path.Combine(GetPlaylistDataPath(region, 0), fileName) : "";
        }

        /// <summary>
        /// Search order: filesPath, the repository, then playlists 1 to 20 of the region. The first
        /// existing file wins, and an empty string means none was found.
        /// </summary>
        public string FindFilePathOrRepo(string fileName, int region, string filesPath)
        {
            string fullname = Path.Combine(filesPath, fileName);
            if (File.Exists(fullname))
            {
                return fullname;
            }

            fullname = Path.Combine(GetPlaylistDataPath(region, 0), fileName);
            if (File.Exists(fullname))
            {
                return fullname;
            }

            for (int pl = 1; pl <= 20; pl++)
            {
                fullname = Path.Combine(GetPlaylistDataPath(region, pl), fileName);
                if (File.Exists(fullname))
                {
                    return fullname;
                }
            }

            return "";
        }

        public string GetRepositoryPath(int region)
        {
            return GetPlaylistDataPath(region, 0);
        }

        private PlaylistData GetRepositoryPlaylistData(int region)
        {
            return GetPlaylistData(region, 0);
        }

        public RepositoryData GetRepositoryData(int region)
        {
            PlaylistData playlistData = GetRepositoryPlaylistData(region);
            RepositoryData repositoryData = new RepositoryData(region);
            repositoryData.FromPlaylist(playlistData);
            return repositoryData;
        }

        /// <summary>
        /// Devuelve el path de un archivo sonoro de aparición de las envventanas.
        /// </summary>
        /// <returns></returns>
        public string GetItemShowSoundFile(int region)
        {
            var file = GetRepositoryPlaylistData(region).GetFileByItemTitle("DEF:OPENINGSOUND");
            return !string.IsNullOrEmpty(file) ? Path.Combine(GetPlaylistDataPath(region, 0), file) : "";
        }

        /// <summary>
        /// The icon's first two characters pick a repository item title. Unknown codes, and codes
        /// whose image is missing, fall back to "METAR:SKC".
        /// </summary>
        public string WeatherBackImageFromIcon(string icon, int region)
        {
            string img = "";
            var data = GetRepositoryPlaylistData(region);

            // Example: "10d" matches the "10" branch and looks up "METAR:RA".
            if (icon.StartsWith("01")) // Clear Sky
            {
                img = data.GetFileByItemTitle("METAR:SKC");
            }
            else if (icon.StartsWith("02")) // Mainly Clear
            {
                img = data.GetFileByItemTitle("METAR:FEW");
            }
            else if (icon.StartsWith("03")) // Scattered Cloud
            {
                img = data.GetFileByItemTitle("METAR:SCT");
            }
            else if (icon.StartsWith("04")) // Broken Clouds
            {
                img = data.GetFileByItemTitle("METAR:BKN");
            }
            else if (icon.StartsWith("09")) // Shower Rain
            {
                img = data.GetFileByItemTitle("METAR:SH");
            }
            else if (icon.StartsWith("10"))
            {
                img = data.GetFileByItemTitle("METAR:RA");
            }
            else if (icon.StartsWith("11")) // Thunderstorm
            {
                img = data.GetFileByItemTitle("METAR:TS");
            }
            else if (icon.StartsWith("13")) // Snow
            {
                img = data.GetFileByItemTitle("METAR:SN");
            }
            else if (icon.StartsWith("50")) // Dry Haze
            {
                img = data.GetFileByItemTitle("METAR:BR");
            }

            // An empty string here means either no branch matched or the repository has no item
            // with that title.
            if (string.IsNullOrEmpty(img))
            {
                img = data.GetFileByItemTitle("METAR:SKC");
            }

            return img;
        }

        /// <summary>
        /// Levels 2 to 3 map to POOR and 4 to 5 to BAD; every other value, including 0, 1 and
        /// out-of-range numbers, maps to GOOD. There is no fallback, so the result can be empty.
        /// </summary>
        public string AirBackImageFromLevel(int levelIndex, int region)
        {
            string img = "";
            var data = GetRepositoryPlaylistData(region);
            switch (levelIndex)
            {
                default:
                    img = data.GetFileByItemTitle("AIRINDEX:GOOD");
                    break;
                case 2:
                case 3:
                    img = data.GetFileByItemTitle("AIRINDEX:POOR");
                    break;
                case 4:
                case 5:
                    img = data.GetFileByItemTitle("AIRINDEX:BAD");
                    break;
            }

            return img;
        }

        /// <summary>
        /// Indica si alguna región ha cambiado desde la última llamada. Tambien consume (reset) este estado
        /// </summary>
        public bool RegionsChanged
        {
            get
            {
                // The flag is read and cleared in one step, so only the first caller after a
                // change sees true.
                bool tmp = regionsChanged;
                regionsChanged = false;
                return tmp;
            }
        }

        /// <summary>
        /// Guarda los datos de un ticker
        /// </summary>
        /// <param name="tickerData"></param>
        /// <returns></returns>
        public TickerData SetTickerData(TickerData tickerData)
        {
            LastConfigurationChange = DateTime.Now;

            tickerData.ToFile(GetTickerConfigFileName(tickerData.Number));
            tickersChanged = true;
            return tickerData;
        }

        /// <summary>
        /// Indica si algún ticker ha cambiado desde la última llamada. Tambien consume (reset) este estado
        /// </summary>
        public bool TickersChanged
        {
            get
            {
                bool tmp = tickersChanged;
                tickersChanged = false;
                return tmp;
            }
        }

        /// <summary>
        /// Indica si la configuración general ha cambiado desde la última llamada. Tambien consume (reset) este estado
        /// </summary>
        public bool GeneralConfigChanged
        {
            get
            {
                bool tmp = generalConfigChanged;
                generalConfigChanged = false;
                return tmp;
            }
        }
        /// <summary>
        /// Configura qué playlist de la región principal determina la playlist activa en las demás regiones
        /// </summary>
        /// <param name="playlistConfigData"></param>
        public void SetMainRegionPlaylistConfigData(PlaylistConfigData playlistConfigData)
        {
            // The current layout is tied to this selection; Layout is 1-based while layout numbers
            // are 0-based.
            mainRegionPlaylistConfigData = playlistConfigData;

            if (currentLayoutData != null && mainRegionPlaylistConfigData != null)
            {
                // Example: Layout 3 selects layout number 2. A mismatch drops the cached layout
                // and raises LayoutChanged.
                if (mainRegionPlaylistConfigData.Layout - 1 != currentLayoutData.Number)
                {
                    currentLayoutData = null;
                    layoutChanged = true;
                }
            }
        }

        /// <summary>
        /// Devuelve la playlist que corresponde a la región
        /// </summary>
        /// <param name="region"></param>
        /// <returns></returns>
        public int GetMainRegionPlaylistForRegion(int region)
        {
            if (mainRegionPlaylistConfigData != null)
            {
                // Only regions 2 to 4 have a mapping; any other region, or no selection, gives 0.
                switch (region)
                {
                    case 2:
                        return mainRegionPlaylistConfigData.Region2Playlist;
                    case 3:
                        return mainRegionPlaylistConfigData.Region3Playlist;
                    case 4:
                        return mainRegionPlaylistConfigData.Region4Playlist;
                }
            }
            return 0;
        }

        /// <summary>
        /// Devuelve los datos de la distribución actual, inicializada según configuración general o de playlists
        /// </summary>
        /// <returns></returns>
        public LayoutData GetCurrentLayoutData()
        {
            if (currentLayoutData == null)
            {
                // Priority: the main-region playlist's layout, when set above 0, overrides the
                // general default. Negative numbers are clamped to 0.
                var number = GetGeneralConfigData().DefaultLayout;
                if (mainRegionPlaylistConfigData != null && mainRegionPlaylistConfigData.Layout > 0)
                {
                    number = mainRegionPlaylistConfigData.Layout - 1;
                }
                if (number < 0) number = 0;

                currentLayoutData = LayoutData.FromFile(GetLayoutFileName(number), number);
            }
            return currentLayoutData;
        }

        /// <summary>
        /// Devuelve un Layout por su número
        /// </summary>
        /// <param name="Number"></param>
        /// <returns></returns>
        public LayoutData GetLayoutData(int Number)
        {
            // Not cached: each call rereads the file.
            return LayoutData.FromFile(GetLayoutFileName(Number), Number);
        }

        public TextSurfaceLayoutData GetTextSurfaceLayoutData(int region)
        {
            var layout = GetCurrentLayoutData();

            // Per-region text layout from the layout items is preferred. The fixed
            // textSurfaceLayoutData fields are used only when the region has no item.
            if ((region > 0) && (layout.RegionLayoutDataItems != null) && (layout.RegionLayoutDataItems.Count > 0) && (layout.RegionLayoutDataItems.Count >= region))
            {
                return layout.RegionLayoutDataItems[region - 1].textSurfaceLayoutData;
            }
            switch (region)
            {
                default:
                    return layout.textSurfaceLayoutData;
                case 2:
                    return layout.textSurfaceLayoutData2;
                case 3:
                    return layout.textSurfaceLayoutData3;
                case 4:
                    return layout.textSurfaceLayoutData4;
            }
        }

        /// <summary>
        /// Guarda los datos de una distribución
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public LayoutData SetLayoutData(LayoutData data)
        {
            LastConfigurationChange = DateTime.Now;
            data.ToFile(GetLayoutFileName(data.Number));

            // Control de regenerar GetCurrentLayoutData
            if (GetCurrentLayoutData().Number == data.Number)
            {
                currentLayoutData = data;
                layoutChanged = true;
            }

            return data;
        }

        /// <summary>
        /// Indica si el layout ha cambiado desde la última llamada. Tambien consume (reset) este estado
        /// </summary>
        public bool LayoutChanged
        {
            get
            {
                bool tmp = layoutChanged;
                layoutChanged = false;
                return tmp;
            }
        }

        /// <summary>
        /// Set when a remote manager asks for a screenshot, so the layout's next tick takes them.
        /// Reading it also consumes (resets) it.
        /// </summary>
        public bool ScreenshotRequested
        {
            get
            {
                bool tmp = screenshotRequested;
                screenshotRequested = false;
                return tmp;
            }
            set { screenshotRequested = value; }
        }

        /// <summary>
        /// The "Content" folder under the data path is created on first use, so callers can
        /// enumerate it without checking first.
        /// </summary>
        private string GetContentsPath()
        {
            string path = Path.Combine(GetDataPath(), "Content");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public string[] GetContentFolders()
        {
            return Directory.GetDirectories(GetContentsPath());
        }

        public bool AddContentFolder(string newFolder)
        {
            // newFolder is combined with the Content folder, so it is resolved relative to that
            // folder.
            var path = Path.Combine(GetContentsPath(), newFolder);

            // An existing folder also counts as success. Only a failure to create it returns
            // false.
            var exists = Directory.Exists(path);
            try
            {
                if (!exists)
                    Directory.CreateDirectory(path);
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
