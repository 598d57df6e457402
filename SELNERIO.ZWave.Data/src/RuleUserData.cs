/*
 * Keeps the values a user enters for each rule's trigger data templates. getRulesData pairs every
 * template of an event type with the rule's stored value, if there is one, and saveRuleData adds
 * or updates a single stored value and returns its id. fixNodeIdLists rewrites stored
 * comma-separated node numbers as device ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.Common;

namespace SELNERIO.ZWave.Data
{
    public partial class RuleUserData
    {
        public static List<RuleUserDataDTO> getRulesData(Guid ruleId, int triggerEventTypeId)
        {
            using (zwaveEntities context = Context.getContext())
            {
                // The context is passed to toList so that the per-template lookups run before it
                // is disposed.
                return toList((from r in context.EventDataTemplates where r.ruleTriggerTypeEventId == triggerEventTypeId select r), ruleId, context);
            }
        }

        /// <summary>
        /// When no row has ruleDataId, a new row is created with a new id and the given template,
        /// trigger and rule ids. An existing row keeps those ids and only its value changes. Either
        /// way the row's id is returned, so the caller can pass it back on the next save.
        /// </summary>
        public static Guid saveRuleData(Guid? ruleDataId, int triggerTypeDataTemplateId, Guid triggerId, Guid ruleId, string ruleValue)
        {
            using (zwaveEntities context = Context.getContext())
            {
                RuleTriggerUserData ruleData = (from rd in context.
                                                    RuleTriggerUserData
                                                where rd.ruleTriggerDataId == ruleDataId
                                                select rd).FirstOrDefault<RuleTriggerUserData>();

                if (ruleData == null)
                {
                    ruleData = new RuleTriggerUserData();
                    ruleData.ruleTriggerDataId = Guid.NewGuid();
                    ruleData.triggerTypeDataTemplateId = triggerTypeDataTemplateId;
                    ruleData.triggerId = triggerId;
                    ruleData.ruleId = ruleId;
                    context.RuleTriggerUserData.AddObject(ruleData);
                }

                ruleData.triggerData = ruleValue;
                context.SaveChanges();

                return ruleData.ruleTriggerDataId;

            }

        }

        public static void fixNodeIdLists()
        {
            using (zwaveEntities context = Context.getContext())
            {
                // Only rows whose template id is 7 are rewritten.
                var nodeListRows = (from d in context.RuleTriggerUserData where d.triggerTypeDataTemplateId == 7 select d);

                foreach (var row in nodeListRows)
                {
                    // A row is changed only after all of its nodes have been resolved. If a number
                    // fails to parse or no device has that node id, the exception is swallowed and
                    // the row keeps its old text, while the other rows are still converted.
                    try { 
                    List<Guid> newValue = new List<Guid>();
                    // For example "3,5" is parsed to nodes 3 and 5, and each is replaced by the id
                    // of the first device with that nodeId, then joined again with commas.
                    foreach (int intNode in row.triggerData.Split(",".ToCharArray()).Select(node => int.Parse(node)).ToList())
                    {
                        ZWaveDevice device = (from zw in context.ZWaveDevices where zw.nodeId == intNode select zw).FirstOrDefault();
                        newValue.Add(device.deviceId);
                    }
                    row.triggerData = string.Join(",", newValue);
                    }
                    catch
                    {
                    }
                    
                }

                // A single SaveChanges stores every row that was converted.
                context.SaveChanges();
                

            }
        }

        /// <summary>
        /// One entry per data template of the event type, with the rule's stored value when it has
        /// one (dataId stays null otherwise).
        /// </summary>
        private static List<RuleUserDataDTO> toList(IQueryable<EventDataTemplate> data, Guid ruleId, zwaveEntities context)
        {
            List<RuleUserDataDTO> list = new List<RuleUserDataDTO>();
            // The templates are loaded into memory first, and then each one needs two more
            // queries: one for its name and one for the rule's value.
            foreach (EventDataTemplate template in data.ToList())
            {
                int templateId = template.triggerTypeDataTemplateId;
                RuleTriggerDataTemplate dataTemplate = context.RuleTriggerDataTemplates.Where(t => t.triggerTypeDataTemplateId == templateId).FirstOrDefault();
                // If the rule has more than one value for the same template, the first match is
                // used.
                RuleTriggerUserData userData = context.RuleTriggerUserData.Where(u => u.ruleId == ruleId && u.triggerTypeDataTemplateId == templateId).FirstOrDefault();
                list.Add(new RuleUserDataDTO()
                {
                    dataId = userData == null ? (Guid?)null : userData.ruleTriggerDataId,
                    triggerTypeDataTemplateId = templateId,
                    dataName = dataTemplate == null ? null : dataTemplate.dataName,
                    dataValue = userData == null ? null : userData.triggerData
                });
            }
            return list;
        }
    }
}
