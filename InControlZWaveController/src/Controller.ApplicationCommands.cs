/*
 * Dispatches each decoded Z-Wave application command from a node by its command name and updates
 * the matching node object. Updates include the node's level, its per-key command class reports,
 * thermostat, lock, configuration and manufacturer data, and its error counters. It also raises
 * device events and the controller's callbacks. Every value runs through the same steps: a
 * poll-error recovery notice, an optional audit log line, a device log entry, a last-communication
 * timestamp, the command switch, and finally the release of any queued command waiting on that
 * node in queueWaitHandles. Multi-channel and multi-command encapsulations are unpacked and their
 * embedded commands are parsed again by xmlDataManager before being sent back through
 * processApplicationCommand. State is shared through getNode's node objects, the devices list,
 * queueWaitHandles and the callback fields, so the order of updates within a case decides what
 * listeners see.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using Pridevex.ZWave.Application;
using Pridevex.ZWave.Events;

namespace InControlZWaveController
{
    public partial class Controller
    {
        /// <summary>
        /// Handles one batch of parsed values from one node. endPoint is only non-null when the
        /// values were unpacked from a multi-channel encapsulation below, and the meter case uses
        /// it to prefix report names. The recursive calls made here pass null for e.
        /// </summary>
        private void processApplicationCommand(byte sourceNodeId, int? endPoint, CommandClassValue[] values, DeviceAppCommandHandlerEventArgs e)
        {
            // Node id zero is dropped before any lookup. It gets no recovery notice, no logging,
            // no timestamp and no wait-handle release.
            if (sourceNodeId == 0)
                return;

            // Each value is handled on its own, through recovery, audit, logging, timestamp,
            // dispatch and wait-handle release. A return inside the switch leaves the whole
            // method, so values later in the same array are then not handled.
            foreach (CommandClassValue value in values)
            {
                // Most cases reuse paramName to hold the lower-cased parameter definition name.
                // Their inner switches therefore compare against lower-case names such as
                // "scene_number", whatever case the definition uses.
                string paramName = null;

                // The node is fetched again for every value. The recovery check below reads it
                // without a null test, so this step relies on getNode returning a node for each
                // non-zero id that reaches it.
                ZNode comSource = getNode(sourceNodeId);
                ZNode zNodeSource = getNode(sourceNodeId);

                // Is there an error withe the device?
                if (zNodeSource.hasPollError)
                {
                    // Set the status back to false
                    zNodeSource.hasPollError = false;

                    // Notifiy the recipient of the oject the device has recovered
                    if (onDeviceRecovered != null)
                        onDeviceRecovered(zNodeSource);
                }

                // Is this an audit node?
                if (isAuditNode(sourceNodeId))
                {
                    // write this to the log file
                    string data = "";
                    // The audit text is built inside a try, so a value whose parameters or data
                    // cannot be read is still logged with whatever was appended before the
                    // failure. Example: parameter texts "01" and "FF" with Data 37, 3, 255 give
                    // "01,FF,{37 3 255 }".
                    try
                    {
                        foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                        {
                            data += pTemp.TextValue + ",";
                        }
                        data += "{";
                        foreach (byte b in value.Data)
                        {
                            data += b + " ";
                        }
                        data += "}";
                    }
                    catch { }
                    // The format indexes do not follow argument order: {2} is the receive time,
                    // {3} the audit text and {4} the command class version. The log therefore
                    // reads node, command, version, data, then received time.
                    Logger.writeLog(string.Format("Node Audit:\r\n\tNode: {0}\r\n\tCommand: {1}\r\n\tVersion: {4}\r\n\tData: {3}\r\n\tReceived: {2}\r\n", sourceNodeId, value.CommandValue.CommandDefinition.Name,
                        DateTime.Now,
                        data, value.CommandClassDefinition.Version));
                }

                // A failing device-log write is swallowed, so it cannot stop the command from
                // reaching the switch below.
                try
                {
                    // Log to the device log
                    deviceLog(comSource, true, String.Format("Device sent command {0}", value.CommandValue.CommandDefinition.Name));
                }
                catch (Exception)
                {
                }

                // Set the time we had the last communication with the device
                try
                {
                    // lastCommunication is stamped for every command, including ones the switch
                    // only logs or ignores.
                    comSource.lastCommunication = DateTime.Now;
                }
                catch { }
                // Dispatch is on the command definition name string. C# string switches compare
                // ordinally and case-sensitively, so each case label must match the definition's
                // name exactly.
                string commandName = value.CommandValue.CommandDefinition.Name;

                // perform the correct processs for the command  received
                switch (commandName)
                {
                    // Report back the irrigation system info
                    #region IRRIGATION_SYSTEM_INFO_REPORT
                    case "IRRIGATION_SYSTEM_INFO_REPORT":
                        {
                            // The report is built from every parameter value. It is stored on the
                            // node only when getNode returns an IrrigationZNode, and other node
                            // kinds leave the report behind.
                            CcIrrigationReport report = new CcIrrigationReport(value.CommandValue.ParamValues);
                            IrrigationZNode irrigationNode = getNode(sourceNodeId) as IrrigationZNode;
                            if (irrigationNode != null)
                                irrigationNode.irrigationReport = report;
                            break;
                        }
                    #endregion

                    // Report back the irrigation valve info
                    #region IRRIGATION_VALVE_INFO_REPORT
                    case "IRRIGATION_VALVE_INFO_REPORT":
                        {
                            CcIrrigationValveInfoReport report = new CcIrrigationValveInfoReport(value.CommandValue.ParamValues);
                            IrrigationZNode irrigationNode =  getNode(sourceNodeId) as IrrigationZNode;
                            break;
                        }
                    #endregion

                    #region CENTRAL_SCENE_NOTIFICATION
                    // Each of the three values is the first byte of its named parameter. A
                    // parameter that is absent leaves its default of zero, so a notification with
                    // no scene_number reports scene 0.
                    case "CENTRAL_SCENE_NOTIFICATION":
                        {
                            byte sequence = 0;
                            byte keyAttributes = 0;
                            int sceneNumber = 0;
                            foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                            {
                                paramName = pTemp.ParamDefinition.Name.ToLower();
                                switch (paramName)
                                {
                                    case "sequence_number":
                                        sequence = pTemp.ByteValueList[0];
                                        break;
                                    case "key_attributes":
                                        keyAttributes = pTemp.ByteValueList[0];
                                        break;
                                    case "scene_number":
                                        sceneNumber = pTemp.ByteValueList[0];
                                        break;
                                }
                            }

                            // The onSceneActivated callback and the CentralSceneActivated device
                            // event both happen inside this check. With no callback attached, the
                            // notification changes nothing. sceneNumber comes from a single byte,
                            // so the cast back to byte cannot lose bits.
                            if (onSceneActivated != null)
                            {
                                // Update the inControl Level!
                                ZNode node = getNode(sourceNodeId);
                                onSceneActivated(node, (byte)sceneNumber);

                                raiseEvent(sourceNodeId, DeviceEventTypes.CentralSceneActivated, sceneNumber);
                            }
                        }
                        break;
                    #endregion

                    #region SECURITY_COMMANDS_SUPPORTED_REPORT
                    // Every command_class_support parameter hands its whole byte list of class ids
                    // to saveDeviceSupportedSecureClasses for the node. reports_to_follow is
                    // matched but not acted on, so when a report spans several frames each frame's
                    // list goes to its own call.
                    case "SECURITY_COMMANDS_SUPPORTED_REPORT":
                        {
                            foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                            {
                                paramName = pTemp.ParamDefinition.Name.ToLower();
                                switch (paramName)
                                {
                                    case "reports_to_follow":
                                        break;
                                    case "command_class_support":
                                        {
                                            List<byte> supportedClasses = pTemp.ByteValueList;
                                            saveDeviceSupportedSecureClasses(sourceNodeId, supportedClasses);
                                            break;
                                        }
                                }
                            }
                        }
                        break;
                    #endregion

                    #region ZWAVEPLUS_INFO_REPORT
                    case "ZWAVEPLUS_INFO_REPORT":
                        {
                            foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                            {
                                paramName = pTemp.ParamDefinition.Name.ToLower();
                                switch (paramName)
                                {
                                    case "role_type":
                                        break;
                                    case "node_type":
                                        break;
                                    case "z_wave_version":
                                        break;
                                    case "source_end_point":
                                        break;
                                    case "installer_icon_type":
                                        int.Parse(pTemp.TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber);
                                        break;
                                    case "user_icon_type":
                                        break;

                                }
                            }
                        }
                        break;
                    #endregion

                    #region BARRIER_OPERATOR_REPORT
                    // The whole case sits in a try, so any failure is logged under "Barrier
                    // Operator Report" instead of leaving the method. The v1 name "state" and the
                    // v2 name "barrier_state" both supply the state byte and its display text.
                    case "BARRIER_OPERATOR_REPORT":
                        try
                        {
                            byte state = 0;
                            string stateText = "";
                            foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                            {
                                paramName = pTemp.ParamDefinition.Name.ToLower();
                                switch (paramName)
                                {
                                    case "state":
                                    case "barrier_state": //(V2)
                                        state = pTemp.ByteValueList[0];
                                        stateText = pTemp.TextValue;
                                        break;
                                }
                            }
                            // StatusChanged is raised by comparing against the stored level before
                            // it is overwritten. Moving the assignment above the comparison would
                            // mean the event never fires.
                            ZNode node = getNode(sourceNodeId);
                            if (node.level != state)
                            {
                                raiseEvent(sourceNodeId, DeviceEventTypes.StatusChanged, state);
                            }
                            node.level = state;

                            //v2 report
                            try
                            {
                                // The v2 report lives under the fixed key "barrierState". The
                                // first report creates it with the display name "Barrier State",
                                // and later reports only refresh its text and value. A failure
                                // here is swallowed so the level callback below still runs.
                                string key = "barrierState";
                                CommandClassReport rep = node.getCCReport(key);
                                if (rep == null)
                                {
                                    rep = new CommandClassReport();
                                    rep.commandClassName = "BARRIER_OPERATOR_REPORT";
                                    rep.displayValue = stateText;
                                    rep.displayName = "Barrier State";
                                    rep.val = state;
                                    node.addCCReport(rep, key);
                                }
                                else
                                {
                                    rep.displayValue = stateText;
                                    rep.val = state;
                                }
                            }
                            catch { }
                            // onDeviceLevelChanged fires for every barrier report, whether or not
                            // the state changed.
                            if (onDeviceLevelChanged != null)
                                onDeviceLevelChanged(node);
                        }
                        catch (Exception ex)
                        {
                            Logger.writeLog("Barrier Operator Report", ex);
                        }
                        break;
                    #endregion

                    #region MULTI_CHANNEL_CMD_ENCAP
                    // Unpacks a multi-channel frame. The embedded class and command, the first
                    // parameter byte (as level) and the source endpoint are each read from the
                    // first byte of their named parameter. parms keeps the whole parameter list so
                    // the command can be parsed again when it is not a level report.
                    case "MULTI_CHANNEL_CMD_ENCAP":
                        // These variables are declared at case level without braces, so they share
                        // the switch block's scope. Later cases in this switch cannot declare
                        // variables with the same names.
                        int channelCmd = 0, channelParam = 0, level = 0, targetEndpoint = 0;
                        List<byte> parms = null;

                        foreach (ParamValue pram in value.CommandValue.ParamValues)
                        {
                            paramName = pram.ParamDefinition.Name.ToLower();
                            switch (paramName)
                            {
                                case "command_class":
                                    channelCmd = pram.ByteValueList[0];
                                    break;
                                case "command":
                                    channelParam = pram.ByteValueList[0];
                                    break;
                                case "parameter":
                                    level = pram.ByteValueList[0];
                                    parms = pram.ByteValueList;
                                    break;
                                case "source_end_point":
                                    targetEndpoint = pram.ByteValueList[0];
                                    break;
                                case "destination_end_point":
                                    break;
                                case "bit_address":
                                    break;
                            }
                        }

                        // logic to process the multi-channel report
                        if (channelCmd == Pridevex.ZWave.ZWaveXml.Generated.COMMAND_CLASS_BASIC.ID &&
                            (channelParam == Pridevex.ZWave.ZWaveXml.Generated.COMMAND_CLASS_BASIC.BASIC_REPORT.ID ||
                            channelParam == Pridevex.ZWave.ZWaveXml.Generated.COMMAND_CLASS_BASIC.BASIC_SET.ID))
                        {
                            // Update the inControl Level!
                            ZNode node = getNode(sourceNodeId);
                            // An endpoint whose report is not made yet (by the endpoint report) has no level to keep.
                            var endpointReport = (CommandClassReports.MultiChannelEndpointReport)node.getCCReport(CommandClassReports.MultiChannelEndpointReport.getKey(targetEndpoint));
                            // Example: an embedded basic report from source endpoint 2 carrying
                            // parameter 99 sets the level of the report stored under
                            // MultiChannelEndpointReport.getKey(2) to 99. The node-level callback
                            // fires even when that endpoint report was never created.
                            if (endpointReport != null)
                                endpointReport.level = level;
                            if (onDeviceLevelChanged != null)
                                onDeviceLevelChanged(node);
                            // This break leaves the switch, so the "MC: Unprocessed command" log
                            // is skipped. The shared wait-handle check after the switch still runs
                            // for this value.
                            break;
                        }
                        else if (channelCmd == 37 && channelParam == 3)
                        {
                            // Update the inControl Level!
                            ZNode node = getNode(sourceNodeId);
                            // An endpoint whose report is not made yet (by the endpoint report) has no level to keep.
                            var endpointReport = (CommandClassReports.MultiChannelEndpointReport)node.getCCReport(CommandClassReports.MultiChannelEndpointReport.getKey(targetEndpoint));
                            // The literal class 37 with command 3 gets the same treatment as the
                            // basic report above. The first parameter byte becomes the endpoint
                            // report's level, and only if that report already exists.
                            if (endpointReport != null)
                                endpointReport.level = level;
                            if (onDeviceLevelChanged != null)
                                onDeviceLevelChanged(node);
                            break;
                        }
                        else
                        {
                            // Any other embedded command is rebuilt as class byte, command byte,
                            // then its parameter bytes. For example, class 49, command 5 and
                            // parameters 1, 2 become 49, 5, 1, 2. That array is then parsed again
                            // by xmlDataManager into command class values.
                            List<byte> args = new List<byte>();
                            args.Add((byte)channelCmd);
                            args.Add((byte)channelParam);
                            if (parms != null)
                                args.AddRange(parms);
                            CommandClassValue[] parsedValues;
                            xmlDataManager.ParseApplicationObject(args.ToArray(), out parsedValues);
                            CommandClassValue[] vals = new CommandClassValue[] { parsedValues[parsedValues.Length - 1] };
                            // Every parsed value is handled by a recursive call with
                            // targetEndpoint as endPoint and null event args. For example, an
                            // embedded meter report from endpoint 2 is named "EP2 ...". endPoint
                            // is a nullable int that receives a plain int here, so even endpoint 0
                            // gives an "EP0 " prefix.
                            foreach (CommandClassValue newValue in parsedValues)
                            {
                                processApplicationCommand(sourceNodeId, targetEndpoint, new CommandClassValue[] { newValue }, null);
                            }
                            // The log line is written after the recursive handling, for every
                            // command that takes this branch.
                            Logger.writeLog(String.Format("MC: Unprocessed command: {0}, {1}, {2}", channelCmd, channelParam, level));

                        }
                        break;
                    #endregion

                    #region MULTI_CHANNEL_END_POINT_REPORT
                    // Builds the per-endpoint reports that the encapsulation case above updates.
                    // The first byte of end_points gives the count, and endpoints are numbered
                    // from 1 up to that count. Example: a count of 3 when endpoint 1 already has a
                    // report creates reports for 2 and 3 and queues two basic gets. Endpoints that
                    // already have a report are left alone and are not asked again.
                    case "MULTI_CHANNEL_END_POINT_REPORT":
                        int epCount = 0;
                        // The foreach has no braces; the try is its body. A failure on one
                        // parameter skips only that parameter, and the case continues with the
                        // next one.
                        foreach (ParamValue pTest in value.CommandValue.ParamValues)
                            try
                            {
                                paramName = pTest.ParamDefinition.Name.ToLower();
                                switch (paramName)
                                {
                                    case "end_points":
                                        epCount = pTest.ByteValueList[0];
                                        for (int cnt = 1; cnt <= epCount; cnt++)
                                        {
                                            CommandClassReport report = comSource.getCCReport(CommandClassReports.MultiChannelEndpointReport.getKey(cnt));
                                            if (report == null)
                                            {
                                                report = new CommandClassReports.MultiChannelEndpointReport();
                                                report.commandClassName = value.CommandValue.CommandDefinition.Name;
                                                ((CommandClassReports.MultiChannelEndpointReport)report).epNum = cnt;
                                                ((CommandClassReports.MultiChannelEndpointReport)report).level = 0;
                                                // The report is registered before the get is queued.
                                                // A basic report for that endpoint that later
                                                // arrives in a multi-channel encapsulation then
                                                // finds a report to store its level in.
                                                addCCReport(comSource, report, CommandClassReports.MultiChannelEndpointReport.getKey(cnt));
                                                sendMcEndPointCommand(sourceNodeId, (byte)cnt, QueuePriority.Normal, Pridevex.ZWave.ZWaveXml.Generated.COMMAND_CLASS_BASIC.ID, Pridevex.ZWave.ZWaveXml.Generated.COMMAND_CLASS_BASIC.BASIC_GET.ID, 0);
                                            }
                                        }
                                        break;
                                }
                            }
                            catch { }
                        break;
                    #endregion

                    #region SECURITY_MESSAGE_ENCAPSULATION
                    // Each parameter is read inside its own try. A failure is logged and the loop
                    // moves on to the next parameter.
                    case "SECURITY_MESSAGE_ENCAPSULATION":

                        foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                        {
                            try
                            {

                                paramName = pTemp.ParamDefinition.Name.ToLower();
                                switch (paramName)
                                {
                                    case "command_class_identifier":
                                        byte security_cmd_class_id = pTemp.ByteValueList[0];
                                        break;
                                    case "command_identifier":
                                        byte security_cmd_id = pTemp.ByteValueList[0];
                                        break;
                                    case "command_byte":
                                        byte commandByte = pTemp.ByteValueList[0];
                                        break;
                                    case "number_of_commands":
                                        byte numOfCmds = pTemp.ByteValueList[0];
                                        break;
                                    case "command_length":
                                        byte cmdLength = pTemp.ByteValueList[0];
                                        break;
                                    case "command_class":
                                        byte secCmdClass = pTemp.ByteValueList[0];
                                        break;
                                    case "command":
                                        byte secCmd = pTemp.ByteValueList[0];
                                        break;
                                    case "":
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.writeLog("Error processing MULTI_CMD_ENCAP", ex);
                            }
                        }

                        break;
                    #endregion

                    #region APPLICATION_BUSY
                    // Each busy reply adds one to the total, consecutive and application-busy
                    // error counters. Nothing in this method lowers the consecutive count, and the
                    // wake-up case below skips its refresh requests once that count reaches 4.
                    case "APPLICATION_BUSY":
                        {
                            ZNode busyNode = getNode(sourceNodeId);
                            busyNode.errorCount = busyNode.errorCount + 1;
                            busyNode.consequtiveErrorCount = busyNode.consequtiveErrorCount + 1;
                            busyNode.appBusyError = busyNode.appBusyError + 1;
                        }
                        break;
                    #endregion

                    #region THERMOSTAT_SETPOINT_SUPPORTED_REPORT
                    case "THERMOSTAT_SETPOINT_SUPPORTED_REPORT":

                        // A setpoint supported report is what turns a plain node into a thermostat
                        // node. The setpoint report case further down ignores nodes that have not
                        // been converted.
                        ZNode setpointSupportNode = getNode(sourceNodeId);

                        // Convert any normal thermostat into a thermostat node
                        ThermostatZNode thermostatNode = setpointSupportNode as ThermostatZNode;
                        // A node that is not already a thermostat is wrapped in a new
                        // ThermostatZNode built from its device info, which takes its place in the
                        // device list. The setpoints below are added to that new object.
                        if (thermostatNode == null)
                        {
                            // The replacement is built from the old node's deviceInfo and stored
                            // at the old node's index in devices. This relies on the original
                            // object still being in the list. Any other reference to the old
                            // object keeps pointing at it, not at the new thermostat node.
                            thermostatNode = new ThermostatZNode(setpointSupportNode.deviceInfo);
                            devices[devices.IndexOf(setpointSupportNode)] = thermostatNode;
                            setpointSupportNode = thermostatNode;
                        }

                        // The first parameter's bytes form a bitmask in which bit j of byte i
                        // marks setpoint type position i*8+j. Example: bytes 0x06 and 0x01 set
                        // bits 1 and 2 of byte 0 and bit 0 of byte 1. That gives positions 1, 2
                        // and 8, which map to Heating1, Cooling1 and DryAir.
                        for (int i = 0; i < value.CommandValue.ParamValues[0].ByteValueList.Count; i++)
                        {
                            for (int j = 0; j < 8; j++)
                            {
                                if ((value.CommandValue.ParamValues[0].ByteValueList[i] & (1 << j)) != 0)
                                {
                                    int typePos = (i << 3) + j;

                                    // Positions the switch does not list, such as 0, 3 to 6, or
                                    // anything above 13, keep this Heating1 default.
                                    ThermostatZNodeSetPointTypes nodetype = ThermostatZNodeSetPointTypes.Heating1;
                                    switch (typePos)
                                    {
                                        case 1:
                                            nodetype = ThermostatZNodeSetPointTypes.Heating1;
                                            break;
                                        case 2:
                                            nodetype = ThermostatZNodeSetPointTypes.Cooling1;
                                            break;
                                        case 7:
                                            nodetype = ThermostatZNodeSetPointTypes.Furnace;
                                            break;
                                        case 8:
                                            nodetype = ThermostatZNodeSetPointTypes.DryAir;
                                            break;
                                        case 9:
                                            nodetype = ThermostatZNodeSetPointTypes.MoistAir;
                                            break;
                                        case 10:
                                            nodetype = ThermostatZNodeSetPointTypes.AutoChangeOver;
                                            break;
                                        case 11:
                                            nodetype = ThermostatZNodeSetPointTypes.EnergyHeat;
                                            break;
                                        case 12:
                                            nodetype = ThermostatZNodeSetPointTypes.EnergyCool;
                                            break;
                                        case 13:
                                            nodetype = ThermostatZNodeSetPointTypes.AwayHeating;
                                            break;
                                    }

                                    // A fresh setpoint with only its type set is added for each
                                    // set bit. What happens to an existing entry of the same type
                                    // is up to addSetpoint.
                                    ThermostatZNodeSetPoint setPoint = new ThermostatZNodeSetPoint();
                                    setPoint.setpointType = nodetype;

                                    thermostatNode.addSetpoint(setPoint);

                                    // The callback fires once per set bit, so a mask with three
                                    // supported types produces three calls.
                                    if (onDeviceLevelChanged != null)
                                        onDeviceLevelChanged(thermostatNode);
                                }
                            }
                        }

                        // store the list of supported setpoints
                        try
                        {
                            // The saved text is each stored setpoint's type name prefixed with
                            // '|', for example "|Heating1|Cooling1", in the setpoints dictionary's
                            // enumeration order. Failures while building or saving it are
                            // swallowed.
                            StringBuilder setpointList = new StringBuilder();
                            if (thermostatNode.setpoints != null)
                            {
                                foreach (ThermostatZNodeSetPoint storedPoint in thermostatNode.setpoints.Values)
                                    setpointList.AppendFormat("|{0}", storedPoint.setpointType);
                            }
                            dataAccessor.saveData(thermostatNode.nodeId, "setpoints", setpointList.ToString());
                        }
                        catch { }
                        break;
                    #endregion

                    #region THERMOSTAT_SETPOINT_REPORT
                    case "THERMOSTAT_SETPOINT_REPORT":
                        {
                            // Only nodes already converted to ThermostatZNode by the supported
                            // report are handled. A setpoint report from any other node leaves the
                            // switch without changes.
                            ThermostatZNode zThermostatNode = getNode(sourceNodeId) as ThermostatZNode;
                            if (zThermostatNode == null)
                                break;

                            // precision and scale are kept alongside the raw value rather than
                            // applied to it. A reading of "00 48" is stored as 72, together with
                            // the precision and scale that say how to read it.
                            int scale = 0;
                            int precision = 0;
                            int setpointIntType = 0;
                            int value_ = 0;
                            foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                            {
                                paramName = pTemp.ParamDefinition.Name.ToLower();
                                switch (paramName)
                                {
                                    case "size":
                                        byte size = pTemp.ByteValueList[0];
                                        break;
                                    case "precision":
                                        precision = pTemp.ByteValueList[0];
                                        break;
                                    case "scale":
                                        scale = pTemp.ByteValueList[0];
                                        break;
                                    case "setpoint_type":
                                        setpointIntType = pTemp.ByteValueList[0];
                                        break;
                                    case "value":
                                        try
                                        {
                                            // Spaces are removed before the hex parse, so "00 48"
                                            // becomes "0048", which is 72. TryParse does not throw
                                            // on bad text, and on failure it leaves value_ at 0.
                                            int.TryParse(pTemp.TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out value_);
                                        }
                                        catch (Exception) { }
                                        break;
                                }
                            }

                            // The setpoint_type byte is cast straight to the enum. Here the enum
                            // is indexed by the raw type number, while the supported-report case
                            // maps bit positions through its own switch.
                            ThermostatZNodeSetPointTypes type = (ThermostatZNodeSetPointTypes)setpointIntType;

                            ThermostatZNodeSetPoint point = null;
                            if (zThermostatNode.setpoints.ContainsKey(type) == true)
                                point = zThermostatNode.setpoints[type];
                            else
                            {
                                point = new ThermostatZNodeSetPoint();
                                point.setpointType = type;
                                zThermostatNode.addSetpoint(point);
                            }

                            if (point != null)
                            {
                                // The stored setpoint is updated through the dictionary indexer.
                                // This works both when the point was found and when it was just
                                // added under the same type key.
                                zThermostatNode.setpoints[type].precisionScaleValue.precision = precision;
                                zThermostatNode.setpoints[type].precisionScaleValue.scale = scale;
                                zThermostatNode.setpoints[type].precisionScaleValue.val = value_;

                                // A separate report keyed by the command name and the type name
                                // mirrors the setpoint in the node's report collection. A new
                                // report object is built each time and handed to addCCReport under
                                // that key.
                                string key = SensorMultiLevelReport.getKey(value.CommandValue.CommandDefinition.Name, type.ToString());
                                SensorMultiLevelReport report = new SensorMultiLevelReport(key);
                                report.commandClassName = value.CommandValue.CommandDefinition.Name;
                                report.sensorType = type.ToString();
                                report.precisionScaleValue.precision = precision;
                                report.precisionScaleValue.scale = scale;
                                report.precisionScaleValue.val = value_;

                                addCCReport(zThermostatNode, report, key);
                            }

                            if (onDeviceLevelChanged != null)
                                onDeviceLevelChanged(zThermostatNode);
                        }
                        break;
                    #endregion

                    #region THERMOSTAT_OPERATING_STATE_REPORT
                    case "THERMOSTAT_OPERATING_STATE_REPORT":
                        {
                            // Only thermostat nodes are updated. Any failure inside the try is
                            // swallowed, which also skips the callback.
                            ZNode node = getNode(sourceNodeId);
                            ThermostatZNode zThermostatNode = node as ThermostatZNode;
                            if (zThermostatNode == null)
                                break;

                            try
                            {
                                int statusInt;
                                // The first parameter's text is tried first as a hex number, so
                                // "02" becomes state 2. If that fails, the text is tried as an
                                // enum member name. If neither parse succeeds, the state stays as
                                // it was, but the callback still fires.
                                if (Int32.TryParse(value.CommandValue.ParamValues[0].TextValue, System.Globalization.NumberStyles.HexNumber, null, out statusInt))
                                    zThermostatNode.operatingState = (ThermostatZNodeOperatingStates)statusInt;
                                else
                                {
                                    ThermostatZNodeOperatingStates state;
                                    if (Enum.TryParse(value.CommandValue.ParamValues[0].TextValue, out state))
                                        zThermostatNode.operatingState = state;
                                }
                                if (onDeviceLevelChanged != null)
                                    onDeviceLevelChanged(node);
                            }
                            catch (Exception) { }
                            break;
                        }
                    #endregion

                    #region THERMOSTAT_FAN_MODE_REPORT
                    case "THERMOSTAT_FAN_MODE_REPORT":
                        {
                            ZNode node = getNode(sourceNodeId);
                            ThermostatZNode zThermostatNode = node as ThermostatZNode;
                            if (zThermostatNode == null)
                                break;

                            try
                            {
                                foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                                {
                                    paramName = pTemp.ParamDefinition.Name.ToLower();
                                    switch (paramName)
                                    {
                                        case "fan_mode":
                                            // The first byte of fan_mode is cast directly to the
                                            // enum. A report without that parameter still triggers
                                            // the callback with the old mode.
                                            zThermostatNode.fanMode = (ThermostatZNodeFanMode)pTemp.ByteValueList[0];
                                            break;
                                    }
                                }
                                if (onDeviceLevelChanged != null)
                                    onDeviceLevelChanged(node);
                            }
                            catch { }
                            break;
                        }
                    #endregion

                    #region THERMOSTAT_FAN_STATE_REPORT
                    case "THERMOSTAT_FAN_STATE_REPORT":
                        {
                            ZNode node = getNode(sourceNodeId);
                            ThermostatZNode zThermostatNode = node as ThermostatZNode;
                            if (zThermostatNode == null)
                                break;

                            try
                            {
                                foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                                {
                                    paramName = pTemp.ParamDefinition.Name.ToLower();
                                    switch (paramName)
                                    {
                                        case "fan_operating_state":
                                            // The first byte of fan_operating_state is cast
                                            // directly to the enum. An exception here is swallowed
                                            // and skips the callback.
                                            zThermostatNode.fanState = (TheremostatZNodeFanState)pTemp.ByteValueList[0];
                                            break;
                                    }
                                }
                                if (onDeviceLevelChanged != null)
                                    onDeviceLevelChanged(node);
                            }
                            catch { }
                            break;
                        }
                    #endregion

                    #region MULTI_CMD_ENCAP
                    case "MULTI_CMD_ENCAP":

                        // extract the command data from the multicmd and pass back.
                        try
                        {
                            // Reads the command count from the number_of_commands parameter. If
                            // that parameter is missing, FirstOrDefault yields null, and the
                            // resulting exception is caught and logged below.
                            byte numberOfCommands = (byte)value.CommandValue.ParamValues.Where(p => p.ParamDefinition.Name.ToLower() == "number_of_commands").FirstOrDefault().ByteValueList[0];
                            // Embedded commands are walked in the raw frame rather than in the
                            // parsed parameters. Each one is a length byte, a class byte, a
                            // command byte, then length-2 data bytes. The first length byte sits
                            // at index 3.
                            int pos = 3;
                            for (int i = 0; i < numberOfCommands; i++)
                            {
                                if (pos >= value.Data.Length)
                                    break;
                                byte cmdLength = value.Data[pos];
                                // each embedded command holds at least its class and command bytes and must fit in the frame
                                if (cmdLength < 2 || pos + cmdLength >= value.Data.Length)
                                    break;
                                byte cmdClass = value.Data[++pos];
                                byte cmd = value.Data[++pos];
                                List<byte> cmdData = new List<byte>();
                                // ++pos in the initializer runs once, moving pos onto the first
                                // data byte, and the bound uses that updated pos. Trace with a
                                // length of 4 at index 3: the class is at 4, the command at 5, and
                                // the data at 6 and 7.
                                for (int j = ++pos; j < (pos + cmdLength - 2); j++)
                                {
                                    cmdData.Add(value.Data[j]);
                                }
                                // Moves pos to the next embedded command's length byte. In the
                                // trace above, pos goes from 6 to 8.
                                pos = pos + cmdLength - 2;

                                List<byte> bytes = new List<byte>();
                                bytes.Add(cmdClass);
                                bytes.Add(cmd);
                                bytes.AddRange(cmdData);

                                CommandClassValue[] vals;
                                xmlDataManager.ParseApplicationObject(bytes.ToArray(), out vals);
                                // Only the last of the parsed values is handed to the
                                // three-argument processApplicationCommand overload, with null
                                // event args. Each embedded command is processed before the next
                                // one is read from the frame.
                                processApplicationCommand(sourceNodeId, new CommandClassValue[] { vals[vals.Length - 1] }, null);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.writeLog("Error processing MULTI_CMD_ENCAP", ex);
                        }
                        // This second pass reads each parameter inside its own try. A failure is
                        // logged and the loop continues with the next parameter.
                        foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                        {
                            try
                            {
                                paramName = pTemp.ParamDefinition.Name.ToLower();
                                switch (paramName)
                                {
                                    case "number_of_commands":
                                        byte numOfCmds = pTemp.ByteValueList[0];
                                        break;
                                    case "command_length":
                                        byte cmdLength = pTemp.ByteValueList[0];
                                        break;
                                    case "command_class":
                                        byte cmdClass = pTemp.ByteValueList[0];
                                        break;
                                    case "command":
                                        byte cmd = pTemp.ByteValueList[0];
                                        break;
                                    case "":
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.writeLog("Error processing MULTI_CMD_ENCAP", ex);
                            }
                        }

                        break;
                    #endregion

                    #region THERMOSTAT_MODE_REPORT
                    case "THERMOSTAT_MODE_REPORT":
                        {
                            ZNode node = getNode(sourceNodeId);
                            ThermostatZNode zThermostatNode = node as ThermostatZNode;
                            // Only thermostat nodes are updated. The mode is the first byte of the
                            // mode parameter, cast to the enum.
                            if (zThermostatNode == null)
                                break;

                            try
                            {
                                foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                                {
                                    paramName = pTemp.ParamDefinition.Name.ToLower();
                                    switch (paramName)
                                    {
                                        case "mode":
                                            zThermostatNode.operatingMode = (ThermostatZNodeSystemMode)pTemp.ByteValueList[0];
                                            break;
                                    }
                                }
                                if (onDeviceLevelChanged != null)
                                    onDeviceLevelChanged(node);
                            }
                            catch { }
                            break;
                        }
                    #endregion

                    #region METER_REPORT
                    case "METER_REPORT":
                        {
                            // Meter values are collected from the named parameters. The meter
                            // value, previous value and delta time are parsed from hex text with
                            // spaces removed, and a failed parse leaves 0.
                            string hexData = Pridevex.Framework.Tools.ToHexString(value.Data);
                            int meterType = 0;
                            string txtType = "";
                            int precision_ = 0;
                            int scale = 0;
                            int value_ = 0;
                            int delta_ = 0;
                            int prev_ = 0;
                            bool isHidden = false;
                            foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                            {
                                paramName = pTemp.ParamDefinition.Name.ToLower();
                                switch (paramName)
                                {
                                    case "meter_type":
                                        meterType = pTemp.ByteValueList[0];

                                        // Meter types 33 and 161 mark the report hidden, and the
                                        // case then leaves the switch after the loop without
                                        // touching the node. The inner break only ends the outer
                                        // parameter switch, so later parameters are still read.
                                        if (meterType == 33 || meterType == 161)
                                        {
                                            isHidden = true;
                                            break;
                                        }

                                        switch (meterType)
                                        {
                                            case 1:
                                                txtType = "Electric";
                                                break;
                                            case 33:
                                                txtType = "Electric (Acc)";
                                                break;
                                            case 2:
                                                txtType = "Gas";
                                                break;
                                            case 3:
                                                txtType = "Water";
                                                break;
                                            default:
                                                // Meter types without a fixed label use the
                                                // parameter's own text as the type name.
                                                txtType = pTemp.TextValue;
                                                break;
                                        }
                                        break;
                                    case "delta_time":
                                        int.TryParse(pTemp.TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out delta_);
                                        break;
                                    case "precision":
                                        precision_ = pTemp.ByteValueList[0];
                                        break;
                                    case "scale10":
                                    case "scale":
                                        scale = pTemp.ByteValueList[0];
                                        break;
                                    case "size":
                                        byte size = pTemp.ByteValueList[0];
                                        break;
                                    case "meter_value":
                                        // Example: "00 00 01 F4" has its spaces removed to give
                                        // "000001F4", which parses to 500.
                                        int.TryParse(pTemp.TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out value_);
                                        break;
                                    case "previous_meter_value":
                                        int.TryParse(pTemp.TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out prev_);
                                        break;
                                }
                            }
                            if (isHidden == true)
                                break;

                            // Values unpacked from a multi-channel frame get their endpoint
                            // prefixed, so endpoint 2 turns "Electric" into "EP2 Electric". Each
                            // endpoint therefore keeps a separate report.
                            if (endPoint.HasValue)
                                txtType = "EP" + endPoint.Value + " " + txtType;

                            ZNode power = getNode(sourceNodeId);
                            SensorMultiLevelReport powerReport = null;
                            // The key combines the command name with the meter type number
                            // appended (for example "METER_REPORT1"), the type text and the scale.
                            // Readings of one meter at different scales are kept as separate
                            // reports.
                            string reportKey = SensorMultiLevelReport.getKey(value.CommandValue.CommandDefinition.Name + meterType, txtType, scale);

                            // When no entry matches, FirstOrDefault on the dictionary yields a
                            // default pair whose Value is null. That null is what triggers
                            // creation of a new report.
                            var keysAndReports = power.ccReports.Where(r => r.Key == reportKey).FirstOrDefault();
                            if (keysAndReports.Value == null)
                            {
                                powerReport = new SensorMultiLevelReport(reportKey);
                                addCCReport(power, powerReport, reportKey);
                            }
                            else
                            {
                                powerReport = keysAndReports.Value as SensorMultiLevelReport;
                                if (powerReport == null)
                                    powerReport = new SensorMultiLevelReport(reportKey);
                            }
                            // The fields are written after the lookup, so an existing report is
                            // updated in place and a new one is filled after registration.
                            powerReport.commandClassName = value.CommandValue.CommandDefinition.Name;
                            powerReport.sensorType = txtType;
                            powerReport.precisionScaleValue.precision = precision_;
                            powerReport.precisionScaleValue.scale = scale;
                            powerReport.precisionScaleValue.val = value_;

                            if (onDeviceLevelChanged != null)
                                onDeviceLevelChanged(power);
                        }
                        break;
                    #endregion

                    #region SENSOR_MULTILEVEL_REPORT
                    case "SENSOR_MULTILEVEL_REPORT":
                        {
                            // The type text defaults to the first parameter's text. It is replaced
                            // when a sensor_type parameter is found.
                            string typeTxt = value.CommandValue.ParamValues[0].TextValue;
                            int multiLevelSensorSize = 0;
                            int multiLevelScale = 0;
                            int multiLevelPrecision = 0;
                            int sensorMultiValue = 0;
                            ZNode zNodeSensorMulti = getNode(sourceNodeId);

                            foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                            {
                                paramName = pTemp.ParamDefinition.Name.ToLower();
                                switch (paramName)
                                {
                                    case "sensor_type":
                                        typeTxt = pTemp.TextValue;
                                        if (typeTxt == "5")//hack
                                            typeTxt = "Relative humidity (version 2)";
                                        break;
                                    case "size":
                                        // Size, scale, precision and value are each parsed from
                                        // hex text with spaces removed, and a failed parse leaves
                                        // 0. Example: a sensor_value of "00 D2" gives 210, which
                                        // is stored raw with its precision and scale.
                                        int.TryParse(pTemp.TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out multiLevelSensorSize);
                                        break;
                                    case "scale":
                                        int.TryParse(pTemp.TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out multiLevelScale);
                                        break;
                                    case "precision":
                                        int.TryParse(pTemp.TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out multiLevelPrecision);
                                        break;
                                    case "sensor_value":
                                        int.TryParse(pTemp.TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out sensorMultiValue);
                                        break;
                                }
                            }

                            //create dictionary key using the command class name and unit type
                            string multiKey = SensorMultiLevelReport.getKey(value.CommandValue.CommandDefinition.Name, typeTxt);
                            // A new report object is built for each reading and handed to
                            // addCCReport under the key made from the command name and type text.
                            // Different sensor types on one node therefore get separate entries.
                            SensorMultiLevelReport sensorMultiLevelReport = new SensorMultiLevelReport(multiKey);
                            sensorMultiLevelReport.commandClassName = value.CommandValue.CommandDefinition.Name;
                            sensorMultiLevelReport.sensorType = typeTxt;
                            sensorMultiLevelReport.precisionScaleValue.precision = multiLevelPrecision;
                            sensorMultiLevelReport.precisionScaleValue.scale = multiLevelScale;
                            sensorMultiLevelReport.precisionScaleValue.val = sensorMultiValue;

                            // Indexing Data at 3 requires the raw frame to hold at least four
                            // bytes. A shorter frame throws at this line before the report is
                            // added.
                            int flags = value.Data[3];

                            addCCReport(zNodeSensorMulti, sensorMultiLevelReport, multiKey);
                            if (onDeviceLevelChanged != null)
                                onDeviceLevelChanged(zNodeSensorMulti);
                        }

                        break;
                    #endregion

                    #region SWITCH_BINARY_REPORT
                    case "SWITCH_BINARY_REPORT":
                    case "SWITCH_TOGGLE_BINARY_REPORT":

                        // The level is the first byte of the value parameter. LevelChanged is
                        // raised by comparing against the stored level before it is overwritten.
                        ZNode zNodeSwitch = getNode(sourceNodeId);
                        foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                        {
                            paramName = pTemp.ParamDefinition.Name.ToLower();
                            switch (paramName)
                            {
                                case "value":
                                    if (zNodeSwitch.level != pTemp.ByteValueList[0])
                                    {
                                        raiseEvent(sourceNodeId, DeviceEventTypes.LevelChanged, pTemp.ByteValueList[0]);
                                    }
                                    zNodeSwitch.level = pTemp.ByteValueList[0];
                                    break;
                            }
                        }

                        // The callback runs even when the report had no value parameter and the
                        // level was left unchanged.
                        if (onDeviceLevelChanged != null)
                            onDeviceLevelChanged(zNodeSwitch);
                        break;
                    #endregion

                    #region SWITCH_MULTILEVEL_SET
                    case "SWITCH_MULTILEVEL_SET":
                    case "BASIC_SET":

                        ZNode zNode = getNode(sourceNodeId);
                        // The first parameter's text is parsed as hex with int.Parse, so "63"
                        // gives a level of 99. The byte casts below keep the low eight bits of the
                        // parsed number.
                        int level_ = int.Parse(value.CommandValue.ParamValues[0].TextValue, System.Globalization.NumberStyles.HexNumber);

                        // The event is raised before the level is stored, so the comparison sees
                        // the previous level.
                        if (zNode.level != (byte)level_)
                        {
                            raiseEvent(sourceNodeId, DeviceEventTypes.LevelChanged, (byte)level_);
                        }
                        zNode.level = (byte)level_;

                        if (onDeviceLevelChanged != null)
                            onDeviceLevelChanged(zNode);

                        break;
                    #endregion

                    #region SENSOR_ALARM_REPORT
                    case "SENSOR_ALARM_REPORT":
                        {
                            // Only the first byte of sensor_type and of sensor_state is read.
                            // sensorType selects the label and sensorValue becomes the report
                            // value.
                            ZNode alarmNode = getNode(sourceNodeId);

                            int sensorType = 0;
                            int sensorValue = 0;
                            foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                            {
                                paramName = pTemp.ParamDefinition.Name.ToLower();
                                switch (paramName)
                                {
                                    case "sensor_type":
                                        sensorType = pTemp.ByteValueList[0];
                                        break;
                                    case "sensor_state":
                                        sensorValue = pTemp.ByteValueList[0];
                                        break;
                                }
                            }

                            // Types outside the listed ones keep "Unknown Alarm". Every such type
                            // therefore shares one report key and overwrites the others.
                            string sensorText = "Unknown Alarm";
                            switch (sensorType)
                            {
                                case 1:
                                    sensorText = "Smoke Alarm";
                                    break;
                                case 2:
                                    sensorText = "CO Alarm";
                                    break;
                                case 3:
                                    sensorText = "CO2 Alarm";
                                    break;
                                case 4:
                                    sensorText = "Heat Alarm";
                                    break;
                                case 5:
                                    sensorText = "Water Leak Alarm";
                                    break;
                                case 0:
                                case 255:
                                    sensorText = "General Purpose Alarm";
                                    break;
                            }

                            // The key uses scale 0 and the label text, so each alarm label gets
                            // one report per node. The report's precision is set to 0 and its
                            // scale is left at the new object's default.
                            string key = SensorMultiLevelReport.getKey(value.CommandValue.CommandDefinition.Name,
                                sensorText,
                                0);
                            SensorMultiLevelReport sensorMultiLevelReport = new SensorMultiLevelReport(key);
                            sensorMultiLevelReport.commandClassName = value.CommandValue.CommandDefinition.Name;
                            sensorMultiLevelReport.sensorType = sensorText;
                            sensorMultiLevelReport.precisionScaleValue.precision = 0;
                            sensorMultiLevelReport.precisionScaleValue.val = sensorValue;

                            ZNode zNodeSense = getNode(sourceNodeId);
                            addCCReport(zNodeSense, sensorMultiLevelReport, key);

                            if (onDeviceLevelChanged != null)
                                onDeviceLevelChanged(zNodeSense);
                        }
                        break;
                    #endregion

                    #region SENSOR_BINARY_REPORT
                    case "SENSOR_BINARY_REPORT":
                        ZNode binarySensorNode = getNode(sourceNodeId);
                        // A missing node leaves the switch at once. The shared wait-handle check
                        // after the switch still runs.
                        if (binarySensorNode == null)
                            break;

                        byte sensorStateParam = 0;
                        string sensorStateTextParam = "";
                        string sensorType_ = "binary_sensor";
                        
                        foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                        {
                            // Every parameter name is written to the console before it is matched.
                            Console.WriteLine("ParamDefinition.Name:" + pTemp.ParamDefinition.Name);
                            
                            paramName = pTemp.ParamDefinition.Name.ToLower();
                            switch (paramName)
                            {
                                case "sensor_value":
                                    sensorStateParam = pTemp.ByteValueList[0];
                                    sensorStateTextParam = pTemp.TextValue;
                                    break;
                                case "sensor_type":
                                    // The sensor_type text becomes both the report key and its
                                    // display name, so a node with several binary sensor types
                                    // keeps one report per type.
                                    sensorType_ = pTemp.TextValue;
                                    break;
                            }
                        }
                        // An empty sensor_type text falls back to "binary_sensor", the same key
                        // used when the parameter is absent.
                        if (String.IsNullOrEmpty(sensorType_))
                            sensorType_ = "binary_sensor";

                        // LevelChanged compares against the stored level before the new state byte
                        // overwrites it.
                        if (binarySensorNode.level != sensorStateParam)
                        {
                            raiseEvent(sourceNodeId, DeviceEventTypes.LevelChanged, sensorStateParam);
                        }
                        binarySensorNode.level = sensorStateParam;
                        // v2 report
                        {
                            string key = sensorType_;
                            // The report is created once per key with the class name
                            // "SENSOR_BINARY_REPORT". After that, only its display name, value and
                            // text are refreshed.
                            CommandClassReport rep = binarySensorNode.getCCReport(key);
                            if (rep == null)
                            {
                                rep = new CommandClassReport();
                                rep.commandClassName = "SENSOR_BINARY_REPORT";
                                binarySensorNode.addCCReport(rep, key);
                            }
                            rep.displayName = sensorType_;
                            rep.val = sensorStateParam;
                            rep.displayValue = sensorStateTextParam;

                            if (onDeviceLevelChanged != null)
                                onDeviceLevelChanged(binarySensorNode);
                        }
                        break;
                    #endregion

                    #region SWITCH_MULTILEVEL_REPORT
                    case "SWITCH_MULTILEVEL_REPORT":
                    case "BASIC_REPORT":
                        ZNode switchNode = getNode(sourceNodeId);

                        //Aeon Labs dimmer treats SWITCH_MULTILEVEL_REPORT = SWITCH_MULTILEVEL_INCREMENT_SPEED
                        //only happens for v2 of the class 
                        if (switchNode.manufacturerId == 134 && switchNode.productId == 96 && value.CommandClassDefinition.Name.ToUpper() == "COMMAND_CLASS_SWITCH_MULTILEVEL")
                        {
                            // This return leaves the whole method, not just the switch. Remaining
                            // values in the batch and the shared wait-handle release are skipped
                            // for this device.
                            return;
                        }

                        // Any level report resets pollsToResponseRatio to 0.
                        switchNode.pollsToResponseRatio = 0;

                        //The device isn't responding in time. 
                        if (switchNode.hasPollError)
                        {
                            switchNode.hasPollError = false;
                            if (onDeviceRecovered != null)
                                onDeviceRecovered(switchNode);
                        }

                        //Fix for report displaying wrong value. //Fix for ST813. "0 - 100% series" - Previous implementation was incorrect.
                        if (value.Data.Length >= 3)
                        {
                            // The level comes from the raw frame's third byte, not from the parsed
                            // parameters. A frame whose byte at index 2 is 99 sets the level to
                            // 99. Frames shorter than three bytes leave the level unchanged, but
                            // the callback below still fires.
                            int iLevel_ = int.Parse(value.Data[2].ToString());
                            if (switchNode.level != (byte)iLevel_)
                            {
                                raiseEvent(sourceNodeId, DeviceEventTypes.LevelChanged, iLevel_);
                            }
                            switchNode.level = (byte)iLevel_;

                            //Fix for quirk on zooz fan control, it won't report the full command but instead will 
                            //send a basic report with the state. In that case, the next block of code will not
                            //set the event if it never gets the SWITCH_MULTILEVEL_REPORT so we have to set the event
                            //in the basic report, hoping that the mulitlevel report doesn't come.
                            if (queueWaitHandles.ContainsKey(sourceNodeId))
                            {
                                try
                                {
                                    // The queued item is released only if it waits for
                                    // "basic_report" or has an empty trigger name. An item waiting
                                    // for another name is left for the shared check at the end.
                                    CommandQueueItem item = queueWaitHandles[sourceNodeId];
                                    if (item.waitTriggerCommandName.ToLower() == "basic_report" || item.waitTriggerCommandName == "")
                                        item.eventWaitHandle.Set();
                                }
                                catch { }
                            }
                        }

                        //v2 report
                        try
                        {
                            // Only SWITCH_MULTILEVEL_REPORT refreshes the "Level" report. A
                            // BASIC_REPORT updates the node's level but not this report.
                            if (value.CommandValue.CommandDefinition.Name == "SWITCH_MULTILEVEL_REPORT")
                            {
                                string key_ = "Level";
                                CommandClassReport rep = switchNode.getCCReport(key_);
                                if (rep == null)
                                {
                                    rep = new CommandClassReport();
                                    rep.commandClassName = "BASIC_REPORT";
                                    // The report mirrors switchNode.level, which was set above
                                    // from the raw byte, so its text is that level in decimal.
                                    rep.displayValue = switchNode.level.ToString();
                                    rep.displayName = key_;
                                    rep.val = switchNode.level;
                                    switchNode.addCCReport(rep, key_);
                                }
                                else
                                {
                                    rep.displayValue = switchNode.level.ToString();
                                    rep.val = switchNode.level;
                                }
                            }
                        }
                        catch { }
                        if (onDeviceLevelChanged != null)
                            onDeviceLevelChanged(switchNode);
                        break;
                    #endregion

                    #region HAIL
                    case "HAIL":
                        // HAIL is written to the console first. It is then ignored if
                        // getNativeDevice knows no device for the node.
                        Console.WriteLine("HAIL received from node {0}", sourceNodeId);
                        if (getNativeDevice(sourceNodeId) == null)
                            break;
                        // A hail triggers a level update request at Critical priority, with null
                        // passed for the second argument.
                        requestLevelUpdate(sourceNodeId, null, QueuePriority.Critical);
                        break;
                    #endregion

                    #region BATTERY_REPORT
                    case "BATTERY_REPORT":
                        {
                            int battLevel = 0;
                            // The first parameter's text is parsed as hex, so "64" gives 100. A
                            // failed parse stores 0.
                            int.TryParse(value.CommandValue.ParamValues[0].TextValue, System.Globalization.NumberStyles.HexNumber, null, out battLevel);

                            ZNode zNodeBattery = getNode(sourceNodeId);
                            BatteryReport report = new BatteryReport();
                            report.commandClassName = value.CommandValue.CommandDefinition.Name;
                            report.batteryLevelPercent = battLevel;
                            // A new battery report is built each time and stored under the key
                            // that createKey builds from the command name. The wake-up case looks
                            // up that same key to decide on refreshes.
                            addCCReport(zNodeBattery, report, BatteryReport.createKey(report.commandClassName));

                            if (onDeviceLevelChanged != null)
                                onDeviceLevelChanged(zNodeBattery);
                        }

                        break;
                    #endregion

                    #region WAKE_UP_NOTIFICATION
                    case "WAKE_UP_NOTIFICATION":

                        // Every wake-up is logged. The second argument is true here, as in other
                        // log calls in this method.
                        Logger.writeLog("Device " + sourceNodeId + " woke up", true);


                        // Node 119 alone gets a green console banner, and the previous background
                        // colour is restored afterwards.
                        if (sourceNodeId == 119)
                        {
                            ConsoleColor current = Console.BackgroundColor;
                            Console.BackgroundColor = ConsoleColor.Green;
                            Console.WriteLine("WAKE UP REPORT");
                            Console.BackgroundColor = current;
                        }
                        ZNode waker = getNode(sourceNodeId);
                        try
                        {
                            // skip if communication is hacked
                            if (waker.consequtiveErrorCount >= 4)
                                break;

                            //if its been more than a day, get the new battery value
                            BatteryReport batr = null;
                            // The battery is refreshed when no battery report exists or the stored
                            // one is at least a day old. A report from 30 hours ago is 1.25 days
                            // old and triggers a request; one from 20 hours ago is about 0.83 days
                            // old and does not.
                            if (waker.ccReports.ContainsKey(BatteryReport.createKey("BATTERY_REPORT")))
                                batr = waker.ccReports[BatteryReport.createKey("BATTERY_REPORT")] as BatteryReport;

                            if (batr == null || (new TimeSpan(DateTime.Now.Ticks - batr.dateReported.Ticks)).TotalDays >= 1)
                                requestBatteryUpdate(waker.nodeId, QueuePriority.Normal);

                            // Nodes whose type text is exactly "Sensor Binary" also get a binary
                            // sensor get on wake-up.
                            if (waker.type == "Sensor Binary")
                                sendBinarySensorGet(waker.deviceInfo, QueuePriority.Normal);

                            // For Basic Remotes raise IHA events only on wake up notification messages
                            raiseEvent(sourceNodeId, DeviceEventTypes.WakeUpNotification, 255);
                        }
                        catch (Exception) { }
                        // A sensor multilevel request is queued on every wake-up that the
                        // error-count check above lets through.
                        requestSensorMultiLevel(sourceNodeId, null, QueuePriority.Normal);

                        break;
                    #endregion

                    #region ASSOCIATION_REPORT
                    case "ASSOCIATION_REPORT":
                        ZNode zNodeAssocNode = getNode(sourceNodeId);

                        // The handling assumes that a report with any parameters has its node list
                        // in the fourth parameter. The previous associated ids are cleared and
                        // replaced with that list.
                        if (value.CommandValue.ParamValues != null && value.CommandValue.ParamValues.Count > 0)
                        {
                            byte grouping = value.CommandValue.ParamValues[0].ByteValueList[0];
                            zNodeAssocNode.associatedNodeIds.Clear();
                            if (value.CommandValue.ParamValues[3].ByteValueList != null)
                                foreach (byte sNodeId in value.CommandValue.ParamValues[3].ByteValueList)
                                {
                                    zNodeAssocNode.associatedNodeIds.Add(sNodeId);
                                }
                        }

                        // The waiting item for this node is released whatever trigger name it
                        // holds. The shared check after the switch may then set the same handle
                        // again.
                        if (queueWaitHandles.ContainsKey(sourceNodeId))
                        {
                            try
                            {
                                queueWaitHandles[sourceNodeId].eventWaitHandle.Set();
                            }
                            catch { }
                        }
                        break;
                    #endregion

                    #region RECORD_REPORT
                    case "RECORD_REPORT":
                        foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                        {
                            try
                            {
                                paramName = pTemp.ParamDefinition.Name.ToLower();
                                switch (paramName)
                                {
                                    case "record_number":
                                        byte record = pTemp.ByteValueList[0];
                                        break;
                                    case "year":
                                        byte year = pTemp.ByteValueList[0];
                                        break;
                                }
                            }
                            catch { }
                        }
                        break;
                    #endregion

                    #region DOOR_LOCK_OPERATION_REPORT
                    case "DOOR_LOCK_OPERATION_REPORT":
                        ZNode doorLockNode = getNode(sourceNodeId);
                        // The first parameter holds the lock state. Its first byte becomes the
                        // node level, and DoorLockChanged carries 255 whenever that byte differs
                        // from the stored level.
                        bool disengaged = value.CommandValue.ParamValues[0].TextValue == "Door Secured";
                        if (doorLockNode.level != value.CommandValue.ParamValues[0].ByteValueList[0])
                            raiseEvent(sourceNodeId, DeviceEventTypes.DoorLockChanged, 255);
                        doorLockNode.level = value.CommandValue.ParamValues[0].ByteValueList[0];
                        // Indexing the fourth parameter requires the report to carry at least four
                        // parameters. Otherwise the exception leaves the method, because this case
                        // has no try.
                        byte activeLockMode = value.CommandValue.ParamValues[3].ByteValueList[0];
                        if (onDeviceLevelChanged != null)
                            onDeviceLevelChanged(doorLockNode);
                        break;
                    #endregion

                    #region DOOR_LOCK_OPERATION_SET
                    case "DOOR_LOCK_OPERATION_SET":

                        // The set is only logged. The shared wait-handle check after the switch
                        // still runs for it.
                        Logger.writeLog("DOOR_LOCK_OPERATION_SET unprocessed!");
                      
                        break;
                    #endregion
                        
                    #region NOTIFICATION_REPORT
                   
                    case "NOTIFICATION_REPORT":
                        string notificationType = "";
                        string evt = "";
                        int evtInt = 0;
                        foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                        {
                            try
                            {
                                paramName = pTemp.ParamDefinition.Name.ToLower();
                                switch (paramName)
                                {
                                    case "event":
                                        evt = pTemp.TextValue;
                                        // The event text is kept as is and also parsed as hex into
                                        // evtInt, so "16" gives 22. Each parameter is read inside
                                        // its own try, and a failure skips only that parameter.
                                        int.TryParse(pTemp.TextValue.ToString(), System.Globalization.NumberStyles.HexNumber, null, out evtInt);
                                        break;
                                    case "notification_type":
                                        notificationType = pTemp.TextValue;
                                        break;
                                    case "notification_status":
                                        byte zwaveNotificationStatus = pTemp.ByteValueList[0];
                                        break;
                                    case "v1_alarm_level":
                                    case "alarm_level":
                                        byte zwaveAlarmLevel = pTemp.ByteValueList[0];
                                        break;
                                    case "alarm_type":
                                    case "v1_alarm_type":
                                        byte zwaveAlarmType = pTemp.ByteValueList[0];
                                        break;
                                    case "sequence":
                                        break;
                                    case "event_parameters_length":
                                        break;
                                }
                            }
                            catch { }
                        }
                        {
                            ZNode notificationNode = getNode(sourceNodeId);
                            // Nothing is stored when no event text was found, so a report without
                            // an event parameter leaves the node untouched.
                            if (notificationNode != null && evt != "")
                            {
                                if (notificationType == "Access Control")
                                {
                                    if (evt == "05")//engaged
                                    {
                                        //hack, some locks return things differently than 2015 guide
                                        try
                                        {
                                            // The user slot is read from raw frame byte 9. A
                                            // shorter frame throws, and the failure is logged
                                            // without stopping the report update below.
                                            byte user = value.Data[9];
                                            // An engaged event clears the disengaged user to 0
                                            // before recording the engaging user. The disengaged
                                            // event below does the mirror image, so only one of
                                            // the two user reports is non-zero.
                                            notificationNode.setUserCodeDisengagedReport(0);
                                            notificationNode.setUserCodeEnagedReport(user);
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.writeLog("Unable to retrieve user code from Access Control event", ex);
                                        }
                                    }
                                    else if (evt == "06")//disengaged
                                    {
                                        try
                                        {
                                            byte user = value.Data[9];
                                            notificationNode.setUserCodeDisengagedReport(user);
                                            notificationNode.setUserCodeEnagedReport(0);
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.writeLog("Unable to retrieve user code from Access Control event", ex);
                                        }
                                    }
                                }

                                // Each notification type keeps one report keyed by its text. An
                                // empty type falls back to the key "notification".
                                string key = notificationType;
                                if (String.IsNullOrEmpty(key))
                                    key = "notification";
                                CommandClassReport rep = notificationNode.getCCReport(key);
                                if (rep == null)
                                {
                                    rep = new CommandClassReport();
                                    rep.commandClassName = "NOTIFICATION_REPORT";
                                    notificationNode.addCCReport(rep, key);
                                }

                                //Hack for email server
                                if (notificationType == "Water" && evtInt != 0)
                                    evt = "Detected!";
                                else if (notificationType == "Water" && evtInt == 0)
                                    evt = "None";

                                // Example: a Water notification whose event is "02" stores 2 as
                                // the value and "Detected!" as the text. Event "00" stores 0 and
                                // "None". Other types keep their event text unchanged.
                                rep.displayName = notificationType;
                                rep.val = evtInt;
                                rep.displayValue = evt;

                                if (onDeviceLevelChanged != null)
                                    onDeviceLevelChanged(notificationNode);
                            }
                        }
                        break;
                    #endregion

                    #region ALARM_REPORT
                    case "ALARM_REPORT":
                        try
                        {
                            // Entry-control nodes take the lock path below. Every other node takes
                            // the sensor path after it, and both paths share the outer try that
                            // logs failures.
                            EntryControlZNode entryControlNode = getNode(sourceNodeId) as EntryControlZNode;
                            if (entryControlNode != null)
                            {
                                byte alarmType = 0;
                                byte alarmTypeAlt = 0;
                                byte alarmLevel = 0;
                                byte alarmCode = 0;
                                bool reportFound = false;
                                foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                                {
                                    paramName = pTemp.ParamDefinition.Name.ToLower();
                                    switch (paramName)
                                    {
                                        case "alarm_type":
                                            alarmCode = pTemp.ByteValueList[0];
                                            // alarm_type codes in the first list set the lock
                                            // level to 255, and codes in the second list set it to
                                            // 0. Any other code is only logged. Both lists mark
                                            // the report as found.
                                            if (alarmCode == 21 || alarmCode == 24 || alarmCode == 18 || alarmCode == 27)
                                            {
                                                entryControlNode.level = 255;
                                                reportFound = true;
                                            }
                                            else if (alarmCode == 22 || alarmCode == 25 || alarmCode == 19)
                                            {
                                                entryControlNode.level = 0;
                                                reportFound = true;
                                            }
                                            else
                                            {
                                                Logger.writeLog(string.Format("Unknown alarm_type of {0} found for node {1}.", alarmCode, sourceNodeId), true);
                                            }
                                            break;
                                        case "alarm_level":
                                            Logger.writeLog(string.Format("Alarm_level {0} received from node {1}", pTemp.ByteValueList[0], sourceNodeId), true);
                                            alarmLevel = pTemp.ByteValueList[0];
                                            // Any alarm_level parameter marks the report as found.
                                            // That makes the disengaged-user report below reset to
                                            // 0 unless the code is 19.
                                            reportFound = true;
                                            break;
                                        case "zwave_alarm_type":
                                            if (pTemp.ByteValueList.Count > 0)
                                            {
                                                Logger.writeLog(string.Format("parameter {0}, value={1} from node {2} alarm_report", pTemp.ParamDefinition.Name, pTemp.ByteValueList[0], sourceNodeId));
                                                alarmType = pTemp.ByteValueList[0];
                                                reportFound = true;
                                                Logger.writeLog(string.Format("zwave_alarm_type set with value of {0} from value {1}", alarmType, pTemp.ByteValueList[0]));
                                            }
                                            break;
                                        case "zwave_alarm_event":
                                            if (pTemp.ByteValueList.Count > 0)
                                            {
                                                Logger.writeLog(string.Format("parameter {0}, value={1} from node {2} alarm_report", pTemp.ParamDefinition.Name, pTemp.ByteValueList[0], sourceNodeId));
                                                alarmTypeAlt = pTemp.ByteValueList[0];
                                                reportFound = true;
                                            }
                                            break;
                                        default:
                                            try
                                            {
                                                Logger.writeLog(string.Format("Unprocessed parameter {0}, value={1} from node {2} alarm_report", pTemp.ParamDefinition.Name, pTemp.ByteValueList[0], sourceNodeId));
                                            }
                                            catch (Exception) { }
                                            break;

                                    }
                                }
                                Logger.writeLog(
                                    "Found zwaveAlarmType of `" + alarmType +
                                    "` with event of `" + alarmTypeAlt + "`");
                                // Only zwave_alarm_type 6 is mapped to lock states, using the
                                // zwave_alarm_event value. Events not in either list leave the
                                // level as set by alarm_type above.
                                if (alarmType == 6)
                                {
                                    Logger.writeLog("Processing ENTRY EVENT");
                                    switch (alarmTypeAlt)
                                    {
                                        case 0x01:      //Manual Lock Operation
                                        case 0x03:      //Keypad Lock Operation
                                        case 0x05:      //Keyfob Lock Operation
                                        case 0x09:      //Auto Lock
                                        case 0x0F:      //Lock Secured
                                            entryControlNode.level = 255;
                                            Logger.writeLog("The lock is engaged (locked)!");
                                            reportFound = true;
                                            break;
                                        case 0x02:      //Manual Un-Lock Operation
                                        case 0x04:      //Keypad Un-Lock Operation
                                        case 0x06:      //Keyfob Un-Lock Operation
                                        case 0x0E:      //Lock Un-Secured
                                            entryControlNode.level = 0;
                                            Logger.writeLog("The lock is disengaged (unlocked)!");
                                            reportFound = true;
                                            break;
                                    }
                                }
                                else
                                {
                                    Logger.writeLog("Unrecognized alarmType " + alarmType + " with event " + alarmTypeAlt);
                                }

                                // Code 19 stores alarm_level as the disengaging user. Any other
                                // recognised report clears it to 0. A report with nothing
                                // recognised leaves it unchanged.
                                if (alarmCode == 19)
                                {
                                    entryControlNode.setUserCodeDisengagedReport(alarmLevel);
                                }
                                else if (reportFound)
                                {
                                    entryControlNode.setUserCodeDisengagedReport(0);
                                }

                                // The callback fires for every entry-control alarm report, even
                                // one where nothing was recognised.
                                if (onDeviceLevelChanged != null)
                                    onDeviceLevelChanged(entryControlNode);
                            }
                            if (entryControlNode == null)
                            {
                                // Non-entry nodes collect v1 fields (alarm_type, alarm_level) and
                                // v2 fields (zwave_alarm_type, zwave_alarm_status). Whichever of
                                // alarm_level and zwave_alarm_status comes later in parameter
                                // order decides the status value.
                                ZNode sensorNode = getNode(sourceNodeId);

                                //Data for v1
                                int alarmType = 0;
                                string sensorType = "";

                                //Data for v2
                                int zwaveAlarmType = 0;
                                int viewOrResetAlarmStatus = 0;

                                foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                                {
                                    paramName = pTemp.ParamDefinition.Name.ToLower();
                                    switch (paramName)
                                    {
                                        //V1
                                        case "alarm_type":
                                            alarmType = pTemp.ByteValueList[0];
                                            break;
                                        case "alarm_level":
                                            viewOrResetAlarmStatus = pTemp.ByteValueList[0];
                                            break;

                                        //V2
                                        case "zwave_alarm_type":
                                            if (pTemp.ByteValueList.Count > 0)
                                            {
                                                Logger.writeLog(string.Format("parameter {0}, value={1} from node {2} alarm_report", pTemp.ParamDefinition.Name, pTemp.ByteValueList[0], sourceNodeId));
                                                zwaveAlarmType = pTemp.ByteValueList[0];
                                                Logger.writeLog(string.Format("zwave_alarm_type set with value of {0} from value {1}", zwaveAlarmType, pTemp.ByteValueList[0]));
                                            }
                                            // The zwave_alarm_type text is kept even when its byte
                                            // list is empty. It becomes the report's type and part
                                            // of its key.
                                            sensorType = pTemp.TextValue;
                                            break;
                                        case "zwave_alarm_event":
                                            if (pTemp.ByteValueList.Count > 0)
                                            {
                                                Logger.writeLog(string.Format("parameter {0}, value={1} from node {2} alarm_report", pTemp.ParamDefinition.Name, pTemp.ByteValueList[0], sourceNodeId));
                                            }
                                            break;
                                        case "zwave_alarm_status":
                                            viewOrResetAlarmStatus = pTemp.ByteValueList[0];
                                            break;
                                        default:
                                            try
                                            {
                                                Logger.writeLog(string.Format("Unprocessed parameter {0}, value={1} from node {2} alarm_report", pTemp.ParamDefinition.Name, pTemp.ByteValueList[0], sourceNodeId));
                                            }
                                            catch (Exception) { }
                                            break;

                                    }
                                }

                                // Command class versions above 1 keep one report per alarm type
                                // text, with the status as its value and both precision and scale
                                // set to 0.
                                if (value.CommandClassDefinition.Version > 1)
                                {
                                    string key = SensorMultiLevelReport.getKey(value.CommandValue.CommandDefinition.Name,
                                        sensorType,
                                        0);
                                    var keysAndReports = sensorNode.ccReports.Where(r => r.Key == key).FirstOrDefault();
                                    SensorMultiLevelReport sensorMultiLevelReport = null;
                                    if (keysAndReports.Value == null)
                                    {
                                        sensorMultiLevelReport = new SensorMultiLevelReport(key);
                                        addCCReport(sensorNode, sensorMultiLevelReport, key);
                                    }
                                    else
                                    {
                                        // An existing entry under the key is reused in place when
                                        // it is a SensorMultiLevelReport.
                                        sensorMultiLevelReport = keysAndReports.Value as SensorMultiLevelReport;
                                        if (sensorMultiLevelReport == null)
                                            sensorMultiLevelReport = new SensorMultiLevelReport(key);
                                    }
                                    sensorMultiLevelReport.commandClassName = value.CommandValue.CommandDefinition.Name;
                                    sensorMultiLevelReport.sensorType = sensorType;
                                    sensorMultiLevelReport.precisionScaleValue.precision = 0;
                                    sensorMultiLevelReport.precisionScaleValue.scale = 0;
                                    sensorMultiLevelReport.precisionScaleValue.val = viewOrResetAlarmStatus;

                                    if (onDeviceLevelChanged != null)
                                        onDeviceLevelChanged(sensorNode);
                                }
                                else
                                {
                                    // Version 1 reports only change nodes whose type text is
                                    // "Sensor Alarm". The level becomes the alarm_type byte, and
                                    // other nodes get no update or callback.
                                    if (sensorNode.type == "Sensor Alarm")
                                    {
                                        sensorNode.level = ((byte)alarmType);

                                        if (onDeviceLevelChanged != null)
                                            onDeviceLevelChanged(sensorNode);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.writeLog("Error during ALARM_REPORT processing", ex);
                        }
                        break;
                    #endregion

                    #region USERS_NUMBER_REPORT
                    case "USERS_NUMBER_REPORT":
                        EntryControlZNode usersNumberNode = getNode(sourceNodeId) as EntryControlZNode;
                        if (usersNumberNode == null)
                            break;

                        foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                        {
                            paramName = pTemp.ParamDefinition.Name.ToLower();
                            switch (paramName)
                            {
                                case "supported_users":
                                    // supported_users gives the number of entry code slots, taken
                                    // from the first byte.
                                    usersNumberNode.maxEntryCodes = pTemp.ByteValueList[0];
                                    break;
                            }
                        }
                        break;
                    #endregion

                    #region USER_CODE_REPORT
                    case "USER_CODE_REPORT":
                        {
                            EntryControlZNode userCodeNode = getNode(sourceNodeId) as EntryControlZNode;
                            if (userCodeNode == null)
                                break;

                            byte userCodePosition = 0;
                            foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                            {
                                paramName = pTemp.ParamDefinition.Name.ToLower();
                                switch (paramName)
                                {
                                    // The slot number has to come before user_code in parameter
                                    // order. A code read before user_identifier is stored under
                                    // slot 0.
                                    case "user_identifier":
                                        userCodePosition = pTemp.ByteValueList[0];
                                        break;
                                    case "user_id_status":
                                        byte status = pTemp.ByteValueList[0];
                                        break;
                                    case "user_code":
                                        // Codes are kept as parameter text by slot. A repeated
                                        // report for the same slot overwrites the stored code.
                                        if (userCodeNode.entryCodes.ContainsKey(userCodePosition))
                                            userCodeNode.entryCodes[userCodePosition] = pTemp.TextValue;
                                        else
                                            userCodeNode.entryCodes.Add(userCodePosition, pTemp.TextValue);
                                        break;
                                }
                            }
                        }
                        break;
                    #endregion

                    #region CONFIGURATION_REPORT
                    case "CONFIGURATION_REPORT":
                        {
                            ZNode zNode_ = getNode(sourceNodeId);

                            int configParamNumber = 0;
                            // Parameters are read by position: index 0 is the parameter number,
                            // index 1 the size and index 3 the value. Each is parsed as hex, so
                            // "0A" becomes parameter 10.
                            int.TryParse(value.CommandValue.ParamValues[0].TextValue.ToString(), System.Globalization.NumberStyles.HexNumber, null, out configParamNumber);

                            int configParamValue = 0;
                            int.TryParse(value.CommandValue.ParamValues[1].TextValue.ToString(), System.Globalization.NumberStyles.HexNumber, null, out configParamValue);

                            int intValue_ = 0;
                            // The value bytes are also kept raw. For example, "00 00 01 2C"
                            // becomes 300 as intValue, and the four bytes go into values.
                            int.TryParse(value.CommandValue.ParamValues[3].TextValue.Replace(" ", "").ToString(), System.Globalization.NumberStyles.HexNumber, null, out intValue_);

                            // The dictionary is locked while it is updated. Any reader that locks
                            // configParameters sees either the old or the new ConfigParam, never a
                            // half-written one.
                            lock (zNode_.configParameters)
                            {
                                // A new ConfigParam replaces any earlier one for the same number.
                                // Parameter numbers above 255 would wrap in the byte cast.
                                if (!zNode_.configParameters.ContainsKey((byte)configParamNumber))
                                    zNode_.configParameters.Add((byte)configParamNumber, new ConfigParam() { values = value.CommandValue.ParamValues[3].ByteValueList.ToArray(), intValue = intValue_, size = configParamValue });
                                else
                                    zNode_.configParameters[(byte)configParamNumber] = new ConfigParam() { values = value.CommandValue.ParamValues[3].ByteValueList.ToArray(), intValue = intValue_, size = configParamValue };
                            }
                            // A queued configuration request for this node is released whatever
                            // its trigger name.
                            if (queueWaitHandles.ContainsKey(sourceNodeId))
                            {
                                try
                                {
                                    queueWaitHandles[sourceNodeId].eventWaitHandle.Set();
                                }
                                catch { }
                            }
                        }
                        break;
                    #endregion

                    #region MANUFACTURER_SPECIFIC_REPORT
                    case "MANUFACTURER_SPECIFIC_REPORT":
                        ZNode zNodeMfr = getNode(sourceNodeId);
                        string prodType = "";
                        Console.ForegroundColor = ConsoleColor.Green;
                        Console.WriteLine("Received Manufacture info for " + sourceNodeId);
                        Console.ResetColor();
                        foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                        {
                            paramName = pTemp.ParamDefinition.Name.ToLower();
                            switch (paramName)
                            {
                                //could be incorrectly annotated "BYTE* BIT_16" should be "BYTE* "
                                case "manufacturer_id":
                                    // The manufacturer id text is stored as received.
                                    zNodeMfr.manufacturerIdString = pTemp.TextValue;
                                    if (pTemp.TextValue.Replace(" ", "").Length > 2)
                                    {
                                        int mfrId;
                                        // Spaces are removed before the hex parse, so "01 0F"
                                        // gives 271. If the parse fails, the previous
                                        // manufacturerId stays.
                                        if (int.TryParse(pTemp.TextValue.Replace(" ", "").ToString(), System.Globalization.NumberStyles.HexNumber, null, out mfrId))
                                            zNodeMfr.manufacturerId = mfrId;
                                    }
                                    else
                                    {
                                        int mfrId;
                                        if (int.TryParse(pTemp.TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out mfrId))
                                            zNodeMfr.manufacturerId = mfrId;
                                    }
                                    break;
                                case "product_type_id":
                                    prodType = pTemp.TextValue;
                                    // The product type id is stored only as text.
                                    zNodeMfr.productTypeId = prodType;
                                    break;
                                case "product_id":
                                    zNodeMfr.productIdString = pTemp.TextValue;
                                    int iProdId;
                                    // The product id text is stored, and its hex value replaces
                                    // productId when it parses; "00 60" gives 96.
                                    if (int.TryParse(pTemp.TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out iProdId))
                                        zNodeMfr.productId = iProdId;
                                    break;
                                case "product_id_2"://disagree
                                    break;
                            }
                        }
                        break;
                    #endregion

                    #region FIRMWARE_MD_REPORT
                    case "FIRMWARE_MD_REPORT":
                        //v2
                        ZNode zNodeInfo = getNode(sourceNodeId);
                        foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                        {
                            paramName = pTemp.ParamDefinition.Name.ToLower();
                            switch (paramName)
                            {

                                // The firmware metadata report can also set manufacturerId, using
                                // the same space-stripping hex parse as the manufacturer report.
                                case "manufacturer_id":
                                    if (pTemp.TextValue.Replace(" ", "").Length > 2)
                                    {
                                        int mfrId;
                                        if (int.TryParse(pTemp.TextValue.Replace(" ", "").ToString(), System.Globalization.NumberStyles.HexNumber, null, out mfrId))
                                            zNodeInfo.manufacturerId = mfrId;
                                    }
                                    else
                                    {
                                        int mfrId;
                                        if (int.TryParse(pTemp.TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out mfrId))
                                            zNodeInfo.manufacturerId = mfrId;
                                    }
                                    break;
                                case "checksum":
                                    int chksum = 0;
                                    // The checksum is stored as a number and as text only when the
                                    // hex parse succeeds. A bad checksum text leaves both fields
                                    // unchanged.
                                    if (int.TryParse(pTemp.TextValue.Replace(" ", "").ToString(), System.Globalization.NumberStyles.HexNumber, null, out chksum))
                                    {
                                        zNodeInfo.checksum = chksum;
                                        zNodeInfo.checksumString = pTemp.TextValue;
                                    }
                                    break;
                                case "firmware_id":
                                    // The firmware id is kept as the parameter's text.
                                    zNodeInfo.firmwareId = pTemp.TextValue;
                                    break;
                            }
                        }
                        break;
                    #endregion

                    #region SCENE_ACTIVATION_SET
                    case "SCENE_ACTIVATION_SET":
                        // The controller-wide lastSecurityCommunication is stamped for every scene
                        // activation, before the node lookup and its null check.
                        lastSecurityCommunication = DateTime.Now;
                        ZNode zNodeScene = getNode(sourceNodeId);
                        if (zNodeScene == null)
                            break;

                        byte scene = 0;
                        foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                        {
                            paramName = pTemp.ParamDefinition.Name.ToLower();
                            switch (paramName)
                            {
                                case "scene_id":
                                    // The scene id is the first byte of scene_id, and 0 when
                                    // absent. It reaches onSceneActivated unchanged.
                                    scene = pTemp.ByteValueList[0];
                                    break;
                                case "dimming_durationg":
                                    break;
                            }
                        }

                        if (onSceneActivated != null)
                            onSceneActivated(zNodeScene, scene);
                        break;
                    #endregion

                    #region SWITCH_COLOR_REPORT
                    case "SWITCH_COLOR_REPORT":
                    case "STATE_REPORT":
                        // Both names carry a component id and a value in their first bytes, under
                        // either naming pair.
                        ZNode zNodeHue = getNode(sourceNodeId);
                        int capabilityId = 0;
                        int currentVal = 0;
                        foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                        {
                            paramName = pTemp.ParamDefinition.Name.ToLower();
                            switch (paramName)
                            {
                                case "capability_id":
                                case "color_component_id":
                                    capabilityId = pTemp.ByteValueList[0];
                                    break;
                                case "value":
                                case "state":
                                    currentVal = pTemp.ByteValueList[0];
                                    break;
                            }
                        }
                       
                        //v2 report
                        try
                        {

                            //In LED Strip, channels report before the command class is ready, so ignore this.
                            if(value.CommandClassDefinition.Version == 3 && currentVal == 0)
                            {
                                // This return leaves the whole method. Remaining values in the
                                // batch, the level callback and the shared wait-handle release are
                                // all skipped for that report.
                                return;
                            }
                            
                            //In some cases, such as the white channels, there is 1-255 values, otherwise, 0 = off, 255 = 100

                            //the "capability_id" is the colorChannel. 
                            string key = "state_report"+capabilityId;
                            // Each colour component gets its own report key. Component 2, for
                            // example, is stored as "state_report2" with the display name from
                            // getColorComponentName. Components named "unknown" are not stored.
                            string colorName = getColorComponentName(capabilityId);
                            if (colorName.ToLower() != "unknown")
                            {
                                CommandClassReport rep = zNodeHue.getCCReport(key);
                                if (rep == null)
                                {
                                    rep = new CommandClassReport();
                                    rep.commandClassName = "STATE_REPORT";
                                    rep.displayValue = currentVal.ToString();
                                    rep.displayName = colorName;
                                    rep.val = currentVal;
                                    zNodeHue.addCCReport(rep, key);
                                }
                                else
                                {
                                    rep.displayValue = currentVal.ToString();
                                    rep.val = currentVal;
                                }
                            }
                        }
                        catch { }
                        // The callback runs even when the component was skipped as unknown.
                        if (onDeviceLevelChanged != null)
                            onDeviceLevelChanged(zNodeHue);
                        break;

                    case "CAPABILITY_REPORT":
                    case "SWITCH_COLOR_SUPPORTED_REPORT":
                        foreach (ParamValue pTemp in value.CommandValue.ParamValues)
                        {
                            paramName = pTemp.ParamDefinition.Name.ToLower();
                            switch (paramName)
                            {
                                case "capability_mask":
                                    byte capability = pTemp.ByteValueList[0];
                                    break;
                                case "color_component_mask_1":
                                    byte ccMask = pTemp.ByteValueList[0];
                                    break;
                                case "dimming_durationg":
                                    break;
                            }
                        }
                        break;
                    #endregion

                    #region ASSOCIATION_GROUPINGS_REPORT

                    // This case does nothing itself, but the wait-handle check after the switch
                    // still runs. A command waiting for this report name is therefore released.
                    case "ASSOCIATION_GROUPINGS_REPORT":

                        break;
                    #endregion

                    default:
                        // Unhandled command names are only written to the console. They still
                        // reach the wait-handle check after the switch.
                        Console.WriteLine("Received unprocessed command {0}", value.CommandValue.CommandDefinition.Name);
                        break;
                }

                //what kind of report? which node?
                if (queueWaitHandles.ContainsKey(sourceNodeId))
                {
                    try
                    {
                        // A waiting item with an empty trigger name is released by any command
                        // from its node. Otherwise the command name must match, ignoring case, so
                        // "configuration_report" matches "CONFIGURATION_REPORT". This runs for
                        // every value, recursive calls included, and failures are swallowed.
                        CommandQueueItem item = queueWaitHandles[sourceNodeId];
                        if (String.IsNullOrEmpty(item.waitTriggerCommandName) || item.waitTriggerCommandName.ToLower() == value.CommandValue.CommandDefinition.Name.ToLower())
                            item.eventWaitHandle.Set();
                    }
                    catch { }
                }
            }
            
        }
    }
}
