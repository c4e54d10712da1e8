/*
 * Holds one screen layout's settings and saves and loads them whole as XML through XmlSerializer.
 * The settings are a layout type, four fixed ticker, text-surface and region slots, a variable
 * region list, and logo, clock and click-sound options. FromFile falls back to a default instance
 * carrying the requested number, while FromFileImport returns null on the same failures.
 * RefreshRegionCount should run after layoutType changes: it resizes RegionLayoutDataItems to the
 * count the type needs, filling gaps from the fixed region slots. GetRegionLayoutData then reads
 * that list before falling back to the slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxriTo.Enums;

namespace IxriTo.XmlTypes.Layout
{
    [Serializable]
    public class LayoutData
    {
        public int Number { get; set; }
        public string Name { get; set; }
        public LayoutType layoutType { get; set; }
        public TickerLayoutData tickerLayoutData1 { get; set; }
        public TickerLayoutData tickerLayoutData2 { get; set; }
        public TickerLayoutData tickerLayoutData3 { get; set; }
        public TickerLayoutData tickerLayoutData4 { get; set; }

        public TextSurfaceLayoutData textSurfaceLayoutData { get; set; }
        public TextSurfaceLayoutData textSurfaceLayoutData2 { get; set; }
        public TextSurfaceLayoutData textSurfaceLayoutData3 { get; set; }
        public TextSurfaceLayoutData textSurfaceLayoutData4 { get; set; }
        public RegionLayoutData regionLayoutData1 { get; set; }
        public RegionLayoutData regionLayoutData2 { get; set; }
        public RegionLayoutData regionLayoutData3 { get; set; }
        public RegionLayoutData regionLayoutData4 { get; set; }
        /// <summary>
        /// Regions in use, in region order; RefreshRegionCount trims or fills this list to match
        /// layoutType, and GetRegionLayoutData reads it first.
        /// </summary>
        public List<RegionLayoutData> RegionLayoutDataItems { get; set; }
        public bool ShowLogo { get; set; }
        public bool ShowClock { get; set; }
        public bool PlayClickSound { get; set; }
        public string ClickSoundFileName { get; set; }

        public int LogoOpacity { get; set; }
        public bool LogoSelectedPos { get; set; }
        public int LogoPosX { get; set; }
        public int LogoPosY { get; set; }
        public int LogoWidth { get; set; }
        public int LogoHeight { get; set; }
        public string LogoFileName { get; set; }

        public bool ShowRegionTitles { get; set; }

        /// <summary>
        /// Every sub-object and the list are created here, so a fresh instance has no null members.
        /// XmlSerializer runs this constructor before reading, so elements absent from a file keep
        /// these defaults.
        /// </summary>
        public LayoutData()
        {
            Number = 0;
            Name = "";
            tickerLayoutData1 = new TickerLayoutData();
            tickerLayoutData2 = new TickerLayoutData();
            tickerLayoutData3 = new TickerLayoutData();
            tickerLayoutData4 = new TickerLayoutData();
            regionLayoutData1 = new RegionLayoutData();
            regionLayoutData2 = new RegionLayoutData();
            regionLayoutData3 = new RegionLayoutData();
            regionLayoutData4 = new RegionLayoutData();
            RegionLayoutDataItems = new List<RegionLayoutData>();

            textSurfaceLayoutData = new TextSurfaceLayoutData();
            textSurfaceLayoutData2 = new TextSurfaceLayoutData();
            textSurfaceLayoutData3 = new TextSurfaceLayoutData();
            textSurfaceLayoutData4 = new TextSurfaceLayoutData();

            // ONE_REGION is not among RefreshRegionCount's cases, so it falls to that method's
            // default count of 1.
            layoutType = LayoutType.ONE_REGION;

            LogoOpacity = 50;
            LogoSelectedPos = false;
            LogoPosX = 50;
            LogoPosY = 50;
            LogoWidth = 300;
            LogoHeight = 100;
            LogoFileName = "";

            ShowRegionTitles = false;
            PlayClickSound = false;
            ClickSoundFileName = "";
        }


        /// <summary>
        /// Serializes the whole object graph with XmlSerializer and overwrites fileName; I/O and
        /// serialization exceptions reach the caller. XmlSerializer does not keep shared
        /// references, so a fixed slot and a list entry that point to one object are written as
        /// separate elements.
        /// </summary>
        public void ToFile(string fileName)
        {

                using (StreamWriter stream = new StreamWriter(fileName))
                {
                    // GetType() rather than typeof(LayoutData) means a derived instance is written
                    // using its own type.
                    System.Xml.Serialization.XmlSerializer serializer =  new System.Xml.Serialization.XmlSerializer(GetType());
                    serializer.Serialize(stream, this);
                    stream.Flush();
                }




        }


        /// <summary>
        /// Returns the deserialized layout when fileName exists and parses. A missing file or any
        /// exception during the read yields a default LayoutData whose Number is set to number. A
        /// layout read successfully keeps the Number stored in the file, and number is not applied
        /// to it.
        /// </summary>
        public static LayoutData FromFile(string fileName, int number)
        {

            if (File.Exists(fileName))
            {
                try
                {


                    using (FileStream stream = File.OpenRead(fileName))
                    {
                        System.Xml.Serialization.XmlSerializer serializer =  new System.Xml.Serialization.XmlSerializer(typeof(LayoutData));
                        return serializer.Deserialize(stream) as LayoutData;
                    }

                }
                catch (Exception)
                {
                }


            }

            // The object initializer runs after the constructor, so only Number differs from the
            // constructor defaults.
            return new LayoutData()
            {
                Number = number
            };






        }

        /// <summary>
        /// Does the same read as FromFile but has no fallback: it returns null when the file is
        /// missing or cannot be read or parsed, so callers must check for null.
        /// </summary>
        public static LayoutData FromFileImport(string fileName)
        {

            if (File.Exists(fileName))
            {
                try
                {


                    using (FileStream stream = File.OpenRead(fileName))
                    {

                        System.Xml.Serialization.XmlSerializer serializer =  new System.Xml.Serialization.XmlSerializer(typeof(LayoutData));
                        return serializer.Deserialize(stream) as LayoutData;
                    }

                }
                catch (Exception)
                {
                }


            }

            return null;






        }

        /// <summary>
        /// Makes RegionLayoutDataItems hold exactly as many entries as layoutType needs and returns
        /// that count. Surplus entries are removed from the end. Missing ones are appended from
        /// regionLayoutData1..4 by position, each first linked to the matching top-level
        /// text-surface object. Example: TOP_BOTTOM_CENTER_REGION needs 3; with one existing entry
        /// the loop starts at i = 1 and appends regionLayoutData2 and regionLayoutData3, and with
        /// five entries two are removed from the end.
        /// </summary>
        public int RefreshRegionCount()
        {
            // Replaces a null list with an empty one so the Count calls below do not throw.
            if (RegionLayoutDataItems == null)
                RegionLayoutDataItems = new List<RegionLayoutData>();


            // Every branch of the switch assigns regionCnt, so this initial 4 is never the
            // returned value.
            int regionCnt = 4;
            switch (layoutType)
            {
                case LayoutType.LEFT_AND_CENTER_REGION:
                    regionCnt = 2;
                    break;
                case LayoutType.RIGHT_AND_CENTER_REGION:
                    regionCnt = 2;
                    break;
                case LayoutType.TOP_AND_CENTER_REGION:
                    regionCnt = 2;
                    break;
                case LayoutType.BOTTOM_AND_CENTER_REGION:
                    regionCnt = 2;
                    break;
                case LayoutType.BOTTOM_LEFT_LEFT_CENTER_REGION:
                    regionCnt = 4;
                    break;
                case LayoutType.LEFT_LEFT_CENTER_REGION:
                    regionCnt = 3;
                    break;
                case LayoutType.LEFT_BOTTOM_CENTER_REGION:
                    regionCnt = 3;
                    break;
                case LayoutType.TOP_BOTTOM_CENTER_REGION:
                    regionCnt = 3;
                    break;
                case LayoutType.LEFT_LEFT_BOTTOM_CENTER_REGION:
                    regionCnt = 4;
                    break;
                case LayoutType.BOTTOM_RIGHT_CENTER_REGION:
                    regionCnt = 3;
                    break;
                case LayoutType.CENTER_RIGHT_RIGHT_REGION:
                    regionCnt = 3;
                    break;
                case LayoutType.MULTIPLE_REGION:
                    // MULTIPLE_REGION takes its count from the list itself, after making sure the
                    // list has at least one entry, so the trim and fill steps below leave it
                    // unchanged.
                    if (RegionLayoutDataItems.Count <= 0)
                        RegionLayoutDataItems.Add(new RegionLayoutData());

                    regionCnt = RegionLayoutDataItems.Count;
                    break;
                // Any type not listed above, including the constructor's ONE_REGION, uses one
                // region.
                default:
                    regionCnt = 1;
                    break;
            }

            // Trimming keeps the first regionCnt entries, so regions keep their positions when the
            // type changes to one with fewer regions.
            if (RegionLayoutDataItems.Count > regionCnt)
                RegionLayoutDataItems.RemoveRange(regionCnt, RegionLayoutDataItems.Count - regionCnt);


            // Filling starts at the current count, so existing entries are kept and only the
            // missing positions are appended.
            for (int i = RegionLayoutDataItems.Count; i < regionCnt; i++)
            {
                switch (i)
                {
                    case 0:
                        // After this the region and the top-level field refer to one
                        // TextSurfaceLayoutData object, so edits made through either are seen by
                        // both.
                        regionLayoutData1.textSurfaceLayoutData = textSurfaceLayoutData;
                        RegionLayoutDataItems.Add(regionLayoutData1);

                        break;
                    case 1:
                        regionLayoutData2.textSurfaceLayoutData = textSurfaceLayoutData2;
                        RegionLayoutDataItems.Add(regionLayoutData2);
                        break;
                    case 2:
                        regionLayoutData3.textSurfaceLayoutData = textSurfaceLayoutData3;
                        RegionLayoutDataItems.Add(regionLayoutData3);
                        break;
                    case 3:
                        regionLayoutData4.textSurfaceLayoutData = textSurfaceLayoutData4;
                        RegionLayoutDataItems.Add(regionLayoutData4);
                        break;
                    default:
                        RegionLayoutDataItems.Add(new RegionLayoutData());
                        break;
                }



            }
            return regionCnt;
        }

        /// <summary>
        /// Maps ticker numbers 1 to 4 to the fixed ticker slots; any other number, including 0,
        /// returns null.
        /// </summary>
        public TickerLayoutData GetTickerLayoutData(int ticker)
        {

            switch (ticker)
            {
                case 1:
                    return tickerLayoutData1;
                case 2:
                    return tickerLayoutData2;
                case 3:
                    return tickerLayoutData3;
                case 4:
                    return tickerLayoutData4;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Looks up a 1-based region in three steps: the list entry at region - 1 when the list is
        /// long enough, otherwise the fixed slot for 1 to 4, otherwise null. Example: with two list
        /// entries, region 2 returns the second entry and region 3 returns regionLayoutData3. A
        /// positive region requires RegionLayoutDataItems to be non-null.
        /// </summary>
        public RegionLayoutData GetRegionLayoutData(int region)
        {

            if (region > 0)
                if (RegionLayoutDataItems.Count >= region)
                    return RegionLayoutDataItems[region - 1];

            switch (region)
            {
                case 1:
                    return regionLayoutData1;
                case 2:
                    return regionLayoutData2;
                case 3:
                    return regionLayoutData3;
                case 4:
                    return regionLayoutData4;
                default:
                    return null;
            }
        }

    }
}
