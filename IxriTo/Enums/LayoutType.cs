/*
 * Lists screen layouts by their regions, from a single region through combinations of side panels
 * up to MULTIPLE_REGION.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum LayoutType
    {
        /// <summary>
        /// LicensePlanUtils.IsLayoutAvaliable compares these numbers with &lt; and &gt;, so their
        /// order sets license tiers: ONE_REGION works on every plan, values 1 to 4 need ADVANCED
        /// and values 5 to 11 need PREMIUM.
        /// </summary>
        [Description("LayoutOneRegion")] ONE_REGION = 0,
        [Description("LayoutPanelOnLeftSide")] LEFT_AND_CENTER_REGION = 1,
        [Description("LayoutPanelOnRightSide")] RIGHT_AND_CENTER_REGION = 2,
        [Description("LayoutPanelOnTop")] TOP_AND_CENTER_REGION = 3,
        [Description("LayoutPanelOnBottom")] BOTTOM_AND_CENTER_REGION = 4,
        [Description("Layout2PanelsLeft1PanelBottom")] BOTTOM_LEFT_LEFT_CENTER_REGION = 5,
        [Description("Layout2PanelsLeft")] LEFT_LEFT_CENTER_REGION = 6,
        [Description("Layout1PanelLeft1PanelBottom")] LEFT_BOTTOM_CENTER_REGION = 7,
        [Description("Layout1PanelTop1PanelBottom")] TOP_BOTTOM_CENTER_REGION = 8,
        [Description("Layout1PanelBottom2PanelsLeft")] LEFT_LEFT_BOTTOM_CENTER_REGION = 9,
        [Description("Layout1PanelBottom1PanelsRight")] BOTTOM_RIGHT_CENTER_REGION = 10,
        [Description("LayoutCenterAnd2PanelsRight")] CENTER_RIGHT_RIGHT_REGION = 11,
        /// <summary>
        /// Matched by equality and needs ENTERPRICE. Renumbering or inserting members before it
        /// moves layouts across license tiers.
        /// </summary>
        [Description("LayoutMultipleRegions")] MULTIPLE_REGION = 12
    }
}
