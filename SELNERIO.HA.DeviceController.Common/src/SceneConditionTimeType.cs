/*
 * Time reference for a scene condition: sunset, sunrise, darkness or a set time.
 */
namespace SELNERIO.HA.DeviceController.Common
{
    public enum SceneConditionTimeType
    {
        Sunset,
        Sunrise,
        Dark,
        Time
    }
}
