using System;

namespace SELNERIO.Common
{
    public class RuleTriggerTypeEventsDTO
    {
        /// <summary>
        /// A plain id and name pair; 0 is the unset id.
        /// </summary>
        public Int32 ruleTriggerTypeEventId { get; set; }
        public String eventName { get; set; }
    }
}
