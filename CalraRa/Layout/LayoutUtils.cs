/*
 * Looks up ticker and region layout settings in the current layout configuration by 1-based
 * number, reading ConfigManager again on each call.
 */
using CalraRa.Surface;
using CalraRa.Ticker;
using IxriTo.XmlTypes.Layout;
using System.Windows.Controls;

namespace CalraRa.Layout
{
    public static class LayoutUtils
    {
        /// <summary>
        /// Numbers 1 to 4 map to the four ticker fields; any other number returns ticker 1.
        /// </summary>
        public static TickerLayoutData GetTickerLayoutData(int number)
        {
            LayoutData layoutData = MibeFen.Config.ConfigManager.Instance.GetCurrentLayoutData();

            switch (number)
            {
                case 1:
                    return layoutData.tickerLayoutData1;
                case 2:
                    return layoutData.tickerLayoutData2;
                case 3:
                    return layoutData.tickerLayoutData3;
                case 4:
                    return layoutData.tickerLayoutData4;
                default:
                    return layoutData.tickerLayoutData1;
            }
        }

        /// <summary>
        /// The RegionLayoutDataItems list is used when it holds at least region entries, so region
        /// 2 with 3 items returns item index 1. Otherwise, as with a null or empty list, regions 1
        /// to 4 use the fixed fields, and any other value, including 0 or a negative one, returns
        /// region 1.
        /// </summary>
        public static RegionLayoutData GetRegionLayoutData(int region)
        {
            LayoutData layoutData = MibeFen.Config.ConfigManager.Instance.GetCurrentLayoutData();

            if (region > 0 && layoutData.RegionLayoutDataItems != null && layoutData.RegionLayoutDataItems.Count > 0 && layoutData.RegionLayoutDataItems.Count >= region)
            {
                return layoutData.RegionLayoutDataItems[region - 1];
            }

            switch (region)
            {
                case 1:
                    return layoutData.regionLayoutData1;
                case 2:
                    return layoutData.regionLayoutData2;
                case 3:
                    return layoutData.regionLayoutData3;
                case 4:
                    return layoutData.regionLayoutData4;
                default:
                    return layoutData.regionLayoutData1;
            }
        }
    }
}
