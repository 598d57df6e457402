using System;

namespace SELNERIO.Common
{
    public class RuleTriggerDTO
    {
        public Guid ruleId { get; set; }
        public Guid triggerId { get; set; }
        public Int32 triggerTypeEventId { get; set; }
        public RuleTriggerTypeEventType ruleTriggerTypeEventType
        { get
            {
                // A plain cast, so an id with no matching enum member still returns a value
                // instead of throwing.
                return (RuleTriggerTypeEventType)triggerTypeEventId;
            }
        }
    }
    
    public class RuleTriggerUserDataDTO
    {
        public String triggerData { get; set; }
        public Guid triggerId { get; set; }
        public Int32 triggerTypeDataTemplateId { get; set; }
        public RuleTriggerDataTemplateType ruleTriggerDataTemplateType
        { get
            {
                // Same unchecked cast, applied to the stored template id; there is no setter.
                return (RuleTriggerDataTemplateType)triggerTypeDataTemplateId;
            }
        }
    }
}
