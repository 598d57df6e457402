/*
 * Whether a scene fires from a device change or at a time.
 */
namespace SELNERIO.HA.DeviceController.Common
{
    public enum SceneTriggerType
    {
        DeviceTrigger,
        TimeTrigger,
        Device = DeviceTrigger,
        DeviceChangeTrigger = DeviceTrigger
    }
}
