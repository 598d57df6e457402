/*
 * Pairs a password with a ZDevice for a single device request.
 */
namespace SELNERIO.ZWave.WCFService
{
    using SELNERIO.ZWave.BusinessObjects;

    public class DeviceRequest
    {
        public string password { get; set; }

        public ZDevice device { get; set; }
    }
}
