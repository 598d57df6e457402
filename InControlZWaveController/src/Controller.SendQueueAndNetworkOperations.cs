using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Pridevex.PCController.Controllers;
using Pridevex.ZWave;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.ZWaveHAL.Actions;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.ZWave.Common;

namespace InControlZWaveController
{
    /// <summary>
    /// The Controller methods that the other parts call and no file held: the send queue, the
    /// requests behind pollDevice and auto-configuration, the thermostat, association,
    /// configuration and wake-up commands, and the network operations (add, remove, heal, reset).
    /// Many are ported from the older ZController (019), with node ids in place of IDeviceInfo.
    /// </summary>
    public partial class Controller
    {
        private const int SEND_TIMEOUT = 30000;
        private const byte ADD_NODE_COMMAND = (byte)CommandTypes.CmdZWaveAddNodeToNetwork;
        private const byte REMOVE_NODE_COMMAND = (byte)CommandTypes.CmdZWaveRemoveNodeFromNetwork;

        #region Send queue
        /// <summary>
        /// Queues the command for the processor thread and waits until it has been sent: true when
        /// the node acknowledged it. A command to a node that sleeps is held by the library until
        /// the node wakes up, and false is returned. A queue item registers the wait handle that
        /// the node's report sets.
        /// </summary>
        private bool sendCommand(IDeviceInfo device, byte[] commandData, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            // getNativeDevice may give null for an unknown node, and such a node is reported as
            // not sent.
            if (device == null || commandData == null)
                return false;

            if (isAuditNode(device.Id))
                Logger.writeLog(string.Format("Audit: node {0} command {1} queued at {2}", device.Id, BitConverter.ToString(commandData), DateTime.Now), true);

            // The handle is manual reset, so a Set by the processor thread before WaitOne starts
            // is not lost. The 30 second wait covers time spent in the queue as well as the send
            // itself.
            using (EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                SendCommandData data = new SendCommandData()
                {
                    device = device,
                    commandData = commandData,
                    commandQueueItem = commandQueueItem,
                    priority = priority,
                    waitHandle = waitHandle
                };

                if (priority == QueuePriority.High)
                    sendDataHighPriorityQueue.Enqueue(data);
                else
                    sendDataLowPriorityQueue.Enqueue(data);

                if (!waitHandle.WaitOne(SEND_TIMEOUT))
                {
                    // After this return the using block disposes the handle, so the processor
                    // thread is told not to touch it. It reads the field once and catches
                    // ObjectDisposedException for a timeout that lands between its read and its
                    // Set.
                    data.waitHandle = null;
                    // The format uses only {1}, the command's name; the null result is not shown.
                    deviceLogSend(device, commandData, "Sending command failed with a timeout: {1}", null);
                    return false;
                }
                return data.success;
            }
        }

