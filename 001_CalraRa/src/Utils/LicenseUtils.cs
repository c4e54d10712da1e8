using IxriTo.License;
using MibeFen.License;
using MibeFen.LicenseKeyDataGenerator;
using System;

namespace CalraRa.Utils
{
    public static class LicenseUtils
    {
        /// <summary>
        /// The decoded licence key when it was made for this computer (either form of its machine
        /// code) and, for a key that restricts using, its date has not passed; otherwise null, and
        /// the lowest plan applies.
        /// </summary>
        public static LicenseKeyData GetLicenseKeyData(string licenseKey)
        {
            LicenseKeyDataGenerator generator = new LicenseKeyDataGenerator();
            if (!generator.FromLicenseKey(licenseKey))
                return null;
            if (generator.MachineCode != LicenseKey.GetComputerCodeStr(false) && generator.MachineCode != LicenseKey.GetComputerCodeStr(true))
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
