namespace SELNERIO.HA.DeviceController.Common
{
    /// <summary>
    /// Time reference used by a scene trigger.
    /// </summary>
    public enum SceneTriggerTimeType
    {
        Sunset,
        Sunrise,
        Time
    }
}