        /// <summary>
        /// The processor thread: sends the queued commands one at a time, high priority first,
        /// until stopQueueProcessor clears shouldProcessCommands.
        /// </summary>
        private void processQueuedCommands()
        {
            isFinishedProcessingCommands = false;
            while (shouldProcessCommands)
            {
                SendCommandData data;
                // High priority is tried first on every pass, so low priority commands wait while
                // any high priority command is queued. With both queues empty the thread polls
                // every 20 ms.
                if (!sendDataHighPriorityQueue.TryDequeue(out data) && !sendDataLowPriorityQueue.TryDequeue(out data))
                {
                    Thread.Sleep(20);
                    continue;
                }

                lock (sendCommandSync)
                {
                    try
                    {
                        if (data.commandQueueItem != null)
                        {
                            // The item is registered before the send so that a report arriving
                            // right after it finds its handle. There is one entry per node, so a
                            // later item for the same node replaces an earlier one.
                            lock (queueWaitHandles)
                                queueWaitHandles[data.device.Id] = data.commandQueueItem;
                        }

                        // With no HAL or no connection nothing is sent, and success stays false.
                        if (CommandClassHAL != null && isConnected)
                        {
                            if (data.device.isSecuredDevice)
                                deviceLog(getNode(data.device.Id), false, "Sending secure command");
                            data.success = CommandClassHAL.SendDataWrapper(controller, data.device, data.commandData, SubstituteModes.Undefined);
                            reportAcknowledge(data);
                        }

                        // A waitForSendOnly item is released as soon as the send succeeds, without
                        // waiting for a report.
                        if (data.success && data.commandQueueItem != null && data.commandQueueItem.waitForSendOnly && data.commandQueueItem.eventWaitHandle != null)
                            data.commandQueueItem.eventWaitHandle.Set();
                    }
                    catch (Exception ex)
                    {
                        Logger.writeLog("Error sending command to node " + data.device.Id, ex);
                    }
                }

                try
                {
                    // The field is copied once because a timed-out sender may clear it at any
                    // moment. This Set is outside the send's try, so the caller is released even
                    // when the send threw or was never tried.
                    EventWaitHandle waitHandle = data.waitHandle;
                    if (waitHandle != null)
                        waitHandle.Set();
                }
                catch (ObjectDisposedException)
                {
                }
            }
            isFinishedProcessingCommands = true;
        }

        /// <summary>
        /// A node sent to at once (listening, or FLiRS) logs the send's result; one that does not
        /// acknowledge is flagged and reported, and its next acknowledged command clears the flag.
        /// A command queued for a sleeping node is no failure.
        /// </summary>
        private void reportAcknowledge(SendCommandData data)
        {
            ZNode node = getNode(data.device.Id);
            // The send's result is only logged and judged for nodes sent to at once. A command
            // queued for a sleeping node returns false without meaning the node failed, so it must
            // not set the no-ack flag.
            if (node == null || !(data.device.IsListening || (data.device.Security & 96) != 0))
                return;
            deviceLogSend(data.device, data.commandData, "Sending command {1} result: {0}", data.success ? TransmitStatuses.CompleteOk : TransmitStatuses.NoAck);
            // onDeviceError is raised on every failed send. onDeviceRecovered is raised only on
            // the first success after a flagged failure.
            if (!data.success)
            {
                node.setErrorFlag(ErrorType.NoAckError);
                if (onDeviceError != null)
                    onDeviceError(node, string.Format("Device did not acknowledge command {0}", xmlDataManager.ToString(data.commandData)));
            }
            else if (node.hasErrorFlag(ErrorType.NoAckError))
            {
                node.clearErrorFlag(ErrorType.NoAckError);
                if (onDeviceRecovered != null)
                    onDeviceRecovered(node);
            }
        }

        /// <summary>
        /// Raises onDeviceLog for a command sent to the node: the text is format with the result as
        /// {0} and the command's name as {1}. As in ZController (019), a failure to log is only
        /// written to the log.
        /// </summary>
        private void deviceLogSend(IDeviceInfo device, byte[] commandData, string format, object result)
        {
            try
            {
                Pridevex.ZWave.Application.CommandClassValue[] values;
                xmlDataManager.ParseApplicationObject(commandData, out values);
                // When the parser finds no known command, the raw bytes in hex stand in for the
                // name. Any parse error is caught below, so logging never fails a send.
                string name = values.Length == 0 ? BitConverter.ToString(commandData) : values[0].CommandValue.CommandDefinition.Name;
                deviceLog(getNode(device.Id), false, string.Format(format, result, name));
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error during logging operation", ex);
            }
        }

        /// <summary>
        /// The commands held for a sleeping node until it wakes up.
        /// </summary>
        public int getQueuedCommandCount(byte nodeId)
        {
            lock (ControllerManager.FramesToSend)
            {
                // A node with nothing queued gives 0.
                return ControllerManager.FramesToSend.ContainsKey(nodeId) ? ControllerManager.FramesToSend[nodeId].Count : 0;
            }
        }

