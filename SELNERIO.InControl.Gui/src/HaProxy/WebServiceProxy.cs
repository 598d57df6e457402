using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using InControl.SocketClient;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
using SELNERIO.InControl.Gui.HaDeviceService;
using SELNERIO.ZWave.BusinessObjects;

namespace SELNERIO.InControl.Gui.HaProxy
{
    /// <summary>
    /// The GUI's one link to the service. Calls go to the service's JSON web API through
    /// IzWaveSVCClient (WebHttpBinding built here, address from Settings.remoteHost and
    /// Settings.wcfPort); pushes, and the calls that have no web operation, go over the
    /// direct-connect socket (007 SocketClient, DBSettings.directConnectPort). Every call carries
    /// the service password of DBSettings.
    /// The instance keeps the devices, scenes, rooms and event history the windows bind to; it
    /// loads them when first created and follows the service's pushes. Collection changes are
    /// made on the thread that created the proxy (the UI thread in the GUI). The *Async calls run
    /// on a worker thread and call their callback there.
    /// </summary>
    public partial class WebServiceProxy
    {
        public delegate void TopologyReceivedEventHandler(List<TopologyMapItem> topology);
        public delegate void NodeHealedEventHandler(byte nodeId, bool success);
        public delegate void RecoveryModeStartedEventHandler(bool started);
        public delegate void StatusUpdateEventHandler(Guid? deviceId, string message, double percent, bool showPercent, bool showStatus);
        public delegate void SceneActivationButtonPressedEventHandler(Guid deviceId, byte sceneButtonId);
        public delegate void ManufacturerInfoEventHandler(ManufacturerInfo info);
        public delegate void IrrigationDataReceivedEventHandler(Guid deviceId, IrrigationData data);

        public event TopologyReceivedEventHandler onTopologyReceived;
        public event NodeHealedEventHandler onNodeHealed;
        public event RecoveryModeStartedEventHandler onRecoveryModeStarted;
        public event StatusUpdateEventHandler onStatusUpdate;
        public event SceneActivationButtonPressedEventHandler onSceneActivationButtonPressed;
        public event ManufacturerInfoEventHandler onManufacturerInfoReceived;
        public event IrrigationDataReceivedEventHandler onIrrigationDataReceived;

        /// <summary>
        /// Created on the first getHaServiceProxy call. Until then the static save and delete
        /// methods change only the service.
        /// </summary>
        private static WebServiceProxy haServiceProxy;
        private static readonly object proxyLock = new object();

        private SocketClient socket;
        private SynchronizationContext context;

        public ObservableCollection<HaProxyDevice> devices { get; private set; }
        public ObservableCollection<SceneProxy> scenes { get; private set; }
        public BindingList<ProxyRoom> rooms { get; private set; }
        public ObservableCollection<HistoryDto> eventHistory { get; private set; }

        /// <summary>
        /// The first caller's thread is the one that collection changes are later marshalled to, so
        /// the first call belongs on the UI thread.
        /// </summary>
        public static WebServiceProxy getHaServiceProxy()
        {
            lock (proxyLock)
            {
                if (haServiceProxy == null)
                {
                    // The constructor makes three blocking web calls while the lock is held, so
                    // any other first caller waits for the whole initial load.
                    haServiceProxy = new WebServiceProxy();
                }
                return haServiceProxy;
            }
        }

        private WebServiceProxy()
        {
            // Null on a thread without a context. onUiThread then runs every action inline on
            // whatever thread calls it.
            this.context = SynchronizationContext.Current;
            this.devices = new ObservableCollection<HaProxyDevice>();
            this.scenes = new ObservableCollection<SceneProxy>();
            this.rooms = new BindingList<ProxyRoom>();
            this.eventHistory = new ObservableCollection<HistoryDto>();

            // A failure part-way keeps what was loaded so far, so devices can be filled while
            // scenes and rooms stay empty.
            try
            {
                // A null answer counts as an empty list.
                foreach (var device in call(c => c.devices(password)) ?? new HaDevice[0])
                    devices.Add(new HaProxyDevice(device));
                foreach (var scene in call(c => c.getScenes(password)) ?? new SceneDTO[0])
                    scenes.Add(newSceneProxy(scene));
                foreach (var room in call(c => c.getRooms(password)) ?? new RoomDTO[0])
                    rooms.Add(new ProxyRoom(room));
            }
            catch (Exception ex)
            {
                Logger.writeLog("WebServiceProxy: unable to load from the service", ex);
            }

            // Handlers are attached before the first connect, which the background "devices"
            // command below starts.
            socket = new SocketClient(Settings.remoteHost, DBSettings.directConnectPort, password);
            socket.onDevicesChanged += socket_onDevicesChanged;
            // Pushes that change bound devices, rooms or history are applied through onUiThread.
            socket.onDeviceError += (deviceId, message) => onUiThread(() => { var d = getDevice(deviceId); if (d != null) { d.errorMessage = message; d.hasError = true; } });
            socket.onDeviceRecovered += (deviceId) => onUiThread(() => { var d = getDevice(deviceId); if (d != null) d.hasError = false; });
            // Newest event first. Items are not checked for duplicates.
            socket.onHistoryItemReceived += (history) => onUiThread(() => { if (history != null) eventHistory.Insert(0, history); });
            socket.onRoomOccupancyChange += (roomId, isOccupied, timerStart, timeout, start) => onUiThread(() => { var r = rooms.FirstOrDefault(x => x.roomId == roomId); if (r != null) r.updateOccupancy(isOccupied, timerStart, timeout, start); });
            // These are forwarded on the thread that raised them, not the UI thread, so their
            // handlers must marshal for themselves. Each handler is copied first so that an
            // unsubscribe between the check and the call cannot leave it null.
            socket.onTopologyReceived += (topology) => { var h = onTopologyReceived; if (h != null) h(topology); };
            socket.onNodeHealed += (nodeId, success) => { var h = onNodeHealed; if (h != null) h(nodeId, success); };
            socket.onRecoveryModeStarted += (started) => { var h = onRecoveryModeStarted; if (h != null) h(started); };
            socket.onStatusUpdate += (deviceId, message, percent, showPercent, showStatus) => { var h = onStatusUpdate; if (h != null) h(deviceId, message, percent, showPercent, showStatus); };
            socket.onSceneActivationButtonPressed += (deviceId, button) => { var h = onSceneActivationButtonPressed; if (h != null) h(deviceId, button); };
            socket.onManufacturerInfoReceived += (info) => { var h = onManufacturerInfoReceived; if (h != null) h(info); };
            socket.onIrrigationDataReceived += (deviceId, data) => { var h = onIrrigationDataReceived; if (h != null) h(deviceId, data); };
            // Run on a worker so the constructor does not wait up to 5 seconds for the socket to
            // open.
            runAsync(() => sendCommand("devices", new Dictionary<string, object>()));
        }

