/*
 * Kinds of level change that can fire a trigger; the aliases share values, so BatteryLevelChanged
 * is the same value as OnToOff.
 */
namespace SELNERIO.HA.DeviceController.Common
{
    public enum LevelTriggerType
    {
        LevelChange,
        OnToOff,
        OffToOn,
        AnyChange,
        ChangeToValue,
        BatteryLevelChanged = OnToOff,
        LevelChanged = OffToOn,
        AllStateChanged = AnyChange,
        OnOff = OnToOff,
        OnOn = OffToOn,
        OnChange = AnyChange,
        SpecificLevel = ChangeToValue
    }
}
