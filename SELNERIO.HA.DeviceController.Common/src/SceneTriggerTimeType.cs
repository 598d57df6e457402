/*
 * Time source for a timed trigger; SpecifiedTime and ActualTime both equal Time.
 */
namespace SELNERIO.HA.DeviceController.Common
{
    public enum SceneTriggerTimeType
    {
        Sunset,
        Sunrise,
        Time,
        SunSet = Sunset,
        SunRise = Sunrise,
        SpecifiedTime = Time,
        ActualTime = Time
    }
}
