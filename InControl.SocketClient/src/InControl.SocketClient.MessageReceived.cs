using System;
using System.Collections.Generic;
using SELNERIO.HA.DeviceController.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocket4Net;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.Common;

namespace InControl.SocketClient
{
    public partial class SocketClient
    {
        /// <summary>
        /// Replies carry $type entries (TypeNameHandling.Objects) so derived devices such as
        /// Thermostat come back as themselves; pushed updates carry none and read as declared.
        /// </summary>
        private static readonly JsonSerializerSettings receiveSettings = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Auto };

        /// <summary>
        /// Every message from the direct-connect server is an HaCommand; its commandType picks the
        /// event and its commandData keys are the ones the server fills for that type.
        /// </summary>
        internal void socket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            try
            {
                // Text that is not valid JSON throws here and is logged by the catch below. The
                // message is then dropped.
                HaCommand command = JsonConvert.DeserializeObject<HaCommand>(e.Message, receiveSettings);
                // Messages without a commandType are dropped silently.
                if (command == null || command.commandType == null)
                    return;

                // A commandType not listed below matches no case, and the message is ignored.
                switch (command.commandType)
                {
                    case "devices":
                        // Each case reads its data only when a handler is attached, so an
                        // unhandled message is never converted.
                        if (onDevicesChanged != null)
                            onDevicesChanged(getData<List<HaDevice>>(command, "devices"));
                        break;
                    case "statusMessage":
                        if (onStatusUpdate != null)
                            onStatusUpdate(getData<Guid?>(command, "deviceId"), getData<string>(command, "message"), getData<double>(command, "percent"), getData<bool>(command, "showPercent"), getData<bool>(command, "showMessage"));
                        break;
                    case "deviceReportsError":
                        if (onDeviceError != null)
                            onDeviceError(getData<Guid>(command, "deviceId"), getData<string>(command, "message"));
                        break;
                    case "deviceReportsRecovery":
                        if (onDeviceRecovered != null)
                            onDeviceRecovered(getData<Guid>(command, "deviceId"));
                        break;
                    case "raiseControllerMessage":
                        if (onRaiseMessage != null)
                            onRaiseMessage(getData<string>(command, "message"), getData<string>(command, "title"));
                        break;
                    case "dismissControllerMessage":
                        if (onDismissMessage != null)
                            onDismissMessage(this, EventArgs.Empty);
                        break;
                    case "events":
                        if (onHistoryItemReceived != null)
                            onHistoryItemReceived(getData<HistoryDto>(command, "events"));
                        break;
                    case "roomUpdate":
                        if (onRoomOccupancyChange != null)
                            onRoomOccupancyChange(getData<Guid>(command, "roomId"), getData<bool>(command, "isOccupied"), getData<DateTime?>(command, "occupanyTimerStartTime"), getData<TimeSpan>(command, "occupanyTimeout"), getData<DateTime?>(command, "occupancyStartTime"));
                        break;
                    case "sceneActivatedByDevice":
                        if (onSceneActivationButtonPressed != null)
                            onSceneActivationButtonPressed(getData<Guid>(command, "deviceId"), getData<byte>(command, "sceneId"));
                        break;
                    // Replies to the client's own requests.
                    case "topology":
                        // topology is stored even when no handler is attached, so the property
                        // holds the latest reply either way.
                        topology = getData<List<TopologyMapItem>>(command, "topology");
                        if (onTopologyReceived != null)
                            onTopologyReceived(topology);
                        break;
                    case "manufacturerInfo":
                        if (onManufacturerInfoReceived != null)
                            onManufacturerInfoReceived(getData<ManufacturerInfo>(command, "manufacturerInfo"));
                        break;
                    case "nodeHealed":
                        if (onNodeHealed != null)
                            onNodeHealed(getData<byte>(command, "nodeId"), getData<bool>(command, "success"));
                        break;
                    case "recoveryModeStarted":
                        if (onRecoveryModeStarted != null)
                            onRecoveryModeStarted(getData<bool>(command, "started"));
                        break;
                    case "sceneTriggerLogs":
                        if (onSceneTriggerLogReceived != null)
                            onSceneTriggerLogReceived(getData<List<SceneTriggerLogDto>>(command, "sceneTriggerLogs"));
                        break;
                    case "irrigationData":
                        if (onIrrigationDataReceived != null)
                            onIrrigationDataReceived(getData<Guid>(command, "deviceId"), getData<IrrigationData>(command, "irrigationData"));
                        break;
                }
            }
            catch (Exception ex)
            {
                // Event handlers run inside this try, so an exception they throw is logged here
                // too. It never leaves the socket's message handler.
                Logger.writeLog("SocketClient: unable to process message from server", ex);
            }
        }

        /// <summary>
        /// commandData values arrive as JSON tokens or plain values; a missing key reads as
        /// default(T).
        /// </summary>
        private static T getData<T>(HaCommand command, string key)
        {
            object value;
            // A missing dictionary, a missing key and a null value all read as default(T). A Guid
            // key gives Guid.Empty and a Guid? key gives null.
            if (command.commandData == null || !command.commandData.TryGetValue(key, out value) || value == null)
                return default(T);
            // A value that already has type T, such as a string, is returned without conversion.
            if (value is T)
                return (T)value;

            // Other values are converted through a JToken with the receive settings, so $type
            // entries inside them are still honoured. Because commandData holds plain objects, a
            // JSON integer such as 50 arrives as a long and becomes 50.0 for a double key.
            JToken token = value as JToken ?? JToken.FromObject(value);
            return token.ToObject<T>(JsonSerializer.Create(receiveSettings));
        }
    }
}
