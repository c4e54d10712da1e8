using System;

namespace IxriTo.License
{
    /// <summary>
    /// The fields decoded from a licence key. Plan is derived from the key's project byte.
    /// </summary>
    public class LicenseKeyData
    {
        public DateTime ValidDateTime;
        public bool RestrictedUpdate;
        public bool RestrictedUsing;
        public byte Project;
        public string MachineCode;

        /// <summary>
        /// ProjectTypeEnum and LicensePlan are numbered differently, so each project maps by name. A
        /// remote-manager key or an unknown project gives the lowest plan.
        /// </summary>
        public LicensePlan Plan
        {
            get
            {
                switch ((ProjectTypeEnum)Project)
                {
                    case ProjectTypeEnum.ELTENO_ADVANCED:
                        return LicensePlan.ADVANCED;
                    case ProjectTypeEnum.ELTENO_PREMIUM:
                        return LicensePlan.PREMIUM;
                    case ProjectTypeEnum.ELTENO_ENTERPRICE:
                        return LicensePlan.ENTERPRICE;
                    default:
                        return LicensePlan.BASIC;
                }
            }
        }
    }
}
