namespace SELNERIO.Common
{
    /// <summary>
    /// Payload that LicFileExc serializes to JSON and stores encrypted in licEnc.
    /// </summary>
    public class LicenseSignature
    {
        public string message { get; set; }
        public string b64Sig { get; set; }
        public string b64License { get; set; }
    }
}
