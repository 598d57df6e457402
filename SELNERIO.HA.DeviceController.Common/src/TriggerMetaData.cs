/*
 * Holds the triggering device; TextParser passes it to each device lookup.
 */
using SELNERIO.HA.DeviceController.Common.Device;

namespace SELNERIO.HA.DeviceController.Common
{
    public class TriggerMetaData
    {
        public HaDevice triggeringDevice { get; set; }
    }
}
