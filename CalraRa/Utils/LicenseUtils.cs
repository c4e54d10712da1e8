using IxriTo.License;
using IxriTo.Utils;
using MibeFen.License;
using MibeFen.LicenseKeyDataGenerator;
using System;

namespace CalraRa.Utils
{
    public static class LicenseUtils
    {
        /// <summary>
        /// The decoded licence key when it was made for this computer (either form of its machine
        /// code, never the all-zero one) and, for a key that restricts using, its date has not
        /// passed; otherwise null, and the lowest plan applies.
        /// </summary>
        public static LicenseKeyData GetLicenseKeyData(string licenseKey)
        {
            LicenseKeyDataGenerator generator = new LicenseKeyDataGenerator();
            if (!generator.FromLicenseKey(licenseKey))
                return null;
            // The all-zero code is what a computer whose hardware can't be read gives; no key is
            // accepted for it.
            if (generator.MachineCode == ByteUtils.ByteArrayToHexString(new byte[6])
                || (generator.MachineCode != LicenseKey.GetComputerCodeStr(false) && generator.MachineCode != LicenseKey.GetComputerCodeStr(true)))
                return null;
            if (generator.RestrictedUsing && generator.ValidDateTime < DateTime.Now)
                return null;
            return new LicenseKeyData
            {
                ValidDateTime = generator.ValidDateTime,
                RestrictedUpdate = generator.RestrictedUpdate,
                RestrictedUsing = generator.RestrictedUsing,
                Project = generator.Project,
                MachineCode = generator.MachineCode
            };
        }
    }
}
