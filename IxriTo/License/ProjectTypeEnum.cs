/*
 * Lists project variants, one per license tier plus a remote manager variant. The numbering does
 * not follow LicensePlan: here the premium variant is zero and the basic one is two.
 */
using System.ComponentModel;

namespace IxriTo.License
{
    public enum ProjectTypeEnum
    {
        [Description("Elteno Premium")] ELTENO_PREMIUM = 0,
        [Description("Elteno Advanced")] ELTENO_ADVANCED = 1,
        [Description("Elteno Basic")] ELTENO_BASIC = 2,
        [Description("Elteno Enterprice")] ELTENO_ENTERPRICE = 3,
        [Description("Elteno Remote Manager")] ELTENO_REMOTE_MANAGER = 4
    }
}