        private bool isAuditNode(byte nodeId)
        {
            lock (this)
            {
                // With no audit list set, no node is audited.
                return auditNodes != null && auditNodes.Contains(nodeId);
            }
        }

        private void raiseFailedNodeMessage(byte nodeId, string command)
        {
            if (nodeCommunicationFailed != null)
                nodeCommunicationFailed(nodeId, command);
        }
        #endregion

        #region Requests
        private bool sendSimpleCommand(byte nodeId, string commandClassName, string commandName, byte[] parameters, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            byte[] commandData = xmlDataManager.FillCommand(commandClassName, commandName, parameters);
            return sendCommand(getNativeDevice(nodeId), commandData, commandQueueItem, priority);
        }

        public bool setLevel(byte nodeId, byte newLevel)
        {
            return sendSimpleCommand(nodeId, "COMMAND_CLASS_BASIC", "BASIC_SET", new byte[] { newLevel }, null, QueuePriority.High);
        }

        public bool sendMultiLevelStop(byte nodeId)
        {
            return sendSimpleCommand(nodeId, "COMMAND_CLASS_SWITCH_MULTILEVEL", "SWITCH_MULTILEVEL_STOP_LEVEL_CHANGE", null, null, QueuePriority.High);
        }

        public bool requestLevelUpdate(byte nodeId, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            return sendSimpleCommand(nodeId, "COMMAND_CLASS_BASIC", "BASIC_GET", null, commandQueueItem, priority);
        }

        public bool requestLevelUpdateBinarySwitch(byte nodeId, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            return sendSimpleCommand(nodeId, "COMMAND_CLASS_SWITCH_BINARY", "SWITCH_BINARY_GET", null, commandQueueItem, priority);
        }

        public bool requestMeterGet(byte nodeId, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            return sendSimpleCommand(nodeId, "COMMAND_CLASS_METER", "METER_GET", null, commandQueueItem, priority);
        }

        public void requestBatteryUpdate(byte nodeId, QueuePriority priority)
        {
            sendSimpleCommand(nodeId, "COMMAND_CLASS_BATTERY", "BATTERY_GET", null, null, priority);
        }

        public void sendBinarySensorGet(IDeviceInfo device, QueuePriority priority)
        {
            sendCommand(device, xmlDataManager.FillCommand("COMMAND_CLASS_SENSOR_BINARY", "SENSOR_BINARY_GET", null), null, priority);
        }

        /// <summary>
        /// A version 5 get for one sensor type (scale 0).
        /// </summary>
        public bool requestSensorMultiLevel(byte nodeId, byte sensorType, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            return sendSimpleCommand(nodeId, "COMMAND_CLASS_SENSOR_MULTILEVEL", "SENSOR_MULTILEVEL_GET", new byte[] { sensorType, 0x00 }, commandQueueItem, priority);
        }

        public void sendManufacturerGet(byte nodeId, CommandQueueItem commandQueueItem)
        {
            try
            {
                // An empty parameter array is passed rather than null. Any exception is written to
                // the console instead of reaching the caller.
                sendSimpleCommand(nodeId, "COMMAND_CLASS_MANUFACTURER_SPECIFIC", "MANUFACTURER_SPECIFIC_GET", new byte[] { }, commandQueueItem, QueuePriority.High);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error during sendManufacturerGet for {1}: {0}", ex.Message, nodeId);
            }
        }

        public bool requestIrrigationGet(byte nodeId, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            IDeviceInfo device = getNativeDevice(nodeId);
            return sendCommand(device, CcIrrigation.prepareIrrigationGet(xmlDataManager, device), commandQueueItem, priority);
        }

