/*
 * Scroll modes: no scrolling, or scrolling to the site end or to the time end at speeds 1 to 3.
 * The two groups take values 1–3 and 4–6, so the speed digit in a name equals its value only in
 * the first group.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum ParamHtmlScroll
    {
        [Description("DoNotScroll")]DoNotScroll = 0,
        [Description("ScrollToSiteEndSpeed1")]ScrollToSiteEndSpeed1 = 1,
        [Description("ScrollToSiteEndSpeed2")]ScrollToSiteEndSpeed2 = 2,
        [Description("ScrollToSiteEndSpeed3")]ScrollToSiteEndSpeed3 = 3,
        [Description("ScrollToTimeEndSpeed1")]ScrollToTimeEndSpeed1 = 4,
        [Description("ScrollToTimeEndSpeed2")]ScrollToTimeEndSpeed2 = 5,
        [Description("ScrollToTimeEndSpeed3")]ScrollToTimeEndSpeed3 = 6
    }
}
