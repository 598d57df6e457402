namespace SELNERIO.HA.DeviceController.Common
{
    /// <summary>
    /// Kind of level change a trigger reacts to.
    /// </summary>
    public enum LevelTriggerType
    {
        LevelChange,
        OnToOff,
        OffToOn,
        AnyChange
    }
}