        /// <summary>
        /// Reads the node's level with a basic get and waits up to 10 seconds for its report.
        /// </summary>
        public byte getDeviceLevel(IDeviceInfo deviceInfo, QueuePriority priority)
        {
            using (EventWaitHandle ew = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                CommandQueueItem q = new CommandQueueItem() { eventWaitHandle = ew };
                // The queue item carries the handle that the node's level report sets. A failed
                // send and a 10 second silence both throw instead of returning a level.
                if (!requestLevelUpdate(deviceInfo.Id, q, priority))
                    throw new Exception("The device is unavailable (is it sleeping?)");
                if (!ew.WaitOne(10000))
                    throw new Exception("Device did not respond.");
                // The level is read from the node after the report has updated it.
                return getNode(deviceInfo.Id).level;
            }
        }

        /// <summary>
        /// Reads the node's information frame, stores its command classes and, for a node that
        /// supports security, asks for its secure command classes.
        /// </summary>
        public void getNodeSupportedCommandClasses(IDeviceInfo device)
        {
            IDeviceInfo devInfoTmp = controller.RequestNodeInfo(device.Id);
            // When no node information comes back, the device's command classes are left as they
            // were.
            if (devInfoTmp != null && devInfoTmp.SupportedCommandClasses != null)
            {
                foreach (byte kid in devInfoTmp.SupportedCommandClasses)
                {
                    controller.CommandClassesStore.Store(devInfoTmp.Id, kid);
                }
                device.SupportedCommandClasses = devInfoTmp.SupportedCommandClasses;
            }
        }

        public void getSupportedCommands(IDeviceInfo device)
        {
            byte securityClass = xmlDataManager.GetCommandClassKey("COMMAND_CLASS_SECURITY");
            // A key of 0 means the security class is not defined, and the request is then skipped.
            // The get is sent only when the node lists the security class.
            if (device.SupportedCommandClasses != null && securityClass != 0 && Array.IndexOf<byte>(device.SupportedCommandClasses, securityClass) > -1)
                sendCommand(device, xmlDataManager.FillCommand("COMMAND_CLASS_SECURITY", "SECURITY_COMMANDS_SUPPORTED_GET", null), null, QueuePriority.High);
        }

        private void saveDeviceSupportedSecureClasses(byte nodeId, List<byte> supportedClasses)
        {
            try
            {
                if (dataAccessor != null && supportedClasses != null)
                    dataAccessor.saveData(nodeId, "supportedSecureClasses", Encoding.Default.GetString(supportedClasses.ToArray()));
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error saving device supported secure classes", ex);
            }
        }

        /// <summary>
        /// Sets (activated) or clears the node's reports of one notification type.
        /// </summary>
        public bool sendNotificationSet(byte nodeId, byte notificationType, bool activated, CommandQueueItem commandQueueItem, QueuePriority priority = QueuePriority.High)
        {
            // 0xFF turns reports of the type on and 0x00 turns them off.
            return sendSimpleCommand(nodeId, "COMMAND_CLASS_ALARM", "ALARM_SET", new byte[] { notificationType, activated ? (byte)0xFF : (byte)0x00 }, commandQueueItem, priority);
        }
        #endregion

        #region Thermostat
        public void getThermostatSetpointSupported(byte nodeId, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            sendSimpleCommand(nodeId, "COMMAND_CLASS_THERMOSTAT_SETPOINT", "THERMOSTAT_SETPOINT_SUPPORTED_GET", null, commandQueueItem, priority);
        }

        public bool getThermostatSetpoint(byte nodeId, byte setpointType, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            return sendSimpleCommand(nodeId, "COMMAND_CLASS_THERMOSTAT_SETPOINT", "THERMOSTAT_SETPOINT_GET", new byte[] { setpointType }, commandQueueItem, priority);
        }

        public void getThermostatOpState(byte nodeId, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            sendSimpleCommand(nodeId, "COMMAND_CLASS_THERMOSTAT_OPERATING_STATE", "THERMOSTAT_OPERATING_STATE_GET", null, commandQueueItem, priority);
        }

        public void getThermostatFanState(byte nodeId, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            sendSimpleCommand(nodeId, "COMMAND_CLASS_THERMOSTAT_FAN_STATE", "THERMOSTAT_FAN_STATE_GET", null, commandQueueItem, priority);
        }

