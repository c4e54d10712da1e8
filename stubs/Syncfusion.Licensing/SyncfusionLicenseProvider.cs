// Stand-in for the Syncfusion licence provider: a licence check that always refuses; no key is ever registered.
using System;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>Refuses every key: nothing is registered and no licence is ever valid.</summary>
        public static void RegisterLicense(string licenseKey)
        {
            throw new InvalidOperationException("The licence key was refused.");
        }
    }
}
