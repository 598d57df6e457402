/*
 * Rule condition that holds when a device has stayed at a level, compared with a given operator,
 * for at least a set amount of time. The constructor reads device, operator, level, amount and
 * unit from the five data fields of the condition record. Evaluation asks the device how long it
 * has matched, then compares that span with the amount in the chosen unit.
 */
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.ZWave.BusinessObjects;
using System;


namespace SELNERIO.ZWave.Service.Rules.Conditions
{
    public class TimeAtState : Condition
    {
        private RuleConditionDto condition;
        public HaDevice device { get; set; }
        public string compareOperator { get; set; }
        public int level { get; set; }
        public int timeValue { get; set; }
        public string timeType { get; set; }

        public TimeAtState(RuleConditionDto condition)
        {
            this.condition = condition;

            device = getDevice(condition.data1);
            compareOperator = condition.data2;
            level = getIntValue(condition.data3);
            timeValue = getIntValue(condition.data4);
            timeType = condition.data5;
        }

        public override bool conditionEvaluation()
        {
            // Starts true, so a unit that matches none of the cases below (checked
            // case-insensitively) leaves the condition true whatever the elapsed time.
            bool theConditionIsTrue = true;

            TimeSpan atState = device.getTimeAtLevel(level, compareOperator);

            //Evaluate time
            switch (timeType.ToLower())
            {
                case "milliseconds":
                    if (atState.TotalMilliseconds < timeValue) { theConditionIsTrue = false; }
                    break;
                case "seconds":
                    if (atState.TotalSeconds < timeValue) { theConditionIsTrue = false; }
                    break;
                case "minutes":
                    // Fractional totals are compared, so 90 seconds at state against 2 minutes
                    // gives 1.5 < 2 and fails, while an equal count passes.
                    if (atState.TotalMinutes < timeValue) { theConditionIsTrue = false; }
                    break;
                case "hours":
                    if (atState.TotalHours < timeValue) { theConditionIsTrue = false; }
                    break;
                case "days":
                    if (atState.TotalDays < timeValue) { theConditionIsTrue = false; }
                    break;
            }

            return theConditionIsTrue;
        }
    }
}
