/*
 * Reads every stored trigger event type and returns each one as a DTO with its name and id.
 */
using System.Collections.Generic;
using System.Linq;
using SELNERIO.Common;

namespace SELNERIO.ZWave.Data
{
    public class RuleTriggerTypeEvent
    {
        public static List<RuleTriggerTypeEventsDTO> getTriggers()
        {
            using (zwaveEntities context = Context.getContext())
            {
                // The query is passed on while the context is still open, and toList runs it
                // before the context is disposed.
                return toList(from t in context.RuleTriggerTypeEvents select t);
            }
        }

        private static List<RuleTriggerTypeEventsDTO> toList(IEnumerable<RuleTriggerTypeEvents> data)
        {
            // The ToList here runs the query against the data it is given.
            return (from t in data select new RuleTriggerTypeEventsDTO()
                            {
                                eventName = t.eventName,
                                ruleTriggerTypeEventId = t.ruleTriggerTypeEventId
                            }).ToList<RuleTriggerTypeEventsDTO>(); 

        }
    }
}