        #region connection

        private static string password
        {
            get { return DBSettings.password; }
        }

        /// <summary>
        /// Settings.serviceBase with Settings.remoteHost for its host.
        /// </summary>
        public static string serviceAddress
        {
            // serviceBase must hold "{0}" for the port. Replace is case-sensitive and replaces
            // every occurrence, so only a lower-case "localhost" becomes the remote host.
            get { return string.Format(Settings.serviceBase.Replace("localhost", Settings.remoteHost), Settings.wcfPort); }
        }

        private static IzWaveSVCClient createClient(TimeSpan timeout)
        {
            var binding = new JsonWebHttpBinding()
            {
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                SendTimeout = timeout,
                ReceiveTimeout = timeout
            };
            binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
            var client = new IzWaveSVCClient(binding, new EndpointAddress(serviceAddress));
            client.Endpoint.Behaviors.Add(new WrappedJsonClientBehavior());
            return client;
        }

        private static T call<T>(Func<IzWaveSVCClient, T> operation)
        {
            // Two minutes is the timeout for every call that does not pass one.
            return call(operation, TimeSpan.FromMinutes(2));
        }

        private static T call<T>(Func<IzWaveSVCClient, T> operation, TimeSpan timeout)
        {
            // A new client is made for each call, so calls from several threads share no channel.
            var client = createClient(timeout);
            try
            {
                T result = operation(client);
                // Close only after success. A faulted channel is aborted instead, since Close on
                // it would throw.
                client.Close();
                return result;
            }
            catch
            {
                client.Abort();
                // The original exception reaches the caller. Only the wrappers that catch it, and
                // runAsync, stop it there.
                throw;
            }
        }

        private static void call(Action<IzWaveSVCClient> operation)
        {
            call<object>(c => { operation(c); return null; });
        }

        /// <summary>
        /// Sends a command over the direct-connect socket, connecting first (up to 5 seconds)
        /// when the socket is closed. A new session starts with "devices": the service takes the
        /// session's password from it, so device pushes follow, and its answer brings the device
        /// list up to date. A command that cannot be sent is logged and dropped.
        /// </summary>
        private void sendCommand(string commandType, Dictionary<string, object> commandData)
        {
            try
            {
                if (!socketOpen)
                {
                    // isConnected is also true while connecting, so connect is not started a
                    // second time.
                    if (!socket.isConnected)
                        socket.connect();
                    // 50 polls of 100 ms give the 5-second wait. If the socket is still closed
                    // afterwards, the command goes out anyway and sendMessage drops it.
                    for (int i = 0; i < 50 && !socketOpen; i++)
                        Thread.Sleep(100);
                    // A "devices" command is sent as itself below, so it is not sent twice.
                    if (commandType != "devices")
                        socket.sendMessage(new HaCommand() { commandType = "devices", commandData = new Dictionary<string, object>(), password = password });
                }
                socket.sendMessage(new HaCommand() { commandType = commandType, commandData = commandData, password = password });
            }
            catch (Exception ex)
            {
                // Failures end here, so callers of sendCommand never see an exception.
                Logger.writeLog("WebServiceProxy: unable to send " + commandType, ex);
            }
        }

