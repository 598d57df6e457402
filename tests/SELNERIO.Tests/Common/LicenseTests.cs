using System;
using System.IO;
using SELNERIO.Common;
using Xunit;

namespace SELNERIO.Tests.Common
{
    [Collection("DataFolder")]
    public class LicenseTests
    {
        [Fact]
        public void licenseFileWrittenBySetLicenseReadsBack()
        {
            // The signature fields round-trip as opaque text; nothing here checks their content.
            var signature = new LicenseSignature() { message = "m", b64Sig = "c2ln", b64License = "bGlj" };
            // The expiry carries a time of day, so the round trip has to keep more than the date.
            var file = new LicFileExc() { expDate = new DateTime(2030, 5, 1, 13, 0, 0) };
            file.setLicense(signature);

            // Goes through JSON as the file is stored, not just the in-memory object.
            var read = LicFileExc.getObject(Newtonsoft.Json.JsonConvert.SerializeObject(file)).getLicense();

            Assert.Equal("m", read.message);
            Assert.Equal("c2ln", read.b64Sig);
            Assert.Equal("bGlj", read.b64License);
        }

        [Fact]
        public void licenseFileWithAnotherDateDoesNotDecrypt()
        {
            var file = new LicFileExc() { expDate = new DateTime(2030, 5, 1) };
            file.setLicense(new LicenseSignature() { message = "m" });
            // The expiry date in force when getLicense runs must be the one setLicense used; a
            // one-day change is enough to make the read give null.
            file.expDate = new DateTime(2030, 5, 2);

            Assert.Null(file.getLicense());
        }

        [Fact]
        public void readKeyWithNoLicenseGivesTheUnlicensedState()
        {
            // A new data folder holds no license file, so readKey falls back to the unlicensed
            // values.
            TestData.newDataFolder();

            License license = License.readKey();

            Assert.Equal(LicenseType.None, license.productType);
            // Unlicensed use is capped, unlike the int.MaxValue a granted license can carry.
            Assert.True(license.maxDevs < int.MaxValue);
            Assert.Equal(0, license.thermostat);
            Assert.Equal(0, license.lockSupport);
        }

        [Fact]
        public void storedLicenseWithoutValidSignatureStaysUnlicensed()
        {
            TestData.newDataFolder();
            // This license text grants everything: unlimited devices and the thermostat.
            string granted = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("{\"productType\":1,\"maxDevs\":2147483647,\"thermostat\":1}"));
            // The signature does not match the license text, yet saveLicense still writes the
            // file.
            License.saveLicense(new LicenseSignature() { b64License = granted, b64Sig = Convert.ToBase64String(new byte[128]) });

            Assert.True(File.Exists(License.licenseFileName));
            // Read from the saved file, the license is rejected; passed straight in, the same text
            // gives Trial.
            Assert.Equal(LicenseType.None, License.readKey().productType);
            Assert.Equal(LicenseType.Trial, License.readKey(granted).productType);
        }
    }
}
