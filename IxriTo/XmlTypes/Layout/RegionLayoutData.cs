/*
 * Holds one region's size, margins, position box, video option and its own text-surface settings,
 * with defaults set in the constructor.
 */
using System;
using IxriTo.Enums;

namespace IxriTo.XmlTypes.Layout
{
    [Serializable]
    public class RegionLayoutData
    {
        public string Name { get; set; }
        public int Size { get; set; }
        public int Margin { get; set; }
        public int MarginTop { get; set; }
        public int MarginLeft { get; set; }
        public int MarginBottom { get; set; }
        public int MarginRight { get; set; }
        public int PosX { get; set; }
        public int PosY { get; set; }
        public int PosW { get; set; }
        public int PosH { get; set; }
        public bool UseVideoVlcWithoutImage { get; set; }

        /// <summary>
        /// This is a public field rather than a property. XmlSerializer still writes public fields,
        /// and LayoutData.RefreshRegionCount may replace it with an object it shares.
        /// </summary>
        public TextSurfaceLayoutData textSurfaceLayoutData;

        public RegionLayoutData()
        {
            Name = "";
            Size = 200;
            Margin = 0;
            MarginTop = 0;
            MarginLeft = 0;
            MarginBottom = 0;
            MarginRight = 0;
            UseVideoVlcWithoutImage = true;
            textSurfaceLayoutData = new TextSurfaceLayoutData();
            PosX = 0;
            PosY = 0;
            PosW = 200;
            PosH = 200;
        }

       
    }
}
