/*
 * Builds the running set of trigger rules from scenes and from stored rules. reloadRules unloads
 * the current rules, installs an empty list under syncRules, and starts processRules on a
 * background task. processRules holds the same lock while it converts each enabled scene's
 * conditions into RuleConditionDto entries. It also turns each enabled scene trigger into a
 * SunShineTrigger, SpecificDateTrigger or DeviceChangedTrigger that runs "activateScene.cs", then
 * adds one rule per trigger of every database rule. Any exception during the build is logged, and
 * the whole reload is retried after five seconds.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using System.Collections.Generic;
using SELNERIO.ZWave.Data;

namespace SELNERIO.ZWave.Service.Rules
{
    public class RulesEngine
    {
        /// <summary>
        /// Shared list of active rules, guarded by syncRules. reloadRules replaces it and
        /// processRules fills it.
        /// </summary>
        public List<BasicRule> loadedRules;
        public object syncRules = new object();
        public RulesEngine()
        {
            // The load runs on a background task, so the constructor returns before any rules
            // exist.
            reloadRules();
        }
        /// <summary>
        /// The lock is held for the whole build. Any rules already in the list are unloaded and
        /// cleared first, so a run never stacks on top of earlier rules.
        /// </summary>
        private void processRules()
		{
			lock (this.syncRules)
			{
				foreach (BasicRule rule in this.loadedRules)
				{
					rule.unloadRule();
				}
				this.loadedRules.Clear();
				List<RulesDTO> rules = Data.Rules.getRules(false);
				// Disabled scenes and disabled triggers produce no rules. Each remaining trigger
				// yields at most one rule.
				foreach (SceneDTO scene in Data.Scene.getScenes())
				{
					if (scene.enabled)
					{
						foreach (SceneTrigger trigger in (from t in scene.sceneTriggers
														  where !t.isDisabled
														  select t))
						{
							// The condition list is rebuilt for each trigger, so every rule of a
							// scene gets its own list with the same contents.
							List<RuleConditionDto> conditions = new List<RuleConditionDto>();
							foreach (SceneCondition sceneCondition in scene.sceneConditions)
							{
								if (sceneCondition != null)
								{
									RuleConditionDto dto = new RuleConditionDto();
									// The DTO is added before it is filled. A condition type with
									// no case below stays in the list with empty fields.
									conditions.Add(dto);
									switch (sceneCondition.conditionType)
									{
										// Before and After conditions both use the between type,
										// with the keyword in data1 and the time in data2. A time
										// type outside the three handled leaves data2 null.
										case SceneConditionType.TimeAfter:
											{
												SceneConditionTime afterCondition = sceneCondition as SceneConditionTime;
												dto.conditionType = RuleConditionTypes.conditionTimeBetween;
												dto.data1 = "After";
												if (afterCondition.timeType == SceneConditionTimeType.Time)
												{
													// ToShortTimeString uses the current culture, for
													// example "7:30 PM". It is read back by
													// DateTime.TryParse in Condition.getTimeValue under
													// that same culture.
													dto.data2 = afterCondition.conditionTime.ToShortTimeString();
												}
												else if (afterCondition.timeType == SceneConditionTimeType.Sunrise)
												{
													dto.data2 = "sunrise";
												}
												else if (afterCondition.timeType == SceneConditionTimeType.Sunset)
												{
													dto.data2 = "sunset";
												}
												break;
											}
										case SceneConditionType.TimeBefore:
											{
												SceneConditionTime beforeCondition = sceneCondition as SceneConditionTime;
												dto.conditionType = RuleConditionTypes.conditionTimeBetween;
												dto.data1 = "Before";
												if (beforeCondition.timeType == SceneConditionTimeType.Time)
												{
													dto.data2 = beforeCondition.conditionTime.ToShortTimeString();
												}
												else if (beforeCondition.timeType == SceneConditionTimeType.Sunrise)
												{
													dto.data2 = "sunrise";
												}
												else if (beforeCondition.timeType == SceneConditionTimeType.Sunset)
												{
													dto.data2 = "sunset";
												}
												break;
											}
										case SceneConditionType.TimeBetween:
											{
												SceneConditionTime betweenCondition = sceneCondition as SceneConditionTime;
												// Start goes to data1 and end to data2, so the
												// window's order is kept for the condition that
												// reads them.
												dto.conditionType = RuleConditionTypes.conditionTimeBetweenStrict;
												if (betweenCondition.timeType == SceneConditionTimeType.Time)
												{
													dto.data1 = betweenCondition.conditionTime.ToShortTimeString();
												}
												else if (betweenCondition.timeType == SceneConditionTimeType.Sunrise)
												{
													dto.data1 = "sunrise";
												}
												else if (betweenCondition.timeType == SceneConditionTimeType.Sunset)
												{
													dto.data1 = "sunset";
												}
												if (betweenCondition.endTimeType == SceneConditionTimeType.Time)
												{
													dto.data2 = betweenCondition.endTime.ToShortTimeString();
												}
												else if (betweenCondition.endTimeType == SceneConditionTimeType.Sunrise)
												{
													dto.data2 = "sunrise";
												}
												else if (betweenCondition.endTimeType == SceneConditionTimeType.Sunset)
												{
													dto.data2 = "sunset";
												}
												break;
											}
										case SceneConditionType.DeviceState:
											{
												dto.conditionType = RuleConditionTypes.conditionDeviceLevel;
												SceneConditionDevice stateCondition = sceneCondition as SceneConditionDevice;
												if (stateCondition != null)
												{
													dto.data1 = stateCondition.deviceId.ToString();
													dto.data2 = stateCondition.op;
													dto.data3 = stateCondition.deviceTargetLevel.ToString();
												}
												else
												{
													// A DeviceState entry that isn't a
													// SceneConditionDevice is taken out again, so it
													// adds no condition.
													conditions.Remove(dto);
												}
												break;
											}
										case SceneConditionType.DeviceLevel:
											{
												dto.conditionType = RuleConditionTypes.conditionDeviceLevelTimeout;
												SceneConditionDevice levelCondition = sceneCondition as SceneConditionDevice;
												dto.data1 = levelCondition.deviceId.ToString();
												dto.data2 = levelCondition.op;
												dto.data3 = levelCondition.deviceTargetLevel.ToString();
												// Unlike DeviceState, this carries the time spent at
												// the level and its units in data4 and data5.
												dto.data4 = levelCondition.timeAtState.ToString();
												dto.data5 = levelCondition.timeUnits;
												break;
											}
										case SceneConditionType.DaysofWeek:
											{
												dto.conditionType = RuleConditionTypes.conditionDayOfWeek;
												SceneConditionDayOfWeek dayOfWeekCondition = sceneCondition as SceneConditionDayOfWeek;
												// The DayOfWeek condition reads this text back with
												// Enum.TryParse into Days.
												dto.data1 = dayOfWeekCondition.daysOfWeek.ToString();
												break;
											}
									}
								}
							}
							// A trigger type with no case throws. That ends processRules, and
							// reloadRules then logs it and starts over after five seconds.
							switch (trigger.triggerType)
							{
								case SceneTriggerType.TimeTrigger:
									{
										SceneTimeTrigger sceneTimeTrigger = trigger as SceneTimeTrigger;
										if (sceneTimeTrigger != null)
										{
											// Any exception while building a time trigger is
											// swallowed here. That trigger gets no rule, and
											// loading continues with the next one.
											try
											{
												RulesDTO rulesDTO = new RulesDTO();
												rulesDTO.enableLogging = true;
												rulesDTO.scriptName = "activateScene.cs";
												rulesDTO.conditions = conditions;
												rulesDTO.ruleName = scene.sceneName;
												rulesDTO.sceneId = scene.sceneId;
												// Template 8 carries the scene name. The list holds
												// it twice: one entry from the initializer and one
												// from sceneNameData.
												List<RuleTriggerUserDataDTO> userData = new List<RuleTriggerUserDataDTO>();
												RuleTriggerUserDataDTO sceneNameData = new RuleTriggerUserDataDTO();
												rulesDTO.userData = userData;
												userData.Add(new RuleTriggerUserDataDTO
												{
													triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.SceneName,
													triggerData = scene.sceneName
												});
												sceneNameData.triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.SceneName;
												sceneNameData.triggerData = scene.sceneName;
												userData.Add(sceneNameData);
												switch (sceneTimeTrigger.triggerTimeType)
												{
													case SceneTriggerTimeType.SunRise:
														// The offset always goes in as a fixed shift. With
														// randomOffset it is also the random maximum.
														// Example: offset 15 with random gives 15 plus 0 to
														// 14, so 15 to 29 minutes after sunrise.
														userData.AddRange(SunShineTrigger.createData(sceneTimeTrigger.offsetMinutes, 0, sceneTimeTrigger.randomOffset ? sceneTimeTrigger.offsetMinutes : 0, new List<int>()));
														this.loadedRules.Add(new SunShineTrigger(userData, SunShineTriggerTime.Sunrise, rulesDTO));
														break;
													case SceneTriggerTimeType.SunSet:
														userData.AddRange(SunShineTrigger.createData(sceneTimeTrigger.offsetMinutes, 0, sceneTimeTrigger.randomOffset ? sceneTimeTrigger.offsetMinutes : 0, new List<int>()));
														this.loadedRules.Add(new SunShineTrigger(userData, SunShineTriggerTime.Sunset, rulesDTO));
														break;
													case SceneTriggerTimeType.SpecifiedTime:
														{
															// A fixed offset is folded into the trigger time
															// itself, so 07:00 with offset 10 becomes 07:10.
															// This changes the scene trigger object. With
															// randomOffset, the offset instead becomes the
															// random maximum below.
															if (!sceneTimeTrigger.randomOffset && sceneTimeTrigger.offsetMinutes != 0 && sceneTimeTrigger.triggerTime.HasValue)
															{
																sceneTimeTrigger.triggerTime = sceneTimeTrigger.triggerTime.Value.AddMinutes(sceneTimeTrigger.offsetMinutes);
															}
															if (sceneTimeTrigger.repeatIntervalType == SceneTriggerRepeatInterval.JustInTime)
															{
																// One-shot trigger: no interval type and an interval
																// count of 0.
																userData.AddRange(SpecificDateTrigger.createData(sceneTimeTrigger.triggerTime.Value, default(IntervalTypes?), 0, new List<int>(), 0, sceneTimeTrigger.randomOffset ? sceneTimeTrigger.offsetMinutes : 0));
																this.loadedRules.Add(new SpecificDateTrigger(userData, rulesDTO));
															}
															else
															{
																// Repeat types with no case below fall back to a
																// daily interval starting at triggerTime.
																IntervalTypes intervalType = IntervalTypes.Days;
																DateTime startTime = sceneTimeTrigger.triggerTime.Value;
																switch (sceneTimeTrigger.repeatIntervalType)
																{
																	case SceneTriggerRepeatInterval.Daily:
																		intervalType = IntervalTypes.Days;
																		break;
																	case SceneTriggerRepeatInterval.Hourly:
																		intervalType = IntervalTypes.Hours;
																		break;
																	case SceneTriggerRepeatInterval.Minutes:
																		intervalType = IntervalTypes.Minutes;
																		break;
																	case SceneTriggerRepeatInterval.Seconds:
																		intervalType = IntervalTypes.Seconds;
																		break;
																	case SceneTriggerRepeatInterval.Monthly:
																		// Monthly starts on repeatStartDate at the trigger's
																		// time of day. For example, a start date at midnight
																		// plus a trigger time of 18:30 gives 18:30 on that
																		// date.
																		startTime = sceneTimeTrigger.repeatStartDate.Add(sceneTimeTrigger.triggerTime.Value.TimeOfDay);
																		intervalType = IntervalTypes.Months;
																		break;
																}
																// A null repeatIntervalNumber throws on .Value, and
																// the catch above drops this trigger.
																userData.AddRange(SpecificDateTrigger.createData(startTime, intervalType, sceneTimeTrigger.repeatIntervalNumber.Value, new List<int>(), 0, sceneTimeTrigger.randomOffset ? sceneTimeTrigger.offsetMinutes : 0));
																this.loadedRules.Add(new SpecificDateTrigger(userData, rulesDTO));
															}
															break;
														}
												}
											}
											catch (Exception)
											{
											}
										}
										break;
									}
								case SceneTriggerType.DeviceChangeTrigger:
									{
										SceneDeviceTrigger sceneDeviceTrigger = trigger as SceneDeviceTrigger;
										if (sceneDeviceTrigger != null)
										{
											bool onLevelChanged = false;
											bool onBatteryChanged = false;
											bool onAllChanged = false;
											// Only one of the three flags can be set. Any other
											// level trigger type takes the levelChangeTarget
											// overload instead.
											if (sceneDeviceTrigger.levelTriggerType == LevelTriggerType.LevelChanged)
											{
												onLevelChanged = true;
											}
											else if (sceneDeviceTrigger.levelTriggerType == LevelTriggerType.BatteryLevelChanged)
											{
												onBatteryChanged = true;
											}
											else if (sceneDeviceTrigger.levelTriggerType == LevelTriggerType.AllStateChanged)
											{
												onAllChanged = true;
											}
											List<RuleTriggerUserDataDTO> deviceUserData;
											if (sceneDeviceTrigger.levelTriggerType == LevelTriggerType.AllStateChanged || sceneDeviceTrigger.levelTriggerType == LevelTriggerType.BatteryLevelChanged || sceneDeviceTrigger.levelTriggerType == LevelTriggerType.LevelChanged)
											{
												deviceUserData = DeviceChangedTrigger.createData(sceneDeviceTrigger.deviceId.ToString(), onLevelChanged, onBatteryChanged, onAllChanged);
											}
											else
											{
												deviceUserData = DeviceChangedTrigger.createData(sceneDeviceTrigger.deviceId.ToString(), sceneDeviceTrigger.levelChangeTarget);
											}
											RulesDTO deviceRule = new RulesDTO();
											deviceRule.enableLogging = true;
											deviceRule.scriptName = "activateScene.cs";
											// Every rule built from this scene trigger shares the
											// condition list built for it above.
											deviceRule.conditions = conditions;
											deviceRule.ruleName = scene.sceneName;
											deviceRule.sceneId = scene.sceneId;
											RuleTriggerUserDataDTO sceneNameData = new RuleTriggerUserDataDTO();
											sceneNameData.triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.SceneName;
											sceneNameData.triggerData = scene.sceneName;
											// As in the time-trigger branch, the scene name entry
											// is added twice, here in the opposite order.
											deviceUserData.Add(sceneNameData);
											deviceUserData.Add(new RuleTriggerUserDataDTO
											{
												triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.SceneName,
												triggerData = scene.sceneName
											});
											deviceRule.userData = deviceUserData;
											this.loadedRules.Add(new DeviceChangedTrigger(deviceUserData, deviceRule));
										}
										break;
									}
								default:
									throw new Exception("Missed a scene trigger!");
							}
						}
					}
				}
				// Database rules load after scene rules, inside the same lock.
				Console.WriteLine("Loading db rules...");
				foreach (RulesDTO dbRule in rules)
				{
					Console.WriteLine("Rule {0}", dbRule.ruleName);
					using (IEnumerator<RuleTriggerDTO> triggerEnumerator = dbRule.triggers.GetEnumerator())
					{
						while (triggerEnumerator.MoveNext())
						{
							RuleTriggerDTO trigger = triggerEnumerator.Current;
							// Only the user data whose triggerId matches this trigger is passed,
							// so each rule sees only its own settings.
							List<RuleTriggerUserDataDTO> triggerData = (from ud in dbRule.userData
																		where ud.triggerId == trigger.triggerId
																		select ud).ToList<RuleTriggerUserDataDTO>();
							// Trigger types with no case are skipped silently, unlike unknown
							// scene triggers, which throw.
							switch (trigger.ruleTriggerTypeEventType)
							{
								case RuleTriggerTypeEventType.RandomDaysofWeek:
									this.loadedRules.Add(new RandomIntervalTrigger(triggerData, dbRule));
									break;
								case RuleTriggerTypeEventType.Sunrise:
									this.loadedRules.Add(new SunShineTrigger(triggerData, SunShineTriggerTime.Sunrise, dbRule));
									break;
								case RuleTriggerTypeEventType.Sunset:
									this.loadedRules.Add(new SunShineTrigger(triggerData, SunShineTriggerTime.Sunset, dbRule));
									break;
								case RuleTriggerTypeEventType.SpecificDatetime:
									this.loadedRules.Add(new SpecificDateTrigger(triggerData, dbRule));
									break;
								case RuleTriggerTypeEventType.ScheduledDaysofWeek:
									this.loadedRules.Add(new ScheduledIntervalTrigger(triggerData, dbRule));
									break;
								case RuleTriggerTypeEventType.DeviceChanged:
									this.loadedRules.Add(new DeviceChangedTrigger(triggerData, dbRule));
									break;
							}
						}
					}
				}
			}
		}
        /// <summary>
        /// Empties the rules list and reloads the rules from the database
        /// </summary>
        public void reloadRules()
        {
            // The old rules are unloaded and the list replaced under the lock before the
            // background build starts. The method returns without waiting for the build.
            lock (this.syncRules)
            {
                if (this.loadedRules != null)
                {
                    foreach (BasicRule rule in this.loadedRules)
                    {
                        rule.unloadRule();
                    }
                }
                this.loadedRules = new List<BasicRule>();
            }
            // A database EntityException and any other exception take the same path; only the log
            // text differs. Both lead to a restart.
            Task.Factory.StartNew(delegate
            {
                bool restartProc = false;
                try
                {
                    this.processRules();
                }
                catch (System.Data.EntityException e)
                {
                    Logger.writeLog("DB Error during processRules/reloadRules(). Restarting reloadRules().", e);
                    restartProc = true;
                }
                catch (Exception e)
                {
                    Logger.writeLog("Error during processRules/reloadRules(). Restarting reloadRules().", e);
                    restartProc = true;
                }
                if (restartProc)
                {
                    // This waits five seconds before the retry. The new reloadRules call unloads
                    // whatever the failed run had already added.
                    Thread.Sleep(5000);
                    Task.Factory.StartNew(() => { this.reloadRules(); });
                }
            });
        }
    }
}
