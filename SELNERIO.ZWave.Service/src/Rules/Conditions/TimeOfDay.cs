/*
 * Rule condition that tests the current clock against a before/after setting and a target time. A
 * target equal to the shared dark-time value switches to today's sunrise and sunset at the
 * configured latitude and longitude. Any other target is compared directly with the current date
 * and time.
 */
using SELNERIO.Common;
using System;

namespace SELNERIO.ZWave.Service.Rules.Conditions
{
    public class TimeOfDay : Condition
    {
        private RuleConditionDto condition;

        private string beforeAfter { get; set; }
        private DateTime targetTime { get; set; }

        public TimeOfDay(RuleConditionDto condition)
        {
            this.condition = condition;

            beforeAfter = condition.data1;
            targetTime = getTimeValue(condition.data2);
        }

        public override bool conditionEvaluation()
        {
            // Before dark means now lies within today's daylight window, from sunrise to sunset
            // inclusive.
            if (beforeAfter.ToLower() == "before" && targetTime == Condition.darkTime)
            {
                DateTime sunset = SunShineCalculator.getSunsetToday(SELNERIO.ZWave.BusinessObjects.DBSettings.latitude, SELNERIO.ZWave.BusinessObjects.DBSettings.longitude);
                DateTime sunrise = SunShineCalculator.getSunriseToday(SELNERIO.ZWave.BusinessObjects.DBSettings.latitude, SELNERIO.ZWave.BusinessObjects.DBSettings.longitude);
                return DateTime.Now >= sunrise && DateTime.Now <= sunset;
            }
            else if (beforeAfter.ToLower() == "after" && targetTime == Condition.darkTime)
            {
                DateTime sunset = SunShineCalculator.getSunsetToday(SELNERIO.ZWave.BusinessObjects.DBSettings.latitude, SELNERIO.ZWave.BusinessObjects.DBSettings.longitude);
                DateTime sunrise = SunShineCalculator.getSunriseToday(SELNERIO.ZWave.BusinessObjects.DBSettings.latitude, SELNERIO.ZWave.BusinessObjects.DBSettings.longitude);
                // After dark means past sunset or not yet at sunrise, so early morning hours also
                // count.
                return DateTime.Now >= sunset || DateTime.Now <= sunrise;
            }
            else if (beforeAfter.ToLower() == "before" && DateTime.Now < targetTime)
            {
                return true;
            }
            else if (beforeAfter.ToLower() == "after" && DateTime.Now > targetTime)
            {
                return true;
            }

            // Reached for an unrecognized before/after word, or when now exactly equals the
            // target, since both comparisons are strict.
            return false;
        }

    }
}