        /// <summary>
        /// SocketClient.isConnected counts a socket still connecting, and sendMessage drops what
        /// it gets before the socket is open, so the state is read from its WebSocket.
        /// </summary>
        private bool socketOpen
        {
            get
            {
                // Depends on SocketClient keeping a private instance field named socket that holds
                // a WebSocket4Net.WebSocket. Without it GetField returns null and this throws.
                var socketField = typeof(SocketClient).GetField("socket", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                var webSocket = socketField.GetValue(socket) as WebSocket4Net.WebSocket;
                return webSocket != null && webSocket.State == WebSocket4Net.WebSocketState.Open;
            }
        }

        private void onUiThread(Action action)
        {
            // Send blocks until the UI thread has run the action, so the change is visible when
            // this returns. On the UI thread itself the action runs inline, which avoids the
            // thread waiting on itself.
            if (context != null && SynchronizationContext.Current != context)
                context.Send(_ => action(), null);
            else
                action();
        }

        private static void runAsync(Action action)
        {
            // An exception is logged and the rest of the action is skipped, so a failed call never
            // reaches its callback.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Logger.writeLog("WebServiceProxy: asynchronous call failed", ex);
                }
            });
        }

        /// <summary>
        /// True when the service answers with its version within 10 seconds.
        /// </summary>
        public static bool testService()
        {
            try
            {
                // A null version counts as no answer.
                return call(c => c.getServerVersion(), TimeSpan.FromSeconds(10)) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region devices

        private void socket_onDevicesChanged(List<HaDevice> changedDevices)
        {
            if (changedDevices == null)
                return;
            // Pushed copies lack the members JSON leaves out: a device not listed yet is taken from the web API's list.
            var listed = changedDevices.Any(d => d != null && getDevice(d.deviceId) == null) ? call(c => c.devices(password)) : null;
            onUiThread(() =>
            {
                // Null entries in the push are skipped.
                foreach (var device in changedDevices.Where(d => d != null))
                {
                    var existing = getDevice(device.deviceId);
                    if (existing != null)
                        existing.updateDevice(device);
                    else
                        devices.Add(new HaProxyDevice((listed ?? new HaDevice[0]).FirstOrDefault(d => d.deviceId == device.deviceId) ?? device));
                }
            });
        }

        public HaProxyDevice getDevice(Guid deviceId)
        {
            return devices.FirstOrDefault(d => d.deviceId == deviceId);
        }

        /// <summary>
        /// By id when the text is a Guid, else by name.
        /// </summary>
        public HaProxyDevice getDevice(string device)
        {
            Guid deviceId;
            // A name that parses as a Guid is looked up by id only, never by name.
            if (Guid.TryParse(device, out deviceId))
                return getDevice(deviceId);
            // Names match exactly and case-sensitively. With duplicates, the first wins.
            return devices.FirstOrDefault(d => d.deviceName == device);
        }

        public HaProxyDevice getDevice(int shortId)
        {
            // Every listed device needs its haDevice set.
            return devices.FirstOrDefault(d => d.haDevice.shortId == shortId);
        }

        /// <summary>
        /// Switches a device; with a level the device is set to that level as well.
        /// </summary>
        public static void setDevicePower(Guid deviceId, bool powered, byte? level)
        {
            // setDeviceState sets power and level in one call.
            if (level.HasValue)
                call(c => c.setDeviceState(password, deviceId, powered, level.Value));
            else
                call(c => c.setDevicePower(password, deviceId, powered));
        }

        public static void setDeviceVisibility(Guid deviceId, bool visible)
        {
            call(c => c.setDeviceHidden(password, deviceId, visible));
        }

        public static string getDeviceMetaData(Guid deviceId, string dataName)
        {
            return call(c => c.getDeviceMetaData(password, deviceId, dataName));
        }

        public static void setDeviceMetaData(Guid deviceId, string dataName, string dataValue)
        {
            call(c => c.setDeviceMetaData(password, deviceId, dataName, dataValue));
        }

        public HaDeviceDetails getDeviceDetails(Guid deviceId)
        {
            return call(c => c.getDeviceDetails(password, deviceId));
        }

        public void renameDevice(Guid deviceId, string deviceName)
        {
            // The local name changes only after the service call succeeds.
            call(c => c.renameDevice(password, deviceId, deviceName));
            var device = getDevice(deviceId);
            if (device != null)
                device.deviceName = deviceName;
        }

        public void setDeviceType(Guid deviceId, DeviceType deviceType)
        {
            // Only the service changes here. The local device object is left as it was.
            call(c => c.setDeviceType(password, deviceId, deviceType));
        }

        public void setDevicePollingEnabled(Guid deviceId, bool enablePolling)
        {
            call(c => c.setDevicePollingEnabled(password, deviceId, enablePolling));
        }

        public void setDevicePollTime(Guid deviceId, int pollSeconds)
        {
            call(c => c.setDevicePollTime(password, deviceId, pollSeconds));
        }

        public void setDeviceReporting(Guid deviceId, bool enabled)
        {
            call(c => c.setDeviceReporting(password, deviceId, enabled));
        }

        public void setMobileHidden(Guid deviceId, bool hidden)
        {
            call(c => c.setMobileHidden(password, deviceId, hidden));
        }

        public DeviceLogDto[] getDeviceLogs(Guid deviceId)
        {
            return call(c => c.getDeviceLogs(password, deviceId));
        }

        public LevelLogDto[] getDeviceLevelLogs(Guid deviceId, DateTime startDate, DateTime endDate)
        {
            return call(c => c.getDeviceLevelLogs(password, deviceId, startDate, endDate));
        }

        public Guid addNewDevice(DeviceProviderTypes provider, string controllerName, DeviceType deviceType, object providerDeviceId, string deviceName)
        {
            return call(c => c.addNewDevice(password, provider, controllerName, deviceType, providerDeviceId, deviceName));
        }

        public void createCustomSensorDevice(Guid fromDeviceId, string fromSensorReading, string newDeviceName)
        {
            call(c => c.createSensorDevice(password, fromDeviceId, fromSensorReading, newDeviceName));
        }

        public ControllerTestResult testController(DeviceProviderTypes providerType)
        {
            return call(c => c.testController(providerType));
        }

        public void forcePollAsync(Guid deviceId, IForcePollCallBack callback)
        {
            runAsync(() => callback.forcePollComplete(deviceId, call(c => c.forcePoll(password, deviceId))));
        }

        public void autoConfigureAsync(Guid deviceId, IAutoConfigureCallBack callback)
        {
            runAsync(() => callback.autoConfigureComplete(call(c => c.autoConfigure(password, deviceId))));
        }

        /// <summary>
        /// The service sends the snapshot as base64; an empty answer gives null.
        /// </summary>
        public void getCameraImageAsync(Guid deviceId, IGetCameraImageCallback callback)
        {
            runAsync(() =>
            {
                string image = call(c => c.getCameraSnapshot(password, deviceId));
                // Malformed base64 throws inside runAsync, so the callback is not called.
                callback.cameraImageComplete(string.IsNullOrEmpty(image) ? null : Convert.FromBase64String(image));
            });
        }

        public void processCommandAsync(HaDeviceCommand command, IProcessCommandComplete callback)
        {
            // The single command is wrapped in a one-element array.
            runAsync(() => callback.commandComplete(call(c => c.processCommands(password, new HaDeviceCommand[] { command }))));
        }

        public void getHiddenDevicesAsync(IHiddenDevicesCallBack callback)
        {
            runAsync(() => callback.getHiddenDevicesComplete((call(c => c.getHiddenDevices(password)) ?? new HaDevice[0]).ToList()));
        }

        #endregion

        #region door codes

        public void getDoorCodesAsync(Guid deviceId, IGetDoorCodesCallBack callback)
        {
            runAsync(() => callback.getDoorCodesComplete((call(c => c.getDoorCodes(password, deviceId)) ?? new EntryCodeDto[0]).ToList()));
        }

        public void deleteDoorCodeAsync(Guid deviceId, byte userId, IDeleteDoorCodeCallBack callback)
        {
            runAsync(() => callback.deleteDoorCodeComplete(call(c => c.deleteDoorCode(password, deviceId, userId, ""))));
        }

        public void refreshDoorCodeAsync(Guid deviceId, byte userId, IRefreshDoorCodeComplete callback)
        {
            runAsync(() => callback.refreshDoorCodeComplete(call(c => c.getDoorCode(password, deviceId, userId))));
        }

        public void setDoorCodeAsync(Guid deviceId, byte userId, string doorCode, ISetDoorCodeCallBack callback)
        {
            runAsync(() => callback.setDoorCodeComplete(call(c => c.setDoorCode(password, deviceId, userId, doorCode))));
        }

        #endregion

        #region scenes

        private static SceneProxy newSceneProxy(SceneDTO scene)
        {
            var proxy = new SceneProxy();
            proxy.updateScene(scene);
            return proxy;
        }

        /// <summary>
        /// Null when the service cannot save the scene.
        /// </summary>
        public SceneProxy createScene(string sceneName)
        {
            Guid sceneId;
            try
            {
                // A null id asks the service to create the scene, and its answer is the new id.
                sceneId = call(c => c.saveScene(password, null, sceneName));
            }
            catch (Exception ex)
            {
                Logger.writeLog("Unable to create the scene", ex);
                return null;
            }
            // The local proxy is built from the name and defaults rather than read back from the
            // service.
            var scene = newSceneProxy(new SceneDTO() { sceneId = sceneId, sceneName = sceneName, enabled = true, mobileVisible = true });
            onUiThread(() => scenes.Add(scene));
            // onUiThread has finished the add by the time this returns.
            return scene;
        }

        public static Guid? saveScene(Guid? sceneId, string sceneName)
        {
            return call(c => c.saveScene(password, sceneId, sceneName));
        }

        public static void deleteScene(Guid sceneId)
        {
            call(c => c.deleteScene(password, sceneId));
            if (haServiceProxy != null)
            {
                // The lookup runs on the calling thread. Only the removal is marshalled.
                var scene = haServiceProxy.scenes.FirstOrDefault(s => s.sceneId == sceneId);
                if (scene != null)
                    haServiceProxy.onUiThread(() => haServiceProxy.scenes.Remove(scene));
            }
        }

        public static void activateScene(Guid sceneId)
        {
            call(c => c.activateSceneByGuid(password, sceneId, true));
        }

        public static void setScriptName(Guid sceneId, string scriptName, bool isPostScript)
        {
            call(c => c.saveSceneScript(password, sceneId, scriptName, isPostScript));
        }

        public void setMobileSceneVisible(Guid sceneId, bool visible)
        {
            // The service stores hidden, the inverse of visible.
            call(c => c.setSceneHidden(password, sceneId, !visible));
        }

        /// <summary>
        /// The web API has no operation for this; like DBSettings, it is written to the local
        /// database directly.
        /// </summary>
        public void setSceneEnabled(Guid sceneId, bool enabled)
        {
            // Only the database changes. The matching SceneProxy in scenes is left as it was.
            SELNERIO.ZWave.Data.Scene.setSceneEnabled(sceneId, enabled);
        }

        public ObservableCollection<SceneProxyDevice> getSceneDevices(Guid sceneId)
        {
            var steps = new ObservableCollection<SceneProxyDevice>();
            // Steps are ordered by commandOrder. OrderBy is stable, so ties keep the service's
            // order.
            foreach (var sd in (call(c => c.getSceneDevices(password, sceneId)) ?? new SceneDeviceDTO[0]).OrderBy(s => s.commandOrder))
            {
                var step = new SceneProxyDevice()
                {
                    sceneDevice = sd,
                    sceneId = sceneId,
                    sceneDeviceId = sd.sceneDeviceId,
                    commandType = sd.commandType,
                    commandOrder = sd.commandOrder,
                    proxyDevice = sd.deviceId.HasValue ? getDevice(sd.deviceId.Value) : null,
                    uri = sd.uri,
                    metaData = sd.metaData
                };
                // Set while allowServiceCalls is still false, so loading does not write the stored
                // value back to the service. These two lines must stay in this order.
                step.noCommand = sd.noCommand;
                step.allowServiceCalls = true;
                steps.Add(step);
            }
            return steps;
        }

        /// <summary>
        /// Saves a device step at a level, with the player's uri and metadata. A new step has no
        /// sceneDeviceId; an existing one keeps its command type. A negative level removes the step.
        /// </summary>
        public static void saveSceneDevice(Guid sceneId, Guid? sceneDeviceId, Guid deviceId, int commandOrder, int level, string uri, string metaData)
        {
            // A negative level removes the step. For a step not yet saved, the call is simply
            // dropped.
            if (level < 0)
            {
                if (sceneDeviceId.HasValue)
                    call(c => c.removeSceneDevice(password, sceneDeviceId.Value));
                return;
            }
            var commandType = SceneCommandType.Device;
            if (sceneDeviceId.HasValue)
            {
                // All steps of the scene are fetched to find this one, so each save costs two web
                // calls.
                var existing = (call(c => c.getSceneDevices(password, sceneId)) ?? new SceneDeviceDTO[0]).FirstOrDefault(s => s.sceneDeviceId == sceneDeviceId.Value);
                if (existing != null)
                    commandType = existing.commandType;
            }
            // Null uri and metaData are sent as empty strings.
            saveSceneCommand(sceneId, sceneDeviceId, commandType, commandOrder, new Dictionary<string, object>() { { "deviceId", deviceId.ToString() }, { "level", level }, { "uri", uri ?? "" }, { "metaData", metaData ?? "" } });
        }

        public static void saveSceneDevice(Guid sceneId, Guid deviceId, Guid? sceneDeviceId, byte startValue, byte endValue)
        {
            // No command order goes with this save, and the values are bytes, 0–255.
            call(c => c.saveSceneDeviceStartEndValue(password, sceneId, sceneDeviceId, deviceId, startValue, endValue));
        }

        public static void saveScenePause(Guid sceneId, Guid? sceneDeviceId, int commandOrder, int milliseconds)
        {
            // The duration is sent under "level", the key device steps use for their level.
            saveSceneCommand(sceneId, sceneDeviceId, SceneCommandType.Pause, commandOrder, new Dictionary<string, object>() { { "level", milliseconds } });
        }

        public static void saveSceneDevicePowerToggle(Guid sceneId, Guid? sceneDeviceId, int commandOrder, Guid deviceId)
        {
            saveSceneCommand(sceneId, sceneDeviceId, SceneCommandType.PowerToggle, commandOrder, new Dictionary<string, object>() { { "deviceId", deviceId.ToString() } });
        }

        public static void saveSceneHttpCommand(Guid sceneId, Guid? sceneDeviceId, int commandOrder, string url, string headers, string data, string verb)
        {
            saveSceneCommand(sceneId, sceneDeviceId, SceneCommandType.HttpCommand, commandOrder, new Dictionary<string, object>()
            {
                { "ServerUrl", url }, { HttpCommandData.Headers.ToString(), headers }, { HttpCommandData.Data.ToString(), data }, { HttpCommandData.Verb.ToString(), verb }
            });
        }

        public static void saveSceneNotificationCommand(Guid sceneId, Guid? sceneDeviceId, int commandOrder, string title, string subText, Guid? deviceId)
        {
            saveSceneCommand(sceneId, sceneDeviceId, SceneCommandType.NotificationCommand, commandOrder, new Dictionary<string, object>()
            {
                { NotificationCommandData.Title.ToString(), title }, { NotificationCommandData.SubText.ToString(), subText }, { NotificationCommandData.DeviceId.ToString(), deviceId.HasValue ? deviceId.Value.ToString() : null }
            });
        }

        public static void saveSceneEmailCommand(Guid sceneId, Guid? sceneDeviceId, int commandOrder, string subject, string body, string emailAddress)
        {
            saveSceneCommand(sceneId, sceneDeviceId, SceneCommandType.SendEmailCommand, commandOrder, new Dictionary<string, object>()
            {
                { SendEmailCommandData.Subject.ToString(), subject }, { SendEmailCommandData.Body.ToString(), body }, { "EmailAddress", emailAddress }
            });
        }

        private static void saveSceneCommand(Guid sceneId, Guid? sceneDeviceId, SceneCommandType commandType, int commandOrder, Dictionary<string, object> commandValues)
        {
            // An empty id is a step that is not saved yet.
            Guid? commandId = sceneDeviceId == Guid.Empty ? null : sceneDeviceId;
            call(c => c.saveSceneCommand(password, sceneId, commandId, commandType, commandOrder, commandValues));
        }

        public static void saveSceneMetaData(Guid sceneDeviceId, string uri, string metaData)
        {
            call(c => c.saveSceneMetaData(password, sceneDeviceId, uri, metaData));
        }

        public static void setSceneDeviceNoCommand(Guid sceneId, Guid sceneDeviceId, bool noCommand)
        {
            call(c => c.setSceneDeviceNoCommand(password, sceneId, sceneDeviceId, noCommand));
        }

        public static void saveAdvancedSceneOptions(Guid sceneActionId, bool setStartLevel, int startLevel, int startDelay, int levelChangeDelay, bool abortIfDifferent)
        {
            call(c => c.saveSceneAdvancedOptions(password, sceneActionId, setStartLevel, startLevel, startDelay, levelChangeDelay, abortIfDifferent));
        }

        public void saveSceneDeviceOrder(Guid sceneDeviceId, int order)
        {
            call(c => c.saveSceneDeviceOrder(password, sceneDeviceId, order));
        }

        public SceneTrigger[] getSceneTriggers(Guid sceneId)
        {
            return call(c => c.getSceneTriggers(password, sceneId));
        }

        public void saveSceneTrigger(Guid sceneId, SceneTrigger sceneTrigger)
        {
            call(c => c.saveSceneTrigger(password, sceneId, sceneTrigger));
        }

        public void removeSceneTrigger(Guid sceneId, Guid triggerId)
        {
            call(c => c.removeSceneTrigger(password, sceneId, triggerId));
        }

        public SceneCondition[] getSceneConditions(Guid sceneId)
        {
            return call(c => c.getSceneConditions(password, sceneId));
        }

        public void saveSceneCondition(Guid sceneId, SceneCondition condition)
        {
            call(c => c.saveSceneCondition(password, sceneId, condition));
        }

        public void removeSceneCondition(Guid sceneId, Guid conditionId)
        {
            call(c => c.removeSceneCondition(password, sceneId, conditionId));
        }

        /// <summary>
        /// Assigns the pressed button of a scene controller to the scene (socket command
        /// "sceneButtonAssignment").
        /// </summary>
        public void sendSceneDeviceButtonAssignment(Guid sceneId, Guid deviceId, byte sceneButtonId)
        {
            sendCommand("sceneButtonAssignment", new Dictionary<string, object>() { { "sceneId", sceneId }, { "deviceId", deviceId }, { "sceneButtonId", sceneButtonId } });
        }

        #endregion

        #region rooms

        public static Guid? saveRoom(Guid? roomId, string roomName)
        {
            // A room is added locally only when its id is new, so renaming an existing room leaves
            // its local name as it was.
            Guid? savedId = call(c => c.saveRoom(password, roomId, roomName));
            if (haServiceProxy != null && savedId.HasValue && !haServiceProxy.roomExists(savedId))
                haServiceProxy.onUiThread(() => haServiceProxy.rooms.Add(new ProxyRoom(new RoomDTO() { roomId = savedId.Value, roomName = roomName })));
            return savedId;
        }

        public static void deleteRoom(Guid roomId)
        {
            call(c => c.deleteRoom(password, roomId));
            if (haServiceProxy != null)
            {
                var room = haServiceProxy.rooms.FirstOrDefault(r => r.roomId == roomId);
                if (room != null)
                    haServiceProxy.onUiThread(() => haServiceProxy.rooms.Remove(room));
            }
        }

        public static void setRoomAssociation(Guid roomId, Guid deviceId)
        {
            call(c => c.setDeviceRoom(password, deviceId, roomId));
            // The local device changes only after the service call succeeds.
            setLocalRoom(deviceId, roomId);
        }

        public static void removeDeviceRoomAssociation(Guid deviceId)
        {
            call(c => c.setDeviceRoom(password, deviceId, null));
            setLocalRoom(deviceId, null);
        }

        private static void setLocalRoom(Guid deviceId, Guid? roomId)
        {
            // Without the shared instance, only the service is changed.
            var device = haServiceProxy != null ? haServiceProxy.getDevice(deviceId) : null;
            if (device != null)
                device.roomId = roomId;
        }

        public bool roomExists(Guid? roomId)
        {
            // A null id never counts as existing.
            return roomId.HasValue && rooms.Any(r => r.roomId == roomId.Value);
        }

        public BindingList<HaProxyDevice> getRoomDevices(Guid roomId)
        {
            // This is a snapshot. Devices added later, or moved between rooms, do not show in it.
            return new BindingList<HaProxyDevice>(devices.Where(d => d.roomId == roomId).ToList());
        }

        #endregion

        #region rules

        public static Guid? saveRule(Guid? ruleId, string ruleName, string description, bool enabled, bool enableLogging, string scriptName, int triggerTypeId)
        {
            return call(c => c.saveRule(password, ruleId, ruleName, description, enabled, enableLogging, scriptName, triggerTypeId));
        }

        public static void deleteRule(Guid ruleId)
        {
            call(c => c.deleteRule(password, ruleId));
        }

        public static Guid? saveRuleData(Guid? ruleDataId, int triggerTypeDataTemplateId, Guid triggerId, Guid ruleId, string ruleValue)
        {
            return call(c => c.saveRuleData(password, ruleDataId, triggerTypeDataTemplateId, triggerId, ruleId, ruleValue));
        }

        public BindingList<RuleUserDataDTO> getRuleData(Guid ruleId, int triggerEventTypeId)
        {
            return new BindingList<RuleUserDataDTO>((call(c => c.getRulesData(password, ruleId, triggerEventTypeId)) ?? new RuleUserDataDTO[0]).ToList());
        }

        public void getRulesAsync(IGetRulesCallBack callback)
        {
            runAsync(() => callback.getRulesComplete(new ObservableCollection<RulesDTO>(call(c => c.getRules(password)) ?? new RulesDTO[0])));
        }

        public void getTriggersAsync(IGetTriggersCallBack callback)
        {
            runAsync(() => callback.getTriggersComplete(call(c => c.getTriggers(password))));
        }

        public void getRuleLogsAsync(Guid ruleId, IGetRuleLogsCallBack callback)
        {
            runAsync(() => callback.getRuleLogsComplete(call(c => c.getLogs(password, ruleId))));
        }

        public void getRuleConditionsAsync(Guid ruleId, IGetRuleConditions callback)
        {
            // This operation takes the id before the password, unlike most calls here.
            runAsync(() => callback.getRuleConditionsComplete(call(c => c.getRuleConditions(ruleId, password))));
        }

        /// <summary>
        /// Guid.Empty saves a new condition. The callback may be null.
        /// </summary>
        public void saveConditionAsync(Guid conditionId, Guid ruleId, RuleConditionTypes conditionType, string data1, string data2, string data3, string data4, string data5, string data6, ISaveConditionCallback callback)
        {
            runAsync(() =>
            {
                // In this operation the password comes fourth, after the condition type.
                var result = call(c => c.saveRuleCondition(conditionId, ruleId, conditionType, password, data1, data2, data3, data4, data5, data6));
                if (callback != null)
                    callback.conditionSaved(result);
            });
        }

        public void deleteConditionAsync(Guid conditionId, IDeleteConditionCallBack callback)
        {
            runAsync(() => callback.conditionDeleted(call(c => c.deleteRuleCondition(conditionId, password))));
        }

        #endregion

        #region push devices

        public void getRegisteredPushDevices(IPushDeviceCallback callback)
        {
            // A null list becomes empty.
            runAsync(() => callback.deviceListComplete(call(c => c.getRegisteredPushDevices(password)) ?? new List<RegisteredPushDeviceDto>()));
        }

        public void savePushId(string pushId, string deviceName, IPushDeviceCallback callback)
        {
            runAsync(() =>
            {
                bool success = true;
                try
                {
                    call(c => c.savePushDevice(password, pushId, deviceName, 0));
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Unable to save the push device", ex);
                    success = false;
                }
                // Unlike the other asynchronous calls, a failure is reported through the callback
                // rather than leaving it uncalled.
                callback.pushDeviceOperationComplete(success);
            });
        }

        public void removeRegisteredPushDevice(Guid pushDeviceId, IPushDeviceCallback callback)
        {
            runAsync(() =>
            {
                bool success = true;
                try
                {
                    call(c => c.deletePushDevice(password, pushDeviceId));
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Unable to remove the push device", ex);
                    success = false;
                }
                callback.pushDeviceOperationComplete(success);
            });
        }

        #endregion

        #region z-wave network (socket)

        public static void startZWaveCommandAsync(ZWaveControllerCommandType commandType, StartZWaveCommandCallback callback)
        {
            runAsync(() => callback.startCommandCompleted(call(c => c.executeZWaveControllerCommand(password, commandType))));
        }

        public static ZwaveCommandResult checkCommandStatus(Guid commandId)
        {
            return call(c => c.checkZWaveCommandStatus(password, commandId));
        }

        /// <summary>
        /// Asks for the routing table; it arrives through onTopologyReceived.
        /// </summary>
        public void getTopology()
        {
            sendCommand("topology", new Dictionary<string, object>());
        }

        /// <summary>
        /// The result arrives through onNodeHealed.
        /// </summary>
        public void healNode(byte nodeId)
        {
            sendCommand("healNode", new Dictionary<string, object>() { { "nodeId", nodeId } });
        }

        /// <summary>
        /// Starts or ends recovery mode; the service answers through onRecoveryModeStarted.
        /// </summary>
        public void setRecoveryMode(bool enabled)
        {
            sendCommand("recoveryMode", new Dictionary<string, object>() { { "enabled", enabled } });
        }

        /// <summary>
        /// Forces one device into recovery.
        /// </summary>
        public void setRecoveryMode(Guid deviceId)
        {
            sendCommand("recoveryMode", new Dictionary<string, object>() { { "enabled", true }, { "deviceId", deviceId } });
        }

        public void sendMatchRecoveryDevice(Guid newDeviceId, Guid oldDeviceId)
        {
            sendCommand("matchRecoveryDevice", new Dictionary<string, object>() { { "newDeviceId", newDeviceId }, { "oldDeviceId", oldDeviceId } });
        }

        public void setWakeTimer(Guid deviceId, int minutes)
        {
            sendCommand("setWakeTimer", new Dictionary<string, object>() { { "deviceId", deviceId }, { "minutes", minutes } });
        }

        /// <summary>
        /// The answer arrives through onManufacturerInfoReceived.
        /// </summary>
        public void requestManufacturerInfo(Guid deviceId)
        {
            sendCommand("manufacturerInfo", new Dictionary<string, object>() { { "deviceId", deviceId } });
        }

        /// <summary>
        /// Sends the firmware file's bytes (base64); progress comes back as status messages.
        /// </summary>
        public void updateFirmware(Guid deviceId, string fileName)
        {
            // The file is read before sendCommand is entered, so a read failure reaches the caller
            // instead of being logged. Only the file name, not its folder, is sent.
            sendCommand("updateFirmware", new Dictionary<string, object>() { { "deviceId", deviceId }, { "fileName", System.IO.Path.GetFileName(fileName) }, { "firmware", Convert.ToBase64String(System.IO.File.ReadAllBytes(fileName)) } });
        }

        /// <summary>
        /// The answer arrives through onIrrigationDataReceived.
        /// </summary>
        public void getIrrigationDataAsync(Guid deviceId)
        {
            sendCommand("irrigationData", new Dictionary<string, object>() { { "deviceId", deviceId } });
        }

        public void saveIrrigationDataAsync(Guid deviceId, IrrigationScheduleDTO schedule)
        {
            sendCommand("saveIrrigationData", new Dictionary<string, object>() { { "deviceId", deviceId }, { "irrigationSchedule", schedule } });
        }

        /// <summary>
        /// The service answers with the device's irrigation data, new schedule included.
        /// </summary>
        public void createIrrigationSchedule(Guid deviceId, string scheduleName)
        {
            sendCommand("createIrrigationSchedule", new Dictionary<string, object>() { { "deviceId", deviceId }, { "scheduleName", scheduleName } });
        }

        /// <summary>
        /// Asks for the events since the date; each arrives as an "events" push and joins
        /// eventHistory.
        /// </summary>
        public void getEvents(DateTime startDate)
        {
            // Nothing is cleared first, and received items are not checked against eventHistory,
            // so asking twice can list an event twice.
            sendCommand("events", new Dictionary<string, object>() { { "startDate", startDate } });
        }

        /// <summary>
        /// Asks the service to back its data up into the folder.
        /// </summary>
        public void backupServer(string backupFolder)
        {
            sendCommand("backupServer", new Dictionary<string, object>() { { "path", backupFolder } });
        }

        #endregion

        #region floor plan

        public FloorPlanDeviceDTO[] getFloorPlan()
        {
            return call(c => c.getFloorPlan(password));
        }

        public FloorPlanMetaData getFloorPlanMetaData()
        {
            return call(c => c.getFloorPlanMetaData(password));
        }

        public FloorPlanFileData getFloorPlanFile(string imageId)
        {
            return call(c => c.getFloorPlanFile(password, imageId));
        }

        public void setFloorPlanBg(Guid planId, string fileBytesB64)
        {
            call(c => c.setFloorPlanBg(password, planId, fileBytesB64));
        }

        public void addFloorPlanDevice(Guid planId, Guid deviceId, int x, int y, Guid imgOff, Guid imgOn)
        {
            call(c => c.addFloorPlanDevice(password, planId, deviceId, x, y, imgOff, imgOn));
        }

        public void setFloorPlanDeviceXy(Guid planDeviceId, double x, double y)
        {
            call(c => c.setFloorPlanDeviceXy(password, planDeviceId, x, y));
        }

        public void setFloorPlanDeviceScale(Guid planDeviceId, double scale)
        {
            call(c => c.setFloorPlanDeviceScale(password, planDeviceId, scale));
        }

        public void removeFloorPlanDevice(Guid planDeviceId)
        {
            call(c => c.removeFloorPlanDevice(password, planDeviceId));
        }

        #endregion

        #region callbacks

        /// <summary>
        /// Callbacks run on the worker thread that made the call. They are skipped when the call
        /// fails, apart from pushDeviceOperationComplete.
        /// </summary>
        public interface IForcePollCallBack { void forcePollComplete(Guid deviceId, byte? newLevel); }
        public interface IAutoConfigureCallBack { void autoConfigureComplete(CommandResult result); }
        public interface IGetCameraImageCallback { void cameraImageComplete(byte[] imageData); }
        public interface IProcessCommandComplete { void commandComplete(HaDeviceCommandResult result); }
        public interface IGetDoorCodesCallBack { void getDoorCodesComplete(List<EntryCodeDto> doorCodes); }
        public interface IDeleteDoorCodeCallBack { void deleteDoorCodeComplete(CommandResult result); }
        public interface IRefreshDoorCodeComplete { void refreshDoorCodeComplete(string newCode); }
        public interface ISetDoorCodeCallBack { void setDoorCodeComplete(CommandResult result); }
        public interface IHiddenDevicesCallBack { void getHiddenDevicesComplete(List<HaDevice> devices); }
        public interface IGetRulesCallBack { void getRulesComplete(ObservableCollection<RulesDTO> rules); }
        public interface IGetTriggersCallBack { void getTriggersComplete(RuleTriggerTypeEventsDTO[] ruleTriggers); }
        public interface IGetRuleLogsCallBack { void getRuleLogsComplete(RuleEventLogDto[] ruleLogs); }
        public interface IGetRuleConditions { void getRuleConditionsComplete(RuleConditionDto[] ruleConditions); }
        public interface IDeleteConditionCallBack { void conditionDeleted(CommandResult result); }
        public interface ISaveConditionCallback { void conditionSaved(CommandResult result); }
        public interface IPushDeviceCallback
        {
            void deviceListComplete(List<RegisteredPushDeviceDto> devices);
            void pushDeviceOperationComplete(bool success);
        }
        public interface StartZWaveCommandCallback { void startCommandCompleted(ZwaveCommandResult result); }

        #endregion
    }
}
