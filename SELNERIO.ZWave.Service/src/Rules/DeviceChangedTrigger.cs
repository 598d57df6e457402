/*
 * Runs a rule's script when one of the watched devices changes level in a way the rule's settings
 * select. The constructor parses the trigger settings with DataParser. Only if they are valid and
 * name at least one device does it subscribe to the device manager's level-change event. Each
 * event is filtered by device id and by four level tests, then logged and checked against the
 * rule's conditions. It then either runs the script or records why it was aborted. Dispose and
 * unloadRule both detach the handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.ZWave.Data;

namespace SELNERIO.ZWave.Service.Rules
{
    public class DeviceChangedTrigger : BasicRule, IDisposable
    {
        private List<Guid> nodeIds { get; set; } 
        /// <summary>
        /// Hides the base class's rule property, and the constructor sets both to the same object.
        /// </summary>
        private RulesDTO rule { get; set; }
        private List<int> daysOfWeek { get; set; }
        private bool isValid;

        DataParser parsedData;

        DeviceManager dm;

        /// <summary>
        /// Builds settings for a trigger on state changes: the comma-separated node ids, plus the
        /// three flags as "True" or "False" text that DataParser reads back with Boolean.TryParse.
        /// </summary>
        public static List<RuleTriggerUserDataDTO> createData(string nodeIdList, bool offToOn, bool onToOff, bool anyLevelChange)
        {
            return new List<RuleTriggerUserDataDTO>()
            {
                new RuleTriggerUserDataDTO()
                {
                    triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.NodeIdList,
                    triggerData=nodeIdList,
                },
                new RuleTriggerUserDataDTO()
                {
                    triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.OffToOn,
                    triggerData=offToOn.ToString(),
                },
                new RuleTriggerUserDataDTO()
                {
                    triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.OnToOff,
                    triggerData=onToOff.ToString(),
                },
                new RuleTriggerUserDataDTO()
                {
                    triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.AnyLevelChange,
                    triggerData=anyLevelChange.ToString(),
                }
            };
        }

        /// <summary>
        /// Builds settings for a trigger on one exact level. The integer is written as text and
        /// parsed back as a double target value.
        /// </summary>
        public static List<RuleTriggerUserDataDTO> createData(string nodeIdList, int targetLevel)
        {
            return new List<RuleTriggerUserDataDTO>()
            {
                new RuleTriggerUserDataDTO()
                {
                    triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.NodeIdList,
                    triggerData=nodeIdList,
                },
                new RuleTriggerUserDataDTO()
                {
                    triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.TargetLevelValueForChange,
                    triggerData=targetLevel.ToString(),
                }
            };
        }

        public DeviceChangedTrigger(List<RuleTriggerUserDataDTO> data, RulesDTO rule)
            : base(rule)
        {
            nodeIds = new List<Guid>();
            this.rule = rule;

            isValid = true;

            DataParser parser = DataParser.parseData(data, rule);

            this.parsedData = parser;

            isValid = parser.isValid;
            daysOfWeek = parser.daysOfWeek;
            nodeIds = parser.nodeIdList;

            // A missing or empty node id list makes the rule invalid, and this is logged even when
            // the rule's logging is off. An invalid rule never subscribes, so it never fires.
            if (parser.nodeIdList == null || parser.nodeIdList.Count == 0)
            {
                isValid = false;
                Data.Rules.writeLog(string.Format("Missing required value for NodeIds."), rule, BusinessObjects.DBSettings.logSceneData);
            }

            if (isValid)
            {
                initRule();
            }
        }

        private void initRule()
        {
            // The device manager is fetched once through getDeviceManager and kept for the
            // handler, Dispose and unloadRule.
            if (dm == null)
            {
                dm = DeviceManager.getDeviceManager();
            }

            dm.onDeviceLevelChange += dm_onDeviceLevelChange;            
        }

        public void Dispose()
        {
            // dm is set only when initRule ran, so a rule that failed validation has nothing to
            // detach.
            if (dm != null)
            {
                try
                {
                    dm.onDeviceLevelChange -= dm_onDeviceLevelChange;                    
                }
                catch { }
            }
        }

        void dm_onDeviceLevelChange(Guid deviceId, HA.DeviceController.Common.HaControllerInterface.ChangeStateType changeType, double oldLevel, double newLevel)
        {
            // Fires only for a watched device and only when at least one enabled test holds. With
            // offToOn set, a change from 0 to 99 fires but a change from 50 to 99 does not. With a
            // target of 255, only a newLevel of exactly 255 fires, because the test is exact
            // double equality.
            if (nodeIds.Contains(deviceId) && (parsedData.anyLevelChange ||
                (parsedData.targetLevelChange && parsedData.targetLevelValue == newLevel) ||
                (parsedData.offToOn && oldLevel == 0 && newLevel > 0) ||
                (parsedData.onToOff && oldLevel > 0 && newLevel == 0)))
            {
                // The log entry is created before the condition check so that both branches below
                // can update it.
                createTriggerLogEntry(DateTime.Now);

                if (rule.enableLogging)
                {
                    var device = DeviceManager.getDeviceManager().getDevice(deviceId);
                    if (device != null)
                    {
                        // The format uses only placeholders 2 and 3, so the device name and new
                        // level appear. The script name and time passed as arguments 0 and 1 are
                        // not shown.
                        Data.Rules.writeLog(string.Format("Device {2} changed to {3}. Running script {0}.", rule.scriptName, DateTime.Now, device.name, newLevel), rule, BusinessObjects.DBSettings.logSceneData);
                    }
                }

                

                string conditionText = "";
                if (passesConditions(out conditionText))
                {
                    var node = dm.getDevice(deviceId);
                    var triggerData = new HA.DeviceController.Common.TriggerMetaData() { triggeringDevice=node };
                    // The triggering device is passed to the script as metadata, so the script can
                    // tell which watched device fired it.
                    ScriptEngine.runScript(rule.scriptName, rule, rule.enableLogging, triggerData);

                    // The success entry is updated only when the device lookup found the device;
                    // otherwise the entry keeps its initial state.
                    if (node != null)
                    {
                        updateTriggerLog(true, DateTime.Now, string.Format("Device {2} changed to {3}.", rule.scriptName, DateTime.Now, node.name, newLevel));
                    }
                }
                else
                {
                    // A failed check is logged and written to the trigger log only when the rule's
                    // logging is on.
                    if (rule.enableLogging)
                    {
                        Data.Rules.writeLog(string.Format("Script aborted because conditions were not met. {2}", rule.scriptName, DateTime.Now, conditionText), rule, BusinessObjects.DBSettings.logSceneData);
                        updateTriggerLog(false, DateTime.Now, string.Format("Aborted because conditions were not met. {2}", rule.scriptName, DateTime.Now, conditionText));
                    }
                }
                
            }
        }

        void ZDevice_onDeviceLevelChanged(Guid deviceId, byte newLevel, byte oldLevel)
        {
            if (nodeIds.Contains(deviceId))
            {
                var node = dm.getDevice(deviceId);

                var triggerData = new HA.DeviceController.Common.TriggerMetaData() { triggeringDevice = node };

                if (parsedData.anyLevelChange ||
                (parsedData.targetLevelChange && parsedData.targetLevelValue == newLevel) ||
                (parsedData.offToOn && oldLevel == 0 && newLevel > 0) ||
                (parsedData.onToOff && oldLevel > 0 && newLevel == 0))
                {
                    ScriptEngine.runScript(rule.scriptName, rule, rule.enableLogging, triggerData);
                }
            }
        }

        public override void unloadRule()
        {
            try
            {
                // If dm was never set, the null dereference here is swallowed by the empty catch,
                // so unloading an invalid rule does nothing.
                dm.onDeviceLevelChange -= dm_onDeviceLevelChange;
            }
            catch { }
        }

    }
}
