using IxriTo.Enums;
using IxriTo.Utils;
using IxriTo.XmlTypes.Layout;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace IxriTo.XmlTypes
{
    /// <summary>
    /// RegionsInfoData
    /// </summary>
    [Serializable]
    public class RegionsInfoData
    {
        public RegionsInfoData() {
            this.IsDefault = false;
            this.RegionsInfo = new List<RegionInfoData>();
            this.LayoutsInfo = new List<LayoutInfoData>();
        }

        public LayoutData layoutData;
        public int LayoutNumer { get; set; }
        public string LayoutName { get; set; }
        public List<RegionInfoData> RegionsInfo { get; set; }
        public List<LayoutInfoData> LayoutsInfo { get; set; }

        public bool IsDefault;

        public bool RegionInactive;

        public void SetRegionData(RegionData regionData) {
            foreach (RegionInfoData d in this.RegionsInfo) {
                // The first entry with the same region number gets its RegionData replaced. When
                // nothing matches, nothing is added. Entries with null RegionData are skipped.
                if (d.RegionData != null && d.RegionData.Region == regionData.Region) {
                    d.RegionData = regionData;
                    return;
                }
            }
        }

        public void SetPlaylistData(int region, PlaylistData playlistData) {
            foreach (RegionInfoData d in this.RegionsInfo) {
                // Only the summary of the first matching region is updated. An unknown region
                // number is ignored.
                if (d.RegionData != null && d.RegionData.Region == region) {
                    d.RegionPlaylistsSummary.SetPlaylistData(playlistData);
                    return;
                }
            }
        }

        /// <summary>
        /// Set Default
        /// </summary>
        public void SetDefault() {
            this.IsDefault = true;
            // Appends regions 1..4 without clearing, so calling this on a non-empty list produces
            // duplicate region numbers.
            for (int i = 1; i <= 4; i++) { 
                RegionInfoData regionInfoData = new RegionInfoData(new RegionData(i));
                regionInfoData.SetDefault();
                this.RegionsInfo.Add(regionInfoData);
            }
        }

        public void AddDefaultToCount4() { 
            this.IsDefault = true;
            // Numbering starts at Count+1, which assumes the existing entries are regions
            // 1..Count. With 4 or more entries nothing is added, but IsDefault is still set.
            for (int i = this.RegionsInfo.Count + 1; i <= 4; i++) {
                RegionInfoData regionInfoData = new RegionInfoData(new RegionData(i));
                // Padding regions are marked inactive, unlike the ones SetDefault creates.
                regionInfoData.IsInactive = true;
                regionInfoData.SetDefault();
                this.RegionsInfo.Add(regionInfoData);
            }
        }
    }

    [Serializable]
    public class RegionInfoData
    {
        public RegionInfoData(RegionData regionData) { 
            this.RegionData = regionData;
            this.RegionPlaylistsSummary = new RegionPlaylistsSummary();
        }

        public RegionData RegionData { get; set; }

        public string Name { get; set; }


        public bool IsInactive;

        public RegionPlaylistsSummary RegionPlaylistsSummary { get; set; }


        /// <summary>
        /// Set Default
        /// </summary>
        public void SetDefault() {
            // The 20 default playlists are added to the summary, which is made first if it was set to
            // null.
            if (this.RegionPlaylistsSummary == null) {
                this.RegionPlaylistsSummary = new RegionPlaylistsSummary();
            }
            this.RegionPlaylistsSummary.SetDefault();
        }
    }

    /// <summary>
    /// LayoutInfoData
    /// </summary>
    [Serializable]
    public class LayoutInfoData
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public LayoutInfoData(LayoutData layoutData) {
            // Only the name and number are copied. Later changes to the LayoutData are not
            // reflected.
            this.Name = layoutData.Name;
            this.Number = layoutData.Number;
        }

        public string Name { get; set; }

        public int Number { get; set; }
    }

    [Serializable]
    public class RegionPlaylistsSummary
    {
        public int Region { get; set; }

        public List<RegionPlaylistSummary> PlaylistsSummary { get; set; }

        public RegionPlaylistsSummary() { 
            this.PlaylistsSummary = new List<RegionPlaylistSummary>();
        }

        public void SetDefault() { 
            for (int i = 1; i <= 20; i++) {
                // Region is 0 here unless it was set before SetDefault, and that value is passed
                // to every default PlaylistData.
                PlaylistData playlistData = new PlaylistData(this.Region, i);
                this.SetPlaylistData(playlistData);
            }
        }

        public void SetPlaylistData(PlaylistData playlistData) { 
            foreach (RegionPlaylistSummary p in this.PlaylistsSummary) { 
                // Entries are matched by playlist number. An existing entry is updated in place
                // and an unknown number is appended, so each No appears at most once.
                if (p.No == playlistData.Playlist) {
                    p.SetPlaylistData(playlistData);
                    return;
                }
            }
            PlaylistsSummary.Add(new RegionPlaylistSummary(playlistData));
        }

        public RegionPlaylistSummary GetPlaylistSummary(int no) { 
            foreach (RegionPlaylistSummary p in this.PlaylistsSummary) {
                if (p.No == no) { 
                    return p;
                }
            }
            // A missing number returns a fresh zero-count summary that is not added to the list,
            // so changes to it are not kept.
            return new RegionPlaylistSummary(no);
        }
    }

    [Serializable]
    public class RegionPlaylistSummary
    {
        public RegionPlaylistSummary(int no) {
            this.No = no;
            this.ItemCount = 0;
            this.ActiveItemCount = 0;
        }

        public RegionPlaylistSummary(PlaylistData playlistData) {
            this.SetPlaylistData(playlistData);
        }

        public void SetPlaylistData(PlaylistData playlistData) {
            // A null argument leaves the fields unchanged. Through the PlaylistData constructor
            // that means No and both counts stay 0.
            if (playlistData == null) {
                return;
            }
            this.No = playlistData.Playlist;
            // Items must be non-null here. ActiveItemsCount is called with false.
            this.ItemCount = playlistData.Items.Count;
            this.ActiveItemCount = playlistData.ActiveItemsCount(false);
        }

        public int No { get; set; }

        public int ItemCount { get; set; }

        public int ActiveItemCount { get; set; }

        public string GetCountInfo() {
            StringBuilder sb = new StringBuilder();
            // The active count is shown only when both counts are positive, and "/total" is added
            // only when they differ. Active 3 of 5 gives "3/5", 5 of 5 gives "5", 0 of 5 gives
            // "/5", and 0 of 0 gives "".
            if (ActiveItemCount > 0 && ItemCount > 0) {
                sb.Append(ActiveItemCount.ToString());
            }
            if (ActiveItemCount != ItemCount) {
                sb.Append("/");
                sb.Append(ItemCount.ToString()); 
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// RepositoryData
    /// </summary>
    [Serializable]
    public class RepositoryData
    {
        public RepositoryData(int region) {
            this.Region = region;
            this.Images = new List<string>();
        }

        public int Region { get; set; }

        public List<string> Images { get; set; }

        public PlaylistData PlaylistData { get; set; }


        public bool IsMainRegion() {
            // Region 1 is the main region, the same rule as RegionData.IsMainRegion.
            return this.Region == 1;
        }

        public void FromPlaylist(PlaylistData repoPlaylist) { 
            this.PlaylistData = repoPlaylist;
            // Images always reflects the last playlist given. A null playlist or null Items leaves
            // the list empty, and only Image items are kept, in playlist order.
            this.Images.Clear();
            if (repoPlaylist != null && repoPlaylist.Items != null) {
                foreach (PlaylistItem item in repoPlaylist.Items) { 
                    if (item.PlaylistItemType == PlaylistItemType.Image) { 
                        this.Images.Add(item.FileName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// RegionData class
    /// </summary>
    [Serializable]
    public class RegionData
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RegionData(int region) {
            this.Region = region;

            this.DefaultPlaylist = 1;
            this.DefaultStaticDisplayTimeSec = Constants.DEF_SHOW_TIME_SEC;
            this.AnimationType = AnimationType.FADE_IN_OUT;            
            this.DoNotBreakPlayingWhenPlaylistChanged = false;
            this.AutoAddFilesFromDirToPlaylist = false;
            this.RegionType = RegionType.PLAYING_IN_LOOP;
            this.CalendarWeekItems = new List<CalendarWeekItem>();
            this.PlaylistConfigDataItems = new List<PlaylistConfigData>();

            this.InteractiveMenuShow = true;
            this.InteractiveMenuBottom = false;
            this.InteractiveMenuOnTop = false;
            this.InteractiveMenuButtonText = "Start";
            this.InteractiveMenuBackText = "Back";
            this.InteractiveMenuNextText = "Next";
            this.InteractiveMenuLikeText = "";
            this.InteractiveMenuDislikeText = "";
            this.InteractiveMenuBackOpacity = 50;
            this.InteractiveMenuButtonImage = "";
            this.InteractiveMenuBackImage = "";
            this.InteractiveMenuNextImage = "";
            this.InteractiveMenuLikeImage = "";
            this.InteractiveMenuDislikeImage = "";
            this.InteractiveScreensaverSec = 60;
            this.menuSurfaceLayoutData = new TextSurfaceLayoutData();

            this.CommonSettingsRegion = 0;
            this.SpeechRate = 0;
            this.SpeechMute = false;
            this.SpeechVoice = "";
            // Speech and audio volume use the range 0-100. Zero is the default for both.
            this.SpeechVolume = 0; // 0 - 100
            this.AudioVolume = 0; // 0 - 100
            this.MuteBackgroundWhenAudio = false;
            this.SaveFilesToRepositoryByDefault = false;
        }

        /// <summary>
        /// Region number
        /// </summary>
        public int Region { get; set; }

        /// <summary>
        /// Default playlist
        /// </summary>
        public int DefaultPlaylist { get; set; }

        /// <summary>
        /// Default time to show static item (e.g. image, text)
        /// </summary>
        public int DefaultStaticDisplayTimeSec { get; set; }

        /// <summary>
        /// Default animation between the playlist items
        /// </summary>
        public AnimationType AnimationType { get; set; }

        /// <summary>
        /// When true, then playing is finished playing the item and after that it moves to other playlist
        /// </summary>
        public bool DoNotBreakPlayingWhenPlaylistChanged { get; set; }

        /// <summary>
        /// When true, after START command app will check dir image for new assets and adds files to playlist
        /// </summary>
        public bool AutoAddFilesFromDirToPlaylist { get; set; }

        /// <summary>
        /// Items that are playing, when we have some WeekCalendar in it
        /// </summary>
        public List<CalendarWeekItem> CalendarWeekItems { get; set; }

        /// <summary>
        /// Roolpicker items for selector
        /// </summary>
        public List<PlaylistConfigData> PlaylistConfigDataItems { get; set; }

        /// <summary>
        /// Region type (weekly calendar, loop/random playing, interactive menu)
        /// </summary>
        public RegionType RegionType { get; set; }

        #region InteractiveMenu data
        
        /// <summary>
        /// Flag if the Interactive menu button is shown
        /// </summary>
        public bool InteractiveMenuShow { get; set; }

        /// <summary>
        /// Flag if the Interactive menu button is shown at the bottom
        /// </summary>
        public bool InteractiveMenuBottom { get; set; }

        /// <summary>
        /// Flag if the Interactive menu button is shown at top of the Region, or at bottom
        /// </summary>
        public bool InteractiveMenuOnTop { get; set; }

        /// <summary>
        /// Opacity of the area, where there is Back Button and other buttons
        /// </summary>
        public int InteractiveMenuBackOpacity { get; set; }

        /// <summary>
        /// Interactive start button text, only used when there is no button image
        /// </summary>
        public string InteractiveMenuButtonText { get; set; }

        /// <summary>
        /// Interactive back button text, only used when there is no button image
        /// </summary>
        public string InteractiveMenuBackText { get; set; }

        /// <summary>
        /// Interactive next button text, only used when there is no button image
        /// </summary>
        public string InteractiveMenuNextText { get; set; }

        /// <summary>
        /// Interactive like button text, only used when there is no button image
        /// </summary>
        public string InteractiveMenuLikeText { get; set; }

        /// <summary>
        /// Interactive dislike button text, only used when there is no button image
        /// </summary>
        public string InteractiveMenuDislikeText { get; set; }

        /// <summary>
        /// Interactive start button image
        /// </summary>
        public string InteractiveMenuButtonImage { get; set; }

        /// <summary>
        /// Interactive back button image
        /// </summary>
        public string InteractiveMenuBackImage { get; set; }

        /// <summary>
        /// Interactive next button image
        /// </summary>
        public string InteractiveMenuNextImage { get; set; }

        /// <summary>
        /// Interactive like button image
        /// </summary>
        public string InteractiveMenuLikeImage { get; set; }

        /// <summary>
        /// Interactive dislike button image
        /// </summary>
        public string InteractiveMenuDislikeImage { get; set; }

        /// <summary>
        /// Interactive screensaver duration (seconds)
        /// </summary>
        public int InteractiveScreensaverSec { get; set; }

        /// <summary>
        /// Layout for rendering for menu (background, fonts, colors)
        /// </summary>
        public TextSurfaceLayoutData menuSurfaceLayoutData;

        #endregion

        #region Sound

        /// <summary>
        /// Mute sound when available
        /// </summary>
        public bool SpeechMute { get; set; }

        public int SpeechRate { get; set; }

        public string SpeechVoice { get; set; }

        // when using audio play volume (0 - 100)
        public int SpeechVolume { get; set; }
        
        // when using audio play volume (0 - 100)
        public int AudioVolume { get; set; }

        // mute background when playing audio file
        public bool MuteBackgroundWhenAudio { get; set; }

        public bool SaveFilesToRepositoryByDefault { get; set; }

        #endregion

        /// <summary>
        /// Region to take common settings from. Zero means to take the settings from Region 1 always.
        /// </summary>
        public int CommonSettingsRegion { get; set; }

        /// <summary>
        /// Return Playlist name by it No (Playlist Config)
        /// </summary>
        /// <param name="no">The No of the playlist</param>
        /// <returns>The Name of the playlist</returns>
        public string GetPlaylistNameFromConfig(int no) {
            // An empty string is returned both for an unknown number and for a config whose Name
            // is null or empty.
            PlaylistConfigData playlistConfigData = this.GetPlaylistsByNo(no);
            if (playlistConfigData != null && !string.IsNullOrEmpty(playlistConfigData.Name)) {
                return playlistConfigData.Name;
            }
            return "";
        }

        /// <summary>
        /// Get PlaylistConfigData by its No
        /// </summary>
        /// <param name="no">No of playlist</param>
        /// <returns></returns>
        public PlaylistConfigData GetPlaylistsByNo(int no) {
            // Pads the list first, so numbers 1..20 always find an entry.
            BuildPlaylistConfigIfNotExists();
            foreach (PlaylistConfigData p in PlaylistConfigDataItems) {
                if (p.No == no) {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Get Playlists that are enabled for selecting
        /// </summary>
        /// <returns>List of PlaylistConfigData</returns>
        public List<PlaylistConfigData> GetEnabledPlaylists() { 
            // Pads the list first. The result is a new list in config order, so callers can change
            // it without touching PlaylistConfigDataItems.
            BuildPlaylistConfigIfNotExists();
            List<PlaylistConfigData> l = new List<PlaylistConfigData>();
            foreach (PlaylistConfigData p in PlaylistConfigDataItems) {
                if (p.Disabled == false) {
                    l.Add(p);
                }
            }
            return l;
        }

        /// <summary>
        /// return true when the region is the main (1) region
        /// </summary>
        /// <returns></returns>
        public bool IsMainRegion() {
            return this.Region == 1;
        }

        /// <summary>
        /// Return list of now active Playlists from calendar
        /// </summary>
        /// <returns></returns>
        public List<int> GetNowActivePlaylists() {
            List<int> l = new List<int>();
            // The result follows calendar order and can contain the same playlist more than once
            // when several items are active at the same time.
            for (int i = 0; i < this.CalendarWeekItems.Count; i++) { 
                if (this.CalendarWeekItems[i].IsNowActive()) {
                    l.Add(this.CalendarWeekItems[i].Playlist);
                }
            }
            return l;
        }

        /// <summary>
        /// Load RegionData from the xml file
        /// </summary>
        /// <param name="filename">filename</param>
        public void FromFile(string filename) {
            // When the file does not exist the object is left unchanged, including a possibly
            // short PlaylistConfigDataItems list.
            if (System.IO.File.Exists(filename)) {
                XmlDocument doc = new XmlDocument();
                // Any load or parse error is swallowed. Fields assigned before the failure keep
                // their new values and the rest keep their old ones, and the playlist config is
                // not padded on that path.
                try {
                    doc.Load(filename);
                    this.FromXml(doc.DocumentElement);
                    this.BuildPlaylistConfigIfNotExists();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Helper to build any new PlaylistConfigDataItems (when we add the last one into Xml)
        /// </summary>
        private void BuildPlaylistConfigIfNotExists() {
            if (this.PlaylistConfigDataItems == null) {
                this.PlaylistConfigDataItems = new List<PlaylistConfigData>();
            }
            // Pads to at least 20 entries, so files saved with fewer playlists gain blank configs
            // at the end. Callers can assume Nos 1..20 exist after this runs.
            while (this.PlaylistConfigDataItems.Count < 20) {
                PlaylistConfigData pcd = new PlaylistConfigData();
                this.PlaylistConfigDataItems.Add(pcd);
            }
            // Numbers are reassigned by position, 1..Count, after padding. Any No loaded from XML
            // is overwritten, so list order is the only source of playlist numbers. More than 20
            // entries are kept and numbered on past 20.
            for (int i = 0; i < this.PlaylistConfigDataItems.Count; i++) {
                this.PlaylistConfigDataItems[i].No = i + 1;
            }
        }

        /// <summary>
        /// Load the RegionData from the xml node
        /// </summary>
        /// <param name="node">The Xml node to load from</param>
        public void FromXml(XmlNode node) {
            this.DefaultPlaylist = XmlUtils.GetInt(node, "DefaultPlaylist", 1);
            this.DefaultStaticDisplayTimeSec = XmlUtils.GetInt(node, "DefaultStaticDisplayTimeSec", this.DefaultStaticDisplayTimeSec);
            this.AnimationType = (AnimationType)XmlUtils.GetInt(node, "AnimationType", 0);
            // A missing RegionType element yields enum value 0, not the current value.
            // AnimationType on the line above behaves the same way. DefaultPlaylist falls back to
            // the literal 1. All other scalars in this method keep what the object already holds.
            this.RegionType = (RegionType)XmlUtils.GetInt(node, "RegionType", 0);
            this.DoNotBreakPlayingWhenPlaylistChanged = XmlUtils.GetBool(node, "DoNotBreakPlayingWhenPlaylistChanged", false);
            this.AutoAddFilesFromDirToPlaylist = XmlUtils.GetBool(node, "AutoAddFilesFromDirToPlaylist", false);
            // Both lists are cleared before loading, so a node without CalendarWeek or
            // PlaylistConfig leaves them empty.
            this.CalendarWeekItems.Clear();
            if (node["CalendarWeek"] != null) {
                var ns = node["CalendarWeek"].ChildNodes;
                for (int i = 0; i <= ns.Count - 1; i++) {
                    CalendarWeekItem cwi = new CalendarWeekItem();
                    cwi.FromXml(ns[i]);
                    this.CalendarWeekItems.Add(cwi);
                }
            }            
            // After this clear the list may hold fewer than 20 entries until
            // BuildPlaylistConfigIfNotExists runs. FromFile does that, but a direct FromXml call
            // does not.
            this.PlaylistConfigDataItems.Clear();
            if (node["PlaylistConfig"] != null) {
                var ns = node["PlaylistConfig"].ChildNodes;
                for (int i = 0; i <= ns.Count - 1; i++) {
                    PlaylistConfigData pcd = new PlaylistConfigData();
                    pcd.FromXml(ns[i]);
                    this.PlaylistConfigDataItems.Add(pcd);
                }
            }
            this.InteractiveMenuShow = XmlUtils.GetBool(node, "InteractiveMenuShow", this.InteractiveMenuShow);
            this.InteractiveMenuBottom = XmlUtils.GetBool(node, "InteractiveMenuBottom", this.InteractiveMenuBottom);
            this.InteractiveMenuOnTop = XmlUtils.GetBool(node, "InteractiveMenuOnTop", this.InteractiveMenuOnTop);
            this.InteractiveMenuButtonText = XmlUtils.GetString(node, "InteractiveMenuButtonText", this.InteractiveMenuButtonText);
            this.InteractiveMenuBackText = XmlUtils.GetString(node, "InteractiveMenuBackText", this.InteractiveMenuBackText);
            this.InteractiveMenuNextText = XmlUtils.GetString(node, "InteractiveMenuNextText", this.InteractiveMenuNextText);
            this.InteractiveMenuLikeText = XmlUtils.GetString(node, "InteractiveMenuLikeText", this.InteractiveMenuLikeText);
            this.InteractiveMenuDislikeText = XmlUtils.GetString(node, "InteractiveMenuDislikeText", this.InteractiveMenuDislikeText);            
            this.InteractiveMenuBackOpacity = XmlUtils.GetInt(node, "InteractiveMenuBackOpacity", this.InteractiveMenuBackOpacity);
            this.InteractiveMenuButtonImage = XmlUtils.GetString(node, "InteractiveMenuButtonImage", this.InteractiveMenuButtonImage);
            this.InteractiveMenuBackImage = XmlUtils.GetString(node, "InteractiveMenuBackImage", this.InteractiveMenuBackImage);
            this.InteractiveMenuNextImage = XmlUtils.GetString(node, "InteractiveMenuNextImage", this.InteractiveMenuNextImage);
            this.InteractiveMenuLikeImage = XmlUtils.GetString(node, "InteractiveMenuLikeImage", this.InteractiveMenuLikeImage);
            this.InteractiveMenuDislikeImage = XmlUtils.GetString(node, "InteractiveMenuDislikeImage", this.InteractiveMenuDislikeImage);
            // Zero means settings are taken from region 1, as the property comment states.
            this.CommonSettingsRegion = XmlUtils.GetInt(node, "CommonSettingsRegion", this.CommonSettingsRegion);
            this.InteractiveScreensaverSec = XmlUtils.GetInt(node, "InteractiveScreensaverSec", this.InteractiveScreensaverSec);
            // The child element is passed as is. When MenuSurfaceLayoutData is absent, the node
            // given is null.
            this.menuSurfaceLayoutData.FromXml(node["MenuSurfaceLayoutData"]);
            this.SpeechRate = XmlUtils.GetInt(node, "SpeechRate", this.SpeechRate);
            this.SpeechMute = XmlUtils.GetBool(node, "SpeechMute", this.SpeechMute);
            this.SpeechVoice = XmlUtils.GetString(node, "SpeechVoice", this.SpeechVoice);
            this.SpeechVolume = XmlUtils.GetInt(node, "SpeechVolume", this.SpeechVolume);
            this.AudioVolume = XmlUtils.GetInt(node, "AudioVolume", this.AudioVolume);
            this.MuteBackgroundWhenAudio = XmlUtils.GetBool(node, "MuteBackgroundWhenAudio", this.MuteBackgroundWhenAudio);
            this.SaveFilesToRepositoryByDefault = XmlUtils.GetBool(node, "SaveFilesToRepositoryByDefault", this.SaveFilesToRepositoryByDefault);
        }

        /// <summary>
        /// Save the data to the Xml node
        /// </summary>
        /// <param name="node">The node to save the data to</param>
        public void ToXml(XmlNode node) {
            XmlUtils.SetInt(node, "DefaultPlaylist", this.DefaultPlaylist);
            XmlUtils.SetInt(node, "DefaultStaticDisplayTimeSec", this.DefaultStaticDisplayTimeSec);
            XmlUtils.SetInt(node, "AnimationType", (int)this.AnimationType);
            XmlUtils.SetInt(node, "RegionType", (int)this.RegionType);
            XmlUtils.SetInt(node, "CommonSettingsRegion", this.CommonSettingsRegion);
            XmlUtils.SetBool(node, "DoNotBreakPlayingWhenPlaylistChanged",this.DoNotBreakPlayingWhenPlaylistChanged);
            XmlUtils.SetBool(node, "AutoAddFilesFromDirToPlaylist", this.AutoAddFilesFromDirToPlaylist);
            // The CalendarWeek and PlaylistConfig containers are always written, even when empty,
            // and FromXml reads them back as empty lists.
            XmlNode calendarWeekNode = XmlUtils.AddNode(node, "CalendarWeek");
            foreach (CalendarWeekItem cwi in this.CalendarWeekItems) {
                cwi.ToXml(XmlUtils.AddNode(calendarWeekNode, "CalendarWeekItem"));
            }
            XmlNode playlistConfigNode = XmlUtils.AddNode(node, "PlaylistConfig");
            foreach (PlaylistConfigData pcd in this.PlaylistConfigDataItems) {
                pcd.ToXml(XmlUtils.AddNode(playlistConfigNode, "PlaylistConfigItem"));
            }
            XmlUtils.SetBool(node, "InteractiveMenuShow", this.InteractiveMenuShow);
            XmlUtils.SetBool(node, "InteractiveMenuBottom", this.InteractiveMenuBottom);
            XmlUtils.SetBool(node, "InteractiveMenuOnTop", this.InteractiveMenuOnTop);
            XmlUtils.SetInt(node, "InteractiveMenuBackOpacity", this.InteractiveMenuBackOpacity);
            XmlUtils.SetString(node, "InteractiveMenuButtonText", this.InteractiveMenuButtonText);
            XmlUtils.SetString(node, "InteractiveMenuBackText", this.InteractiveMenuBackText);
            XmlUtils.SetString(node, "InteractiveMenuNextText", this.InteractiveMenuNextText);
            XmlUtils.SetString(node, "InteractiveMenuLikeText", this.InteractiveMenuLikeText);
            XmlUtils.SetString(node, "InteractiveMenuDislikeText", this.InteractiveMenuDislikeText);
            XmlUtils.SetString(node, "InteractiveMenuButtonImage", this.InteractiveMenuButtonImage);
            XmlUtils.SetString(node, "InteractiveMenuBackImage", this.InteractiveMenuBackImage);
            XmlUtils.SetString(node, "InteractiveMenuNextImage", this.InteractiveMenuNextImage);
            XmlUtils.SetString(node, "InteractiveMenuLikeImage", this.InteractiveMenuLikeImage);
            XmlUtils.SetString(node, "InteractiveMenuDislikeImage", this.InteractiveMenuDislikeImage);
            XmlUtils.SetInt(node, "InteractiveScreensaverSec", this.InteractiveScreensaverSec);
            this.menuSurfaceLayoutData.ToXml(XmlUtils.AddNode(node, "MenuSurfaceLayoutData"));
            XmlUtils.SetInt(node, "SpeechRate", this.SpeechRate);
            XmlUtils.SetBool(node, "SpeechMute", this.SpeechMute);
            XmlUtils.SetString(node, "SpeechVoice", this.SpeechVoice);
            XmlUtils.SetInt(node, "SpeechVolume", this.SpeechVolume);
            XmlUtils.SetInt(node, "AudioVolume", this.AudioVolume);
            XmlUtils.SetBool(node, "MuteBackgroundWhenAudio", this.MuteBackgroundWhenAudio);
            XmlUtils.SetBool(node, "SaveFilesToRepositoryByDefault", this.SaveFilesToRepositoryByDefault);
        }

        /// <summary>
        /// Save the data to the Xml file
        /// </summary>
        /// <param name="filename">The filname to save the data to</param>
        public void ToFile(string filename) {
            XmlDocument doc = new XmlDocument();
            // The root is named Region. FromFile reads DocumentElement whatever its name is.
            XmlElement root = doc.CreateElement("Region");
            doc.AppendChild(root);
            this.ToXml(root);
            doc.Save(filename);
        }
    }

    /// <summary>
    /// RegionPlayerStatus - for monitoring
    /// </summary>
    [Serializable]
    public class RegionPlayerStatus
    {
        public RegionPlayerStatus() { }

        public int Region { get; set; }

        public int ActivePlaylist { get; set; }

        public PlaylistItem ActiveItem { get; set; }

        public string GetDesc() {
            StringBuilder sbStatus = new StringBuilder();
            if (this.ActiveItem != null) { 
                sbStatus.Append(this.ActiveItem.ToString());
            }
            return sbStatus.ToString();
        }
    }

    /// <summary>
    /// InteractiveButtonData
    /// </summary>
    [Serializable]
    public class InteractiveButtonData
    {
        public InteractiveButtonData() {
            this.PlaylistItemGuid = "";
            this.Title = "";
            this.Image = "";
            this.ButtonType = InteractiveButtonType.MENU_BUTTON;
            this.AlignmentCorner = AlignmentCorner.RIGHT_BOTTOM;
            this.MarginX = 0;
            this.MarginY = 0;
            // Zero Width and Height stand for the default size.
            this.Width = 0; // default
            this.Height = 0; // default
            this.AutoGoTo = false;
        }

        /// <summary>
        /// PlaylistItemGuid
        /// </summary>
        public string PlaylistItemGuid { get; set; }

        /// <summary>
        /// Title of the item (Exit / Back / Next / Scroll)
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Type of interactive button
        /// </summary>
        public InteractiveButtonType ButtonType { get; set; }

        /// <summary>
        /// Text or image
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// When clicked, go immediately to the Playlist
        /// The playlist should be not in the end
        /// </summary>
        public bool AutoGoTo { get; set; }

        /// <summary>
        /// Alignment of the button
        /// </summary>
        public AlignmentCorner AlignmentCorner { get; set; }

        /// <summary>
        /// Margin X
        /// </summary>
        public int MarginX { get; set; }

        /// <summary>
        /// Margin Y
        /// </summary>
        public int MarginY { get; set; }

        /// <summary>
        /// Width
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Height
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Copy one to this
        /// </summary>
        /// <param name="copiedItem"></param>
        public void Copy(InteractiveButtonData copiedItem) {
            // All ten stored fields are copied, and strings are shared references.
            this.PlaylistItemGuid = copiedItem.PlaylistItemGuid;
            this.Title = copiedItem.Title;
            this.Image = copiedItem.Image;
            this.ButtonType = copiedItem.ButtonType;
            this.AlignmentCorner = copiedItem.AlignmentCorner;
            this.MarginX = copiedItem.MarginX;
            this.MarginY = copiedItem.MarginY;
            this.Width = copiedItem.Width;
            this.Height = copiedItem.Height;
            this.AutoGoTo = copiedItem.AutoGoTo;
        }

        /// <summary>
        /// Load from Xml node
        /// </summary>
        /// <param name="node"></param>
        public void FromXml(XmlNode node) {
            // Each missing element keeps the value already held, so loading onto a used instance
            // can mix old and new data.
            this.PlaylistItemGuid = XmlUtils.GetString(node, "PlaylistItemGuid", this.PlaylistItemGuid);
            this.Title = XmlUtils.GetString(node, "Title", this.Title);
            this.Image = XmlUtils.GetString(node, "Image", this.Image);
            this.ButtonType = (InteractiveButtonType)XmlUtils.GetInt(node, "ButtonType", (int)this.ButtonType);
            this.AlignmentCorner = (AlignmentCorner)XmlUtils.GetInt(node, "AlignmentCorner", (int)this.AlignmentCorner);
            this.MarginX = XmlUtils.GetInt(node, "MarginX", this.MarginX);
            this.MarginY = XmlUtils.GetInt(node, "MarginY", this.MarginY);
            this.Width = XmlUtils.GetInt(node, "Width", this.Width);
            this.Height = XmlUtils.GetInt(node, "Height", this.Height);
            this.AutoGoTo = XmlUtils.GetBool(node, "AutoGoTo", this.AutoGoTo);
        }

        /// <summary>
        /// Save to Xml node
        /// </summary>
        /// <param name="node"></param>
        public void ToXml(XmlNode node) {
            XmlUtils.SetString(node, "PlaylistItemGuid", this.PlaylistItemGuid);
            XmlUtils.SetString(node, "Title", this.Title);
            XmlUtils.SetString(node, "Image", this.Image);
            XmlUtils.SetInt(node, "ButtonType", (int)this.ButtonType);
            XmlUtils.SetInt(node, "AlignmentCorner", (int)this.AlignmentCorner);
            XmlUtils.SetInt(node, "MarginX", this.MarginX);
            XmlUtils.SetInt(node, "MarginY", this.MarginY);
            XmlUtils.SetInt(node, "Width", this.Width);
            XmlUtils.SetInt(node, "Height", this.Height);
            XmlUtils.SetBool(node, "AutoGoTo", this.AutoGoTo);
        }
    }

    /// <summary>
    /// TickerData
    /// </summary>
    [Serializable]
    public class TickerData
    {
        public TickerData(int Number) {
            this.Number = Number;
            this.Data = "";
            // This separator must match the fallback used in FromXml so new and reloaded tickers
            // agree.
            this.Separator = " +++ ";
            this.RssUrl = "";
            this.Edited = new TimeUserStamp();
            this.RssItems = new List<TickerRssData>();
        }

        public int Number { get; set; }

        public string Data { get; set; }

        public string Separator { get; set; }

        public string RssUrl { get; set; }

        public TimeUserStamp Edited { get; set; }

        public List<TickerRssData> RssItems { get; set; }

        /// <summary>
        /// Load Ticker from file in Xml
        /// </summary>
        /// <param name="filename">Filename</param>
        /// <returns>success - true</returns>
        public bool FromFile(string filename) {
            if (System.IO.File.Exists(filename)) {
                XmlDocument doc = new XmlDocument();
                // Load errors are not caught here and reach the caller. A missing file leaves the
                // object unchanged.
                doc.Load(filename);
                this.FromXml(doc.DocumentElement);
            }
            return true;
        }

        /// <summary>
        /// Load from Xml node
        /// </summary>
        /// <param name="node">The node to load from</param>
        public void FromXml(XmlNode node) {
            // Missing elements fall back to fixed defaults, not to the current values, so loading
            // a sparse node resets these fields to the constructor values.
            this.Data = XmlUtils.GetString(node, "Data", "");
            this.Separator = XmlUtils.GetString(node, "Separator", " +++ ");
            this.RssUrl = XmlUtils.GetString(node, "RssUrl", "");
            // A missing Edited element replaces the stamp with a new one instead of keeping the
            // previous stamp.
            if (node["Edited"] == null) {
                this.Edited = new TimeUserStamp();
            }
            else {
                this.Edited.FromXml(node["Edited"]);
            }
            // Cleared before loading so a repeated load does not accumulate items.
            this.RssItems.Clear();
            if (node["RssItems"] != null) {
                var ns = node["RssItems"].ChildNodes;
                for (int i = 0; i <= ns.Count - 1; i++) {
                    TickerRssData trd = new TickerRssData();
                    trd.FromXml(ns[i]);
                    this.RssItems.Add(trd);
                }
            }
            // Older files store a single RssUrl and no RssItems. That URL is turned into one item
            // so callers only need to read RssItems. When RssItems is present, RssUrl is not added
            // again.
            if (this.RssItems.Count == 0 && !String.IsNullOrEmpty(this.RssUrl)) {
                TickerRssData trd = new TickerRssData();
                trd.RssUrl = this.RssUrl;
                this.RssItems.Add(trd);
            }
        }

        /// <summary>
        /// Save to Xml node
        /// </summary>
        /// <param name="node">The node to save to</param>
        public void ToXml(XmlNode node) {
            XmlUtils.SetString(node, "Data", this.Data);
            XmlUtils.SetString(node, "Separator", this.Separator);
            // RssUrl is still written next to RssItems. On load, the item list wins whenever it is
            // non-empty.
            XmlUtils.SetString(node, "RssUrl", this.RssUrl);
            this.Edited.ToXml(XmlUtils.AddNode(node, "Edited"));
            XmlNode rssItemsNode = XmlUtils.AddNode(node, "RssItems");
            foreach (TickerRssData trd in this.RssItems) { 
                trd.ToXml(XmlUtils.AddNode(rssItemsNode, "RssItem"));
            }
        }

        /// <summary>
        /// Save to file in Xml
        /// </summary>
        /// <param name="filename">The filename to save to</param>
        public void ToFile(string filename) {
            XmlDocument doc = new XmlDocument();
            // The root is named Ticker. FromFile reads DocumentElement whatever its name is.
            XmlElement root = doc.CreateElement("Ticker");
            doc.AppendChild(root);
            this.ToXml(root);
            doc.Save(filename);
        }
    }
}