        public void getThermostatFanMode(byte nodeId)
        {
            sendSimpleCommand(nodeId, "COMMAND_CLASS_THERMOSTAT_FAN_MODE", "THERMOSTAT_FAN_MODE_GET", null, null, QueuePriority.High);
        }

        public void getThermostatSysMode(byte nodeId)
        {
            sendSimpleCommand(nodeId, "COMMAND_CLASS_THERMOSTAT_MODE", "THERMOSTAT_MODE_GET", null, null, QueuePriority.High);
        }

        /// <summary>
        /// Sets a setpoint: whole degrees go as one byte with precision 0, other values with one
        /// decimal (precision 1) in one or two bytes; the scale is 0 for Celsius, 1 for Fahrenheit.
        /// </summary>
        public void setThermostatSetpoint(byte nodeId, byte setpointType, decimal temperature, bool isCelcius)
        {
            // Worked numbers: 21.5 gives precision 1, value 215 and size 2 (215 > 127), so the
            // bytes are type, 0x22, 0x00, 0xD7. 21 gives precision 0, value 21 and size 1: type,
            // 0x01, 0x15. Fahrenheit sets bit 3, so 72 gives type, 0x09, 0x48. More than one
            // decimal is rounded to one, with midpoints going to even: 21.55 becomes 216.
            byte precision = (byte)(decimal.Truncate(temperature) == temperature ? 0 : 1);
            int value = (int)Math.Round(precision == 0 ? temperature : temperature * 10);
            // Size 1 covers -128..127, so -5.5 (value -55) goes as the single byte 0xC9. Larger
            // values take two bytes, high byte first.
            byte size = (byte)(value >= sbyte.MinValue && value <= sbyte.MaxValue ? 1 : 2);
            byte scale = (byte)(isCelcius ? 0 : 1);

            List<byte> parameters = new List<byte>();
            // Only the low four bits of the setpoint type are kept.
            parameters.Add((byte)(setpointType & 0x0F));
            parameters.Add((byte)((precision << 5) | (scale << 3) | size));
            if (size == 2)
                parameters.Add((byte)(value >> 8));
            parameters.Add((byte)value);

            sendSimpleCommand(nodeId, "COMMAND_CLASS_THERMOSTAT_SETPOINT", "THERMOSTAT_SETPOINT_SET", parameters.ToArray(), null, QueuePriority.High);
            Logger.writeLog(string.Format("Sending THERMOSTAT_SETPOINT_SET command for {0}. Type: {1}, New Temp: {2}", nodeId, setpointType, temperature), true);
        }

        public void setThermostatFanMode(byte nodeId, ThermoFanMode fanMode)
        {
            // Auto is sent as 0 and every other fan mode as 1.
            byte fanModeByte = (byte)(fanMode == ThermoFanMode.Auto ? 0 : 1);
            sendSimpleCommand(nodeId, "COMMAND_CLASS_THERMOSTAT_FAN_MODE", "THERMOSTAT_FAN_MODE_SET", new byte[] { fanModeByte }, null, QueuePriority.High);
        }

        public void setThermostatSystemMode(byte nodeId, ThermoSystemMode mode)
        {
            byte opModeByte;
            // aux and aux_only map to 1 and 2. Every other mode is sent as its enum value.
            if (mode == ThermoSystemMode.aux)
                opModeByte = 1;
            else if (mode == ThermoSystemMode.aux_only)
                opModeByte = 2;
            else
                opModeByte = (byte)mode;
            sendSimpleCommand(nodeId, "COMMAND_CLASS_THERMOSTAT_MODE", "THERMOSTAT_MODE_SET", new byte[] { opModeByte }, null, QueuePriority.High);
        }
        #endregion

