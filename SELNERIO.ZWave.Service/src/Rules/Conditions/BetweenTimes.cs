/*
 * Decides whether the current time falls inside a window built from the condition's two time
 * strings. The constructor resolves both ends once, and conditionEvaluation compares DateTime.Now
 * with them on each call. Sunrise, sunset and parsed clock times are therefore fixed to the day
 * the condition was built.
 */
using System;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;

namespace SELNERIO.ZWave.Service.Rules.Conditions
{
    public class BetweenTimes : Condition
    {
        RuleConditionDto condition;

        DateTime firstTime;
        DateTime secondTime;
        bool useOr = false;

        public BetweenTimes(RuleConditionDto condition)
        {
            this.condition = condition;
            this.getTimeData();
        }

        private void getTimeData()
        {
            this.firstTime = this.getTimeValue(condition.data1);
            // A window that starts at dark starts at today's sunset.
            if (this.firstTime == Condition.darkTime)
                this.firstTime = this.getTimeValue("sunset");
            this.secondTime = this.getTimeValue(condition.data2);

            // An end earlier than the start means the window crosses midnight, for example 22:00
            // to 06:00, so evaluation switches to an either-side test.
            if (this.secondTime < this.firstTime)
            {
                useOr = true;
            }

            if (firstTime > secondTime)
            {
                useOr = true;
            }
        }

        public override bool conditionEvaluation()
        {
            bool pass;

            if (useOr)
            {
                // Wrapped window 22:00 to 06:00: 23:00 passes as later than the start, and 05:00
                // passes as earlier than the end.
                pass = DateTime.Now > this.firstTime || DateTime.Now < this.secondTime;
            }
            else
            {
                // Both bounds are exclusive: a check made exactly at the start or end time fails.
                pass = DateTime.Now > this.firstTime && DateTime.Now < this.secondTime;
            }

            return pass;
        }
    }
}
