/*
 * Rule condition kinds are numbered 1 to 5 with no zero member, so default(RuleConditionTypes)
 * matches no name. The later names are aliases.
 */
using System;

namespace SELNERIO.Common
{
    public enum RuleConditionTypes
    {
        TimeAtState = 1,
        TimeOfDay = 2,
        StateOfDevice = 3, 
        BetweenTimeOfDay = 4,
        DayOfWeek = 5,
        BetweenTimes = BetweenTimeOfDay,
        /// <summary>
        /// conditionTimeBetween is TimeOfDay (2), while conditionTimeBetweenStrict and BetweenTimes
        /// are both BetweenTimeOfDay (4).
        /// </summary>
        conditionTimeBetween = TimeOfDay,
        conditionTimeBetweenStrict = BetweenTimeOfDay,
        conditionDeviceLevel = StateOfDevice,
        conditionDeviceLevelTimeout = TimeAtState,
        conditionDayOfWeek = DayOfWeek
    }
}