        #region Associations, configuration, wake up
        public bool sendAssociation(byte nodeId, byte associatedNodeId, byte groupId = 1)
        {
            try
            {
                bool sent = sendSimpleCommand(nodeId, "COMMAND_CLASS_ASSOCIATION", "ASSOCIATION_SET", new byte[] { groupId, associatedNodeId }, null, QueuePriority.High);
                // The return route is assigned even when the association set was not acknowledged.
                // The result reflects the set alone, and any exception, including one from the
                // route, gives false.
                controller.AssignReturnRoute(nodeId, associatedNodeId);
                return sent;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error during association for node id {1}: {0}", ex.Message, nodeId);
                return false;
            }
        }

        public bool sendAssociationRemove(byte nodeId, byte removedNodeId, byte groupId)
        {
            return sendSimpleCommand(nodeId, "COMMAND_CLASS_ASSOCIATION", "ASSOCIATION_REMOVE", new byte[] { groupId, removedNodeId }, null, QueuePriority.High);
        }

        public void requestAssociations(byte nodeId, byte groupId, CommandQueueItem commandQueueItem, QueuePriority priority = QueuePriority.High)
        {
            sendSimpleCommand(nodeId, "COMMAND_CLASS_ASSOCIATION", "ASSOCIATION_GET", new byte[] { groupId }, commandQueueItem, priority);
        }

        public void requestConfiguration(byte nodeId, byte parameterNumber, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            sendSimpleCommand(nodeId, "COMMAND_CLASS_CONFIGURATION", "CONFIGURATION_GET", new byte[] { parameterNumber }, commandQueueItem, priority);
        }

        public CommandResult setConfiguration(byte nodeId, byte parameterNumber, int size, int parameterValue, QueuePriority priority)
        {
            return setConfiguration(nodeId, parameterNumber, size, parameterValue, null, priority);
        }

        /// <summary>
        /// Writes a configuration parameter of 1, 2 or 4 bytes (most significant byte first).
        /// </summary>
        public CommandResult setConfiguration(byte nodeId, byte parameterNumber, int size, int parameterValue, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            // Only the low three bits of size go into the header. The loop writes exactly size
            // bytes of parameterValue, high byte first. For example, size 2 and value 300 give the
            // parameter number, 0x02, 0x01, 0x2C.
            List<byte> parameters = new List<byte> { parameterNumber, (byte)(size & 0x07) };
            for (int i = size - 1; i >= 0; i--)
                parameters.Add((byte)(parameterValue >> (8 * i)));

            bool success = sendSimpleCommand(nodeId, "COMMAND_CLASS_CONFIGURATION", "CONFIGURATION_SET", parameters.ToArray(), commandQueueItem, priority);
            return new CommandResult()
            {
                success = success,
                message = success == false ? "Device may be asleep or offline. Please wake device and try again." : ""
            };
        }

        /// <summary>
        /// Sets the interval in seconds after which the node wakes up and reports to reportNodeId.
        /// </summary>
        public bool setWakeUpInterval(byte nodeId, int seconds, byte reportNodeId)
        {
            // The interval goes as three bytes, high byte first, so only the low 24 bits of
            // seconds are sent. For example, 3600 gives 0x00, 0x0E, 0x10.
            return sendSimpleCommand(nodeId, "COMMAND_CLASS_WAKE_UP", "WAKE_UP_INTERVAL_SET",
                new byte[] { (byte)(seconds >> 16), (byte)(seconds >> 8), (byte)seconds, reportNodeId }, null, QueuePriority.High);
        }

        /// <summary>
        /// The same, with the interval in minutes and reports to the controller.
        /// </summary>
        public void setWakeUpInterval(int wakeUpIntervalMinutes, IController controller, IDeviceInfo device)
        {
            // Minutes are turned into seconds here, so 60 minutes is sent as 3600.
            setWakeUpInterval(device.Id, wakeUpIntervalMinutes * 60, controller.Id);
        }

        public bool setWakeupInterval(byte nodeId, int intervalSeconds)
        {
            return setWakeUpInterval(nodeId, intervalSeconds, controller.Id);
        }
        #endregion

