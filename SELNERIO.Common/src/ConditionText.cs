using System;
using System.Collections.Generic;
using System.Linq;

namespace SELNERIO.Common
{
    /// <summary>
    /// Editable text for one rule condition. displayTextRaw holds {dataN} placeholders, and
    /// textFields gives each one its current value and how it is edited.
    /// </summary>
    public class ConditionText
    {
        public RuleConditionTypes conditionType { get; set; }
        /// <summary>
        /// Private, so instances come only from the factory methods below, and textFields is never
        /// null.
        /// </summary>
        private ConditionText()
        {
            this.textFields = new List<RuleConditionTextFields>();
        }
        
        /// <summary>
        /// Builds one default condition per RuleConditionTypes value, in enum order. Its data
        /// fields are null, so every placeholder takes its fallback text.
        /// </summary>
        public static List<ConditionText> getDefaultConditions()
        {
            var returnValue = new List<ConditionText>();

            foreach (var item in Enum.GetValues(typeof(RuleConditionTypes)).Cast<RuleConditionTypes>())
            {
                returnValue.Add(getRuleConditionText(new RuleConditionDto { conditionType = item }));
            }
            return returnValue;
        }

        /// <summary>
        /// A type with no case below gets a null displayTextRaw and an empty textFields list.
        /// </summary>
        public static ConditionText getRuleConditionText(RuleConditionDto condition)
        {
            var returnValue = new ConditionText();
            
            returnValue.conditionType = condition.conditionType;
            switch (condition.conditionType)
            {
                case RuleConditionTypes.BetweenTimeOfDay:
                    // Each |*...*| span marks an editable part. Its {dataN} must equal a
                    // replaceKey added below, or displayText leaves it unreplaced.
                    returnValue.displayTextRaw = "Between |*{data1}*| and |*{data2}*|";
                    // ?? only catches null, so an empty data1 is kept as empty text rather than
                    // falling back to "7 PM".
                    returnValue.textFields.Add(
                        new RuleConditionTextFields
                        {
                            replaceKey = "{data1}",
                            replaceValue = condition.data1??"7 PM",
                            editHint = "Time",
                            editType = RuleConditionTextEditType.FreeFormTimeSelectionWithSunsetSunrise
                        });

                    returnValue.textFields.Add(
                        new RuleConditionTextFields
                        {
                            replaceKey = "{data2}",
                            replaceValue = condition.data2??"5 AM",
                            editHint = "Time",
                            editType = RuleConditionTextEditType.FreeFormTimeSelectionWithSunsetSunrise
                        });
                    break;
                case RuleConditionTypes.TimeOfDay:
                    returnValue.displayTextRaw = "|*{data1}*| |*{data2}*|";
                    returnValue.textFields.Add(
                        new RuleConditionTextFields
                        {
                            replaceKey = "{data1}",
                            replaceValue = condition.data1??"Before",
                            editHint = "Before or After",
                            editType = RuleConditionTextEditType.SelectList,
                            editSelectionValues = new List<String>() { "Before", "After" }
                        });

                    returnValue.textFields.Add(
                        new RuleConditionTextFields
                        {
                            replaceKey = "{data2}",
                            replaceValue = condition.data2??"10 PM",
                            editHint = "Time",
                            editType = RuleConditionTextEditType.FreeFormTimeSelectionWithSunsetSunrise
                        });
                    break;
                case RuleConditionTypes.TimeAtState:
                    // data1 to data5 map in order to the five fields below; data4 is the count and
                    // data5 its unit.
                    returnValue.displayTextRaw = "After |*{data1}*| has been |*{data2}*| |*{data3}*| for |*{data4}*| |*{data5}*|";
                    returnValue.textFields.Add(
                        new RuleConditionTextFields
                        {
                            replaceKey = "{data1}",
                            replaceValue = condition.data1??"a device",
                            editHint = "Select a device",
                            editType = RuleConditionTextEditType.DeviceSelection
                        });
                    returnValue.textFields.Add(
                        new RuleConditionTextFields
                        {
                            replaceKey = "{data2}",
                            replaceValue = condition.data2??"at",
                            editHint = "Time operator",
                            editType = RuleConditionTextEditType.SelectList,
                            editSelectionValues = new List<string>() { "=", ">", ">=", "<", "<=", "!=" }
                        });
                    returnValue.textFields.Add(
                        new RuleConditionTextFields
                        {
                            replaceKey = "{data3}",
                            replaceValue = condition.data3??"100 (on)",
                            editHint = "Enter level. Use 0 for off, 100 for on or tripped.", 
                            editType = RuleConditionTextEditType.PositiveIntegerSelection
                        });
                    returnValue.textFields.Add(
                        new RuleConditionTextFields
                        {
                            replaceKey = "{data4}",
                            replaceValue = condition.data4??"10",
                            editHint = "Enter number",
                            editType = RuleConditionTextEditType.PositiveIntegerSelection
                        });
                    returnValue.textFields.Add(
                        new RuleConditionTextFields
                        {
                            replaceKey = "{data5}",
                            replaceValue = condition.data5??"minutes",
                            editHint = "Select time type",
                            editType = RuleConditionTextEditType.SelectList,
                            editSelectionValues = new List<string>() { "milliseconds", "seconds", "minutes", "hours", "days" }
                        });
                    break;
                case RuleConditionTypes.StateOfDevice:
                    // With all data null, displayText gives "|*A device*| level is |*at*| |*100
                    // (on)*|".
                    returnValue.displayTextRaw = "|*{data1}*| level is |*{data2}*| |*{data3}*|";
                    returnValue.textFields.Add(
                        new RuleConditionTextFields
                        {
                            replaceKey = "{data1}",
                            replaceValue = condition.data1??"A device",
                            editHint = "device", 
                            editType = RuleConditionTextEditType.DeviceSelection
                        });
                    returnValue.textFields.Add(
                        new RuleConditionTextFields
                        {
                            replaceKey = "{data2}",
                            replaceValue = condition.data2??"at", 
                            editHint = "", 
                            editType = RuleConditionTextEditType.SelectList,
                            editSelectionValues = new List<string>() { "=", ">", ">=", "<", "<=", "!=" }});
                    returnValue.textFields.Add(new RuleConditionTextFields
                        {
                            replaceKey = "{data3}", 
                            replaceValue = condition.data3??"100 (on)",
                            editHint = "Enter level. Use 0 for off, 100 for on or tripped.",
                            editType = RuleConditionTextEditType.PositiveIntegerSelection
                        });
                    break;
            }
            return returnValue;
        }





