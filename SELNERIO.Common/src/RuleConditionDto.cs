using System;

namespace SELNERIO.Common
{
    public class RuleConditionDto
    {
        private ConditionText _conditionText;

        public Guid conditionId { get; set; }
        public Guid ruleId { get; set; }
        public int conditionTypeRaw { get; set; }

        public RuleConditionTypes conditionType
        {
            get { return (RuleConditionTypes)conditionTypeRaw; }
            set { conditionTypeRaw = (int)value; }
        }

        public String data1 { get; set; }
        public String data2 { get; set; }
        public String data3 { get; set; }
        public String data4 { get; set; }
        public String data5 { get; set; }
        public String data6 { get; set; }

        /// <summary>
        /// Built on first read and kept, so a display that holds it shows the values written
        /// through setData. It is built again when conditionType has changed.
        /// </summary>
        public ConditionText conditionText
        {
            get
            {
                if (_conditionText == null || _conditionText.conditionType != conditionType)
                {
                    _conditionText = ConditionText.getRuleConditionText(this);
                }
                return _conditionText;
            }
        }

        /// <summary>
        /// Stores value in the data field named by dataKey ("{data1}" to "{data6}", '*' ignored)
        /// and in the matching field of conditionText. Other keys change nothing.
        /// </summary>
        public void setData(string dataKey, string value)
        {
            string key = dataKey.Replace("*", "");
            switch (key)
            {
                case "{data1}": data1 = value; break;
                case "{data2}": data2 = value; break;
                case "{data3}": data3 = value; break;
                case "{data4}": data4 = value; break;
                case "{data5}": data5 = value; break;
                case "{data6}": data6 = value; break;
                default: return;
            }
            conditionText.getFieldForKey(key).replaceValue = value;
        }
    }
}
