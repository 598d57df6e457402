/*
 * Base for rule triggers: it holds the rule's data, records one trigger-log entry per firing when
 * the rule belongs to a scene, and checks the rule's conditions before a subclass runs its script.
 * A subclass calls createTriggerLogEntry first, then passesConditions, then updateTriggerLog with
 * the outcome, because the update reuses the id stored by the create.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using SELNERIO.ZWave.Service.Rules.Conditions;
using SELNERIO.ZWave.BusinessObjects;
using System.Data.SqlClient;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.Common;
using SELNERIO.ZWave.Data;

namespace SELNERIO.ZWave.Service.Rules
{
	public abstract class BasicRule
	{
        protected RulesDTO rule { get; set; }
        /// <summary>
        /// Set by createTriggerLogEntry and read by updateTriggerLog. While the rule has no scene
        /// it keeps its default value, and both methods skip the database.
        /// </summary>
        protected Guid triggerLogEntryId;

        protected BasicRule(RulesDTO rule)
        {
            this.rule = rule;
        }

        protected void createTriggerLogEntry(DateTime scheduledTime)
        {
            if (rule.sceneId.HasValue)
            {
                triggerLogEntryId = DbSceneTriggerLog.createInitialLogEntry(rule.sceneId.Value, scheduledTime, "Scheduled Trigger Time");
            }
        }

        protected void updateTriggerLog(bool success, DateTime triggerDate, string status)
        {
            if(rule.sceneId.HasValue)
                DbSceneTriggerLog.updateLogEntry(triggerLogEntryId, success, triggerDate, status);
        }

		/// <summary>
		/// Returns true when every recognised condition passes, including when the list is empty,
		/// and then leaves failedCondition as an empty string. The first condition that fails or
		/// throws ends the loop and fills failedCondition.
		/// </summary>
		protected bool passesConditions(out string failedCondition)
		{
            
		    bool pass = true;
		    failedCondition = "";
               
            List<RuleConditionDto> conditions = new List<RuleConditionDto>();



            // Conditions already attached to the rule are used as given, and only a null list
            // triggers a load by ruleId. An empty attached list therefore means no conditions.
            if (rule.conditions == null)
            {
                conditions = Data.Rules.getRuleConditions(rule.ruleId);
            }
            else
            {
                conditions = rule.conditions;
            }

			foreach (RuleConditionDto cond in conditions)
			{
				Condition check = null;
                
                    try
                    {
                        // A condition type with no case here leaves check null and is skipped, so
                        // it counts as passed.
                        switch (cond.conditionType)
                        {
                            case RuleConditionTypes.StateOfDevice:
                                check = new StateOfDevice(cond);
                                break;

                            case RuleConditionTypes.TimeAtState:
                                check = new TimeAtState(cond);
                                break;

                            case RuleConditionTypes.TimeOfDay:
                                check = new TimeOfDay(cond);
                                break;

                            case RuleConditionTypes.BetweenTimes:
                                check = new BetweenTimes(cond);
                                break;

                            case RuleConditionTypes.DayOfWeek:
                                check = new Conditions.DayOfWeek(cond);
                                break;

                        }

                        if (check !=null && !check.conditionEvaluation())
                        {
                            failedCondition = string.Format("Condition type {0} did not pass. Extra Info: {1}", cond.conditionType, cond.conditionText.displayText);
                            pass = false;
                            break;
                        }
                    }
                    catch
                    {
                        // Any exception from building or evaluating the condition counts as a
                        // failure of that condition. This includes an exception from formatting
                        // the message above, for example a null conditionText.
                        failedCondition = string.Format("Condition type {0} did not pass. Exception occured.", cond.conditionType);
                        pass = false;
                        break;
                    }
				
			}

            return pass;
		}

        public abstract void unloadRule();
		
	}
}
