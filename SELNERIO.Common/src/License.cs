using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace SELNERIO.Common
{
    /// <summary>
    /// The licence in force. A licence is a LicenseSignature: b64License holds the licence's JSON
    /// and b64Sig its RSA signature, checked against the product's public key. The signature is
    /// kept in the data folder as a LicFileExc file. With no stored licence, or one whose
    /// signature does not verify, readKey gives the unlicensed state.
    /// </summary>
    public class License
    {
        /// <summary>
        /// Caps; int.MaxValue is unlimited.
        /// </summary>
        public int maxDevs { get; set; }
        public int maxScenes { get; set; }
        public int maxRules { get; set; }
        /// <summary>
        /// Feature flags; 0 is not licensed.
        /// </summary>
        public int binarySensor { get; set; }
        public int thermostat { get; set; }
        public int lockSupport { get; set; }
        public int ipCam { get; set; }
        public int deviceAssociations { get; set; }
        public LicenseType productType { get; set; }
        public DateTime? expireDate { get; set; }
        public DateTime maintExpireDate { get; set; }
        public int validThroughMajorVersion { get; set; }
        public string email { get; set; }
        public Guid orderGuid { get; set; }

        public static string licenseFileName
        {
            get { return Path.Combine(Settings.ApplicationDataDirectory, "InControlLicense.iha"); }
        }

        /// <summary>
        /// The state of an install with no valid licence: 25 devices, 2 scenes and 2 rules, and no
        /// sensor, thermostat, lock, camera or association support.
        /// </summary>
        public static License unlicensed()
        {
            return new License() { productType = LicenseType.None, maxDevs = 25, maxScenes = 2, maxRules = 2 };
        }

        public static License readKey()
        {
            try
            {
                if (!File.Exists(licenseFileName))
                    return unlicensed();
                LicenseSignature signature = LicFileExc.getObject(File.ReadAllText(licenseFileName)).getLicense();
                if (signature == null || !verifySignature(signature))
                    return unlicensed();
                return readKey(signature.b64License);
            }
            catch (Exception ex)
            {
                Logger.writeLog("License: unable to read the stored license", ex);
                return unlicensed();
            }
        }

        /// <summary>
        /// Decodes a licence from its Base64 JSON, without checking its signature.
        /// </summary>
        public static License readKey(string b64License)
        {
            try
            {
                License license = JsonConvert.DeserializeObject<License>(Encoding.UTF8.GetString(Convert.FromBase64String(b64License)));
                return license ?? unlicensed();
            }
            catch
            {
                return unlicensed();
            }
        }

        /// <summary>
        /// Checks b64Sig against b64License with the product's public key, which a release build
        /// embeds as the resource SELNERIO.Common.LicensePublicKey.xml. Without it nothing
        /// verifies.
        /// </summary>
        public static bool verifySignature(LicenseSignature signature)
        {
            if (signature == null || signature.b64License == null || signature.b64Sig == null)
                return false;
            using (Stream keyStream = typeof(License).Assembly.GetManifestResourceStream("SELNERIO.Common.LicensePublicKey.xml"))
            {
                if (keyStream == null)
                    return false;
                try
                {
                    using (var rsa = new RSACryptoServiceProvider())
                    {
                        rsa.FromXmlString(new StreamReader(keyStream).ReadToEnd());
                        return rsa.VerifyData(Encoding.UTF8.GetBytes(signature.b64License), new SHA1CryptoServiceProvider(), Convert.FromBase64String(signature.b64Sig));
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Stores the signature in the data folder, where readKey finds it.
        /// </summary>
        public static void saveLicense(LicenseSignature signature)
        {
            LicFileExc file = new LicFileExc() { expDate = DateTime.Today };
            file.setLicense(signature);
            Directory.CreateDirectory(Settings.ApplicationDataDirectory);
            File.WriteAllText(licenseFileName, JsonConvert.SerializeObject(file));
        }

        public static string getProductName(LicenseType productType)
        {
            return productType.ToString();
        }
    }
}
