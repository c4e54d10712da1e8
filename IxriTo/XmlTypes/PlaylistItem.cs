/*
 * Holds one playlist entry: its texts, files, type, schedule, volumes, Artnet, crop and picture
 * settings, plus interactive buttons and a per-weekday time window list. Init sets defaults.
 * FromXml fills an item from an XML element, and FromFile wraps it for a file whose root is Items.
 * Copy fills an item from another item, and ToXml and ToFile write it back using the same element
 * names. At play time IsNowActive combines the enabled flag, the date range, the play count limit
 * and the weekday windows to decide whether the item may run now. DaysLimits is indexed by the
 * .NET DayOfWeek value and is kept at seven or more entries by CheckDaysLimitInit.
 */
using IxriTo.Enums;
using IxriTo.Utils;
using IxriTo.XmlTypes.Layout;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace IxriTo.XmlTypes
{
    /// <summary>
    /// The XML form is written and read by hand in ToXml and FromXml, so a new setting has to be
    /// added there, in Copy and in Init to be kept and defaulted.
    /// </summary>
    [Serializable]
    public class PlaylistItem
    {
        /// <summary>
        /// Public field created once in Init and never reassigned in this class; Copy and FromXml
        /// fill this instance in place.
        /// </summary>
        public TextSurfaceLayoutData textSurfaceLayoutData;
        /// <summary>
        /// Identity of the item: a new GUID string from Init, replaced by FromXml when the element
        /// is present, and taken by Copy only when deepClone is true.
        /// </summary>
        public string GuidId { get; set; }
        public string ItemName { get; set; }
        public string Group { get; set; }

        // All Text/images  : title, subtitle, description and picture
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string Description { get; set; }
        public string TextToRead { get; set; }

        // items Types
        public string FileName { get; set; }
        public string FileName2 { get; set; }
        public string ExtraDataString { get; set; }
        public string Shortcut { get; set; }
        /// <summary>
        /// Set by the constructor, GuessType, Copy or FromXml; stored in XML as its integer value,
        /// and a missing element reads back as 0.
        /// </summary>
        public PlaylistItemType PlaylistItemType { get; set; }
        public int PlaylistItemTypeParam { get; set; }
        public int PlaylistItemTypeParam2 { get; set; }
        public int MainContentMargin { get; set; }
        public bool Enabled { get; set; }
        public bool RunOnlyOnDemand { get; set; }
        public bool InteractiveAutoPlay { get; set; }
        public bool InteractiveMenuHide { get; set; }
        public bool SendToServerFile1;
        public bool SendToServerFile2;
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        /// <summary>
        /// Only read by IsNowActive here; ToXml and FromXml do not store it and Copy leaves it
        /// unchanged.
        /// </summary>
        public int numberOfPlays;  //number of times already played
        public int selectedIndex;
        /// <summary>
        /// 0 means no limit; otherwise IsNowActive stops once numberOfPlays reaches it, e.g. a
        /// limit of 3 allows plays while the counter is 0, 1 or 2.
        /// </summary>
        public int NumberOfPlaysLimit { get; set; }
        public int PlaybackFrequency { get; set; }
        public int StaticDisplayTimeSec { get; set; }
        public int Volume { get; set; }
        public int SpeechVolume { get; set; }
        public int ArtnetUniverse { get; set; }
        public int ArtnetChannel { get; set; }
        public ItemSynchronizationType ArtnetSynchronizationType { get; set; }

        /// <summary>
        /// Order matters: GetFirstButtonData returns the first button of a type, and
        /// MoveInteractiveButton changes that order.
        /// </summary>
        public List<InteractiveButtonData> interactiveButtons { get; set; }
        /// <summary>
        /// One TimeItem per weekday, index 0 being Sunday as in DayOfWeek; CheckDaysLimitInit
        /// rebuilds it with seven fresh entries when it is null or shorter.
        /// </summary>
        public List<TimeItem> DaysLimits { get; set; }
        public bool Crop { get; set; }
        public int CropLeft { get; set; }
        public int CropTop { get; set; }
        public int CropWidth { get; set; }
        public int CropHeight { get; set; }
        public bool Adjustments { get; set; }
        public int Hue { get; set; }
        public int Brightness { get; set; }
        public int Contrast { get; set; }
        public int Saturation { get; set; }
        public int Gamma { get; set; }
        public int Zoom { get; set; }
        public TimeUserStamp Created { get; set; }   // When was it created; TimeUserStamp : Time and User
        public TimeUserStamp Edited { get; set; }    // When was it edited

        /// <summary>
        /// Constructor
        /// </summary>
        public PlaylistItem()
        {
            Init();
        }

        /// <summary>
        /// The type is set before Init, and Init does not touch PlaylistItemType, so the value
        /// survives; the parameterless constructor leaves it at the enum's zero value.
        /// </summary>
        public PlaylistItem(PlaylistItemType playlistItemType)
        {
            this.PlaylistItemType = playlistItemType;
            Init();
        }

        /// <summary>
        /// Sets PlaylistItemType from the extension of FileName by testing the Constants groups in
        /// this order: media, music, image, PDF, PowerPoint, rich text. The first match wins and
        /// returns true; if none matches the type is left unchanged and false is returned.
        /// </summary>
        public bool GuessType()
        {
            if (Constants.IsMediaSurfaceExtension(Path.GetExtension(FileName)))
            {
                PlaylistItemType = PlaylistItemType.Video;
                return true;
            }

            if (Constants.IsMusicSurfaceExtension(Path.GetExtension(FileName)))
            {
                PlaylistItemType = PlaylistItemType.Music;
                return true;
            }

            if (Constants.IsImageSurfaceExtension(Path.GetExtension(FileName)))
            {
                PlaylistItemType = PlaylistItemType.Image;
                return true;
            }
            if (Constants.IsPdfSurfaceExtension(Path.GetExtension(FileName)))
            {
                PlaylistItemType = PlaylistItemType.PdfFile;
                return true;
            }
            if (Constants.IsPowerPointSurfaceExtension(Path.GetExtension(FileName)))
            {
                PlaylistItemType = PlaylistItemType.PowerPointFile;
                return true;
            }
            if (Constants.IsRichTextSurfaceExtension(Path.GetExtension(FileName)))
            {
                PlaylistItemType = PlaylistItemType.Documents;
                return true;
            }
            return false;
        }

        /// <summary>
        /// DateFrom MinValue and DateTo MaxValue leave the date window in IsNowActive open,
        /// NumberOfPlaysLimit 0 means unlimited, Gamma starts at 10 while the other adjustments
        /// start at 0, and Artnet universe and channel start at 1. FromXml uses the same defaults
        /// for missing elements. Title, SubTitle, Description, TextToRead, FileName and FileName2
        /// stay null here.
        /// </summary>
        private void Init()
        {
            GuidId = Guid.NewGuid().ToString();
            Enabled = true;
            RunOnlyOnDemand = false;
            InteractiveAutoPlay = false;
            InteractiveMenuHide = false;
            DateFrom = DateTime.MinValue;
            DateTo = DateTime.MaxValue;
            ItemName = "";
            Group = "";
            // On a new object DaysLimits is null, so this creates the seven weekday entries that
            // every day accessor relies on.
            CheckDaysLimitInit();
            PlaylistItemTypeParam = 0;
            PlaylistItemTypeParam2 = 0;
            MainContentMargin = 0;
            ExtraDataString = "";
            Shortcut = "";
            Volume = 0;
            SpeechVolume = 0;
            NumberOfPlaysLimit = 0;
            PlaybackFrequency = 0;
            textSurfaceLayoutData = new TextSurfaceLayoutData();
            interactiveButtons = new List<InteractiveButtonData>();
            ArtnetUniverse = 1;
            ArtnetChannel = 1;
            ArtnetSynchronizationType = ItemSynchronizationType.None;
            Crop = false;
            CropLeft = 0;
            CropTop = 0;
            CropWidth = 0;
            CropHeight = 0;
            Adjustments = false;
            Hue = 0;
            Brightness = 0;
            Contrast = 0;
            Saturation = 0;
            Gamma = 10;
            Zoom = 0;
            Created = new TimeUserStamp();
            Edited = new TimeUserStamp();
        }

        /// <summary>
        /// Returns true at the first compared setting that differs from item, in order: id, texts,
        /// both type parameters, the type-specific ExtraDataString, then crop and colour values. A
        /// null item counts as not different. A string is compared only when this instance's value
        /// is non-empty, so an empty or null value here matches anything; a non-empty value against
        /// null differs because a string compares greater than null.
        /// </summary>
        public bool IsDifferent(PlaylistItem item, bool isTimeEnd)
        {
            if (item == null)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(GuidId))
            {
                if (GuidId.CompareTo(item.GuidId) != 0)
                {
                    return true;
                }
            }

            if (!string.IsNullOrEmpty(Title))
            {
                if (Title.CompareTo(item.Title) != 0)
                {
                    return true;
                }
            }

            if (!string.IsNullOrEmpty(SubTitle))
            {
                if (SubTitle.CompareTo(item.SubTitle) != 0)
                {
                    return true;
                }
            }

            if (!string.IsNullOrEmpty(Description))
            {
                if (Description.CompareTo(item.Description) != 0)
                {
                    return true;
                }
            }

            if (!string.IsNullOrEmpty(TextToRead))
            {
                if (TextToRead.CompareTo(item.TextToRead) != 0)
                {
                    return true;
                }
            }

            if (PlaylistItemTypeParam != item.PlaylistItemTypeParam)
            {
                return true;
            }

            if (PlaylistItemTypeParam2 != item.PlaylistItemTypeParam2)
            {
                return true;
            }

            // The switch uses this instance's type; ExtraDataString is compared only for the
            // listed types and skipped for all others.
            switch (PlaylistItemType)
            {
                case PlaylistItemType.HtmlUrl:
                case PlaylistItemType.WorkSchedule:
                    if (!string.IsNullOrEmpty(ExtraDataString))
                    {
                        if (ExtraDataString.CompareTo(item.ExtraDataString) != 0)
                        {
                            return true;
                        }
                    }
                    break;
                case PlaylistItemType.InternetRadio:
                    if (!string.IsNullOrEmpty(ExtraDataString))
                    {
                        if (ExtraDataString.CompareTo(item.ExtraDataString) != 0)
                        {
                            return true;
                        }
                    }
                    break;
                case PlaylistItemType.RssChannel:
                case PlaylistItemType.EducationalChannels:
                    // When isTimeEnd is true, RSS and educational channel items always report a
                    // change, before ExtraDataString is looked at.
                    if (isTimeEnd)
                    {
                        return true;
                    }
                    if (!string.IsNullOrEmpty(ExtraDataString))
                    {
                        if (ExtraDataString.CompareTo(item.ExtraDataString) != 0)
                        {
                            return true;
                        }
                    }
                    break;
            }

            // Crop and adjustment values are compared even while the Crop or Adjustments flag is
            // off, so a changed value behind a disabled flag still counts.
            if (this.Crop != item.Crop)
            {
                return true;
            }

            if (this.CropLeft != item.CropLeft)
            {
                return true;
            }

            if (this.CropTop != item.CropTop)
            {
                return true;
            }

            if (this.CropWidth != item.CropWidth)
            {
                return true;
            }

            if (this.CropHeight != item.CropHeight)
            {
                return true;
            }

            if (this.Adjustments != item.Adjustments)
            {
                return true;
            }

            if (this.Hue != item.Hue)
            {
                return true;
            }

            if (this.Saturation != item.Saturation)
            {
                return true;
            }

            if (this.Brightness != item.Brightness)
            {
                return true;
            }

            if (this.Contrast != item.Contrast)
            {
                return true;
            }

            if (this.Gamma != item.Gamma)
            {
                return true;
            }

            if (this.Zoom != item.Zoom)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a short label: ItemName, else Title, followed by the file name in brackets;
        /// without a name the file name stands alone. For example ItemName Intro with FileName
        /// clip.mp4 gives "Intro (clip.mp4)". If still empty, it falls back in turn to
        /// ExtraDataString, the first ten characters of Description, and the description of
        /// PlaylistItemType. The final Trim removes the space left after a name with no file.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(ItemName))
            {
                sb.Append(ItemName + " ");
            }
            else if (!string.IsNullOrEmpty(Title))
            {
                sb.Append(Title + " ");
            }

            if (!string.IsNullOrEmpty(FileName))
            {
                bool added = false;
                // Brackets are added only when a name was already appended, so a lone file name
                // appears without them.
                if (sb.ToString() != "")
                {
                    sb.Append("(");
                    added = true;
                }
                // FileName goes through StringUtils.Truncate with a limit of 30 and "..." as the
                // marker.
                sb.Append(StringUtils.Truncate(FileName, 30, "...") + "");
                if (added)
                {
                    sb.Append(")");
                }
            }

            else if (!string.IsNullOrEmpty(FileName2))
            {
                // FileName2 is used only when FileName is empty, and is written with a leading
                // slash.
                bool added = false;
                if (sb.ToString() != "")
                {
                    sb.Append("(");
                    added = true;
                }
                sb.Append("/" + StringUtils.Truncate(FileName2, 30, "...") + "");
                if (added)
                {
                    sb.Append(")");
                }
            }
            // Concatenating with "" turns a null ExtraDataString into an empty append, leaving the
            // builder empty for the next fallback.
            if (sb.ToString() == "")
            {
                sb.Append(ExtraDataString + "");
            }
            if (sb.ToString() == "" && (!string.IsNullOrEmpty(Description)))
            {
                string s = Description;
                // Longer descriptions are cut to ten characters, e.g. "Morning news" becomes
                // "Morning ne".
                if (s.Length > 10)
                {
                    s = s.Substring(0, 10);
                }
                sb.Append(s);
            }

            if (sb.ToString() == "")
            { // as a titleless figure is not displayable
                sb.Append(StringUtils.GetEnumDescription(PlaylistItemType));
            }

            return sb.ToString().Trim();
        }



        /// <param name="deepClone">
        /// deepClone = false; for make copy for call
        /// deepClone = true; for make copy for backup (including channel)
        /// </param>
        public void Copy(PlaylistItem copiedItem, bool deepClone = false)
        {
            // Without deepClone the copy gets a blank Shortcut and new Created and Edited stamps,
            // and keeps its own GuidId and Artnet settings; with deepClone those come from
            // copiedItem too. Layout data, buttons and day limits are copied element by element
            // into new objects, so the two items share no list entries. copiedItem and its two
            // lists must not be null.
            this.Enabled = copiedItem.Enabled;
            this.RunOnlyOnDemand = copiedItem.RunOnlyOnDemand;
            // Reset first and overwritten only in the deepClone branch, so an ordinary copy does
            // not carry the same shortcut.
            this.Shortcut = "";
            this.InteractiveAutoPlay = copiedItem.InteractiveAutoPlay;
            this.InteractiveMenuHide = copiedItem.InteractiveMenuHide;
            this.Volume = copiedItem.Volume;
            this.SpeechVolume = copiedItem.SpeechVolume;
            this.ItemName = copiedItem.ItemName;
            this.Group = copiedItem.Group;
            this.Title = copiedItem.Title;
            this.SubTitle = copiedItem.SubTitle;
            this.Description = copiedItem.Description;
            this.TextToRead = copiedItem.TextToRead;
            this.FileName = copiedItem.FileName;
            this.FileName2 = copiedItem.FileName2;
            this.ExtraDataString = copiedItem.ExtraDataString;
            this.PlaylistItemType = copiedItem.PlaylistItemType;
            this.PlaylistItemTypeParam = copiedItem.PlaylistItemTypeParam;
            this.PlaylistItemTypeParam2 = copiedItem.PlaylistItemTypeParam2;
            this.MainContentMargin = copiedItem.MainContentMargin;
            try
            {
                this.DateFrom = copiedItem.DateFrom;
                this.DateTo = copiedItem.DateTo;
            }
            catch (Exception)
            {
                this.DateFrom = DateTime.MinValue;
                this.DateTo = DateTime.MaxValue;
            }
            this.NumberOfPlaysLimit = copiedItem.NumberOfPlaysLimit;
            this.StaticDisplayTimeSec = copiedItem.StaticDisplayTimeSec;

            // Filled into this item's existing layout object, not assigned by reference.
            this.textSurfaceLayoutData.Copy(copiedItem.textSurfaceLayoutData);

            this.interactiveButtons.Clear();
            for (int i = 0; i < copiedItem.interactiveButtons.Count; i++)
            {
                InteractiveButtonData interactiveButtonData = new InteractiveButtonData();
                interactiveButtonData.Copy(copiedItem.interactiveButtons[i]);
                this.interactiveButtons.Add(interactiveButtonData);
            }

            // Makes sure the list exists before Clear; it is then refilled with exactly as many
            // entries as copiedItem holds.
            this.CheckDaysLimitInit();
            this.DaysLimits.Clear();
            for (int i = 0; i < copiedItem.DaysLimits.Count; i++)
            {
                TimeItem timeItem = new TimeItem();
                timeItem.Copy(copiedItem.DaysLimits[i]);
                this.DaysLimits.Add(timeItem);
            }

            // Fresh stamps mark the copy as new; the deepClone branch below replaces them with
            // copies of the source stamps.
            this.Created = new TimeUserStamp();
            this.Edited = new TimeUserStamp();

            if (deepClone)
            {
                this.GuidId = copiedItem.GuidId;
                this.Shortcut = copiedItem.Shortcut;
                ArtnetChannel = copiedItem.ArtnetChannel;
                ArtnetUniverse = copiedItem.ArtnetUniverse;
                ArtnetSynchronizationType = copiedItem.ArtnetSynchronizationType;
                Created = copiedItem.Created.Copy();
                Edited = copiedItem.Edited.Copy();
            }

            this.Crop = copiedItem.Crop;
            this.CropLeft = copiedItem.CropLeft;
            this.CropTop = copiedItem.CropTop;
            this.CropWidth = copiedItem.CropWidth;
            this.CropHeight = copiedItem.CropHeight;
            this.Adjustments = copiedItem.Adjustments;
            this.Hue = copiedItem.Hue;
            this.Brightness = copiedItem.Brightness;
            this.Contrast = copiedItem.Contrast;
            this.Saturation = copiedItem.Saturation;
            this.Gamma = copiedItem.Gamma;
            this.Zoom = copiedItem.Zoom;
            this.PlaybackFrequency = copiedItem.PlaybackFrequency;
        }

        /// <summary>
        /// Reads one item from a file written by ToFile. Returns null when the file does not exist,
        /// when the root element is not named Items, or when loading or parsing throws; otherwise
        /// returns a new item filled by FromXml.
        /// </summary>
        public static PlaylistItem FromFile(string filename)
        {
            try
            {
                if (File.Exists(filename))
                {
                    PlaylistItem playlistItem = new PlaylistItem();
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    doc.Load(filename);
                    if (doc.DocumentElement.Name.Equals("Items"))
                    {
                        playlistItem.FromXml(doc.DocumentElement);
                        return playlistItem;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }


        /// <summary>
        /// Each setting is read through XmlUtils with the default given here when absent. A missing
        /// GuidId yields a new GUID, while InteractiveAutoPlay and InteractiveMenuHide fall back to
        /// their current values. The button and day-limit lists are cleared and rebuilt from every
        /// child of their container, whatever the child's name.
        /// </summary>
        public void FromXml(XmlNode node)
        {
            GuidId = XmlUtils.GetString(node, "GuidId", Guid.NewGuid().ToString());
            Enabled = XmlUtils.GetBool(node, "Enabled", true);
            RunOnlyOnDemand = XmlUtils.GetBool(node, "RunOnlyOnDemand", false);
            InteractiveAutoPlay = XmlUtils.GetBool(node, "InteractiveAutoPlay", InteractiveAutoPlay);
            InteractiveMenuHide = XmlUtils.GetBool(node, "InteractiveMenuHide", InteractiveMenuHide);
            ItemName = XmlUtils.GetString(node, "ItemName", "");
            Group = XmlUtils.GetString(node, "Group", "");
            Title = XmlUtils.GetString(node, "Title", "");
            SubTitle = XmlUtils.GetString(node, "SubTitle", "");
            Description = XmlUtils.GetString(node, "Description", "");
            TextToRead = XmlUtils.GetString(node, "TextToRead", "");
            FileName = XmlUtils.GetString(node, "FileName", "");
            FileName2 = XmlUtils.GetString(node, "FileName2", "");
            ExtraDataString = XmlUtils.GetString(node, "ExtraDataString", "");
            Shortcut = XmlUtils.GetString(node, "Shortcut", "");
            Volume = XmlUtils.GetInt(node, "Volume", 0);
            SpeechVolume = XmlUtils.GetInt(node, "SpeechVolume", 0);
            // Stored as an integer; 0 is used when the element is missing.
            PlaylistItemType = (PlaylistItemType)XmlUtils.GetInt(node, "PlaylistItemType", 0);
            PlaylistItemTypeParam = XmlUtils.GetInt(node, "PlaylistItemTypeParam", 0);
            PlaylistItemTypeParam2 = XmlUtils.GetInt(node, "PlaylistItemTypeParam2", 0);
            MainContentMargin = XmlUtils.GetInt(node, "MainContentMargin", 0);

            try
            {
                DateFrom = XmlUtils.GetDate(node, "DateFrom", DateTime.MinValue);
                DateTo = XmlUtils.GetDate(node, "DateTo", DateTime.MaxValue);
            }
            catch (Exception)
            {
                DateFrom = DateTime.MinValue;
                DateTo = DateTime.MaxValue;
            }

            NumberOfPlaysLimit = XmlUtils.GetInt(node, "NumberOfPlaysLimit", 0);
            PlaybackFrequency = XmlUtils.GetInt(node, "PlaybackFrequency", 0);
            StaticDisplayTimeSec = XmlUtils.GetInt(node, "StaticDisplayTimeSec", 0);
            textSurfaceLayoutData.FromXml(node["TextSurfaceLayoutData"]);
            ArtnetUniverse = XmlUtils.GetInt(node, "ArtnetUniverse", 1);
            ArtnetChannel = XmlUtils.GetInt(node, "ArtnetChannel", 1);
            ArtnetSynchronizationType = (ItemSynchronizationType)XmlUtils.GetInt(node, "ArtnetSynchronizationType", 0);

            interactiveButtons.Clear();
            if (node["InteractiveButtons"] != null)
            {
                XmlNodeList nodeList = node["InteractiveButtons"].ChildNodes;
                for (int i = 0; i <= nodeList.Count - 1; i++)
                {
                    InteractiveButtonData interactiveButtonData = new InteractiveButtonData();
                    interactiveButtonData.FromXml(nodeList[i]);
                    interactiveButtons.Add(interactiveButtonData);
                }
            }

            // If fewer than seven entries are read, the next CheckDaysLimitInit call, from ToXml
            // or any day accessor, replaces the list with seven fresh entries, so three stored
            // days become seven defaults.
            DaysLimits.Clear();
            if (node["DaysLimits"] != null)
            {
                XmlNodeList daysLimitsNodeList = node["DaysLimits"].ChildNodes;
                for (int i = 0; i <= daysLimitsNodeList.Count - 1; i++)
                {
                    XmlNode daysLimitNode = daysLimitsNodeList[i];
                    TimeItem daysLimits = new TimeItem();
                    daysLimits.FromXml(daysLimitNode);
                    DaysLimits.Add(daysLimits);
                }
            }

            Crop = XmlUtils.GetBool(node, "Crop", false);
            CropLeft = XmlUtils.GetInt(node, "CropLeft", 0);
            CropTop = XmlUtils.GetInt(node, "CropTop", 0);
            CropWidth = XmlUtils.GetInt(node, "CropWidth", 0);
            CropHeight = XmlUtils.GetInt(node, "CropHeight", 0);
            Adjustments = XmlUtils.GetBool(node, "Adjustments", false);
            Hue = XmlUtils.GetInt(node, "Hue", 0);
            Brightness = XmlUtils.GetInt(node, "Brightness", 0);
            Contrast = XmlUtils.GetInt(node, "Contrast", 0);
            Saturation = XmlUtils.GetInt(node, "Saturation", 0);
            Gamma = XmlUtils.GetInt(node, "Gamma", 10);
            Zoom = XmlUtils.GetInt(node, "Zoom", 0);
            // A missing Created or Edited element gives a fresh stamp; a present one is read into
            // the existing stamp object.
            if (node["Created"] == null)
            {
                Created = new TimeUserStamp();
            }
            else
            {
                Created.FromXml(node["Created"]);
            }
            if (node["Edited"] == null)
            {
                Edited = new TimeUserStamp();
            }
            else
            {
                Edited.FromXml(node["Edited"]);
            }
        }

        /// <summary>
        /// Writes the item under a single root element Items, the name FromFile checks for;
        /// XmlDocument.Save overwrites an existing file, and errors are not caught here.
        /// </summary>
        public void ToFile(string filename)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            XmlNode node = doc.CreateElement("Items");
            doc.AppendChild(node);
            ToXml(node);
            doc.Save(filename);
        }

        /// <summary>
        /// Writes each setting as a child element of node under the names FromXml reads, then the
        /// layout data, one InteractiveButton per button, one DayLimit per weekday entry, and the
        /// Created and Edited stamps. numberOfPlays and selectedIndex are not written.
        /// </summary>
        public void ToXml(XmlNode node)
        {
            XmlUtils.SetString(node, "GuidId", GuidId);
            XmlUtils.SetBool(node, "Enabled", Enabled);
            XmlUtils.SetBool(node, "RunOnlyOnDemand", RunOnlyOnDemand);
            XmlUtils.SetBool(node, "InteractiveAutoPlay", InteractiveAutoPlay);
            XmlUtils.SetBool(node, "InteractiveMenuHide", InteractiveMenuHide);
            XmlUtils.SetInt(node, "Volume", Volume);
            XmlUtils.SetInt(node, "SpeechVolume", SpeechVolume);
            XmlUtils.SetString(node, "ItemName", ItemName);
            XmlUtils.SetString(node, "Group", Group);
            XmlUtils.SetString(node, "Title", Title);
            XmlUtils.SetString(node, "SubTitle", SubTitle);
            XmlUtils.SetString(node, "Description", Description);
            XmlUtils.SetString(node, "TextToRead", TextToRead);
            XmlUtils.SetString(node, "FileName", FileName);
            XmlUtils.SetString(node, "FileName2", FileName2);
            XmlUtils.SetString(node, "ExtraDataString", ExtraDataString);
            XmlUtils.SetString(node, "Shortcut", Shortcut);
            XmlUtils.SetInt(node, "PlaylistItemType", (int)PlaylistItemType);
            XmlUtils.SetInt(node, "PlaylistItemTypeParam", PlaylistItemTypeParam);
            XmlUtils.SetInt(node, "PlaylistItemTypeParam2", PlaylistItemTypeParam2);
            XmlUtils.SetInt(node, "MainContentMargin", MainContentMargin);
            XmlUtils.SetDate(node, "DateFrom", DateFrom);
            XmlUtils.SetDate(node, "DateTo", DateTo);
            XmlUtils.SetInt(node, "StaticDisplayTimeSec", StaticDisplayTimeSec);
            textSurfaceLayoutData.ToXml(XmlUtils.AddNode(node, "TextSurfaceLayoutData"));
            XmlUtils.SetInt(node, "ArtnetUniverse", ArtnetUniverse);
            XmlUtils.SetInt(node, "ArtnetChannel", ArtnetChannel);
            XmlUtils.SetInt(node, "ArtnetSynchronizationType", (int)ArtnetSynchronizationType);
            XmlUtils.SetInt(node, "NumberOfPlaysLimit", NumberOfPlaysLimit);
            XmlUtils.SetInt(node, "PlaybackFrequency", PlaybackFrequency);

            XmlUtils.SetBool(node, "Crop", Crop);
            XmlUtils.SetInt(node, "CropLeft", CropLeft);
            XmlUtils.SetInt(node, "CropTop", CropTop);
            XmlUtils.SetInt(node, "CropWidth", CropWidth);
            XmlUtils.SetInt(node, "CropHeight", CropHeight);
            XmlUtils.SetBool(node, "Adjustments", Adjustments);
            XmlUtils.SetInt(node, "Hue", Hue);
            XmlUtils.SetInt(node, "Brightness", Brightness);
            XmlUtils.SetInt(node, "Contrast", Contrast);
            XmlUtils.SetInt(node, "Saturation", Saturation);
            XmlUtils.SetInt(node, "Gamma", Gamma);
            XmlUtils.SetInt(node, "Zoom", Zoom);

            XmlNode interActiveButtonsNode = XmlUtils.AddNode(node, "InteractiveButtons");
            foreach (InteractiveButtonData _interactiveButton in interactiveButtons)
            {
                XmlNode InteractiveButtonDataNode = XmlUtils.AddNode(interActiveButtonsNode, "InteractiveButton");
                _interactiveButton.ToXml(InteractiveButtonDataNode);
            }

            XmlNode DaysLimitsNode = XmlUtils.AddNode(node, "DaysLimits");
            // Run before writing so at least seven DayLimit elements are produced even if the list
            // was null or short.
            CheckDaysLimitInit();
            foreach (TimeItem daysLimits in this.DaysLimits)
            {
                XmlNode dayLimitNode = XmlUtils.AddNode(DaysLimitsNode, "DayLimit");
                daysLimits.ToXml(dayLimitNode);
            }
            Created.ToXml(XmlUtils.AddNode(node, "Created"));
            Edited.ToXml(XmlUtils.AddNode(node, "Edited"));
        }

        public InteractiveButtonData GetNextButtonData()
        {
            return GetFirstButtonData(InteractiveButtonType.NEXT_BUTTON);
        }

        public InteractiveButtonData GetPrevButtonData()
        {
            return GetFirstButtonData(InteractiveButtonType.PREV_BUTTON);
        }

        /// <summary>
        /// Returns the first button of the given type in list order, or the type's default value
        /// when none matches, as List.Find does.
        /// </summary>
        public InteractiveButtonData GetFirstButtonData(InteractiveButtonType buttonType)
        {
            return interactiveButtons.Find(n => n.ButtonType == buttonType);
        }

        /// <summary>
        /// Removes the button at oldIndex, then inserts it at newIndex, which counts positions
        /// after the removal: for [A, B, C], moving 0 to 2 gives [B, C, A]. Indexes outside the
        /// list throw ArgumentOutOfRangeException.
        /// </summary>
        public void MoveInteractiveButton(int oldIndex, int newIndex)
        {
            InteractiveButtonData data = interactiveButtons[oldIndex];
            interactiveButtons.RemoveAt(oldIndex);
            interactiveButtons.Insert(newIndex, data);
        }

        /// <summary>
        /// Passes excludeOnDemand as true, so items set to RunOnlyOnDemand also count as active
        /// when the other checks pass.
        /// </summary>
        public bool IsNowActiveOrOnDemand()
        {
            return IsNowActive(false, true);
        }

        /// <summary>
        /// True only when the item is Enabled, passes the RunOnlyOnDemand rule, lies in DateFrom
        /// &lt; now &lt; DateTo with both ends exclusive, has numberOfPlays under
        /// NumberOfPlaysLimit (0 meaning unlimited), passes IsNowDaysLimitsEnabled, and, when
        /// onlyInteractiveAutoPlay is set, has InteractiveAutoPlay. With excludeOnDemand false a
        /// RunOnlyOnDemand item is never active here; true drops that check.
        /// </summary>
        public bool IsNowActive(bool onlyInteractiveAutoPlay = false, bool excludeOnDemand = false)
        {
            if (Enabled && (!RunOnlyOnDemand || excludeOnDemand) && DateFrom < DateTime.Now && DateTo > DateTime.Now)
            {
                if (NumberOfPlaysLimit == 0 || numberOfPlays < NumberOfPlaysLimit)
                {
                    if (this.IsNowDaysLimitsEnabled())
                    {
                        if ((!onlyInteractiveAutoPlay) || InteractiveAutoPlay)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A null or shorter list is replaced by seven new TimeItem objects, not padded, so its old
        /// entries are lost; a list of seven or more is left as it is.
        /// </summary>
        private void CheckDaysLimitInit()
        {
            if (DaysLimits == null || DaysLimits.Count < 7)
            {
                DaysLimits = new List<TimeItem>();
                for (int i = 0; i < 7; i++)
                {
                    DaysLimits.Add(new TimeItem());
                }
            }
        }

        /// <summary>
        /// dayOfWeek indexes DaysLimits, 0 to 6 as produced by casting DayOfWeek, so 0 is Sunday;
        /// other values throw from the list indexer.
        /// </summary>
        public int GetDaysLimitsFromHour(int dayOfWeek)
        {
            CheckDaysLimitInit();
            return DaysLimits[dayOfWeek].FromHour;
        }

        public int GetDaysLimitsFromMinute(int dayOfWeek)
        {
            CheckDaysLimitInit();
            return DaysLimits[dayOfWeek].FromMin;
        }

        public int GetDaysLimitsToHour(int dayOfWeek)
        {
            CheckDaysLimitInit();
            return DaysLimits[dayOfWeek].ToHour;
        }

        public int GetDaysLimitsToMinute(int dayOfWeek)
        {
            CheckDaysLimitInit();
            return DaysLimits[dayOfWeek].ToMin;
        }

        public bool GetDaysLimitsEnabled(int dayOfWeek)
        {
            CheckDaysLimitInit();
            return DaysLimits[dayOfWeek].Enabled;
        }

        /// <summary>
        /// True if any weekday entry is enabled; when none is, IsNowDaysLimitsEnabled places no
        /// weekday restriction on the item.
        /// </summary>
        public bool DaysLimitsEnabled()
        {
            CheckDaysLimitInit();
            foreach (TimeItem daysLimits in DaysLimits)
            {
                if (daysLimits.Enabled)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// With no enabled weekday it returns true. Otherwise today's entry must be enabled and the
        /// current time must lie between today's from and to times, both inclusive. For example
        /// 09:00 to 17:30 allows 17:30:00 but not 17:30:30, since dayTo has zero seconds. Stored
        /// hours and minutes must be valid clock values or the DateTime constructor throws.
        /// </summary>
        public bool IsNowDaysLimitsEnabled()
        {
            if (DaysLimitsEnabled() == false)
            {
                return true;
            }

            if (this.GetDaysLimitsEnabled((int)DateTime.Now.DayOfWeek) == false)
            {
                return false;
            }

            DateTime dayFrom = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, GetDaysLimitsFromHour((int)DateTime.Now.DayOfWeek), GetDaysLimitsFromMinute((int)DateTime.Now.DayOfWeek), 0);
            DateTime dayTo = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, GetDaysLimitsToHour((int)DateTime.Now.DayOfWeek), GetDaysLimitsToMinute((int)DateTime.Now.DayOfWeek), 0);

            return ((dayFrom <= DateTime.Now) && (dayTo >= DateTime.Now));
        }

        /// <summary>
        /// Keeps only the hour and minute of date; its day part is ignored.
        /// </summary>
        public void SetDaysLimitsFrom(int dayOfWeek, DateTime date)
        {
            CheckDaysLimitInit();
            DaysLimits[dayOfWeek].FromHour = date.Hour;
            DaysLimits[dayOfWeek].FromMin = date.Minute;
        }

        public void SetDaysLimitsTo(int dayOfWeek, DateTime date)
        {
            CheckDaysLimitInit();
            DaysLimits[dayOfWeek].ToHour = date.Hour;
            DaysLimits[dayOfWeek].ToMin = date.Minute;
        }

        /// <summary>
        /// The parameter hides the item's own Enabled property, so only the weekday entry is
        /// changed.
        /// </summary>
        public void SetDaysLimitsEnabled(int dayOfWeek, bool Enabled)
        {
            CheckDaysLimitInit();
            DaysLimits[dayOfWeek].Enabled = Enabled;
        }
    }

    /// <summary>
    /// Serializable class with only an empty parameterless constructor and no fields.
    /// </summary>
    [Serializable]
    public class RegionCalendarData
    {
        public RegionCalendarData()
        {

        }
    }
}
