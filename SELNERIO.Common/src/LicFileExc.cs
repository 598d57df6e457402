using System;
using Newtonsoft.Json;
using SELNERIO.Common;

namespace SELNERIO.Common
{
    /// <summary>
    /// JSON wrapper for a license file. licEnc holds the serialized LicenseSignature, encrypted
    /// with a password taken from expDate.
    /// </summary>
    public class LicFileExc
    {
        private LicenseSignature lic { get; set; }
        public string licEnc { get; set; }
        public DateTime expDate { get; set; }
        
        public static LicFileExc getObject(string fileText)
        {
            return JsonConvert.DeserializeObject<LicFileExc>(fileText);
        }

        public LicenseSignature getLicense()
        {
            try
            {
                // The password is the tick count of expDate's date part, so the time of day is
                // ignored. Any decrypt or parse failure returns null.
                return JsonConvert.DeserializeObject<LicenseSignature>(SimpleEncryption.Decrypt(licEnc, expDate.Date.Ticks.ToString(), true));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Set expDate before calling this, since it feeds the password. If encryption fails,
        /// licEnc keeps its previous value.
        /// </summary>
        public void setLicense(LicenseSignature license)
        {
            lic = license;
            var licstr = JsonConvert.SerializeObject(license);
            try
            {
                licEnc = SimpleEncryption.Encrypt(licstr, expDate.Date.Ticks.ToString(), true);
            }
            catch (Exception )
            {
                
            }
        }
    }
}