        #region Network operations
        /// <summary>
        /// Network wide inclusion: waits for a node to be added (the user presses its button) and
        /// returns its id; null when none was added or the operation was cancelled.
        /// </summary>
        public byte? addNodeNetworkWide()
        {
            IDeviceInfo added = includeNode(new FunctionCaller<IDeviceInfo, IController>(NodesHAL.NetworkWideInclusionAction));
            return added == null ? (byte?)null : added.Id;
        }

        /// <summary>
        /// Normal (not network wide) inclusion.
        /// </summary>
        public bool addNodeAlternate(out byte nodeId)
        {
            IDeviceInfo added = includeNode(new FunctionCaller<IDeviceInfo, IController>(NodesHAL.AddNodeAction));
            nodeId = added == null ? (byte)0 : added.Id;
            return added != null;
        }

        private IDeviceInfo includeNode(FunctionCaller<IDeviceInfo, IController> inclusion)
        {
            if (onDeviceIncludeStatusChange != null)
                onDeviceIncludeStatusChange(null, InclusionStatus.Started);

            // currentZWaveCommand tells cancelCurrentOperation which stop to send while DoAction
            // blocks. The finally clears it even when the inclusion throws.
            currentZWaveCommand = ADD_NODE_COMMAND;
            IDeviceInfo added;
            try
            {
                added = (IDeviceInfo)ControllerManager.DoAction(inclusion, new object[] { controller }, "Adding node", true, ADD_NODE_COMMAND);
            }
            finally
            {
                currentZWaveCommand = 0;
            }

            // An id of 0 is taken as no node added. In that case, and on cancel, no Done status is
            // raised after Started.
            if (added == null || added.Id == 0)
                return null;

            // The cached node list is dropped so that the next read includes the new node.
            resetDevices();
            if (onDeviceIncludeStatusChange != null)
                onDeviceIncludeStatusChange(added.Id, InclusionStatus.Done);
            return added;
        }

        /// <summary>
        /// Exclusion: waits for a node to leave (the user presses its button); true when one did.
        /// </summary>
        public bool removeNode()
        {
            // Only the count matters: the remove action returns nothing, so a drop in the device
            // count is the only sign that a node left.
            List<byte> before = ControllerManager.DocumentModel.Devices.Select(d => d.Id).ToList();
            currentZWaveCommand = REMOVE_NODE_COMMAND;
            try
            {
                ControllerManager.Actions.NodeFormActions.OnRemoveNodeClick(this, EventArgs.Empty);
            }
            finally
            {
                currentZWaveCommand = 0;
            }

            bool removed = ControllerManager.DocumentModel.Devices.Count < before.Count;
            if (removed)
                resetDevices();
            return removed;
        }

        /// <summary>
        /// Stops the add or remove that is running.
        /// </summary>
        public bool cancelCurrentOperation()
        {
            // The field is read once so that a concurrent reset to 0 between the check and the
            // stop cannot send a stop for command 0.
            byte command = currentZWaveCommand;
            if (command != ADD_NODE_COMMAND && command != REMOVE_NODE_COMMAND)
                return false;
            return stopRequest(command);
        }

        public bool cancelAddOperation()
        {
            return stopRequest(ADD_NODE_COMMAND);
        }

        public bool cancelRemoveOperation()
        {
            return stopRequest(REMOVE_NODE_COMMAND);
        }

