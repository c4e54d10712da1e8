/*
 * Checks that GetLicenseKeyData returns null for every rejected key, and that the BASIC plan
 * reached through the ?? fallback allows neither the left-and-center layout nor Art-Net.
 */
using CalraRa.Utils;
using IxriTo.Enums;
using IxriTo.License;
using Xunit;

namespace CalraRa.Tests
{
    public class LicenseUtilsTests
    {
        [Fact]
        public void KeysFailingTheCheckGiveNoLicenceAndTheLowestPlan()
        {
            // No key, malformed keys, and a well-formed key whose checksum byte is wrong.
            foreach (string key in new[] { null, "", "12-34", "ZZZZZZ-ZZZZZZ-ZZZZZZ-ZZZZZZ-ZZZZZZ", "000000-000000-000000-000000-000001" })
            {
                LicenseKeyData data = LicenseUtils.GetLicenseKeyData(key);
                Assert.Null(data);
                // data is asserted null just above, so the ?? always yields BASIC here.
                LicensePlan plan = data?.Plan ?? LicensePlan.BASIC;
                Assert.False(LicensePlanUtils.IsLayoutAvaliable(plan, LayoutType.LEFT_AND_CENTER_REGION));
                Assert.False(LicensePlanUtils.IsArtnetAvaliable(plan));
            }
        }
    }
}
