/*
 * Checks the form of the machine code and that license keys failing the check leave the key
 * decoder empty; no license is stored in the shared test environment.
 */
using MibeFen.Config;
using MibeFen.License;
using Xunit;
using KeyDecoder = MibeFen.LicenseKeyDataGenerator.LicenseKeyDataGenerator;

namespace MibeFen.Tests
{
    [Collection("env")]
    public class LicenseTests
    {
        [Fact]
        public void MachineCodeHasFixedForm()
        {
            // Both values of the flag give twelve upper-case hex digits.
            Assert.Matches("^[0-9A-F]{12}$", LicenseKey.GetComputerCodeStr(false));
            Assert.Matches("^[0-9A-F]{12}$", LicenseKey.GetComputerCodeStr(true));
        }

        [Fact]
        public void KeysFailingTheCheckDecodeToNothing()
        {
            // No key, malformed keys, and a well-formed key whose checksum byte is wrong.
            foreach (var key in new[] { null, "", "12-34", "ZZZZZZ-ZZZZZZ-ZZZZZZ-ZZZZZZ-ZZZZZZ", "000000-000000-000000-000000-000001" })
            {
                var decoder = new KeyDecoder();
                // A failed FromLicenseKey leaves MachineCode null and Project 0.
                Assert.False(decoder.FromLicenseKey(key));
                Assert.Null(decoder.MachineCode);
                Assert.Equal(0, decoder.Project);
            }
            // The manager holds no license data when no key has been set.
            Assert.Null(ConfigManager.Instance.LicenseKeyData);
        }
    }
}
