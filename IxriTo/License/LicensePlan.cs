/*
 * License tiers ordered by value. LicensePlanUtils relies on this through < comparisons, so BASIC
 * through ENTERPRICE must stay in ascending order.
 */
using System.ComponentModel;

namespace IxriTo.License
{
    public enum LicensePlan
    {
        [Description("Basic")]BASIC = 0,
        [Description("Advanced")]ADVANCED = 1,
        [Description("Premium")]PREMIUM = 2,
        [Description("Enterprice")]ENTERPRICE = 3
    }
}
