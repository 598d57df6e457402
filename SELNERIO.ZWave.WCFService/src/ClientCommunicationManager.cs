/*
 * Relays device-manager events to connected clients and opens the channels that receive client
 * commands. The constructor subscribes handlers to the manager returned by
 * DeviceManager.getDeviceManager. startCommunications then creates the cloud socket client (only
 * when a cloud user name is set), starts the direct-connect socket server and creates the web UI
 * proxy, and routes all three to socketServer_messageReceived. Each handler builds an HaCommand
 * with a commandType string and a dictionary payload, serializes it to JSON and pushes it to
 * direct-connect clients. Access checks depend on the requiresPassword and enhancedSecurityEnabled
 * settings. Handlers touch directConnectServer, which is null until startCommunications runs, so
 * most of them wrap their sends in try/catch.
 */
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
    using EnhancedSecurity;

    public partial class ClientCommunicationManager
    {
        /// <summary>
        /// Null until startCommunications creates it.
        /// </summary>
        public WebProxyCommunicationManager webUiProxy { get; set; }

        /// <summary>
        /// Stays null when no cloud user name is configured; dm_deviceChanged checks for null
        /// before using it.
        /// </summary>
        private InControlSocketClient cloudSocketClient;
        /// <summary>
        /// Null until startCommunications runs; the event handlers wrap their sends in try/catch,
        /// so events raised before that are dropped.
        /// </summary>
        private InControlSocketServer directConnectServer;
        private DeviceManager dm;
        private ZWaveSVC svc;

        public ClientCommunicationManager(ZWaveSVC svc)
        {
            this.svc = svc;

            // Subscriptions are made once per instance, so the handlers below fire for every event
            // the manager raises from now on.
            dm = DeviceManager.getDeviceManager();

            //add listeners to DeviceManager
            dm.onDeviceLevelChange += new DeviceManager.haDeviceLevelChangedEventHandler(dm_deviceChanged);
            dm.onDeviceError += new DeviceManager.DeviceErrorEventHandler(dm_onDeviceError);
            dm.onDeviceRecovered += new DeviceManager.DeviceRecoveredEventHandler(dm_onDeviceRecovered);
            dm.onSceneActivatedByDevice += new DeviceManager.SceneActivatedByDeviceEventHandler(dm_onSceneActivatedByDevice);
            dm.onControllerMessage += new DeviceManager.RaiseControllerMessageEventHandler(dm_onControllerMessage);
            dm.onDismissControllerMessage += dm_onDismissControllerMessage;
            dm.onEventHistory += new DeviceManager.EventTookPlaceEventHandler(dm_onEventHistory);
            dm.onShowStatsMessage += new DeviceManager.ShowStatusMessageEventHandler(dm_onShowStatsMessage);
            dm.onRoomOccupancyChange += new DeviceManager.RoomChangedOccupancyStatusEventHandler(dm_onRoomOccupancyChange);
            dm.onDeviceIncludeStatusChange += new DeviceManager.DeviceIncludeStatusChangeEventHandler(dm_onDeviceIncludeStatusChange);
        }

        /// <summary>
        /// Call once after construction; a second call would create new channel objects and attach
        /// the message handler to them again.
        /// </summary>
        public void startCommunications()
        {
            // isCloudOnline is set to false on both branches; without a cloud user name no cloud
            // client is created.
            if (!string.IsNullOrEmpty(DBSettings.cloudUserName))
            {
                DBSettings.isCloudOnline = false;
                this.cloudSocketClient = new InControlSocketClient(DBSettings.channelId, DBSettings.password, this.svc);
                cloudSocketClient.messageReceived += this.socketServer_messageReceived;
            }
            else
            {
                DBSettings.isCloudOnline = false;
            }

            this.directConnectServer = new InControlSocketServer();
            directConnectServer.messageReceived += this.socketServer_messageReceived;
            // Listens on the port stored in DBSettings.directConnectPort.
            this.directConnectServer.start(DBSettings.directConnectPort);

            webUiProxy = new WebProxyCommunicationManager();
            webUiProxy.messageReceived += this.socketServer_messageReceived;
        }

        /// <summary>
        /// Matches rooms by name without regard to case and returns null if none matches. If there
        /// is no exact match and the name contains "light", it strips "lights" and then "light" and
        /// tries again, e.g. "kitchen lights" becomes "kitchen". "lights" is removed first so no
        /// stray "s" is left. The Contains test is case-sensitive, so "Kitchen Lights" does not
        /// trigger the fallback.
        /// </summary>
        private RoomDTO getMatchedRoom(string password, string roomName)
        {
            var rooms = svc.getRooms(password);
            var matchedRoom = rooms.Where(r => r.roomName.ToLower() == roomName.ToLower()).FirstOrDefault();

            if (matchedRoom == null && roomName.Contains("light"))
            {
                roomName = roomName.Replace("lights", "");
                roomName = roomName.Replace("light", "");
                roomName = roomName.Trim();
                matchedRoom = rooms.Where(r => r.roomName.ToLower() == roomName.ToLower()).FirstOrDefault();
            }

            return matchedRoom;
        }

        private void setDeviceLevel(HaCommand command, String password, HaDevice device)
        {
            var target = false;
            // The "powered" entry must be present and non-null; a value that does not parse as a
            // bool leaves target false.
            bool.TryParse(((Dictionary<string, object>)command.commandData)["powered"].ToString(), out target);

            var targetLevel = 0;
            var useLevel = false;
            // A level is used only when the key exists, its value is non-null and it parses as an
            // int; otherwise the powered path below runs.
            if (((Dictionary<string, object>)command.commandData).ContainsKey("level") && ((Dictionary<string, object>)command.commandData)["level"] != null)
            {
                useLevel = int.TryParse(((Dictionary<string, object>)command.commandData)["level"].ToString(), out targetLevel);
            }

            Guid deviceId = device.deviceId;

            // Both the device-control check and validAuth must pass; otherwise the command is
            // ignored with no response.
            if (hasAccessToDevice(deviceId, DeviceAccessType.Control, password) && svc.validAuth(password))
            {
                string username = getUsername(password);
                if (!useLevel)
                {
                    // Power path: the change record gets newLevel 1 or 0. On success the cached
                    // device level is forced to 0 or 99 and a device update is broadcast. Example:
                    // powered "true" with no level → setPower(true) → device.level = 99 →
                    // dm_deviceChanged(…, 0, 99).
                    var successful = this.dm.setPower(deviceId, target, new DeviceChangeType() { changeType = ChangeType.RemoteControl, userName = username, changeTypeName = target ? "Powered on" : "Powered off", newLevel = target ? 1 : 0 });
                    if (successful && !target)
                    {
                        device.level = 0;//force the level to be 0
                        this.dm_deviceChanged(deviceId, ChangeStateType.Web, 255, 0);
                    }
                    else if (successful && target)
                    {
                        device.level = 99;//force the level to be 99
                        this.dm_deviceChanged(deviceId, ChangeStateType.Web, 0, 99);
                    }
                }
                else
                {
                    // Level path: the level is applied as given and broadcast only if setLevel
                    // reports success.
                    var successful = this.dm.setLevel(deviceId, targetLevel, new DeviceChangeType() { changeType = ChangeType.RemoteControl, userName = username, changeTypeName = "", newLevel = targetLevel });
                    if (successful)
                    {
                        device.level = targetLevel;
                        this.dm_deviceChanged(deviceId, ChangeStateType.Web, 0, targetLevel);
                    }
                }
            }
        }

        /// <summary>
        /// With minimizeReturn, TypeNameHandling.None leaves out Json.NET's "$type" metadata.
        /// Otherwise TypeNameHandling.Objects adds "$type" to every object, which makes the JSON
        /// larger but lets a .NET client rebuild the concrete types.
        /// </summary>
        private static void sendBackResponse(Object session, ICommandProcessedCallback response, bool minimizeReturn, HaCommand responseCommand)
        {
            string resp = "";
            if (minimizeReturn)
            {
                resp = JsonConvert.SerializeObject(responseCommand, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.None });
            }
            else
            {
                resp = JsonConvert.SerializeObject(responseCommand, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Objects });
            }

            response.sendResponseBack(session, resp);
        }

        /// <summary>
        /// Checks the command's password in one of three cases. If a password is required and
        /// enhanced security is off, validAuth decides. If enhanced security is on, the password
        /// must resolve to a record through SecurityPasswordHandler.getPassword. If neither is set,
        /// the check passes.
        /// </summary>
        private Boolean checkPassword(HaCommand command)
        {
            Boolean passed = true;
            if (DBSettings.requiresPassword && !DBSettings.enhancedSecurityEnabled)
            {
                passed = svc.validAuth(command.password);
            }
            else if (DBSettings.enhancedSecurityEnabled)
            {
                if (new SecurityPasswordHandler().getPassword(command.password) == null)
                {
                    passed = false;
                }
            }

            return passed;
        }

        /// <summary>
        /// Builds the "devices" command for the one device; it does not send it.
        /// </summary>
        private HaCommand buildDeviceUpdate(Guid deviceId)
        {
            var devices = new List<HaDevice>() { dm.getDevice(deviceId) };
            Dictionary<string, object> commandData = new Dictionary<string, object>();
            commandData.Add("devices", devices);

            return new HaCommand() { commandType = "devices", commandData = commandData };
        }

        /// <summary>
        /// Status messages go to every direct-connect client with no per-device access filtering
        /// and are not sent to the cloud; any failure is swallowed.
        /// </summary>
        private void sendStatusMessage(Guid? deviceId, string message, double percent, bool showMessage, bool showPercent)
        {
            try
            {
                var command = new HaCommand() { commandType = "statusMessage", commandData = new Dictionary<string, object>() };
                ((Dictionary<string, object>)command.commandData).Add("deviceId", deviceId);
                ((Dictionary<string, object>)command.commandData).Add("message", message);
                ((Dictionary<string, object>)command.commandData).Add("percent", percent);
                ((Dictionary<string, object>)command.commandData).Add("showMessage", showMessage);
                ((Dictionary<string, object>)command.commandData).Add("showPercent", showPercent);
                string update = JsonConvert.SerializeObject(command);
                this.directConnectServer.notifyAllClients(update);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the update once and sends it to each open direct-connect session whose password
        /// has View access to the device. It then notifies the cloud client and sends push
        /// notifications. The two try blocks keep a direct-connect failure from stopping the cloud
        /// and push steps. A cloud failure does skip the push, since both share the second block.
        /// </summary>
        private void dm_deviceChanged(Guid deviceId, ChangeStateType changeType, double oldLevel, double newLevel)
        {
            HaCommand command = buildDeviceUpdate(deviceId);

            //direct connect devices
            try
            {
                foreach (InControlSocketSession session in directConnectServer.getOpenSessions())
                {
                    // Access is checked per session against the password stored on that session,
                    // so clients with different passwords can see different devices.
                    if (hasAccessToDevice(deviceId, DeviceAccessType.View, session.password))
                        directConnectServer.notifyClient(session, JsonConvert.SerializeObject(command));
                }
            }
            catch { }

            //socket server clients
            try
            {
                if (this.cloudSocketClient != null)
                {
                    this.cloudSocketClient.emitDeviceData(deviceId);
                }

                // The level is cast to int, so 99.0 becomes 99 and 50.7 becomes 50.
                sendPushNotification(deviceId, (int)newLevel);
            }
            catch { }
        }

        private void dm_onShowStatsMessage(Guid? deviceId, bool showMessage, bool showPercent, string message, double percent)
        {
            this.sendStatusMessage(deviceId, message, percent, showMessage, showPercent);
        }

        /// <summary>
        /// Sends an empty-payload "zwaveIncludeFoundNode" command whatever the status value is,
        /// first to direct-connect clients and then to the cloud. If the first send throws, the
        /// cloud send is skipped because both share one try block.
        /// </summary>
        private void dm_onDeviceIncludeStatusChange(InclusionStatus status)
        {
            try
            {
                HaCommand command = new HaCommand();
                command.commandType = "zwaveIncludeFoundNode";
                command.commandData = new Dictionary<string, object>();

                this.directConnectServer.notifyAllClients(JsonConvert.SerializeObject(command));

                this.cloudSocketClient.sendResponseBack(null, JsonConvert.SerializeObject(command));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sends only when the device has pushUpdates set, and only to registrations whose
        /// deviceType is Android. A new cloud web client is created for each registration using the
        /// stored cloud credentials. Errors are logged and not rethrown, so a push failure does not
        /// affect the caller.
        /// </summary>
        private void sendPushNotification(Guid deviceId, int level)
        {
            try
            {
                if (dm.getDevice(deviceId).pushUpdates)
                {
                    List<RegisteredPushDeviceDto> registeredDevices = RegisteredPushDevice.getRegisteredDevices();

                    if (registeredDevices != null)
                    { 
                        foreach (RegisteredPushDeviceDto device in registeredDevices)
                        {
                            if (device.deviceType == (int)PushDeviceType.Android)
                            {
                                InControlHaComWebClient cloudClient = new InControlHaComWebClient(DBSettings.cloudUserName, DBSettings.cloudPassword);

                                cloudClient.sendDeviceUpdateNotification(device.pushId, deviceId, level);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error while sending push notification", ex);
            }
        }

        public enum DeviceAccessType
        {
            View,
            Control
        }

        /// <summary>
        /// Starts as allowed. If a password is required, validAuth decides. If enhanced security is
        /// on, the per-device Filter check for View or Control replaces that result, so with both
        /// settings on only the Filter result counts. With neither setting, every device is
        /// accessible.
        /// </summary>
        private Boolean hasAccessToDevice(Guid deviceId, DeviceAccessType accessType, String password)
        {
            Boolean hasAccess = true;
            if (DBSettings.requiresPassword)
            {
                hasAccess = svc.validAuth(password);
            }
            if (DBSettings.enhancedSecurityEnabled)
            {
                if (accessType == DeviceAccessType.View)
                    hasAccess = Filter.hasDeviceViewAccess(password, deviceId, new SecurityPasswordHandler());
                else if (accessType == DeviceAccessType.Control)
                    hasAccess = Filter.hasDeviceControlAccess(password, deviceId, new SecurityPasswordHandler());
            }

            return hasAccess;
        }

        /// <summary>
        /// With enhanced security, returns the passwordName of the record matched by the password;
        /// otherwise returns the literal "Unknown", which is recorded as the user name in change
        /// records.
        /// </summary>
        private String getUsername(String password)
        {
            if (DBSettings.enhancedSecurityEnabled)
            {
                var passwordHandler = new SecurityPasswordHandler();
                return passwordHandler.getPassword(password).passwordName;
            }

            return "Unknown";
        }

        /// <summary>
        /// Broadcasts the history entry loaded by historyId to every direct-connect client; load or
        /// send failures are swallowed.
        /// </summary>
        private void dm_onEventHistory (Guid historyId)
        {
            try
            {
                HaCommand command = new HaCommand();
                command.commandType = "events";
                command.commandData = new Dictionary<string, object>();
                ((Dictionary<string, object>)command.commandData).Add("events", DbHistory.getHistory(historyId));

                this.directConnectServer.notifyAllClients(JsonConvert.SerializeObject(command));
            }
            catch { }
        }

        /// <summary>
        /// This handler and the ones below send the same way: they broadcast to every
        /// direct-connect client with no per-device access filtering, skip the cloud client and
        /// swallow send errors.
        /// </summary>
        private void dm_onDeviceError(Guid deviceId, string message)
        {
            Dictionary<string, object> commandData = new Dictionary<string, object>();
            commandData.Add("deviceId", deviceId);
            commandData.Add("message", message);

            HaCommand command = new HaCommand() { commandType = "deviceReportsError", commandData = commandData };

            try
            {
                this.directConnectServer.notifyAllClients(JsonConvert.SerializeObject(command));
            }
            catch { }
        }

        private void dm_onDeviceRecovered(Guid deviceId)
        {
            Dictionary<string, object> commandData = new Dictionary<string, object>();
            commandData.Add("deviceId", deviceId);

            HaCommand command = new HaCommand() { commandType = "deviceReportsRecovery", commandData = commandData };

            try
            {
                this.directConnectServer.notifyAllClients(JsonConvert.SerializeObject(command));
            }
            catch { }
        }

        /// <summary>
        /// Key names are sent exactly as written, so renaming one changes the JSON that clients
        /// receive.
        /// </summary>
        private void dm_onRoomOccupancyChange(Guid roomId, Boolean isOccupied, DateTime? occupanyTimerStartTime, TimeSpan occupanyTimeout, DateTime? occupancyStartTime)
        {
            Dictionary<string, object> commandData = new Dictionary<string, object>();
            commandData.Add("roomId", roomId);
            commandData.Add("isOccupied", isOccupied);
            commandData.Add("occupanyTimerStartTime", occupanyTimerStartTime);
            commandData.Add("occupanyTimeout", occupanyTimeout);
            commandData.Add("occupancyStartTime", occupancyStartTime);

            HaCommand command = new HaCommand() { commandType = "roomUpdate", commandData = commandData };

            try
            {
                this.directConnectServer.notifyAllClients(JsonConvert.SerializeObject(command));
            }
            catch { }
        }

        private void dm_onSceneActivatedByDevice(Guid deviceId, byte sceneId)
        {
            Dictionary<string, object> commandData = new Dictionary<string, object>();
            commandData.Add("deviceId", deviceId);
            commandData.Add("sceneId", sceneId);

            HaCommand command = new HaCommand() { commandType = "sceneActivatedByDevice", commandData = commandData };

            try
            {
                this.directConnectServer.notifyAllClients(JsonConvert.SerializeObject(command));
            }
            catch { }
        }

        /// <summary>
        /// Carries an empty payload; the commandType alone signals the dismissal.
        /// </summary>
        private void dm_onDismissControllerMessage(object sender, EventArgs e)
        {
            Dictionary<string, object> commandData = new Dictionary<string, object>();

            HaCommand command = new HaCommand() { commandType = "dismissControllerMessage", commandData = commandData };

            try
            {
                this.directConnectServer.notifyAllClients(JsonConvert.SerializeObject(command));
            }
            catch { }
        }

        private void dm_onControllerMessage(String message, String title, Boolean showSpinner)
        {
            Dictionary<string, object> commandData = new Dictionary<string, object>();
            commandData.Add("message", message);
            commandData.Add("title", title);
            commandData.Add("showSpinner", showSpinner);

            HaCommand command = new HaCommand() { commandType = "raiseControllerMessage", commandData = commandData };

            try
            {
                this.directConnectServer.notifyAllClients(JsonConvert.SerializeObject(command));
            }
            catch { }
        }
    }
}
