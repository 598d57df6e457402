/*
 * Connects to a Z-Wave controller, turns the HAL's incoming events into this class's callbacks,
 * and builds and sends switch, colour, firmware and multi-channel commands. connect finds the
 * device from controllerUri and installs it in the shared ControllerManager.DocumentModel, then
 * wires up the HAL objects and event handlers; disconnect takes those handlers off and closes and
 * disposes the controller. Incoming application frames from CustomLoader are reassembled, parsed
 * by xmlDataManager and passed to processApplicationCommand. Firmware, inclusion and abort events
 * from the HAL become onFirmwareStatusChange, onDeviceIncludeStatusChange and onDeviceError calls,
 * with firmwareUpdatingNodeId as shared state. Each outgoing command is built with
 * xmlDataManager's FillParameters and FillCommand and handed to sendCommand with a queue priority.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Pridevex.ZWave.Application;
using Pridevex.ZWave.Devices;
using SELNERIO.HA.DeviceController.Common;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.Enums;
using Pridevex.PCController.Controllers;
using Pridevex.ZWave.Events;
using SELNERIO.Common;
using Pridevex.ZWave.ZWaveHAL.Actions;

using Pridevex.ZWave.ZWaveXml.Generated;

namespace InControlZWaveController
{
    public partial class Controller
    {
        /// <summary>
        /// Takes this controller off the process-wide handlers and releases the shared controller,
        /// swallowing every exception so a disconnect never throws to its caller.
        /// </summary>
        public void disconnect()
        {
            // The HAL is process-wide: a closed controller must not go on handling (and
            // answering) the frames of the next one, even when the shared model has lost its
            // controller to a failed connect.
            CustomLoader.Instance.OnProcessApplicationCommandHandler -= Instance_OnProcessApplicationCommandHandler;
            // The outer catch also covers Close and Dispose, so a failure there leaves the shared
            // Controller reference as it was and is not reported.
            try
            {
                // The per-connection handlers are only detached when the model still holds a
                // controller; each detach has its own empty catch, so one failing does not stop
                // the others or the Close that follows.
                if (ControllerManager.DocumentModel.Controller != null)
                {
                    try
                    {
                        this.controller.NodeStatusChanged -= controller_NodeStatusChanged;
                    }
                    catch
                    {
                    }

                    try
                    {
                        ControllerManager.Instance.Actions.ControllerFormActions.ControllerHAL.FirmwareMetaDataErrorReceived -= ControllerHAL_FirmwareMetaDataErrorReceived;
                        ControllerManager.Instance.Actions.ControllerFormActions.ControllerHAL.FirmwareMetaDataUpdateProgressChanged -= ControllerHAL_FirmwareMetaDataUpdateProgressChanged;
                        ControllerManager.Instance.Actions.ControllerFormActions.ControllerHAL.FirmwareMetaDataUpdateCompleted -= ControllerHAL_FirmwareMetaDataUpdateCompleted;
                    }
                    catch
                    {
                    }

                    // Close, then Dispose, then clearing the reference, so later checks on
                    // DocumentModel.Controller see null instead of a disposed object.
                    ControllerManager.DocumentModel.Controller.Close();
                    ControllerManager.DocumentModel.Controller.Dispose();
                    ControllerManager.DocumentModel.Controller = null;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Sets isConnecting for the whole call (the finally clears it even when an exception
        /// escapes), replaces any existing controller with the detected one, and then re-registers
        /// every HAL callback and event handler.
        /// </summary>
        void connect()
        {
            // device is assigned inside the delegate and read after DoAction returns, so it only
            // holds a value here if DoAction runs the delegate before returning.
            IController device = null;
            isConnecting = true;
            try
            {
                // The entry-point HAL is finalized before the old controller is closed and the new
                // one is detected.
                ControllerManager.Actions.CommonActions.FinalizeEntryPointHAL();
                if (ControllerManager.DocumentModel.Controller != null)
                {
                    ControllerManager.DocumentModel.Controller.Close();
                    ControllerManager.DocumentModel.Controller.Dispose();
                    ControllerManager.DocumentModel.Controller = null;
                }
                string errorMessage = "";

                // Detection runs through ControllerManager.DoAction; a null controllerUri leaves
                // device null, and the delegate then throws with errorMessage, which stays empty
                // when DetectDevice was never called.
                ControllerManager.DoAction(
                delegate (object d, EventArgs e)
                {
                    try
                    {
                        if (ControllerManager.DocumentModel.Controller != null)
                            ControllerManager.DocumentModel.Controller.Close();
                        //** IP start **//
                        if (controllerUri != null && string.IsNullOrEmpty(controllerUri) == false && controllerUri.Contains("socket:///"))
                        {
                            device = ControllerManager.Actions.CommonActions.DetectDevice(controllerUri, true, out errorMessage);
                        }
                        else
                        {
                            if (controllerUri != null)
                                device = ControllerManager.Actions.CommonActions.DetectDevice(controllerUri, false, out errorMessage);
                        }
                        //** IP stop **//
                        if (device == null)
                        {
                            throw new UnauthorizedAccessException(errorMessage);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    return;
                }, null, "", false, (byte)0);
                // The steps after this block run whenever DoAction returns, whether or not a
                // device was found; SetUpController failures are swallowed, so the HAL wiring
                // below still takes place.
                if (device != null)
                {
                    try
                    {
                        ControllerManager.DocumentModel.SetUpController(device);
                        // The document model gets the device first, and only then is the
                        // controller set up with networkKey.
                        ControllerManager.Actions.CommonActions.SetUpController(networkKey);
                    }
                    catch (Exception)
                    {
                    }

                }

                // Both view-action HALs are fetched from CustomLoader and initialized with the
                // manager's log, exception and XML services, and their queue callbacks point back
                // into ControllerManager.
                CommandClassHAL = Pridevex.ZWave.ZWaveHAL.CustomLoader.CommandClassViewActions;
                this.CommandClassHAL.Initialize(ControllerManager.LogManager, ControllerManager.ExceptionManager, ControllerManager.XmlDataManager);
                CommandClassHAL.AddQueueCommandCallback = ControllerManager.AddQueueCommand;
                // Detaching before attaching keeps a repeated connect from registering the abort
                // handler twice.
                CommandClassHAL.onCommandAborted -= CommandClassHAL_onCommandAborted;
                CommandClassHAL.onCommandAborted += CommandClassHAL_onCommandAborted;

                this.NodesHAL = Pridevex.ZWave.ZWaveHAL.CustomLoader.NodesViewActions;
                this.NodesHAL.Initialize(ControllerManager.LogManager, ControllerManager.ExceptionManager, ControllerManager.XmlDataManager);
                NodesHAL.AddQueueCommandCallback = ControllerManager.AddQueueCommand;
                NodesHAL.ExecuteQueueCommandCallback = ControllerManager.ExecuteQueueCommand;

                this.controller.communicationFailed += Controller_communicationFailed;
                // The HAL objects are process-wide: a handler left from an earlier connect is
                // taken off first, so each message is handled once.
                ControllerManager.Instance.Actions.ControllerFormActions.ControllerHAL.FirmwareMetaDataErrorReceived -= ControllerHAL_FirmwareMetaDataErrorReceived;
                ControllerManager.Instance.Actions.ControllerFormActions.ControllerHAL.FirmwareMetaDataUpdateProgressChanged -= ControllerHAL_FirmwareMetaDataUpdateProgressChanged;
                ControllerManager.Instance.Actions.ControllerFormActions.ControllerHAL.FirmwareMetaDataUpdateCompleted -= ControllerHAL_FirmwareMetaDataUpdateCompleted;
                ControllerManager.Instance.Actions.ControllerFormActions.ControllerHAL.FirmwareMetaDataErrorReceived += ControllerHAL_FirmwareMetaDataErrorReceived;
                ControllerManager.Instance.Actions.ControllerFormActions.ControllerHAL.FirmwareMetaDataUpdateProgressChanged += ControllerHAL_FirmwareMetaDataUpdateProgressChanged;
                ControllerManager.Instance.Actions.ControllerFormActions.ControllerHAL.FirmwareMetaDataUpdateCompleted += ControllerHAL_FirmwareMetaDataUpdateCompleted;
                CustomLoader.Instance.OnProcessApplicationCommandHandler -= Instance_OnProcessApplicationCommandHandler;
                CustomLoader.Instance.OnProcessApplicationCommandHandler += Instance_OnProcessApplicationCommandHandler;

                // The connection start time and the COM device name are recorded only after all
                // wiring has succeeded.
                controllerConnectionStarted = DateTime.Now;
                originalComPortDeviceName = getComName();
                // NodeStatusChanged is attached last, and disconnect detaches it only while the
                // model still holds a controller.
                this.controller.NodeStatusChanged += controller_NodeStatusChanged;
            }
            finally
            {
                isConnecting = false;
            }
        }

        /// <summary>
        /// Handles only add-node progress: INCLUDE_WAIT becomes InclusionStatus.WaitingOnNode for
        /// the source node, and all other commands and statuses are ignored.
        /// </summary>
        private void controller_NodeStatusChanged(NodeStatusChangedEventArgs args)
        {
            if (args.CommandType == CommandTypes.CmdZWaveAddNodeToNetwork)
            {
                switch (args.Status)
                {
                    case NodeStatuses.INCLUDE_WAIT:
                        if (onDeviceIncludeStatusChange != null)
                        {
                            onDeviceIncludeStatusChange(args.SourceNodeId, InclusionStatus.WaitingOnNode);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Status 1 is reported as an error at 0 percent and any other status as complete at 100
        /// percent; firmwareUpdatingNodeId is reset to 0 afterwards even when there is no listener.
        /// </summary>
        private void ControllerHAL_FirmwareMetaDataUpdateCompleted(object sender, FirmwareMDUpdateCompletedEventArgs e)
        {
            if (onFirmwareStatusChange != null)
            {
                if (e.Status == 1)
                {
                    Logger.writeLog("Error updating firmware: " + e.Message);
                    onFirmwareStatusChange(firmwareUpdatingNodeId, FirmwareStatus.Error, 0, e.Message);
                }
                else
                {
                    onFirmwareStatusChange(firmwareUpdatingNodeId, FirmwareStatus.Complete, 100, e.Message);
                }
            }

            firmwareUpdatingNodeId = 0;
        }

        private void ControllerHAL_FirmwareMetaDataUpdateProgressChanged(object sender, FirmwareMDUpdateProgressChangedEventArgs e)
        {
            if (onFirmwareStatusChange != null)
            {
                // The cast to double stops integer counts from truncating the quotient to 0; for
                // example, Current 30 of Maximum 120 gives 25. A Maximum of 0 gives Infinity or
                // NaN instead of an exception.
                onFirmwareStatusChange(firmwareUpdatingNodeId, FirmwareStatus.InProgress, (e.Current / (double)e.Maximum) * 100, "");
            }
        }

        /// <summary>
        /// Reports a metadata error at 0 percent; unlike the completed handler, it leaves
        /// firmwareUpdatingNodeId unchanged.
        /// </summary>
        private void ControllerHAL_FirmwareMetaDataErrorReceived(object sender, FirmwareMetaDataErrorReceivedEventArgs e)
        {
            if (onFirmwareStatusChange != null)
            {
                onFirmwareStatusChange(firmwareUpdatingNodeId, FirmwareStatus.Error, 0, e.Message);
            }
        }

        private void CommandClassHAL_onCommandAborted(byte nodeId)
        {
            if (onDeviceError != null)
            {
                // The node is looked up only when there is a listener, and whatever getNode
                // returns, null included, is passed on unchecked.
                ZNode node = getNode(nodeId);
                onDeviceError(node, "Command was aborted");
            }
        }

        /// <summary>
        /// Logs the failure and then hands the node and command name on to raiseFailedNodeMessage.
        /// </summary>
        private void Controller_communicationFailed(byte nodeId, string command)
        {
            Logger.writeLog(String.Format("Command {0} failed to node {1}", command, nodeId));
            raiseFailedNodeMessage(nodeId, command);
        }

        /// <summary>
        /// Rebuilds the full command-class frame from the HAL event, parses it into values and
        /// dispatches them; any exception is swallowed, so a bad frame never escapes back into the
        /// HAL's event call.
        /// </summary>
        void Instance_OnProcessApplicationCommandHandler(DeviceAppCommandHandlerEventArgs args)
        {
            try
            {
                Pridevex.ZWave.Application.CommandClassValue[] cmdValues = null;
                // For example, command class key 0x26, command key 0x03 and payload {0x63} give
                // the buffer {0x26, 0x03, 0x63}; a null or empty payload leaves just the two key
                // bytes.
                List<byte> buffer = new List<byte>(); //In this case, command class data should start with 2 bytes (command class key, command key)
                buffer.Add(args.CommandClassKey);
                buffer.Add(args.CommandKey);
                if (args.CommandBuffer != null && args.CommandBuffer.Length != 0)
                    buffer.AddRange(args.CommandBuffer);
                xmlDataManager.ParseApplicationObject(buffer.ToArray(), out cmdValues);
                processApplicationCommand(args.SourceNodeId, cmdValues, args);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Nothing is logged when there is no listener or the device is null.
        /// </summary>
        void deviceLog(ZNode device, bool incomingMessage, string logMessage)
        {
            if (onDeviceLog != null && device != null)
                onDeviceLog(device, incomingMessage, logMessage);
        }

        /// <summary>
        /// Sends a multilevel switch GET with an empty parameter list and returns sendCommand's
        /// result.
        /// </summary>
        public bool sendMultiLevelGet(byte nodeId, QueuePriority priority)
        {
            IDeviceInfo nativeDevice = getNativeDevice(nodeId);

            string cmdClass = "COMMAND_CLASS_SWITCH_MULTILEVEL";
            string cmd = "SWITCH_MULTILEVEL_GET";

            Pridevex.ZWave.Application.Command command = xmlDataManager.FindCommand(cmdClass, 2, cmd);

            // Build the params.
            List<ParamValue> paramValues = new List<ParamValue>();
            byte[] byteArray = xmlDataManager.FillParameters(paramValues);

            // Build and save the command that will be sent.
            byte[] commandBytes = xmlDataManager.FillCommand(cmdClass, cmd, byteArray);
            return sendCommand(nativeDevice, commandBytes, null, priority);
        }

        /// <summary>
        /// Builds a multilevel switch SET from the version 2 command definition, with level in its
        /// "value" parameter, and queues it at High priority by default.
        /// </summary>
        public bool sendMultiLevelSet(byte nodeId, byte level, QueuePriority priority = QueuePriority.High)
        {
            IDeviceInfo nativeDevice = getNativeDevice(nodeId);
            string cmdClass = "COMMAND_CLASS_SWITCH_MULTILEVEL";
            string cmd = "SWITCH_MULTILEVEL_SET";

            // Extra log output, limited to these two node ids.
            if (nodeId == 0x79 || nodeId == 0x61)
            {
                Logger.writeLog(String.Format("LIGHTDEBUG: Node {2} SWITCH_MULTILEVEL_SET to {0} priority {1}", level, priority, nodeId));
            }

            Command command = xmlDataManager.FindCommand(cmdClass, 2, cmd);

            // Build the params.
            List<ParamValue> paramValues = new List<ParamValue>();
            // Parameter names are matched in lower case. Only "value" is overwritten; every other
            // parameter keeps what CreateParamValue put in it.
            if (command.Param != null)
            {
                // Loop through the params.
                foreach (Param param in command.Param)
                {
                    // Create the param value.
                    ParamValue paramValue = ParamValue.CreateParamValue(param);

                    paramValues.Add(paramValue);

                    // Set the param value.
                    switch (param.Name.ToLower())
                    {
                        case "value":
                            // Element 0 is written directly, so this relies on CreateParamValue
                            // giving the value parameter at least one byte; sendMcEndPointCommand
                            // adds a byte when the list is empty.
                            paramValue.ByteValueList[0] = level;
                            break;
                    }
                }
            }

            byte[] byteArray = xmlDataManager.FillParameters(paramValues);

            // Build and save the command that will be sent.
            byte[] commandBytes = xmlDataManager.FillCommand(cmdClass, cmd, byteArray);

            return sendCommand(nativeDevice, commandBytes, null, priority);
        }

        /// <summary>
        /// Queues a firmware metadata GET with an empty payload at Normal priority, tied to
        /// commandQueueItem, and returns sendCommand's result, or false when building or sending
        /// throws.
        /// </summary>
        public bool sendFirmwareGet(byte nodeId, CommandQueueItem commandQueueItem)
        {
            IDeviceInfo nativeDevice = getNativeDevice(nodeId);
            try
            {
                string cmdClass = "COMMAND_CLASS_FIRMWARE_UPDATE_MD";
                string cmd = "FIRMWARE_MD_GET";

                byte[] commandBytes = xmlDataManager.FillCommand(cmdClass, cmd, new byte[] { });                
                return sendCommand(nativeDevice, commandBytes, commandQueueItem, QueuePriority.Normal);                
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error during sendFirmwareGet for {1}", ex.Message, nativeDevice.Id);
            }
            return false;
        }

        /// <summary>
        /// Sends the specified level and color levels to the node.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="brightness">The brightness level.</param>
        /// <param name="white">The white level; values from 128 select the cold white channel.</param>
        /// <param name="red">The red level.</param>
        /// <param name="green">The green level.</param>
        /// <param name="blue">The blue level.</param>
        public void sendColorColorSwitchSet(byte nodeId, int? brightness, int white, int red, int green, int blue, QueuePriority priority = QueuePriority.High)
        {
            // A null brightness sends no level command. Values of 100 or more are clamped to 99,
            // and the level goes out as its own multilevel SET before the colour command.
            if (brightness != null)
            {
                if (brightness >= 100)
                    brightness = 99;
                sendMultiLevelSet(nodeId, (byte)brightness, priority);
            }

            IDeviceInfo nativeDevice = getNativeDevice(nodeId);
            //The device SHOULD be sent the color and level at the same time...

            string cmdClass = "COMMAND_CLASS_SWITCH_COLOR";
            string cmdSet = "SWITCH_COLOR_SET";

            if (nodeId == 0x79 || nodeId == 0x61)
            {
                Logger.writeLog(String.Format("LIGHTDEBUG: Node {2} STATE_SET to {0} priority {1}", brightness, priority, nodeId));
            }

            byte[] byteValues;
            int whiteValue = 0; int warmValue = 0;

            // White takes precedence: any positive white zeroes red, green and blue first, so the
            // colour check below can only clear white when white is 0 or less.
            if (white > 0)
            {
                red = 0;
                blue = 0;
                green = 0;
            }
            // From 128 up, white is rescaled into warmValue, which goes in component 1's slot: 191
            // gives (63/127)*255 = 126, and 255 gives 255. Below 128 it goes to whiteValue in
            // component 0's slot: 64 gives 128, and 127 gives 255.
            if (white >= 128)
            {
                warmValue = (byte)(((white - 128.0) / 127) * 255);
            }
            else
            {
                whiteValue = (byte)((((white) / 127.0) * 255));
            }

            ZNode nodeObj = getNode(nodeId);

            if (red > 0 || green > 0 || blue > 0)
            {
                white = 0;
                warmValue = 0;
                whiteValue = 0;
            }

            // whiteValue sends two pairs, components 0 and 1; warmValue sends all five pairs with
            // only component 1 set; otherwise the five pairs carry red, green and blue. White
            // exactly 128 gives a warmValue of 0 with the colours already zeroed, so all five
            // pairs are sent as zero.
            if (whiteValue > 0)
            {
                byteValues = new byte[] {
                    0, //Warm White
                    (byte)whiteValue,
                    1, //Cold White
                    0
                };
            }
            else if (warmValue > 0)
            {
                byteValues = new byte[] {
                    0, //Warm White
                    0,
                    1, //Cold White
                    (byte)warmValue, 
                    2, //Red
                    0,
                    3,
                    0,
                    4,
                    0
                };
            }
            else
            {
                byteValues = new byte[] {
                    0, //Warm White
                    0,
                    1, //Cold White
                    0, 
                    2, //Red
                    (byte)red,
                    3, //Green
                    (byte)green,                    
                    4, //Blue
                    (byte)blue                    
                };
            }

            // The colour set payload starts with the number of component pairs (2 or 5), followed
            // by the component bytes.
            var paramData = new List<byte>();
            // For example, the ten-byte RGB array gives a count byte of 5, followed by its ten
            // bytes.
            paramData.Add((byte)(byteValues.Length / 2));
            paramData.AddRange(byteValues);
            byte[] colorCmd = xmlDataManager.FillCommand(cmdClass, cmdSet, paramData.ToArray());

            sendCommand(nativeDevice, colorCmd, null, priority);
        }

        /// <summary>
        /// Sends the color switch get.
        /// </summary>
        private void sendColorColorSwitchGet(byte nodeId, byte componentId, QueuePriority priority)
        {
            IDeviceInfo nativeDevice = getNativeDevice(nodeId);

            string cmdClass = "COMMAND_CLASS_SWITCH_COLOR";
            string cmd = "SWITCH_COLOR_GET";

            byte[] commandBytes = xmlDataManager.FillCommand(cmdClass, cmd, new byte[] { componentId });

            sendCommand(nativeDevice, commandBytes, null, priority);
        }

        /// <summary>
        /// Sends a multi-channel END_POINT_GET with an empty payload.
        /// </summary>
        public void sendMultiChannelEndPointGet(byte nodeId, QueuePriority priority)
        {
            IDeviceInfo nativeDevice = getNativeDevice(nodeId);

            string cmdClass = "COMMAND_CLASS_MULTI_CHANNEL";
            string cmd = "MULTI_CHANNEL_END_POINT_GET";

            Command command = xmlDataManager.FindCommand(cmdClass, 3, cmd);

            // Build the params.
            List<ParamValue> paramValues = new List<ParamValue>();
            byte[] byteArray = xmlDataManager.FillCommand(cmdClass, cmd, new byte[] { });

            sendCommand(nativeDevice, byteArray, null, priority);
        }

        /// <summary>
        /// Switches an endpoint on with 255 or off with 0, sent inside a multi-channel
        /// encapsulation to epNumber.
        /// </summary>
        public void sendMcEndPointPower(byte nodeId, byte epNumber, QueuePriority priority, bool powered, bool useBinarySet = false)
        {
            IDeviceInfo nativeDevice = getNativeDevice(nodeId);

            //Check device CC's, perfer 0x25 if present
            if (nativeDevice != null && nativeDevice.SupportedCommandClasses != null)
            {
                // When the device lists 0x25 among its command classes, useBinarySet is forced
                // true; a caller's true is always kept, and a caller's false only holds when 0x25
                // is absent or the device or its list is null.
                foreach (byte cc in nativeDevice.SupportedCommandClasses)
                {
                    switch (cc)
                    {
                        case 0x25:
                            useBinarySet = true;
                            break;
                    }
                }
            }

            if (nodeId == 0x79 || nodeId == 0x61)
            {
                Logger.writeLog(String.Format("LIGHTDEBUG: Node {2} sendMcEndPointPower to {0} priority {1}", powered, priority, nodeId));
            }

            if (useBinarySet)
            {
                // Command class 0x25 with command 0x01; the other path uses the BASIC command
                // class with BASIC_SET.
                sendMcEndPointCommand(nodeId, epNumber, priority, 0x25, 0x01, powered ? (byte)255 : (byte)0);
            }
            else
            {
                sendMcEndPointCommand(nodeId, epNumber, priority, COMMAND_CLASS_BASIC.ID, COMMAND_CLASS_BASIC.BASIC_SET.ID, powered ? (byte)255 : (byte)0);
            }
        }

        /// <summary>
        /// Wraps one command (class, command and a single parameter byte) in a version 2
        /// MULTI_CHANNEL_CMD_ENCAP addressed to epNumber; parameters not named below keep their
        /// CreateParamValue defaults.
        /// </summary>
        private void sendMcEndPointCommand(byte nodeId, byte epNumber, QueuePriority priority,
            byte commandClassId, byte commandId, byte commandParameter = 0)
        {
            IDeviceInfo nativeDevice = getNativeDevice(nodeId);

            string cmdClass = "COMMAND_CLASS_MULTI_CHANNEL";
            string cmd = "MULTI_CHANNEL_CMD_ENCAP";

            Command command = xmlDataManager.FindCommand(cmdClass, 2, cmd);

            // Build the params.
            List<ParamValue> paramValues = new List<ParamValue>();
            if (command.Param != null)
            {
                // Loop through the params.
                foreach (Param param in command.Param)
                {
                    // Create the param value.
                    ParamValue paramValue = ParamValue.CreateParamValue(param);

                    paramValues.Add(paramValue);

                    // Set the param value.
                    switch (param.Name.ToLower())
                    {
                        // Each of the four named parameters is handled the same way: a byte is
                        // added when the list is empty, otherwise byte 0 is overwritten. For
                        // example, epNumber 2, class 0x25, command 0x01 and parameter 255 put 2,
                        // 0x25, 0x01 and 255 into these parameters.
                        case "destination_end_point":
                            byte itemEpNumber = epNumber;
                            if (paramValue.ByteValueList.Count == 0)
                                paramValue.ByteValueList.Add(itemEpNumber);
                            else
                                paramValue.ByteValueList[0] = itemEpNumber;
                            break;

                        case "command_class":
                            byte itemCommandClassId = commandClassId;
                            if (paramValue.ByteValueList.Count == 0)
                                paramValue.ByteValueList.Add(itemCommandClassId);
                            else
                                paramValue.ByteValueList[0] = itemCommandClassId;
                            break;

                        case "command":
                            byte itemCommand = commandId;
                            if (paramValue.ByteValueList.Count == 0)
                                paramValue.ByteValueList.Add(itemCommand);
                            else
                                paramValue.ByteValueList[0] = itemCommand;
                            break;

                        case "parameter":
                            byte itemParameter = commandParameter;
                            if (paramValue.ByteValueList.Count == 0)
                                paramValue.ByteValueList.Add(itemParameter);
                            else
                                paramValue.ByteValueList[0] = itemParameter;
                            break;
                    }
                }
            }

            byte[] byteArray = xmlDataManager.FillParameters(paramValues);

            // Build and save the command that will be sent.
            byte[] commandBytes = xmlDataManager.FillCommand(cmdClass, cmd, byteArray);
            sendCommand(nativeDevice, commandBytes, null, priority);
        }

        /// <summary>
        /// The report is stored on the node before listeners are told, so a listener that reads the
        /// node sees the new report under keyName.
        /// </summary>
        private void addCCReport(ZNode node, CommandClassReport report, string keyName)
        {
            node.addCCReport(report, keyName);
            if (onDeviceCCReportChanged != null)
            {
                onDeviceCCReportChanged(node, report, keyName);
            }
        }

        #region Helpers
        /// <summary>
        /// Occurs when a node related event has happened.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="eventType">The type of event that occurred.</param>
        /// <param name="eventValue">The value associated with the event.</param>
        private void raiseEvent(byte nodeId, DeviceEventTypes eventType, object eventValue)
        {
            // Without a listener the event is dropped.
            if (onDeviceEvent != null)
            {
                onDeviceEvent(new DeviceEventArgs
                {
                    deviceId = nodeId,
                    eventType = eventType,
                    eventValue = eventValue
                });
            }
        }

        /// <summary>
        /// Processes the application command that was received.
        /// </summary>
        /// <param name="sourceNodeId">The src node id.</param>
        /// <param name="values">The values.</param>
        /// <param name="args">The device command arguments</param>
        private void processApplicationCommand(byte sourceNodeId, Pridevex.ZWave.Application.CommandClassValue[] values, DeviceAppCommandHandlerEventArgs args)
        {
            // Forwards to the four-argument overload with null as its second argument.
            processApplicationCommand(sourceNodeId, null, values, args);
        }
        #endregion
    }
}
