/*
 * Scene condition kinds with fixed values 0–6, plus aliases that reuse them; for example,
 * TimeAfter equals AfterTime, value 0.
 */
using System;

namespace SELNERIO.HA.DeviceController.Common
{
    public enum SceneConditionType
    {
        AfterTime = 0,
        BeforeTime = 1,
        BetweenTime = 2,
        DeviceLevel = 3,
        DeviceLevelForTime = 4,
        DayOfWeek = 5,
        DeviceState = 6,
        TimeAfter = AfterTime,
        TimeBefore = BeforeTime,
        TimeBetween = BetweenTime,
        CurrentTargetLevel = DeviceLevel,
        CurrentTargetLevelForTime = DeviceLevelForTime,
        DaysofWeek = DayOfWeek
    }
}