        private bool stopRequest(byte command)
        {
            try
            {
                controller.StopRequest(command);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The node rediscovers its neighbours; the topology is read again after it.
        /// </summary>
        public bool healNode(byte nodeId)
        {
            bool healed = controller.RequestNodeNeighborUpdate(nodeId) == RequestNeighborUpdateStatuses.Done;
            // The topology is reloaded only after a completed update.
            if (healed)
                reloadTopology();
            return healed;
        }

        public bool healNetwork(IHealNetworkStatusUpdates callback)
        {
            try
            {
                // The node list is copied so the loop is not affected if the included nodes change
                // while healing.
                List<IDeviceInfo> nodes = controller.IncludedNodes.ToList();
                if (callback != null)
                    callback.statusUpdate("Starting heal process with " + nodes.Count, 0);
                int count = 0;
                foreach (IDeviceInfo device in nodes)
                {
                    // Progress is counted before the controller is skipped, so the controller's
                    // own entry still counts. With 4 nodes the steps are 25, 50, 75 and 100. An
                    // empty list never enters the loop, so there is no division by zero.
                    count++;
                    if (callback != null)
                        callback.statusUpdate("Healing node " + device.Id, (int)(((double)count / (double)nodes.Count) * 100.0));
                    if (device.Id == controller.Id)
                        continue;
                    if (controller.RequestNodeNeighborUpdate(device.Id) == RequestNeighborUpdateStatuses.Done)
                        Logger.writeLog("Node " + device.Id + " has been healed");
                    else
                        Logger.writeLog("Unable to heal node " + device.Id);
                }
                reloadTopology();
                if (callback != null)
                    callback.statusUpdate("Network heal complete.", 100);
                return true;
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error healNetwork", ex);
                return false;
            }
        }

        /// <summary>
        /// Hands the primary role to another controller, which must be in include mode.
        /// </summary>
        public bool transferPrimaryRole()
        {
            // The transfer counts as done when the action returns a device.
            return ControllerManager.DoAction(new FunctionCaller<IDeviceInfo, IController>(NodesHAL.ShiftControllerAction), new object[] { controller }, "Shifting controller", true, (byte)CommandTypes.CmdZWaveControllerChange) != null;
        }

        /// <summary>
        /// Resets the stick to a new network with only itself in it.
        /// </summary>
        public bool hardReset()
        {
            try
            {
                ControllerManager.DoAction(new ProcedureCaller<IController>(NodesHAL.ResetControllerAction), new object[] { controller }, "Resetting controller", false, (byte)CommandTypes.CmdZWaveSetDefault);
                // The node list is dropped so that it is rebuilt for the reset network.
                resetDevices();
                return true;
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error resetting the controller", ex);
                return false;
            }
        }

        /// <summary>
        /// Sends a firmware image (binary file) to the node, with the manufacturer, firmware id and
        /// checksum that its last firmware report gave; progress comes through onFirmwareStatusChange.
        /// </summary>
        public bool updateFirmware(byte nodeId, string fileName)
        {
            try
            {
                ZNode node = getNode(nodeId);
                byte[] image = File.ReadAllBytes(fileName);
                // The firmware id is stored as hex text and may contain spaces, so "01 0A" gives
                // 0x010A and a null id gives 0. A node not found throws here and the method
                // returns false.
                int firmwareId = Convert.ToInt32((node.firmwareId ?? "0").Replace(" ", ""), 16);

                // The id is set before the update starts so that status events raised during it
                // can be matched to the node. It is cleared again only when starting fails.
                firmwareUpdatingNodeId = nodeId;
                ControllerManager.DoAction(new Action<IController, IDeviceInfo, byte[], byte, byte, byte, byte, byte, byte>(ControllerManager.Actions.ControllerFormActions.ControllerHAL.FirmwareMetaDataUpdateAction),
                    new object[] { controller, node.deviceInfo, image,
                        (byte)(node.manufacturerId >> 8), (byte)node.manufacturerId,
                        (byte)(firmwareId >> 8), (byte)firmwareId,
                        (byte)(node.checksum >> 8), (byte)node.checksum }, "Updating firmware", true, 0);
                return true;
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error updating firmware", ex);
                firmwareUpdatingNodeId = 0;
                return false;
            }
        }

        /// <summary>
        /// The node list is built again from the document model at its next read.
        /// </summary>
        private void resetDevices()
        {
            lock (devicesLocked)
                _devices = null;
        }
        #endregion
    }
}
