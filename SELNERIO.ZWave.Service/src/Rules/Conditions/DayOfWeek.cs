/*
 * Passes when today is the configured day. The constructor parses the condition's first text field
 * into a Days value. On each call, conditionEvaluation maps the system weekday onto Days and asks
 * a Weekdays set built from that value.
 */
using System;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;

namespace SELNERIO.ZWave.Service.Rules.Conditions
{
    public class DayOfWeek : Condition
    {
        public RuleConditionDto condition { get; set; }

        public Days days { get; set; }

        public DayOfWeek(RuleConditionDto condition)
        {
            this.condition = condition;
            Days parsedDays = new Days();
            // If parsing fails, days keeps its default Days value. The text comes from
            // RulesEngine's daysOfWeek.ToString().
            if (Enum.TryParse(condition.data1, out parsedDays))
            {
                this.days = parsedDays;
            }
        }

        public override bool conditionEvaluation()
        {
            // The set is rebuilt on every call from the single stored value.
            Weekdays allowedDays = new Weekdays(new Days[] { this.days });

            Days currentDay = new Days();
            // The case labels are written as System.DayOfWeek because this class's own name hides
            // the framework enum.
            switch (DateTime.Now.DayOfWeek)
            {
                case System.DayOfWeek.Sunday:
                    currentDay = Days.Sunday;
                    break;
                case System.DayOfWeek.Monday:
                    currentDay = Days.Monday;
                    break;
                case System.DayOfWeek.Tuesday:
                    currentDay = Days.Tuesday;
                    break;
                case System.DayOfWeek.Wednesday:
                    currentDay = Days.Wednesday;
                    break;
                case System.DayOfWeek.Thursday:
                    currentDay = Days.Thursday;
                    break;
                case System.DayOfWeek.Friday:
                    currentDay = Days.Friday;
                    break;
                case System.DayOfWeek.Saturday:
                    currentDay = Days.Saturday;
                    break;
            }

            return allowedDays.contains(currentDay);
        }
    }
}
