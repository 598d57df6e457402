namespace SELNERIO.ZWave.WCFService
{
    using InControl.SocketServer;
    using SELNERIO.Common;
    using SELNERIO.HA.DeviceController.Common;
    using SELNERIO.HA.DeviceController.Common.Device;
    using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
    using SELNERIO.HA.DeviceController.Common.HaControllerInterface.Controllers;
    using SELNERIO.ZWave.BusinessObjects;
    using SELNERIO.ZWave.Data;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class ClientCommunicationManager
    {
        /// <summary>
        /// The one handler of the direct-connect server, the cloud client and the web proxy. Each
        /// message is an HaCommand; $type entries that a client sends are not used to build types.
        /// A direct-connect session takes the password of its last command, for the device pushes
        /// that follow. A command whose password is refused is answered with its own commandType,
        /// no data and serverMessage "Invalid password". The commands:
        ///   devices        - answered with "devices": the devices the password may view.
        ///   setDeviceLevel - deviceId (or deviceName), powered, level (optional); the change goes
        ///                    out as a "devices" push to every session that may view the device.
        ///   setRoomLevel   - roomName, powered, level (optional) for each device of the matched room.
        ///   topology       - answered with "topology": the Z-Wave routing table.
        /// The GUI proxy's controller commands go to the Z-Wave (ZenWave) controller; with another
        /// controller type the answers carry an empty result:
        ///   healNode {nodeId} - answered with "nodeHealed" {nodeId, success}.
        ///   recoveryMode {enabled} - sets the recovery-mode setting; answered with
        ///                    "recoveryModeStarted" {started}.
        ///   setWakeTimer {deviceId, minutes}, updateFirmware {deviceId, fileName, firmware (base64)}.
        ///   manufacturerInfo {deviceId} - answered with "manufacturerInfo" {manufacturerInfo}.
        ///   irrigationData {deviceId}, createIrrigationSchedule {deviceId, scheduleName} - answered
        ///                    with "irrigationData" {deviceId, irrigationData}, schedules included.
        ///   saveIrrigationData {deviceId, irrigationSchedule}.
        ///   backupServer {path} - Backup.createBackup writes backup-(date and time).json in that folder.
        /// Direct-connect answers carry $type entries, so the client rebuilds derived devices;
        /// answers to the cloud and the web proxy carry none.
        /// </summary>
        private void socketServer_messageReceived(String jsonMessage, Object session, ICommandProcessedCallback response)
        {
            HaCommand command;
            try
            {
                command = JsonConvert.DeserializeObject<HaCommand>(jsonMessage);
            }
            catch (Exception ex)
            {
                Logger.writeLog("Unable to read a client command", ex);
                return;
            }
            if (command == null || command.commandType == null)
                return;

            var socketSession = session as InControlSocketSession;
            if (socketSession != null)
                socketSession.password = command.password;
            bool minimizeReturn = socketSession == null;

            if (!checkPassword(command))
            {
                sendBackResponse(session, response, minimizeReturn, new HaCommand() { commandType = command.commandType, commandData = new Dictionary<string, object>(), serverMessage = "Invalid password" });
                return;
            }

            try
            {
                var data = command.commandData ?? new Dictionary<string, object>();
                var zenWave = HaControllerFactory.getController(DeviceProviderTypes.ZenWave) as HaZenZWaveController;
                switch (command.commandType)
                {
                    case "devices":
                        var devices = dm.devices.Where(d => hasAccessToDevice(d.deviceId, DeviceAccessType.View, command.password)).ToList();
                        sendBackResponse(session, response, minimizeReturn, new HaCommand() { commandType = "devices", commandData = new Dictionary<string, object>() { { "devices", devices } } });
                        break;
                    case "setDeviceLevel":
                        HaDevice device = null;
                        Guid deviceId;
                        if (data.ContainsKey("deviceId") && data["deviceId"] != null && Guid.TryParse(data["deviceId"].ToString(), out deviceId))
                            device = dm.getDevice(deviceId);
                        else if (data.ContainsKey("deviceName") && data["deviceName"] != null)
                            device = dm.getDevice(data["deviceName"].ToString());
                        if (device != null)
                            setDeviceLevel(command, command.password, device);
                        break;
                    case "setRoomLevel":
                        var room = data.ContainsKey("roomName") && data["roomName"] != null ? getMatchedRoom(command.password, data["roomName"].ToString()) : null;
                        if (room == null)
                        {
                            sendBackResponse(session, response, minimizeReturn, new HaCommand() { commandType = command.commandType, commandData = new Dictionary<string, object>(), serverMessage = "No room matched" });
                            break;
                        }
                        foreach (var roomDevice in dm.devices.Where(d => d.roomId == room.roomId).ToList())
                        {
                            setDeviceLevel(command, command.password, roomDevice);
                        }
                        break;
                    case "topology":
                        sendBackResponse(session, response, minimizeReturn, new HaCommand() { commandType = "topology", commandData = new Dictionary<string, object>() { { "topology", dm.getZwaveTopology() } } });
                        break;
                    case "healNode":
                        byte nodeId = Convert.ToByte(data["nodeId"]);
                        sendBackResponse(session, response, minimizeReturn, new HaCommand() { commandType = "nodeHealed", commandData = new Dictionary<string, object>() { { "nodeId", nodeId }, { "success", zenWave != null && zenWave.healNode(nodeId) } } });
                        break;
                    case "recoveryMode":
                        DBSettings.recoveryMode = Convert.ToBoolean(data["enabled"]);
                        sendBackResponse(session, response, minimizeReturn, new HaCommand() { commandType = "recoveryModeStarted", commandData = new Dictionary<string, object>() { { "started", DBSettings.recoveryMode } } });
                        break;
                    case "setWakeTimer":
                        if (zenWave != null)
                            zenWave.setWakeupInterval(dataGuid(data, "deviceId"), Convert.ToInt32(data["minutes"]) * 60);
                        break;
                    case "manufacturerInfo":
                        sendBackResponse(session, response, minimizeReturn, new HaCommand() { commandType = "manufacturerInfo", commandData = new Dictionary<string, object>() { { "manufacturerInfo", zenWave != null ? zenWave.getManufacturerInfo(dataGuid(data, "deviceId")) : new ManufacturerInfo() } } });
                        break;
                    case "updateFirmware":
                        if (zenWave == null)
                            break;
                        string firmwareFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileName(data["fileName"].ToString()));
                        System.IO.File.WriteAllBytes(firmwareFile, Convert.FromBase64String(data["firmware"].ToString()));
                        zenWave.updateOtaFirmware(dataGuid(data, "deviceId"), firmwareFile);
                        break;
                    case "saveIrrigationData":
                        DbIrrigationSchedule.saveSchedule(dataGuid(data, "deviceId"), JToken.FromObject(data["irrigationSchedule"]).ToObject<IrrigationScheduleDTO>());
                        break;
                    case "irrigationData":
                    case "createIrrigationSchedule":
                        Guid irrigationDeviceId = dataGuid(data, "deviceId");
                        IrrigationData irrigation = zenWave != null ? zenWave.getIrrigationData(irrigationDeviceId) : null;
                        if (irrigation != null && command.commandType == "createIrrigationSchedule")
                            DbIrrigationSchedule.createSchedule(irrigationDeviceId, irrigation.supportedValveCount, data["scheduleName"].ToString());
                        if (irrigation != null)
                            irrigation.irrigationSchedule = DbIrrigationSchedule.getIrrigationSchedule(irrigationDeviceId);
                        sendBackResponse(session, response, minimizeReturn, new HaCommand() { commandType = "irrigationData", commandData = new Dictionary<string, object>() { { "deviceId", irrigationDeviceId }, { "irrigationData", irrigation } } });
                        break;
                    case "backupServer":
                        Backup.createBackup(System.IO.Path.Combine(data["path"].ToString(), "backup-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".json"));
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error processing client command " + command.commandType, ex);
            }
        }

        /// <summary>
        /// A Guid value of a client command, which arrives as a string.
        /// </summary>
        private static Guid dataGuid(IDictionary<string, object> data, string key)
        {
            return Guid.Parse(data[key].ToString());
        }
    }
}
