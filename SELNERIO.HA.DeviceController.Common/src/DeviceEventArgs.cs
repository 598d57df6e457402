/*
 * Describes one device event by its device id, event type and value; the id and value are typed as
 * object.
 */
namespace SELNERIO.HA.DeviceController.Common
{
    public class DeviceEventArgs
    {
        public object deviceId { get; set; }
        public DeviceEventTypes eventType { get; set; }
        public object eventValue { get; set; }
    }
}
