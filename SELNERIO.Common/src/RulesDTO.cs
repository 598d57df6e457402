using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SELNERIO.Common
{
    /// <summary>
    /// A rule with its trigger, user data and conditions. Edits to the fields a user changes raise
    /// PropertyChanged, which the GUI uses to save the rule.
    /// </summary>
    public class RulesDTO : INotifyPropertyChanged
    {
        private string _ruleName;
        private string _description;
        private bool _active;
        private bool _enableLogging;
        private string _scriptName;
        private int _ruleTriggerId;

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid ruleId { get; set; }

        public string ruleName
        {
            get { return _ruleName; }
            set { if (_ruleName != value) { _ruleName = value; onPropertyChanged("ruleName"); } }
        }

        public string description
        {
            get { return _description; }
            set { if (_description != value) { _description = value; onPropertyChanged("description"); } }
        }

        public bool active
        {
            get { return _active; }
            set { if (_active != value) { _active = value; onPropertyChanged("active"); } }
        }

        public bool enableLogging
        {
            get { return _enableLogging; }
            set { if (_enableLogging != value) { _enableLogging = value; onPropertyChanged("enableLogging"); } }
        }

        public string scriptName
        {
            get { return _scriptName; }
            set { if (_scriptName != value) { _scriptName = value; onPropertyChanged("scriptName"); } }
        }

        /// <summary>
        /// The trigger's event type id (RuleTriggerTypeEventType), not the trigger's own id.
        /// </summary>
        public int ruleTriggerId
        {
            get { return _ruleTriggerId; }
            set { if (_ruleTriggerId != value) { _ruleTriggerId = value; onPropertyChanged("ruleTriggerId"); } }
        }

        /// <summary>
        /// Set only on rules built from a scene trigger.
        /// </summary>
        public Guid? sceneId { get; set; }
        public IEnumerable<RuleTriggerDTO> triggers { get; set; }
        public IEnumerable<RuleTriggerUserDataDTO> userData { get; set; }

        /// <summary>
        /// Null means the conditions are read from the database when the rule runs.
        /// </summary>
        public List<RuleConditionDto> conditions { get; set; }

        private void onPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
    }
}
