/*
 * Trigger event kinds are numbered 1 to 6 and then aliased; ScheduledDaysofWeek shares 5 with
 * AtScheduledIntervals, and RandomDaysofWeek shares 2 with Randomly.
 */
namespace SELNERIO.Common
{
    public enum RuleTriggerTypeEventType
    {
        SpecificDate = 1,
        Randomly = 2,
        AtSunset = 3,
        AtSunrise = 4,
        AtScheduledIntervals = 5, 
        OnDeviceChange = 6,
        SpecificDatetime = SpecificDate,
        RandomDaysofWeek = Randomly,
        Sunset = AtSunset,
        Sunrise = AtSunrise,
        ScheduledDaysofWeek = AtScheduledIntervals,
        DeviceChanged = OnDeviceChange
    }
}