        public String displayTextRaw { get; set; }
        public List<RuleConditionTextFields> textFields { get; set; }

        /// <summary>
        /// Replaces each field's key in list order and keeps the |* *| markers. BetweenTimeOfDay
        /// defaults give "Between |*7 PM*| and |*5 AM*|".
        /// </summary>
        public String displayText
        { get { 
            var returnValue = displayTextRaw;
            foreach (var item in textFields)
            {
                returnValue = returnValue.Replace(item.replaceKey, item.replaceValue);
            }
            return returnValue;
        } }

        /// <summary>
        /// Asterisks are stripped from the lookup key, so "*{data1}*" matches "{data1}". Returns
        /// null when no field matches.
        /// </summary>
        public String getReplacementText(String replaceKey)
        {
            foreach (var item in textFields)
            {
                if (item.replaceKey == replaceKey.Replace("*", ""))
                {
                    return item.replaceValue;
                }
            }
            return null;
        }

        /// <summary>
        /// A miss returns a new field with an empty replaceValue, not null. That field is not added
        /// to textFields, so edits to it are not kept.
        /// </summary>
        public RuleConditionTextFields getFieldForKey(string replaceKey)
        {
            foreach (var item in textFields)
            {
                if (item.replaceKey == replaceKey.Replace("*", ""))
                {
                    return item;
                }
            }
            return (new RuleConditionTextFields { replaceValue = ""});
        }
    }
}
