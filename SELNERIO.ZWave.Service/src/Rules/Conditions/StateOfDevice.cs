/*
 * Compares a device's current level with a fixed level using an operator string. All three inputs
 * come from the condition's text fields and are resolved once in the constructor. The device's
 * level is read live on each evaluation.
 */
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common.Device;

namespace SELNERIO.ZWave.Service.Rules.Conditions
{
    public class StateOfDevice : Condition
    {
        RuleConditionDto condition;

        public HaDevice device { get; set; }

        public string compareOperator { get; set; }

        public int level { get; set; }

        public StateOfDevice(RuleConditionDto condition)
        {
            this.condition = condition;
            this.device = this.getDevice(condition.data1);
            this.compareOperator = condition.data2;
            // Unparseable level text becomes -1 through getIntValue.
            this.level = this.getIntValue(condition.data3);
        }

        public override bool conditionEvaluation()
        {
            // An operator string with no matching case leaves pass as true, so the condition
            // passes.
            bool pass = true;

            switch (this.compareOperator)
            {
                case "=":
                    // Example: with operator ">=" and level 50, a device at 60 passes and a device
                    // at 40 fails.
                    pass = device.level == this.level;
                    break;
                case "<=":
                    pass = device.level <= this.level;
                    break;
                case ">=":
                    pass = device.level >= this.level;
                    break;
                case "<":
                    pass = device.level < this.level;
                    break;
                case ">":
                    pass = device.level > this.level;
                    break;
                case "!=":
                    pass = device.level != this.level;
                    break;
            }
            return pass;
        }
    }
}
