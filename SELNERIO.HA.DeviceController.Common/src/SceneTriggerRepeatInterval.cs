/*
 * How often a trigger repeats; None and JustInTime both equal Never, value 0.
 */
namespace SELNERIO.HA.DeviceController.Common
{
    public enum SceneTriggerRepeatInterval
    {
        Never,
        Daily,
        Hourly,
        Minutely,
        Secondly,
        Monthly,
        WeekDays,
        None = Never,
        JustInTime = Never,
        Minutes = Minutely,
        Seconds = Secondly
    }
}
