using System;
using System.Collections.Generic;

namespace SELNERIO.Common
{
    /// <summary>
    /// One editable field of a condition sentence: replaceKey such as "{data1}" stands for
    /// replaceValue in the text.
    /// </summary>
    public class RuleConditionTextFields
    {
        public String replaceKey { get; set; }
        public String replaceValue { get; set; }
        public String editHint { get; set; }
        public RuleConditionTextEditType editType { get; set; }
        public List<String> editSelectionValues { get; set; }
    }
}
