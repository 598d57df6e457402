/*
 * Polls Z-Wave nodes and builds device commands for them: associations, configuration parameters,
 * scene controller settings, barrier and door lock operations, and lock user codes. Each command
 * is built from a named template through xmlDataManager or ControllerManager.XmlDataManager. It is
 * addressed to the native device that getNativeDevice finds and handed to sendCommand with a queue
 * priority. The synchronous wrappers create an EventWaitHandle and attach it to a
 * CommandQueueItem, sometimes with the name of the report that should trigger it. They then send
 * and block with a timeout before reading what the node object holds. getNode keeps the
 * controller's devices list in step with the document model by creating a ZNode the first time a
 * node id is asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Pridevex.ZWave.Application;
using Pridevex.ZWave.Devices;
using Pridevex.PCController.Controllers;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.Common;
using Pridevex.Framework;
using Pridevex.ZWave;
using System.Threading;

namespace InControlZWaveController
{
    public partial class Controller
    {
        /// <summary>
        /// Maps a color component id to a display name. Ids 0 to 4 are the ones pollDevice queries,
        /// and any id without a case, negative ones included, gives "Unknown".
        /// </summary>
        private string getColorComponentName(int componentId)
        {
            switch (componentId)
            {
                case 0:
                    return "Warm White";
                case 1:
                    return "Cool White";
                case 2:
                    return "Red";                
                case 3:
                    return "Green";           
                case 4:
                    return "Blue";
                case 6:
                    return "Amber";
                case 7:
                    return "Cyan";
                case 8:
                    return "Purple";
                case 9:
                    return "Index";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Refreshes a node's state by queueing requests chosen from its device type and its
        /// supported command classes. It returns the node's level only when called with High
        /// priority and the handle is signalled within 10 seconds, and null otherwise. Only High
        /// priority creates the handle and queue item, so lower priorities queue the same requests
        /// untracked and return null without waiting.
        /// </summary>
        public byte? pollDevice(byte nodeId, QueuePriority queuePriority = QueuePriority.High)
        {
            // getNode returns null for an id that is in neither the devices list nor the document
            // model.
            Pridevex.ZWave.Devices.IDeviceInfo deviceInfo = getNode(nodeId).deviceInfo;

            EventWaitHandle eventWaitHandle = null;
            if (queuePriority == QueuePriority.High)
            {
                // ManualReset keeps the handle set once signalled, so the final WaitOne still sees
                // a signal that arrived before it started.
                eventWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
            }

            CommandQueueItem qItem = null;
            // The same queue item, and so the same handle, is passed to every tracked request
            // below; the final wait ends as soon as that one handle is signalled.
            if (queuePriority == QueuePriority.High)
            {
                qItem = new CommandQueueItem();
                qItem.eventWaitHandle = eventWaitHandle;
            }

            bool isGarage = false;
            // Generic 0x40 with specific 0x07 marks the entry control device as a garage, which is
            // polled through the barrier operator class instead of the door lock class.
            if (deviceInfo.Generic == 0x40 && deviceInfo.Specific == 0x07)
            {
                isGarage = true;
            }

            // Stays true unless a request below returns false; in the thermostat case it ends as
            // the result of the last setpoint get.
            bool requestSucceeded = true;
            switch (deviceInfo.Type)
            {
                case "Sensor Multilevel":
                    requestSucceeded = requestSensorMultiLevel(nodeId, qItem, queuePriority);
                    break;
                case "Entry Control":
                    if (!isGarage)
                    {
                        requestSucceeded = requestDoorLockStatus(nodeId, qItem, queuePriority);
                        // The battery request gets no queue item and does not affect
                        // requestSucceeded.
                        requestBatteryUpdate(nodeId, queuePriority);
                    }
                    else
                    {
                        requestSucceeded = requestBarrierState(nodeId, qItem, queuePriority);
                    }
                    break;
                case "Thermostat":
                    try
                    {
                        // Exceptions from the level read are swallowed so the remaining thermostat
                        // queries still run.
                        this.getDeviceLevel(deviceInfo, queuePriority);
                    }
                    catch (Exception) { }

                    ThermostatZNode tNode = getNode(deviceInfo.Id) as ThermostatZNode;
                    if (tNode != null)
                    {
                        // Set on every thermostat poll, before any thermostat command is queued.
                        tNode.deviceInfo.CommandQueueOverrided = true;

                        // only query setpoints that we support (db-persisted or we have already queried)
                        if (tNode.setpoints.Count == 0)
                        {
                            try
                            {
                                // Saved setpoint types are stored under the key "setpoints" as
                                // enum names joined by "|". For example "A||B" splits into two
                                // pieces because empty entries are dropped, and any piece that
                                // does not parse as ThermostatZNodeSetPointTypes is skipped. An
                                // exception, including one from the data accessor, keeps whatever
                                // was added before it.
                                string savedSetpoints = this.dataAccessor.getData(deviceInfo.Id, "setpoints");
                                if (savedSetpoints != null)
                                {
                                    string[] setpointTypes = savedSetpoints.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string setpointType in setpointTypes)
                                    {
                                        ThermostatZNodeSetPointTypes pResult;
                                        if (Enum.TryParse<ThermostatZNodeSetPointTypes>(setpointType, out pResult))
                                        {
                                            ThermostatZNodeSetPoint sp = new ThermostatZNodeSetPoint();
                                            sp.setpointType = pResult;
                                            tNode.addSetpoint(sp);
                                        }
                                    }
                                }
                            }
                            catch { }

                            // Asks the device which setpoints it supports when none were ever
                            // queried or nothing was restored. Setpoints restored here are read
                            // only on a later poll, because the per-setpoint gets run in the else
                            // branch.
                            if (!tNode.hasQueriedSetpoints || tNode.setpoints.Count == 0)
                            {
                                this.getThermostatSetpointSupported(nodeId, null, queuePriority);
                            }
                        }
                        else
                        {
                            // Each known setpoint type is read by its byte value. requestSucceeded
                            // is overwritten on each pass, so an earlier failure is lost if the
                            // last get succeeds.
                            Dictionary<ThermostatZNodeSetPointTypes, ThermostatZNodeSetPoint>.Enumerator spE = tNode.setpoints.GetEnumerator();
                            while (spE.MoveNext())
                            {
                                byte sp = (byte)spE.Current.Value.setpointType;
                                requestSucceeded = getThermostatSetpoint(nodeId, sp, qItem, queuePriority);
                            }
                        }
                    }

                    // These reads run whether or not the node is a ThermostatZNode; the fan mode
                    // and system mode gets take no queue item or priority.
                    this.requestSensorMultiLevel(nodeId, qItem, queuePriority);
                    this.getThermostatOpState(nodeId, qItem, queuePriority);
                    this.getThermostatFanState(nodeId, qItem, queuePriority);
                    this.getThermostatFanMode(nodeId);
                    this.getThermostatSysMode(nodeId);

                    try
                    {
                        // When tNode is null the dereference throws and the catch skips the
                        // battery request. Non-listening thermostats get a battery request at High
                        // priority regardless of queuePriority.
                        if (!tNode.deviceInfo.IsListening)
                        {
                            this.requestBatteryUpdate(nodeId, QueuePriority.High);
                        }
                    }
                    catch { }

                    break;
                case "Sensor Binary":
                    // A binary sensor is polled through the overload that takes a sensor type
                    // byte, once each for 0x01, 0x03 and 0x05, all sharing the queue item.
                    requestSensorMultiLevel(nodeId, 0x01, qItem, queuePriority);
                    requestSensorMultiLevel(nodeId, 0x03, qItem, queuePriority);
                    requestSensorMultiLevel(nodeId, 0x05, qItem, queuePriority);
                    break;
                case "Switch Remote":
                case "Switch Binary":
                case "Switch Multilevel":
                default:
                    // Any other type, including unlisted ones, reads the level, and the tracked
                    // wait is tied to a BASIC_REPORT reply.
                    if (qItem != null)
                    {
                        qItem.waitTriggerCommandName = "BASIC_REPORT";
                    }

                    requestSucceeded = requestLevelUpdate(nodeId, qItem, queuePriority);

                    break;
            }

            ZNode node = getNode(nodeId);
            // Only the node with manufacturer id 0x86 and product id 0x0B gets an extra
            // temperature read from configuration parameter 0x5A. That read blocks this thread
            // inside getConfigurationValue before the final wait starts.
            if (node.manufacturerId == 0x86 && node.productId == 0x0B)
            {
                // getConfigurationValue blocks for up to 10 seconds on parameter 0x5A. With no
                // value paramValue is null and nothing is reported; a value is assumed to have
                // two bytes, and is used even when the request reported failure.
                ConfigurationCommandResult cfg = this.getConfigurationValue(nodeId, 0x5A);
                if (cfg.paramValue != null)
                {
                    // The first byte is the signed whole part and the second the fraction in
                    // 256ths. Bytes 0x15, 0x80 give 21 + 128/256 = 21.5, and 0xFF, 0x80 give -1 +
                    // 0.5 = -0.5.
                    float temperature = (sbyte)cfg.paramValue[0] + (cfg.paramValue[1] / 256.0f);

                    string ccName = "config_temp";
                    // The report is created once under "config_temp" and updated in place on later
                    // polls; onDeviceLevelChanged is then raised for the node either way.
                    CommandClassReport ccReport = node.getCCReport(ccName);
                    if (ccReport == null)
                    {
                        ccReport = new CommandClassReport();
                        ccReport.commandClassName = "config_temp";
                        ccReport.displayValue = "degrees";
                        ccReport.displayName = "Temperature";
                        ccReport.val = temperature;
                        node.addCCReport(ccReport, ccName);
                    }
                    else
                    {
                        ccReport.displayValue = "degrees";
                        ccReport.val = temperature;
                    }

                    if (onDeviceLevelChanged != null)
                    {
                        onDeviceLevelChanged(node);
                    }
                }
            }

            // didPriorPollTimeOut is only ever set to true here, once any poll's main request
            // returns false; nothing in this method clears it.
            if (!requestSucceeded && !didPriorPollTimeOut)
            {
                didPriorPollTimeOut = true;
            }


            // A non-listening node with no known command classes still gets a battery request.
            if ((deviceInfo.SupportedCommandClasses == null || deviceInfo.SupportedCommandClasses.Length == 0))
            {
                if (!deviceInfo.IsListening)
                {
                    this.requestBatteryUpdate(nodeId, queuePriority);
                }
            }

            // Each command class id in the list adds its own refresh request, repeated if the id
            // appears twice. None of these requests is given the queue item.
            if (deviceInfo.SupportedCommandClasses != null)
            {
                // we resend queries for specific command classes
                foreach (byte ccId in deviceInfo.SupportedCommandClasses)
                {
                    switch (ccId)
                    {
                        case 0x80:
                            requestBatteryUpdate(nodeId, queuePriority);
                            break;
                        case 0x8B:
                            // The time is sent at High priority, using the local time at the
                            // moment of polling.
                            sendTime(node.nodeId, DateTime.Now, QueuePriority.High);
                            break;
                        case 0x32:
                            requestMeterGet(nodeId, null, queuePriority);
                            break;
                        case 0x25:
                            requestLevelUpdateBinarySwitch(nodeId, null, queuePriority);
                            break;
                        case 0x60:
                            bool epReportFound = false;
                            try
                            {
                                // For every stored multi-channel endpoint report, that endpoint is
                                // read with command 0x02 of class 0x25 when the device reports
                                // binary switch support, otherwise of class 0x20. Errors while
                                // walking the reports are swallowed.
                                foreach (KeyValuePair<string, CommandClassReport> ccItem in node.ccReports)
                                {
                                    if (ccItem.Value.GetType() == typeof(CommandClassReports.MultiChannelEndpointReport))
                                    {
                                        epReportFound = true;
                                        CommandClassReports.MultiChannelEndpointReport epR = (CommandClassReports.MultiChannelEndpointReport)ccItem.Value;
                                        if (deviceInfo.supportsBinarySwitchCC())
                                        {
                                            this.sendMcEndPointCommand(nodeId, (byte)epR.epNum, queuePriority, 0x25, 0x02);
                                        }
                                        else
                                        {
                                            this.sendMcEndPointCommand(nodeId, (byte)epR.epNum, queuePriority, 0x20, 0x02);
                                        }
                                    }
                                }
                            }
                            catch { }
                            
                            // With no endpoint report stored yet, the endpoints themselves are
                            // requested at High priority instead of reading any endpoint.
                            if (!epReportFound)
                            {
                                sendMultiChannelEndPointGet(nodeId, QueuePriority.High);
                            }

                            break;
                        case 0x33:
                            // get color levels                           
                            sendColorColorSwitchGet(nodeId, 0, queuePriority);
                            sendColorColorSwitchGet(nodeId, 1, queuePriority);
                            sendColorColorSwitchGet(nodeId, 2, queuePriority);
                            sendColorColorSwitchGet(nodeId, 3, queuePriority);
                            sendColorColorSwitchGet(nodeId, 4, queuePriority);
                            break;
                        case 0x26:
                            sendMultiLevelGet(nodeId,queuePriority);
                            break;
                        default:
                            break;
                    }
                }
            }


            // The wait, up to 10000 ms, starts only after every request above has been queued; on
            // success it returns node.level as the node holds it when the wait ends.
            if (eventWaitHandle != null && eventWaitHandle.WaitOne(10000))
            {
                if (this.getNode(deviceInfo.Id) != null)
                {
                    return node.level;
                }
            }

            return null;
        }

        Pridevex.ZWave.Devices.IDeviceInfo getNativeDevice(byte nodeId)
        {
            // With duplicate ids the first matching device wins; null when none matches.
            return ControllerManager.DocumentModel.Devices.Where(n => n.Id == nodeId).FirstOrDefault();
        }

        /// <summary>
        /// Returns the cached ZNode for the id, or else builds one from the document model's
        /// device, copies its generic and specific types, and caches it so later calls reuse the
        /// same object. Returns null if the document model has no such device.
        /// </summary>
        private ZNode getNode(byte nodeId)
        {
            ZNode node = devices.Where(n => n.nodeId == nodeId).FirstOrDefault();

            if (node == null)
            {
                Pridevex.ZWave.Devices.IDeviceInfo d = getNativeDevice(nodeId);
                if (d != null)
                {
                    node = new ZNode(d);
                    node.genericType = d.Generic;
                    node.specificType = d.Specific;
                    this.devices.Add(node);
                }
            }

            return node;
        }

        public bool setAssociation(byte nodeId, byte associatedDevice, byte groupId)
        {
            // Passes straight to sendAssociation and returns its result.
            return sendAssociation(nodeId, associatedDevice, groupId);
        }

        public bool removeAssociation(byte nodeId, byte removedNodeId, byte groupId)
        {
            return sendAssociationRemove(nodeId, removedNodeId, groupId);
        }

        /// <summary>
        /// Reads the node ids associated with a group, waiting up to 15 seconds for the
        /// ASSOCIATION_REPORT trigger. Returns node.associatedNodeIds on success and null on
        /// timeout.
        /// </summary>
        public List<byte> getGroupAssociations(byte nodeId, byte groupId)
        {
            ZNode node = getNode(nodeId);
            // The using block disposes the handle when the method returns, whether or not the
            // report arrived.
            using (EventWaitHandle eventWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                CommandQueueItem qItem = new CommandQueueItem();
                qItem.eventWaitHandle = eventWaitHandle;
                qItem.waitTriggerCommandName = "ASSOCIATION_REPORT";
                // The request runs on a pool task so this thread can block on the handle;
                // exceptions from requestAssociations are logged instead of reaching the caller.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        this.requestAssociations(nodeId, groupId, qItem, QueuePriority.High);
                    }
                    catch (Exception ex)
                    {
                        Logger.writeLog("Error with requestAssociations", ex);
                    }
                });

                if (eventWaitHandle.WaitOne(15000))
                {
                    return node.associatedNodeIds;
                }

                return null;
            }
        }

        /// <summary>
        /// Requests a configuration parameter and waits up to 10 seconds for CONFIGURATION_REPORT.
        /// success reflects only whether the handle was signalled. size and paramValue come from
        /// the node's configParameters entry for that parameter, so a value stored by an earlier
        /// report is returned even after a timeout.
        /// </summary>
        public ConfigurationCommandResult getConfigurationValue(byte nodeId, byte parameter)
        {
            ZNode node = this.getNode(nodeId);

            using (EventWaitHandle eventWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                CommandQueueItem qItem = new CommandQueueItem();
                qItem.waitTriggerCommandName = "CONFIGURATION_REPORT";
                qItem.eventWaitHandle = eventWaitHandle;
                Task.Factory.StartNew(() =>
                {
                    requestConfiguration(nodeId, parameter, qItem, QueuePriority.High);
                });


                ConfigurationCommandResult response = new ConfigurationCommandResult();

                if (eventWaitHandle.WaitOne(10000))
                {
                    response.success = true;
                }
                else
                {
                    response.success = false;
                }

                // With no stored entry the result is forced to failure with a message, even if the
                // handle was signalled.
                if (node.configParameters.ContainsKey(parameter))
                {
                    response.size = node.configParameters[parameter].size;
                    response.paramValue = node.configParameters[parameter].values;
                }
                else
                {
                    response.success = false;
                    response.message = "No configuration parameter could be found. Unable to communicate with the device or the device does not support that configuration parameter.";
                }

                return response;
            }
        }

        /// <summary>
        /// Sends at High priority through setConfiguration without a queue item and returns its
        /// CommandResult as it is.
        /// </summary>
        public CommandResult setConfigurationValue(byte nodeId, byte parameter, int size, int value)
        {
            ZNode node = this.getNode(nodeId);
            return this.setConfiguration(nodeId, parameter, size, value, QueuePriority.High);
        }

        /// <summary>
        /// Sets a configuration parameter and blocks up to 10 seconds until the queue item marked
        /// waitForSendOnly is signalled. It returns the same way on timeout, since the WaitOne
        /// result is not used.
        /// </summary>
        public void setConfigurationValueAndWaitForSend(byte nodeId, byte parameter, int size, int value)
        {
            ZNode node = this.getNode(nodeId);
            CommandQueueItem qItem = new CommandQueueItem();
            // This handle is AutoReset, unlike the ManualReset handles in the other waits; only
            // this thread waits on it.
            using (EventWaitHandle e = new EventWaitHandle(false, EventResetMode.AutoReset))
            {
                qItem.eventWaitHandle = e;
                qItem.waitForSendOnly = true;
                Task.Factory.StartNew(() =>
                {
                    this.setConfiguration(nodeId, parameter, size, value, qItem, QueuePriority.High);
                });
                qItem.eventWaitHandle.WaitOne(10000);
            }
        }

        /// <summary>
        /// Builds COMMAND_CONFIGURATION_SET from the version 1 ASSOCIATION_COMMAND_CONFIGURATION
        /// template and sends it at High priority without waiting. One ParamValue is created per
        /// template parameter, in template order. The six named parameters get the given byte, and
        /// any other parameter keeps the value ParamValue.CreateParamValue gives it.
        /// </summary>
        public bool setAssociationCommandConfiguration(byte nodeId, byte groupId, byte associatedNodeId, byte commandLength, byte commandClass, byte commandType, byte commandData)
        {
            IDeviceInfo d = getNativeDevice(nodeId);

            Command configurationSetTemplate = xmlDataManager.FindCommand("COMMAND_CLASS_ASSOCIATION_COMMAND_CONFIGURATION", 1, "COMMAND_CONFIGURATION_SET");

            List<ParamValue> paramValues = new List<ParamValue>();
            foreach (Param p in configurationSetTemplate.Param)
            {
                ParamValue pValue = ParamValue.CreateParamValue(p);
                paramValues.Add(pValue);

                switch (p.Name)
                {
                    case "Grouping_identifier":
                        // Each named case writes its byte as the first value: appended when the
                        // list is empty, otherwise overwriting index 0 and keeping any later
                        // bytes.
                        if (pValue.ByteValueList.Count == 0)
                        {
                            pValue.ByteValueList.Add(groupId);
                        }
                        else
                        {
                            pValue.ByteValueList[0] = groupId;
                        }
                        break;
                    case "Node_ID":
                        if (pValue.ByteValueList.Count == 0)
                        {
                            pValue.ByteValueList.Add(associatedNodeId);
                        }
                        else
                        {
                            pValue.ByteValueList[0] = associatedNodeId;
                        }
                        break;
                    case "Command_length":
                        if (pValue.ByteValueList.Count == 0)
                        {
                            pValue.ByteValueList.Add(commandLength);
                        }
                        else
                        {
                            pValue.ByteValueList[0] = commandLength;
                        }
                        break;
                    case "Command_Class_identifier":
                        if (pValue.ByteValueList.Count == 0)
                        {
                            pValue.ByteValueList.Add(commandClass);
                        }
                        else
                        {
                            pValue.ByteValueList[0] = commandClass;
                        }
                        break;
                    case "Command_identifier":
                        if (pValue.ByteValueList.Count == 0)
                        {
                            pValue.ByteValueList.Add(commandType);
                        }
                        else
                        {
                            pValue.ByteValueList[0] = commandType;
                        }
                        break;
                    case "Command_byte":
                        if (pValue.ByteValueList.Count == 0)
                        {
                            pValue.ByteValueList.Add(commandData);
                        }
                        else
                        {
                            pValue.ByteValueList[0] = commandData;
                        }
                        break;
                    default:
                        break;
                }
            }

            // FillParameters serializes the values in the order they were added, which is the
            // template's parameter order; FillCommand then builds the full command from class
            // name, command name and that payload.
            byte[] buffer = xmlDataManager.FillParameters(paramValues);

            // The payload is written to the console as hex before sending.
            Console.WriteLine("Association Command data: " + Tools.ToHexString(buffer));

            byte[] cmdBuffer = xmlDataManager.FillCommand("COMMAND_CLASS_ASSOCIATION_COMMAND_CONFIGURATION", "COMMAND_CONFIGURATION_SET", buffer.ToArray());

            return sendCommand(d, cmdBuffer, null, QueuePriority.High);
        }

        /// <summary>
        /// Sends SCENE_CONTROLLER_CONF_SET for a group and scene id, built the same way from its
        /// version 1 template. Only Group_ID and Scene_ID are filled, so other template parameters
        /// keep their defaults. Sent at High priority without waiting.
        /// </summary>
        public bool setSceneControllerConfSet(byte nodeId, byte groupId, byte sceneId)
        {
            IDeviceInfo d = getNativeDevice(nodeId);

            string cmdClassName = "COMMAND_CLASS_SCENE_CONTROLLER_CONF";
            string cmdName = "SCENE_CONTROLLER_CONF_SET";

            Command configurationSetTemplate = xmlDataManager.FindCommand(cmdClassName, 1, cmdName);

            List<ParamValue> paramValues = new List<ParamValue>();
            foreach (Param p in configurationSetTemplate.Param)
            {
                ParamValue pValue = ParamValue.CreateParamValue(p);
                paramValues.Add(pValue);

                switch (p.Name)
                {
                    case "Group_ID":
                        if (pValue.ByteValueList.Count == 0)
                        {
                            pValue.ByteValueList.Add(groupId);
                        }
                        else
                        {
                            pValue.ByteValueList[0] = groupId;
                        }
                        break;
                    case "Scene_ID":
                        if (pValue.ByteValueList.Count == 0)
                        {
                            pValue.ByteValueList.Add(sceneId);
                        }
                        else
                        {
                            pValue.ByteValueList[0] = sceneId;
                        }
                        break;
                    default:
                        break;
                }
            }

            byte[] buffer = xmlDataManager.FillParameters(paramValues);
            byte[] cmdBuffer = xmlDataManager.FillCommand(cmdClassName, cmdName, buffer.ToArray());

            return sendCommand(d, cmdBuffer, null, QueuePriority.High);
        }

        /// <summary>
        /// Queues a barrier operator get with no payload. The caller's queue item and priority pass
        /// through, which lets pollDevice track it.
        /// </summary>
        public bool requestBarrierState(byte nodeId, CommandQueueItem commandQueueItem, QueuePriority queuePriority)
        {
            IDeviceInfo d = getNativeDevice(nodeId);
            byte[] buffer =  ControllerManager.XmlDataManager.FillCommand("COMMAND_CLASS_BARRIER_OPERATOR", "BARRIER_OPERATOR_GET", null);
            return sendCommand(d, buffer, commandQueueItem, queuePriority);
        }

        public bool sendBarrierOperation(byte nodeId, bool opened, CommandQueueItem commandQueueItem = null, QueuePriority queuePriority = QueuePriority.High)
        {
            IDeviceInfo d = getNativeDevice(nodeId);
            // opened maps to 0xFF and closed to 0x00 as the single payload byte.
            byte[] buffer = xmlDataManager.FillCommand("COMMAND_CLASS_BARRIER_OPERATOR", "BARRIER_OPERATOR_SET", new byte[] { opened ? (byte)0xFF : (byte)0x00 });
            return sendCommand(d, buffer, commandQueueItem, queuePriority);
        }

        /// <summary>
        /// Queues a sensor multilevel get with no payload; pollDevice uses it for sensor and
        /// thermostat nodes.
        /// </summary>
        public bool requestSensorMultiLevel(byte nodeId, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            Pridevex.ZWave.Devices.IDeviceInfo d = getNativeDevice(nodeId);
            byte[] buffer = ControllerManager.XmlDataManager.FillCommand("COMMAND_CLASS_SENSOR_MULTILEVEL", "SENSOR_MULTILEVEL_GET", null);
            return sendCommand(d, buffer, commandQueueItem, priority);
        }

        /// <summary>
        /// Queues a door lock operation get with no payload, passing the caller's item and priority
        /// through.
        /// </summary>
        public bool requestDoorLockStatus(byte nodeId, CommandQueueItem commandQueueItem, QueuePriority queuePriority)
        {
            IDeviceInfo d = getNativeDevice(nodeId);

            byte[] buffer = ControllerManager.XmlDataManager.FillCommand("COMMAND_CLASS_DOOR_LOCK", "DOOR_LOCK_OPERATION_GET", null);
            return sendCommand(d, buffer, commandQueueItem, queuePriority);
        }

        /// <summary>
        /// Sets the lock state at High priority without a queue item, returning what
        /// sendDoorLockOperationCommand returns.
        /// </summary>
        public bool sendLockOperation(byte nodeId, bool secured)
        {
            return sendDoorLockOperationCommand(nodeId, secured, null, QueuePriority.High);
        }


        /// <summary>
        /// Asks the lock how many user codes it supports and waits up to 20 seconds for
        /// USERS_NUMBER_REPORT. Returns maxEntryCodes when the node is an EntryControlZNode, and -1
        /// on timeout or for any other node type.
        /// </summary>
        public int getMaxUserCodes(byte nodeId)
        {
            ZNode tNode = this.getNode(nodeId);
            using (EventWaitHandle eventWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                CommandQueueItem queueItem = new CommandQueueItem();
                queueItem.waitTriggerCommandName = "USERS_NUMBER_REPORT";
                queueItem.eventWaitHandle = eventWaitHandle;
                // The request is sent on this thread, not a task. Because the handle is
                // ManualReset, a signal that arrives before WaitOne begins is not lost.
                this.sendGetUserNumber(nodeId, queueItem, QueuePriority.High);

                if (eventWaitHandle.WaitOne(20000))
                {
                    EntryControlZNode eNode = this.getNode(nodeId) as EntryControlZNode;
                    if (eNode != null)
                    {
                        return eNode.maxEntryCodes;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Clears a user code slot through sendClearUserCode and waits up to 20 seconds; no trigger
        /// name is set on the queue item. success is true only when the handle is signalled and the
        /// node is an EntryControlZNode. On timeout the message warns that the code may not have
        /// been cleared.
        /// </summary>
        public CommandResult deleteUserCode(byte nodeId, byte codeNumber)
        {
            CommandResult result = new CommandResult();
            result.success = false;

            ZNode node = getNode(nodeId);

            using (EventWaitHandle eventWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                CommandQueueItem qItem = new CommandQueueItem();
                qItem.eventWaitHandle = eventWaitHandle;
                sendClearUserCode(nodeId, codeNumber, qItem, QueuePriority.High);

                if (eventWaitHandle.WaitOne(20000))
                {
                    EntryControlZNode z = getNode(nodeId) as EntryControlZNode;
                    if (z != null)
                    {
                        result.success = true;

                    }
                }
                else
                {
                    result.message = "No response received from door lock. Code might not have been cleared.";
                }
            }
            return result;
        }

        /// <summary>
        /// Reads one user code, waiting up to 30 seconds for USER_CODE_REPORT, and returns the
        /// node's stored entry for that slot. Returns null on timeout or when the node is not an
        /// EntryControlZNode.
        /// </summary>
        public string getUserCode(byte nodeId, byte codeNumber)
        {
            ZNode z = getNode(nodeId);
            using (EventWaitHandle eventWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                CommandQueueItem qItem = new CommandQueueItem();
                qItem.waitTriggerCommandName = "USER_CODE_REPORT";
                qItem.eventWaitHandle = eventWaitHandle;
                Logger.writeLog("Sending GET USER CODE command... waiting for reply");
                sendGetUserCode(nodeId, codeNumber, qItem, QueuePriority.High);

                if (eventWaitHandle.WaitOne(30000))
                {
                    Logger.writeLog("Reply received from GET USER CODE");
                    EntryControlZNode eZNode = getNode(nodeId) as EntryControlZNode;
                    if (eZNode != null)
                    {
                        return eZNode.entryCodes[codeNumber];
                    }
                }
                else
                {
                    Logger.writeLog("No reply to GET USER CODE");
                }
            }
            return null;
        }

        /// <summary>
        /// Sets a user code through sendSetDoorCode with a queue item that has no trigger name,
        /// then logs whether the handle was signalled within 20 seconds.
        /// </summary>
        public bool setDoorUserCode(byte nodeId, byte userId, string userCode)
        {
            ZNode z = getNode(nodeId);
            using (EventWaitHandle eventWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                CommandQueueItem qItem = new CommandQueueItem();
                qItem.eventWaitHandle = eventWaitHandle;

                Logger.writeLog("Sending setDoorUserCode");
                sendSetDoorCode(nodeId, userId, userCode, qItem, QueuePriority.High);
                if (eventWaitHandle.WaitOne(20000))
                {
                    Logger.writeLog("Got response after setDoorUserCode");
                    return true;
                }
                else
                {
                    Logger.writeLog("NO response after setDoorUserCode");
                    return true;
                }
            }
        }

        /// <summary>
        /// isSecured maps to payload 0xFF and unsecured to 0x00; the caller's item and priority
        /// pass through.
        /// </summary>
        public bool sendDoorLockOperationCommand(byte nodeId, bool isSecured, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            Pridevex.ZWave.Devices.IDeviceInfo d = getNativeDevice(nodeId);
            byte[] buffer = xmlDataManager.FillCommand("COMMAND_CLASS_DOOR_LOCK", "DOOR_LOCK_OPERATION_SET", new byte[] { isSecured ? (byte)0xFF : (byte)0x00 });
            return sendCommand(d, buffer, commandQueueItem, priority);
        }

        /// <summary>
        /// Builds USER_CODE_SET from the version 1 template, matching parameter names
        /// case-insensitively by lowercasing them. The slot gets status 0x01, where
        /// sendClearUserCode writes 0x00. A template with no parameters yields an empty payload.
        /// The command is always queued at High priority with the caller's item.
        /// </summary>
        public void sendSetDoorCode(byte nodeId, byte userId, string userCode, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            Pridevex.ZWave.Devices.IDeviceInfo d = getNativeDevice(nodeId);

            string cmdClassName = "COMMAND_CLASS_USER_CODE";
            string cmdName = "USER_CODE_SET";

            Command configurationSetTemplate = xmlDataManager.FindCommand(cmdClassName, 1, cmdName);

            List<ParamValue> paramValues = new List<ParamValue>();
            if (configurationSetTemplate.Param != null)
            {
                foreach (Param p in configurationSetTemplate.Param)
                {
                    ParamValue pValue = ParamValue.CreateParamValue (p);
                    paramValues.Add(pValue);

                    switch (p.Name.ToLower())
                    {
                        case "user_identifier":
                            byte u = userId;
                            if (pValue.ByteValueList.Count == 0)
                            {
                                pValue.ByteValueList.Add(u);
                            }
                            else
                            {
                                pValue.ByteValueList[0] = u;
                            }
                            break;
                        case "user_id_status":
                            byte userIdStatus = 0x01;
                            if (pValue.ByteValueList.Count == 0)
                            {
                                pValue.ByteValueList.Add(userIdStatus);
                            }
                            else
                            {
                                pValue.ByteValueList[0] = userIdStatus;
                            }
                            break;
                        case "user_code":
                            // The code replaces the whole byte list, not just its first byte.
                            // Characters are encoded with Encoding.GetEncoding(0), under which the
                            // digits of "1234" become four bytes.
                            byte[] codeBytes = System.Text.Encoding.GetEncoding(0).GetBytes(userCode);
                            pValue.ByteValueList = codeBytes.ToList();
                            break;
                        default:
                            break;
                    }
                }
            }

            byte[] buffer = xmlDataManager.FillParameters(paramValues);
            byte[] cmdBuffer = xmlDataManager.FillCommand(cmdClassName, cmdName, buffer.ToArray());


            // The return value of sendCommand is not passed back to the caller.
            sendCommand(d, cmdBuffer, commandQueueItem, QueuePriority.High);
        }

        public void sendTime(byte nodeId, DateTime time, QueuePriority priority)
        {
            Pridevex.ZWave.Devices.IDeviceInfo d = getNativeDevice(nodeId);
            // prepareTimeParametersSet builds the time command from the current local time passed
            // by the caller.
            byte[] cmdBuffer = CcTimeParameters.prepareTimeParametersSet(xmlDataManager, d, time);
            // No queue item is passed, so nothing waits on this send.
            sendCommand(d, cmdBuffer, null, priority);
        }

        /// <summary>
        /// Builds USER_CODE_GET the same way. If the template has a user_id_status parameter it is
        /// set to 0x01. The command is queued at High priority with the caller's item.
        /// </summary>
        public void sendGetUserCode(byte nodeId, byte userId, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            Pridevex.ZWave.Devices.IDeviceInfo d = getNativeDevice(nodeId);

            string cmdClassName = "COMMAND_CLASS_USER_CODE";
            string cmdName = "USER_CODE_GET";

            Command configurationSetTemplate = xmlDataManager.FindCommand(cmdClassName, 1, cmdName);

            List<ParamValue> paramValues = new List<ParamValue>();
            if (configurationSetTemplate.Param != null)
            {
                foreach (Param p in configurationSetTemplate.Param)
                {
                    ParamValue pValue = ParamValue.CreateParamValue (p);
                    paramValues.Add(pValue);

                    switch (p.Name.ToLower())
                    {
                        case "user_identifier":
                            byte u = userId;
                            if (pValue.ByteValueList.Count == 0)
                            {
                                pValue.ByteValueList.Add(u);
                            }
                            else
                            {
                                pValue.ByteValueList[0] = u;
                            }
                            break;
                        case "user_id_status":
                            byte userIdStatus = 0x01;
                            if (pValue.ByteValueList.Count == 0)
                            {
                                pValue.ByteValueList.Add(userIdStatus);
                            }
                            else
                            {
                                pValue.ByteValueList[0] = userIdStatus;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            byte[] buffer = xmlDataManager.FillParameters(paramValues);
            byte[] cmdBuffer = xmlDataManager.FillCommand(cmdClassName, cmdName, buffer.ToArray());

            sendCommand(d, cmdBuffer, commandQueueItem, QueuePriority.High);
        }

        /// <summary>
        /// Clears a slot by sending USER_CODE_SET with status 0x00. No user_code value is written,
        /// so that parameter keeps its template default. Queued at High priority with the caller's
        /// item.
        /// </summary>
        public void sendClearUserCode(byte nodeId, byte userId, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            Pridevex.ZWave.Devices.IDeviceInfo d = getNativeDevice(nodeId);

            string cmdClassName = "COMMAND_CLASS_USER_CODE";
            string cmdName = "USER_CODE_SET";

            Command configurationSetTemplate = xmlDataManager.FindCommand(cmdClassName, 1, cmdName);

            List<ParamValue> paramValues = new List<ParamValue>();
            if (configurationSetTemplate.Param != null)
            {
                foreach (Param p in configurationSetTemplate.Param)
                {
                    ParamValue pValue = ParamValue.CreateParamValue(p);
                    paramValues.Add(pValue);

                    switch (p.Name.ToLower())
                    {
                        case "user_identifier":
                            byte u = userId;
                            if (pValue.ByteValueList.Count == 0)
                            {
                                pValue.ByteValueList.Add(u);
                            }
                            else
                            {
                                pValue.ByteValueList[0] = u;
                            }
                            break;
                        case "user_id_status":
                            byte userIdStatus = 0x00;
                            if (pValue.ByteValueList.Count == 0)
                            {
                                pValue.ByteValueList.Add(userIdStatus);
                            }
                            else
                            {
                                pValue.ByteValueList[0] = userIdStatus;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            byte[] buffer = xmlDataManager.FillParameters(paramValues);
            byte[] cmdBuffer = xmlDataManager.FillCommand(cmdClassName, cmdName, buffer.ToArray());

            sendCommand(d, cmdBuffer, commandQueueItem, QueuePriority.High);
        }

        /// <summary>
        /// Sends USERS_NUMBER_GET with an empty parameter list, so the payload is whatever
        /// FillParameters produces for no values. Queued at High priority with the caller's item.
        /// </summary>
        public void sendGetUserNumber(byte nodeId, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            Pridevex.ZWave.Devices.IDeviceInfo d = getNativeDevice(nodeId);

            string cmdClassName = "COMMAND_CLASS_USER_CODE";
            string cmdName = "USERS_NUMBER_GET";

            Command configurationSetTemplate = xmlDataManager.FindCommand(cmdClassName, 1, cmdName);

            List<ParamValue> paramValues = new List<ParamValue>();

            byte[] buffer = xmlDataManager.FillParameters(paramValues);
            byte[] cmdBuffer = xmlDataManager.FillCommand(cmdClassName, cmdName, buffer.ToArray());

            sendCommand(d, cmdBuffer, commandQueueItem, QueuePriority.High);
        }
    }
}
