/*
 * Keys for rule trigger data, numbered 1 to 13 with no zero member; the trailing names are aliases
 * that share those values.
 */
using System;


namespace SELNERIO.Common
{
    public enum RuleTriggerDataTemplateType
    {
        Date_Specific_TargetDate = 1,
        DayOfWeek = 2,
        Date_Random_MinMinutes = 3,
        Date_Random_MaxMinutes = 4,
        Inteval = 5,
        IntervalNumber = 6,
        NodeIdList = 7,
        SceneName = 8,
        OffToOn = 9,
        OnToOff = 10,
        AnyLevelChange = 11,
        MinuteOffset = 12,
        TargetLevelChange = 13,
        /// <summary>
        /// Aliases compare equal to their targets, so TargetDate equals Date_Specific_TargetDate
        /// (1). ToString on a shared value may return either name.
        /// </summary>
        TargetDate = Date_Specific_TargetDate,
        DaysOfWeek = DayOfWeek,
        MinMinutes = Date_Random_MinMinutes,
        MaxMinutes = Date_Random_MaxMinutes,
        Interval = Inteval,
        Node = NodeIdList,
        TargetLevelValueForChange = TargetLevelChange
    }
}
