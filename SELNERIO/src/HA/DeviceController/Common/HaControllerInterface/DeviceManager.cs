/*
 * Routes device operations in the process through one lazily created DeviceManager that sits over
 * all active controllers from HaControllerFactory. At construction a background task registers the
 * built-in and plug-in controllers, tracks each stored device on its controller and records its
 * provider in deviceProvider. getDevice and getController then use that map to resolve a device id
 * to the controller that owns it. Commands such as setLevel, setPower, door codes, thermostat
 * calls and scene activation look up the device, cast its controller to the interface the
 * operation needs, and add history entries. State changes coming back from devices are debounced,
 * logged, pushed to mirrored devices and raised as events, while the devices list is rebuilt from
 * the controllers when more than two seconds old and a timer scans it every five seconds to switch
 * off auto-toggle devices.
 */
using SELNERIO.ZWave.BusinessObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using System.Threading.Tasks;
using System.Threading;
using System.Reflection;
using System.IO;
using System.Net.Mail;
using System.Net.Sockets;
using SELNERIO.ZWave.Data;
using SELNERIO.ZWave.Service.Rules;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface.Controllers;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    /// <summary>
    /// adjustLevel and setMirroredPower serve as the mirror hooks: haDevice_onDeviceChangeState
    /// passes this manager to HaDevice.adjustMirroredDevices. The writeLog overloads and the
    /// metadata, setting and log methods further down make up the other two callback roles.
    /// </summary>
    public class DeviceManager : global::SELNERIO.HA.DeviceController.Common.Device.HaDevice.AdjustMirroredDevicesCallback, LogWriterCallback, DataAccessCallback
    {
        #region Singleton
        /// <summary>
        /// Guards the first creation of dm, so concurrent first callers all get the same instance.
        /// </summary>
        private static object dmLocker = new object();
        private static DeviceManager dm = null;
        /// <summary>
        /// The first call runs the constructor, which starts device loading on a background task
        /// and the auto-toggle timer, then returns. Callers can therefore get the instance before
        /// loading has finished, when devices may not yet hold every stored device.
        /// </summary>
        public static DeviceManager getDeviceManager()
        {
            lock (dmLocker)
            {
                if (dm == null)
                    dm = new DeviceManager();
            }

            return dm;
        }
        #endregion

        private DateTime lastLicenseRead = new DateTime();
        global::SELNERIO.Common.License lic = null;
        /// <summary>
        /// Calls License.readKey when lic is null or when lastLicenseRead lies two or more minutes
        /// before now, and returns what lic holds. Code in this class reads the license through
        /// this property, except reloadRoomManagerAsync, which reads the lic field directly.
        /// </summary>
        private global::SELNERIO.Common.License license
        {
            get
            {
                if ((lic == null) || (new TimeSpan(DateTime.Now.Ticks - lastLicenseRead.Ticks).TotalMinutes >= 2))
                {
                    lic = global::SELNERIO.Common.License.readKey();
                }
                return lic;
            }
        }

        /// <summary>
        /// The device cap comes from the license. The devices getter treats int.MaxValue as meaning
        /// no cap.
        /// </summary>
        public int maxDevices
        {
            get
            {
                return license.maxDevs;
            }
        }

        /// <summary>
        /// DeviceManager only relays these values from RoomManager, through
        /// roomManager_onRoomOccupancyChange.
        /// </summary>
        public delegate void RoomChangedOccupancyStatusEventHandler(Guid roomId, bool isOccupied, DateTime? occupanyTimerStartTime, TimeSpan occupanyTimeout, DateTime? occupancyStartTime);
        /// <summary>
        /// Signature for onDeviceLevelChange. haDevice_onDeviceChangeState raises it on a
        /// background task, and only for changes that pass its one-second debounce.
        /// </summary>
        public delegate void haDeviceLevelChangedEventHandler(Guid deviceId, ChangeStateType changeType, double oldLevel, double newLevel);
        public delegate void SceneActivatedByDeviceEventHandler(Guid deviceId, byte sceneId);
        public event haDeviceLevelChangedEventHandler onDeviceLevelChange;
        public event SceneActivatedByDeviceEventHandler onSceneActivatedByDevice;
        /// <summary>
        /// This event is used тo raise the appropriate response when a scene is changed by activation of a scene switch device for example.
        /// This is used to notify the mobile app of any specific scene changes.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="sceneId"></param>
        public void raiseSceneActivatedByDevice(Guid deviceId, byte sceneId)
        {
            if (onSceneActivatedByDevice != null)
                onSceneActivatedByDevice(deviceId, sceneId);
        }
        /// <summary>
        /// addHistory raises this with the id that DbHistory.addHistory returns, so it fires only
        /// after the entry has been written.
        /// </summary>
        public delegate void EventTookPlaceEventHandler(Guid historyId);
        public event EventTookPlaceEventHandler onEventHistory;
        public delegate void ShowStatusMessageEventHandler(Guid? deviceId, bool showMessage, bool showPercent, string message, double percent);
        public event ShowStatusMessageEventHandler onShowStatsMessage;
        /// <summary>
        /// Internal, so other classes in the assembly can push progress text and a percent value to
        /// subscribers of onShowStatsMessage.
        /// </summary>
        internal void raiseShowStatus(Guid? deviceId, bool showMessage, bool showPercent, string message, double percent)
        {
            if (onShowStatsMessage != null)
                onShowStatsMessage(deviceId, showMessage, showPercent, message, percent);
        }
        public delegate void DeviceIncludeStatusChangeEventHandler(InclusionStatus status);
        public event DeviceIncludeStatusChangeEventHandler onDeviceIncludeStatusChange;
        /// <summary>
        /// Internal relay that lets controllers report inclusion progress to subscribers.
        /// </summary>
        internal void raiseDeviceInclusionStatusChange(InclusionStatus status)
        {
            if (onDeviceIncludeStatusChange != null)
                onDeviceIncludeStatusChange(status);
        }

        public event RoomChangedOccupancyStatusEventHandler onRoomOccupancyChange;

        /// <summary>
        /// The toggle timer takes this with Monitor.TryEnter. A tick that finds the previous tick
        /// still running is skipped rather than queued behind it.
        /// </summary>
        private object syncToggleTimer = new object();
        /// <summary>
        /// Holds the auto-toggle timer created in the constructor, keeping it referenced for the
        /// life of the manager.
        /// </summary>
        Timer toggleTimer = null;
        /// <summary>
        /// Lock for both device list getters. It serializes rebuilds of deviceList, so concurrent
        /// readers share one build.
        /// </summary>
        private object syncDeviceList = new object();
        /// <summary>
        /// Time of the last rebuild. The devices getter rebuilds once this is more than two seconds
        /// old.
        /// </summary>
        DateTime lastDeviceListUpdate = new DateTime();
        /// <summary>
        /// The cached, sorted list of visible devices returned by the devices getter. It stays null
        /// until the first read.
        /// </summary>
        private List<global::SELNERIO.HA.DeviceController.Common.Device.HaDevice> deviceList = null;

        #region Shared
        /// <summary>
        /// Returns the cached list, rebuilding it under syncDeviceList when it is null or more than
        /// two seconds old. A rebuild gathers devices from every active controller, applies the
        /// license cap and the type restrictions, then keeps visible devices ordered by
        /// displayOrder and then deviceName. Callers receive the shared list instance itself, which
        /// each rebuild replaces with a new list rather than editing.
        /// </summary>
        public List<global::SELNERIO.HA.DeviceController.Common.Device.HaDevice> devices
        {
            get
            {
                // The wait for the lock is timed, so contention lasting over two seconds shows up
                // in the log.
                var startLockTime = DateTime.Now;
                lock (syncDeviceList)
                {
                    var lockTime = DateTime.Now - startLockTime;
                    if (lockTime.TotalSeconds > 2)
                        Logger.writeLog("syncDeviceList locked for more than 2 seconds", true);

                    // Example: after a build at 8.5 s, a read at 10.0 s returns the cache, while a
                    // read at 10.6 s rebuilds.
                    if ((deviceList == null) || (new TimeSpan(DateTime.Now.Ticks - lastDeviceListUpdate.Ticks).TotalSeconds > 2))
                    {
                        var dList = new List<global::SELNERIO.HA.DeviceController.Common.Device.HaDevice>();
                        var allControllers = HaControllerFactory.getAllActiveController();
                        foreach (IHaController controller in allControllers)
                        {
                            dList.AddRange(controller.getHaDevices());
                        }
                        // The cap is applied in controller order, before sorting. With maxDevices
                        // 10 and 14 visible devices, the ten kept are the first ten the
                        // controllers returned, not the first ten by displayOrder; hidden devices
                        // are dropped here as well.
                        if(maxDevices < int.MaxValue)
                            dList = dList.Where(d => d.visible).Take(maxDevices).ToList();

                        // 10/3/2016 - Locking down the features on ZWave devices
                        // Restrict binarySensor and thermostat devices to pro. Also validate lock support is tied to the license
                        if (license.binarySensor == 0 || license.thermostat == 0 || license.lockSupport == 0)
                        {
                            // A shallow copy holding the same device objects, so every change made
                            // in the loop is visible through it.
                            var checkedList = dList.ToList();
                            // Each unlicensed type is turned into a generic selnerioDevice and its
                            // sensor readings are dropped. The objects are the ones each
                            // controller holds, so the type change persists past this call until
                            // reloaded.
                            foreach(var device in dList)
                            {
                                // Set to generic SELNERIODevice if the feature isn't licensed
                                if (device.deviceType == DeviceType.thermostat && license.thermostat == 0)
                                {
                                    // The cached type is changed on the controller's own object,
                                    // so later reads of deviceType elsewhere also see
                                    // selnerioDevice.
                                    device.deviceType = DeviceType.selnerioDevice;
                                    if (device.sensorReadings != null)
                                        device.sensorReadings.Clear();
                                }
                                else if (device.deviceType == DeviceType.lightSensor && license.binarySensor == 0)
                                {
                                    device.deviceType = DeviceType.selnerioDevice;
                                    if (device.sensorReadings != null)
                                        device.sensorReadings.Clear();
                                }
                                else if (device.deviceType == DeviceType.doorLock && license.lockSupport == 0)
                                {
                                    device.deviceType = DeviceType.selnerioDevice;
                                    if (device.sensorReadings != null)
                                        device.sensorReadings.Clear();
                                }
                                else if(device.deviceType == DeviceType.motionSensor && license.binarySensor == 0)
                                {
                                    device.deviceType = DeviceType.selnerioDevice;
                                    if (device.sensorReadings != null)
                                        device.sensorReadings.Clear();
                                }
                                else if (device.deviceType == DeviceType.binarySensor && license.binarySensor == 0)
                                {
                                    device.deviceType = DeviceType.selnerioDevice;
                                    if (device.sensorReadings != null)
                                        device.sensorReadings.Clear();
                                }
                                else if (device.deviceType == DeviceType.lock_ && license.lockSupport == 0)
                                {
                                    device.deviceType = DeviceType.selnerioDevice;
                                    if (device.sensorReadings != null)
                                        device.sensorReadings.Clear();
                                }
                                else if(device.deviceType == DeviceType.floodSensor && license.binarySensor == 0)
                                {
                                    device.deviceType = DeviceType.selnerioDevice;
                                    if (device.sensorReadings != null)
                                        device.sensorReadings.Clear();
                                }
                                else if(device.deviceType == DeviceType.ipCamera && license.ipCam == 0)
                                {
                                    device.deviceType = DeviceType.selnerioDevice;
                                    if (device.sensorReadings != null)
                                        device.sensorReadings.Clear();
                                }
                                else if(device.deviceType == DeviceType.selnerioDevice)
                                {
                                    if (device.sensorReadings != null)
                                        device.sensorReadings.Clear();
                                }
                            }
                            dList = checkedList;
                        }

                        // Visibility is filtered again here because the cap step above only runs
                        // when a cap is set.
                        deviceList = dList.Where(d => d.visible).OrderBy(o => o.displayOrder).ThenBy(o => o.deviceName).ToList();
                        lastDeviceListUpdate = DateTime.Now;

                    }

                    return deviceList;
                }
            }
        }

        /// <summary>
        /// Builds a fresh list on every call, with no cache, no license cap and no type check. It
        /// holds only devices whose visible flag is false, in the same order used by devices. It
        /// shares syncDeviceList, so it never runs during a devices rebuild.
        /// </summary>
        public List<global::SELNERIO.HA.DeviceController.Common.Device.HaDevice> hiddenDevices
        {
            get
            {
                lock (syncDeviceList)
                {
                    var dList = new List<global::SELNERIO.HA.DeviceController.Common.Device.HaDevice>();
                    var allControllers = HaControllerFactory.getAllActiveController();
                    foreach (IHaController controller in allControllers)
                        dList.AddRange(controller.getHaDevices());
                    

                    return dList.Where(d => !d.visible).OrderBy(o => o.displayOrder).ThenBy(o => o.deviceName).ToList();
                }
            }
        }
        #endregion

        /// <summary>
        /// Order matters: roomManager, irrigationManager and deviceProvider are created before the
        /// loading task starts, because loadDevices and addDevice use all three.
        /// </summary>
        private DeviceManager()
        {
            //// start the room manager so they will get any event changes.
            roomManager = new RoomManager(this);
            roomManager.onRoomOccupancyChange += roomManager_onRoomOccupancyChange;

            irrigationManager = new global::SELNERIO.HA.DeviceController.Common.HaControllerInterface.IrrigationScheduleManager();

            deviceProvider = new Dictionary<Guid, DeviceProviderTypeInfo>();

            // Runs on a pool thread so construction returns at once. Each stage has its own try,
            // so a failed load still lets the version report and the room manager reload run.
            Task.Factory.StartNew(delegate
            {
                try { loadControllersAndDevices(); }
                catch (Exception ex) { Logger.writeLog("Crash in DeviceManager getController task", ex); }

                // 12/6/2015 - when the server restarts, we need to occasionally recheck the versions 
                // so that we know when those nodes may update.
                try
                {
                    Logger.writeLog("Checking version");

                    // Counts come from the visible, license-filtered list. Hidden devices and
                    // devices past the cap are not counted, and devices converted to
                    // selnerioDevice count only in totalDevices.
                    int totalDevices = this.devices.Count;
                    int thermostats = 0;
                    int locks = 0;
                    int temperatureSensors = 0;
                    int motionSensors = 0;
                    int ipCameras = 0;
                    // A failure while counting by type leaves the counts not yet taken at zero,
                    // and the report is still sent.
                    try
                    {
                        thermostats = this.devices.Where(d => d.deviceType == DeviceType.thermostat).Count();
                        locks = this.devices.Where(d => d.deviceType == DeviceType.lock_).Count();
                        temperatureSensors = this.devices.Where(d => d.deviceType == DeviceType.temperatureSensor).Count();

                        // 7/21/2016 - adding these things so we can track usage of these types of devices better
                        motionSensors = this.devices.Where(d => d.deviceType == DeviceType.motionSensor).Count();
                        ipCameras = this.devices.Where(d => d.deviceType == DeviceType.ipCamera).Count();
                    }
                    catch (Exception exSensors)
                    {
                    }

                    // Sends the stored cloud credentials, this assembly's version and the device
                    // counts to the version check.
                    global::SELNERIO.Common.InControlHaService.checkVersion(DBSettings.cloudUserName, DBSettings.cloudPassword,
                        Assembly.GetExecutingAssembly().GetName().Version, totalDevices, locks, thermostats,
                        temperatureSensors, motionSensors, ipCameras);
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Error checking version", ex);
                }

                // 10/9/2015 - The original scheduled view wasn't loaded at this point, so we have to delay the 
                // startup of the temperature schedule scheduler. We end up with a schedlue conflict for sure.
                System.Threading.Thread.Sleep(5000);

                // The method itself skips the refresh when the license is Lite.
                reloadRoomManagerAsync();
            });

            // Fires first after one second and then every five seconds. A device with
            // autoToggleOff set, a level above zero and no state change for longer than
            // autoToggleSeconds is set to level 0 as an automation change. With autoToggleSeconds
            // at 30, the switch-off lands between 30 and about 35 seconds after the last change.
            toggleTimer = new Timer((o) =>
            {
                if (Monitor.TryEnter(syncToggleTimer))
                {
                    try
                    {
                        foreach (var device in devices)
                        {
                            if (device.autoToggleOff)
                            {
                                if (device.level > 0)
                                {
                                    if (device.stateTracker.timeSinceLastChange.TotalSeconds > device.autoToggleSeconds)
                                    {
                                        setLevel(device.deviceId, 0, new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeAutomation, changeTypeName = "Auto-Toggle", newLevel = 0 });
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.writeLog("Error during toggleTimer", ex);
                    }
                    finally
                    {
                        Monitor.Exit(syncToggleTimer);
                    }
                }
            }, null, 1000, 5000);
        }

        /// <summary>
        /// Passes the room manager's occupancy change on to this manager's subscribers unchanged.
        /// </summary>
        void roomManager_onRoomOccupancyChange(Guid roomId, bool isOccupied, DateTime? occupanyTimerStartTime, TimeSpan occupanyTimeout, DateTime? occupancyStartTime)
        {
            if (onRoomOccupancyChange != null)
                onRoomOccupancyChange(roomId, isOccupied, occupanyTimerStartTime, occupanyTimeout, occupancyStartTime);
        }

        // 2/20/2017 - updated so these things don't blow up if no controller exists. 
        private void loadControllersAndDevices()
        {
            // Each built-in controller is fetched by type and its onDeviceEvent is wired. A
            // missing controller, or one that isn't an HaController, arrives as null and is
            // skipped. Controllers must be in place before loadDevices runs, because addDevice
            // drops any stored device whose controller can't be found.
            registerDeviceEvents(HaControllerFactory.getController(DeviceProviderTypes.ZenWave) as HaController);
            registerDeviceEvents(HaControllerFactory.getController(DeviceProviderTypes.X10PLM) as HaController);
            registerDeviceEvents(HaControllerFactory.getController(DeviceProviderTypes.CustomSensorController) as HaController);
            registerDeviceEvents(HaControllerFactory.getController(DeviceProviderTypes.localZwave) as HaController);
            registerDeviceEvents(HaControllerFactory.getController(DeviceProviderTypes.Sonos) as HaController);
            // The setup guide's C-Bus choice; the controller finds its groups itself.
            if (DBSettings.useClipsalController)
                registerDeviceEvents(HaControllerFactory.getController(DeviceProviderTypes.Clipsal) as HaController);

            // Plug-ins load after the built-in controllers and before devices, so plug-in devices,
            // which are stored by controller name, find their controller.
            loadPluginControllers();

            // 11/30 - load the devices.
            loadDevices();

            // fire any control logic after device list is loaded
            var allControllers = HaControllerFactory.getAllActiveController();
            // finishedTracking is called only after every controller has received its devices.
            foreach (IHaController controller in allControllers)
                controller.finishedTracking();
        }

        /// <summary>
        /// Null controllers are ignored. They come from missing providers or from casts to
        /// HaController that fail.
        /// </summary>
        private void registerDeviceEvents(HaController controller)
        {
            if (controller != null)
                controller.onDeviceEvent += controller_onDeviceEvent;
        }

        /// <summary>
        /// Keeps a rolling history of the latest events in the device's sensorReadings under keys
        /// evt-0, evt-1 and upward, with evt-0 the newest. Before each event every evt key moves up
        /// by one and any index above 5 is removed, so at most seven are kept. Example: with evt-0
        /// to evt-6 present, evt-6 is dropped, the rest become evt-1 to evt-6, and the new event
        /// takes evt-0. An unknown device or any other error is swallowed and the event is not
        /// stored.
        /// </summary>
        void controller_onDeviceEvent(DeviceEventArgs eventArgs)
        {
            // 1/12/2016 - Store motion and and door events in the device readings for when people get home
            try
            {
                var d = getDevice((Guid)eventArgs.deviceId);

                // deviceEventLock is static and shared across devices, so events for different
                // devices are also stored one at a time.
                lock (deviceEventLock)
                {
                    string keyBase = "evt-";
                    // Readings are created on demand, so the first event on a device without
                    // readings still gets stored.
                    d.sensorReadings = (d.sensorReadings ?? new List<SensorReading>());
                    foreach (var sr in d.sensorReadings.Where(s => s.uniqueKey.Contains(keyBase)).ToList())
                    {
                        // The index is the text after the first hyphen. A key containing evt- that
                        // doesn't fit this form throws here, and the outer catch drops the whole
                        // event.
                        var eventIndex = int.Parse(sr.uniqueKey.Split('-')[1]);
                        if (eventIndex > 5)
                            d.sensorReadings.Remove(sr);
                        else
                            sr.uniqueKey = keyBase + (eventIndex + 1);
                    }
                    var key = keyBase + "0";
                    // After the rotation above no reading is keyed evt-0, so a new reading is
                    // added.
                    var eventReading = d.sensorReadings.Where(s => s.uniqueKey == key).FirstOrDefault();
                    if (eventReading == null)
                    {
                        eventReading = new SensorReading() { uniqueKey = key };
                        d.sensorReadings.Add(eventReading);
                    }
                    try
                    {
                        // name and label are assigned before the value cast, so they are kept even
                        // when that cast throws.
                        eventReading.name = eventArgs.eventType.ToString();
                        eventReading.label = DateTime.Now.ToString();
                        eventReading.value = (double)eventArgs.eventValue;
                    }
                    catch (Exception ex)
                    { }

                    // The three casts are tried one after another, each in its own try. Whichever
                    // succeeds last sets the value; if none succeed, the reading keeps the value
                    // it was created with.
                    try
                    {
                        eventReading.value = (int)((byte)eventArgs.eventValue);
                    }
                    catch (Exception ex)
                    { }

                    try
                    {
                        eventReading.value = (int)eventArgs.eventValue;
                    }
                    catch (Exception ex)
                    { }

                }
            }
            catch (Exception ex) { }
        }

        #region restartZWave
        /// <summary>
        /// When the ZenWave controller is an HaZenZWaveController, toggles its connection and
        /// returns true. Otherwise does nothing and returns false.
        /// </summary>
        public bool restartZWave()
        {
            var zwaveController = HaControllerFactory.getController(DeviceProviderTypes.ZenWave) as HaZenZWaveController;
            if (zwaveController != null)
            {
                zwaveController.toggleConnection();
                return true;
            }
            else
                return false;
        }
        #endregion

        #region Load Plug-ins
        /// <summary>
        /// Loads every DLL in the plugins folder beside the running assembly, except listed shared
        /// libraries, and creates each public type that implements IHaController and derives
        /// directly from HaController. When the folder does not exist no plug-ins are loaded.
        /// </summary>
        private void loadPluginControllers()
        {
            // The plugins folder is resolved from the running assembly's location, not from the
            // working directory.
            var dirInfo = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "plugins"));
            if (!dirInfo.Exists)
                return;
            // File names are lowercased before being matched against this list, so case in the
            // name doesn't matter.
            var skipLibraries = new string[] { "newtonsoft.json.dll", "selnerio.ha.devicecontroller.common.dll", "interop.upnplib.dll" };
            foreach (var dllInDir in dirInfo.EnumerateFiles("*.dll").Where(p => !skipLibraries.Contains(Path.GetFileName(p.FullName).ToLower())))
            {
                // LoadFrom runs inside the try, so an assembly that fails to load is logged as a
                // plug-in error and the loop goes on.
                Logger.writeLog("Plugin: Processing " + dllInDir.FullName);
                try
                {
                    var assembly = Assembly.LoadFrom(dllInDir.FullName);
                    // foreach publicly exported types which implements the IHaControllerV2, create an instance 
                    // and grab the name
                    foreach(Type typeInAssembly in assembly.GetExportedTypes())
                    {
                        Type[] interfaces = typeInAssembly.GetInterfaces();
                        foreach(Type interfaceInType in interfaces)
                        {
                            // BaseType must be HaController itself. A class derived from a
                            // subclass of HaController is not loaded, even if it implements
                            // IHaController.
                            if (interfaceInType == typeof(IHaController) && typeInAssembly.BaseType == typeof(HaController))
                            {
                                // Only a public parameterless constructor is used. Types without
                                // one are passed over with no log entry.
                                var constructor = typeInAssembly.GetConstructor(Type.EmptyTypes);
                                if (constructor != null)
                                {
                                    if (constructor.IsPublic)
                                    {
                                        var haController = constructor.Invoke(null) as IHaController;
                                        if (haController != null)
                                        {
                                            Logger.writeLog(string.Format("Loaded Controller Plugin {0}", haController.controllerName));

                                            // wire up onDeviceEvents for any new controllers
                                            registerDeviceEvents(HaControllerFactory.getController(haController) as HaController);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.writeLog("Error loading plugin " + dllInDir.FullName, e);
                }
            }
        }

        #region reloadRoomManager
        /// <summary>
        /// Refreshes the room manager with the current devices on a background task, unless the
        /// license is Lite. It reads lic, the field the license property fills, so the property
        /// must have been read at least once before; the loading task does this inside loadDevices.
        /// </summary>
        public void reloadRoomManagerAsync()
        {
            if (this.lic.productType != global::SELNERIO.Common.LicenseType.Lite)
            {
                Task.Factory.StartNew(() => { roomManager.refresh(devices); });
            }
        }
        #endregion
        #endregion

        #region restart DeviceManager
        /// <summary>
        /// Unhooks haDevice_onDeviceChangeState from the devices currently listed, clears the
        /// factory's controllers, then runs the full load again, which tracks the devices and wires
        /// their handler anew. Errors are logged rather than thrown.
        /// </summary>
        public void restartDeviceManager()
        {
            try
            {
                // 2/21/2017 - remove device events so that we don't have any possible memory leaks
                foreach (var device in this.devices)
                    device.onDeviceChangeState -= haDevice_onDeviceChangeState;
                

                // Reset out controllers and reload devices
                HaControllerFactory.forgetControllers();
                loadControllersAndDevices();
            }
            catch (Exception ex) { Logger.writeLog("Crash in DeviceManager getController task", ex); }

        }
        #endregion

        #region populateDevices
        /// <summary>
        /// Two passes are needed. Every stored device is tracked first, so the second pass can
        /// resolve mirror ids to HaDevice objects whatever order the rows arrive in.
        /// </summary>
        private void loadDevices()
        {
            var dbDevices = DbHaDevice.getDevices();
            foreach (var ha in dbDevices)
            {
                addDevice(ha);
            }

            // now set the device's mirroredDevices now that all the HaDevice objects have been created.
            foreach (var ha in dbDevices)
            {
                foreach (var m in ha.mirroredDeviceIds)
                {
                    // getDevice returns null for a device whose controller is missing, which
                    // is skipped here.
                    var device = getDevice(ha.deviceId);
                    var mirroredDevice = getDevice(m);
                    if (device != null)
                        device.mirroredDevices.Add(mirroredDevice);
                }
            }

            // Reads the license through the property, as the devices getter may not have run yet.
            if (this.license.productType != global::SELNERIO.Common.LicenseType.Lite)
                roomManager.refresh(devices);

            // Irrigation scheduling starts after devices are tracked, on every load, including
            // loads run by restartDeviceManager.
            irrigationManager.startSchedule();
        }

        /// <summary>
        /// Tracks a stored device on its controller and copies the stored settings onto the
        /// HaDevice it returns. Plug-in devices find their controller by provider name, all others
        /// by provider type. With no controller the device is skipped without a log entry and gets
        /// no provider entry, so getDevice later returns null for it.
        /// </summary>
        public void addDevice(HaDeviceDto dbDevice)
        {
            IHaController controller;
            // we don't care about plugins that don't still exist.
            if (dbDevice.deviceProviderType == DeviceProviderTypes.plugin)
            {
                controller = HaControllerFactory.getController(dbDevice.deviceProviderName);
            }
            else
            {
                controller = HaControllerFactory.getController(dbDevice.deviceProviderType);
            }

            if (controller == null)
                return;
            var device = controller.trackDevice(dbDevice);
            device.deviceName = dbDevice.deviceName;

            DeviceType dType = DeviceType.unsuppoted;
            // A stored type that doesn't parse leaves deviceType as trackDevice set it.
            if (Enum.TryParse<DeviceType>(dbDevice.deviceType, out dType))
                device.deviceType = dType;

            device.deviceTypeOverridden = dbDevice.deviceTypeOverridden;
            device.displayOrder = dbDevice.displayOrder;
            device.autoToggleOff = dbDevice.autoToggleOff;
            device.autoToggleSeconds = dbDevice.autoToggleSeconds;
            device.visible = dbDevice.visible;
            // This later assignment is the one that stays, so a null stored displayOrder becomes
            // 0.
            device.displayOrder = dbDevice.displayOrder ?? 0;
            device.deviceId = dbDevice.deviceId;
            device.roomId = dbDevice.roomId;
            device.levelPresets = dbDevice.levelPresets;
            // Polling defaults to every 30 seconds when no delay is stored.
            device.pollDeviceSeconds = dbDevice.pollDelaySeconds ?? 30;
            device.pollDevice = !(dbDevice.disablePolling);
            device.providerType = dbDevice.deviceProviderType;
            device.smartRoutePolling = dbDevice.smartRoutePolling;
            device.enableReporting = dbDevice.enableReporting;
            device.mobileHidden = dbDevice.mobileHidden;
            // A null pushUpdates counts as false.
            device.pushUpdates = dbDevice.pushUpdates == true ? true : false;

            device.shortId = dbDevice.shortId;

            device.isNewRecoveryDevice = dbDevice.isNewRecoveryDevice;
            device.isOldRecoveryDevice = dbDevice.isOldRecoveryDevice;
            device.batteryLevel = dbDevice.batteryLevel;

            // Association and configuration support reflect which interfaces the controller
            // implements, not stored data.
            device.associationSupport = controller is IHaAssociations;
            device.configurationSupport = controller is IHaConfiguration;

            // 10/6/2016 - wire up device events after we hydrate everything with database settings for that device
            device.onDeviceChangeState += haDevice_onDeviceChangeState;
            try
            {
                // The dictionary serves as its own lock. Add throws for an id already present, and
                // that is logged: the repeated id keeps its first provider entry while the device
                // stays tracked with its handler attached.
                lock (deviceProvider)
                    deviceProvider.Add(device.deviceId, new DeviceProviderTypeInfo() { providerType = device.providerType, controllerName = controller.controllerName });
            }
            catch(Exception ex)
            {
                Logger.writeLog("Error during deviceProvider.Add", ex);
            }
        }

        /// <summary>
        /// Mirror hook: sets the level through setLevel as an automation change named Mirror.
        /// </summary>
        public void adjustLevel(Guid deviceId, byte level)
        {
            setLevel(deviceId, level, new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeAutomation, changeTypeName = "Mirror", newLevel = level });
        }
        /// <summary>
        /// Mirror hook for on and off. The history entry records 255 for on and 0 for off.
        /// </summary>
        public void setMirroredPower(Guid deviceId, bool powered)
        {
            setPower(deviceId, powered, new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeAutomation, changeTypeName = "Mirror", newLevel = (powered)?255:0 });
        }
        #endregion

        /// <summary>
        /// Whenever a device changes level, we will check to see if we need to push down any mirrored device changes also.
        /// This HaDevice is just the representation of the device. This will usually be the level we are changing to for that device.
        /// This code will adjust the mirrored HaDevice and call a method on the HaDevice to apply the mirrored change back to the
        /// device controller and ultimately the device.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="level"></param>
        private void haDevice_onDeviceChangeState(Guid deviceId, ChangeStateType changeType, double oldLevel, double newLevel)
        {
            // Handles state changes from every tracked device. History and onDeviceLevelChange
            // fire only when more than one second has passed since the previous event from that
            // device, and the time is stamped on every event, reported or not. Example: events at
            // 0, 0.6, 1.2 and 2.5 s report only those at 0 and 2.5 s. Mirrored devices are
            // adjusted on every event.
            var device = getDevice(deviceId);
            if (device == null)
                return;

            
            Console.WriteLine("Detected Device State Change \r\n\tDevice: {0} \r\n\tchangeStateEvent: {1}. \r\n\tOldLevel: {2}; \r\n\tNewLevel: {3}", device.deviceType, changeType.ToString(), oldLevel, newLevel);

            lock (deviceChangedLog)
            {
                // A device with no entry is compared against DateTime's minimum value, so its
                // first event is always reported.
                var lastChange = (deviceChangedLog.ContainsKey(deviceId)) ? deviceChangedLog[deviceId] : new DateTime();
                var timeSinceLastChange = new TimeSpan(DateTime.Now.Ticks - lastChange.Ticks);
                // many duplicate messages coming from GE switches :<
                if (timeSinceLastChange.TotalSeconds > 1)
                {
                    string changeText = "";
                    switch (device.deviceType)
                    {
                        case DeviceType.motionSensor:
                            if (changeType == ChangeStateType.levelChanged)
                                changeText = "Level change";
                            else if (changeType == ChangeStateType.powerOn)
                                changeText = "Motion detected";
                            else if (changeType == ChangeStateType.powerOff)
                                changeText = "No motion";
                            break;
                        case DeviceType.binarySensor:
                            if (changeType == ChangeStateType.levelChanged)
                                changeText = "Level change";
                            else if (changeType == ChangeStateType.powerOn)
                                changeText = "Opened";
                            else if (changeType == ChangeStateType.powerOff)
                                changeText = "Closed";
                            break;
                        case DeviceType.lock_:
                            if (changeType == ChangeStateType.levelChanged)
                                changeText = "Level change";
                            else if (changeType == ChangeStateType.powerOn)
                                changeText = "Locked";
                            else if (changeType == ChangeStateType.powerOff)
                                changeText = "Unlocked";
                            break;
                        default:
                            if (changeType == ChangeStateType.levelChanged)
                                changeText = "Level change";
                            else if (changeType == ChangeStateType.powerOn)
                                changeText = "Powered on";
                            else if (changeType == ChangeStateType.powerOff)
                                changeText = "Powered off";
                            break;
                    }
                    // Levels are truncated to int for history. Whether the entry is written
                    // depends on the reporting rule in addHistory.
                    addHistory(deviceId, new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeDeviceMeasurement, changeTypeName = changeText, newLevel = (int)newLevel, oldLevel = (int)oldLevel });

                    // Subscribers run on a background task, so a slow handler doesn't hold the
                    // lock on deviceChangedLog.
                    Task.Factory.StartNew(() =>
                    {
                        Console.WriteLine("Notified watcher of deviceLevelChange");
                        if (onDeviceLevelChange != null)
                            onDeviceLevelChange(deviceId, changeType, oldLevel, newLevel);
                    });
                }
                if (deviceChangedLog.ContainsKey(deviceId))
                    deviceChangedLog[deviceId] = DateTime.Now;
                else
                    deviceChangedLog.Add(deviceId, DateTime.Now);


                // Mirror updates run while the lock is held, so change handling for every device
                // waits until they return.
                device.adjustMirroredDevices(this);
            }

            // Any positive level on an auto-toggle device schedules a switch-off on its own task
            // after autoToggleSeconds. The command goes straight to the controller's setPower, so
            // no history entry is made, and the stored level is set to 0 afterwards. The
            // constructor's toggle timer checks the same devices separately.
            var d = getDevice(deviceId);
            if (newLevel > 0)
            {
                if (d.autoToggleOff)
                {
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            System.Threading.Thread.Sleep(d.autoToggleSeconds * 1000);
                            dm.getController(d.deviceId).setPower(d.providerDeviceId, false);
                            d.level = 0;
                        }
                        catch(Exception ex)
                        {
                            Logger.writeLog("Unable to autoToggleOff", ex);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// History is written only when the device has enableReporting set or the change is manual.
        /// The entry time is taken before the task starts, so it reflects the call rather than the
        /// write. For an unknown device, getDevice returns null and the call does nothing; any
        /// failure is swallowed.
        /// </summary>
        public void addHistory(Guid deviceId, DeviceChangeType changeType)
        {
            try
            {
                var entryTime = DateTime.Now;
                // manual changes always log, or entire logging
                if (getDevice(deviceId).enableReporting || (changeType.changeType == ChangeType.ChangeSourceTypeManual))
                {
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            var hist = ZWave.BusinessObjects.DbHistory.addHistory(deviceId, changeType, entryTime);
                            if (onEventHistory != null)
                                onEventHistory(hist);
                        }
                        catch { }
                    });
                }
            }
            catch { }
        }

        public delegate void RaiseControllerMessageEventHandler(string message, string title, bool showSpinner);
        public event RaiseControllerMessageEventHandler onControllerMessage;
        /// <summary>
        /// Internal relay for controllers that need to show a message, with an optional spinner, to
        /// subscribers.
        /// </summary>
        internal void raiseControllerMessage(string message, string title, bool showSpinner)
        {
            if (onControllerMessage != null)
                onControllerMessage(message, title, showSpinner);
        }
        public event EventHandler onDismissControllerMessage;
        /// <summary>
        /// Dismissal is raised with a null sender and null arguments.
        /// </summary>
        internal void raiseDismissControllerMessage()
        {
            if (onDismissControllerMessage != null)
                onDismissControllerMessage(null, null);
        }


        #region setDeviceLevel
        /// <summary>
        /// Use the full level changed call with the change type
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="newLevel"></param>
        public bool setLevel(Guid deviceId, int newLevel, DeviceChangeType changeType)
        {
            // Forwards the level unchanged as a double.
            return setLevel(deviceId, (double)newLevel, changeType);
        }
        /// <summary>
        /// Sends a level to the device's controller. It prefers IHAControllerV3, which takes the
        /// double, then IHAControllerV2, which takes the value truncated to int, then plain
        /// IHaController. On success the cached level becomes the value cast to byte, so 50.7 is
        /// stored as 50. History is added whether or not the send worked, and exceptions are
        /// logged, not rethrown.
        /// </summary>
        public bool setLevel(Guid deviceId, double newLevel, DeviceChangeType changeType)
        {
            bool success = true;
            try
            {
                var device = getDevice(deviceId);
                if (device != null)
                {
                    // The controller is looked up three times, once per interface, and each lookup
                    // goes through deviceProvider.
                    var controller = dm.getController(device.deviceId) as IHAControllerV2;
                    var controllerv1 = dm.getController(device.deviceId) as IHaController;
                    var controllerv3 = dm.getController(device.deviceId) as IHAControllerV3;
                    if (controller != null || controllerv3 != null)
                    {
                        if (controllerv3 != null)
                            success = controllerv3.setLevel(device.providerDeviceId, newLevel);
                        else
                            success = controller.setLevel(device.providerDeviceId, (int)newLevel);

                        if(success)
                        {
                            var d = getDevice(deviceId);
                            if (d != null)
                                d.level = (int)((byte)newLevel);
                        }
                        else
                        {
                            // Retries run on a background task, and the method returns without
                            // waiting for them. With resendAttempts at 3, up to three more sends
                            // follow, each after a pause of resendDelay, stopping at the first
                            // success.
                            if (global::SELNERIO.ZWave.BusinessObjects.DBSettings.resendOnFailure)
                            {
                                Task.Factory.StartNew(() =>
                                {
                                    var attempts = global::SELNERIO.ZWave.BusinessObjects.DBSettings.resendAttempts;
                                    for (int attempt=0; (!success) && (attempt < attempts); attempt++)
                                    {
                                        System.Threading.Thread.Sleep(global::SELNERIO.ZWave.BusinessObjects.DBSettings.resendDelay);

                                        Logger.writeLog("Attempt #" + (attempt+1) + " to send level command to " + device.deviceName);
                                        if (controllerv3 != null)
                                            success = controllerv3.setLevel(device.providerDeviceId, newLevel);
                                        else
                                            success = controller.setLevel(device.providerDeviceId, (int)newLevel);
                                        if (success)
                                            Logger.writeLog("Success on attempt #" + (attempt+1) + " to node " + device.deviceName);
                                    }
                                    
                                });
                            }
                        }
                        this.addHistory(deviceId, changeType);
                    }
                    else
                    {
                        // The older interface returns no result, so the level is stored as sent
                        // and success stays true.
                        controllerv1.setLevel(device.providerDeviceId, (int)newLevel);
                        var d = getDevice(deviceId);
                        if (d != null)
                            d.level = (int)((byte)newLevel);
                        this.addHistory(deviceId, changeType);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error during setLevel", ex);
            }

            return success;
        }
        #endregion

        #region setPower
        /// <summary>
        /// Power change recorded with an Unknown source and a level of 1 or 0 in history.
        /// </summary>
        public void setPower(Guid deviceId, bool powered)
        {
            setPower(deviceId, powered, new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeUnknown, changeTypeName = "Unknown change", newLevel = (powered)?1:0, oldLevel = 0 });
        }
        /// <summary>
        /// Resolves the controller as setLevel does, but only through IHAControllerV2 or
        /// IHaController. Unlike setLevel there is no catch, so a failed controller lookup reaches
        /// the caller. With V2, history is added before the outcome is checked, and the cached
        /// level is set only on success: 255 for switch_ devices and 99 for all others, so powering
        /// on a dimmer stores 99. An unknown device does nothing and returns true.
        /// </summary>
        public bool setPower(Guid deviceId, bool powered, DeviceChangeType changeType)
        {
            bool success = true;
            Console.WriteLine("Set Power: " + deviceId);

            // 10/6/2016 - Need to separate IHaController and IHAControllerV2 through all the usages.
            // Need to find a good way to get all controllers that support the sendmessage methods 
            // (cast shouldn't be necessary if we separated them)
            var device = getDevice(deviceId);
            if (device != null)
            {
                var controller = (dm.getController(device.deviceId) as IHAControllerV2);
                var controllerv1 = (dm.getController(device.deviceId) as IHaController);
                if (controller != null)
                {
                    success = controller.setPower(device.providerDeviceId, powered);
                    
                    this.addHistory(deviceId, changeType);
                    if(success)
                    {
                        if (device.deviceType == DeviceType.switch_)
                            device.level = (powered) ? 255 : 0;
                        else
                            device.level = (powered) ? 99 : 0;
                    }

                    if (!success)
                    {
                        if (global::SELNERIO.ZWave.BusinessObjects.DBSettings.resendOnFailure)
                        {
                            // Background retries as in setLevel, up to resendAttempts sends spaced
                            // by resendDelay, stopping at the first success.
                            Task.Factory.StartNew(() =>
                            {
                                var attempts = global::SELNERIO.ZWave.BusinessObjects.DBSettings.resendAttempts;
                                for (int attempt = 0; (!success) && (attempt < attempts); attempt++)
                                {
                                    System.Threading.Thread.Sleep(global::SELNERIO.ZWave.BusinessObjects.DBSettings.resendDelay);

                                    Logger.writeLog("Attempt #" + attempt + " to send power command to " + device.deviceName);
                                    success = controller.setPower(device.providerDeviceId, powered);
                                }

                            });
                        }
                    }
                }
                else
                {
                    // The older interface reports nothing, so the level is updated as though the
                    // command worked.
                    controllerv1.setPower(device.providerDeviceId, powered);
                    this.addHistory(deviceId, changeType);
                    
                    if (device.deviceType == DeviceType.switch_)
                        device.level = (powered) ? 255 : 0;
                    else
                        device.level = (powered) ? 99 : 0;
                }
            }

            return success;
        }
        #endregion

        /// <summary>
        /// Behaves exactly like pollDevice.
        /// </summary>
        public byte? forcePoll(Guid deviceId)
        {
            return pollDevice(deviceId);
        }

        /// <summary>
        /// Poll for a certain node id. Return null if an issue getting the poll.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public byte? pollDevice(Guid deviceId)
        {
            // Returns whatever the controller's pollDevice returns for the provider id. When the
            // controller lacks IHaPoll, the result is null.
            var device = getDevice(deviceId);
            if (device != null)
            {
                var controller = (dm.getController(device.deviceId) as IHaPoll);
                if (controller != null)
                    return controller.pollDevice(device.providerDeviceId);
            }
            return null;
        }


        #region Thermostat
        /// <summary>
        /// Uses the device's own controller when it implements IHaThermostat, passing whether the
        /// stored temperature preference is Celsius. Otherwise the ZenWave controller handles the
        /// call by device id. Errors, including a missing ZenWave controller, are logged.
        /// </summary>
        public void setZWaveThermostatSetPoint(Guid deviceId, string setPointName, decimal temperatureValue)
        {
            try
            {
                var haDevice = getDevice(deviceId);
                if (haDevice != null)
                {
                    var thermostatController = dm.getController(haDevice.deviceId) as IHaThermostat;
                    if (thermostatController != null)
                    {
                        thermostatController.setThermostatSetPoint(haDevice.providerDeviceId, setPointName, temperatureValue, DBSettings.temperaturePreference == TemperaturePreferance.celsius);
                    }
                    else
                    {
                        // 4/1/2016 - Moved to zenwave controller
                        var localControllerV2 = HaControllerFactory.getController(DeviceProviderTypes.ZenWave) as HaZWaveController;
                        localControllerV2.setSetPoint(deviceId, setPointName, temperatureValue);
                    }
                }



            }
            catch (Exception ex)
            {
                Logger.writeLog("Error setting DeviceManager setZWaveThermostatSetPoint", ex);
            }
        }

        /// <summary>
        /// The node id is matched against providerDeviceId among listed devices. The controller is
        /// chosen by providerType rather than through deviceProvider, so a plug-in device resolves
        /// by type here.
        /// </summary>
        public void setZWaveThermostatSetPoint(byte nodeId, string setPointName, decimal temperatureValue)
        {
            try
            {
                var haDevice = getDevice(nodeId);
                if (haDevice != null)
                {
                    var thermostatController = HaControllerFactory.getController(haDevice.providerType) as IHaThermostat;
                    if (thermostatController != null)
                    {
                        thermostatController.setThermostatSetPoint(haDevice.providerDeviceId, setPointName, temperatureValue, DBSettings.temperaturePreference == TemperaturePreferance.celsius);
                    }
                    else
                    {
                        // 4/1/2016 - Moved to zenwave controller
                        var localControllerV2 = HaControllerFactory.getController(DeviceProviderTypes.ZenWave) as HaZWaveController;
                        localControllerV2.setSetPoint(haDevice.deviceId, setPointName, temperatureValue);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.writeLog("Error setting DeviceManager setZWaveThermostatSetPoint", ex);
            }
        }

        /// <summary>
        /// Goes straight to the ZenWave controller without checking IHaThermostat. Only when that
        /// controller is absent does it fall back to the Guid overload, which first tries the
        /// controller for the device's providerType.
        /// </summary>
        public void setZWaveThermostatFanMode(byte nodeId, ThermoFanMode fanMode)
        {
            try
            {
                var haDevice = getDevice(nodeId);
                if (haDevice != null)
                {
                    var thermostatController = HaControllerFactory.getController(DeviceProviderTypes.ZenWave) as HaZWaveController;
                    if (thermostatController != null)
                    {
                        thermostatController.setFanMode(haDevice.deviceId, fanMode);
                    }
                    else
                    {
                        setZWaveThermostatFanMode(haDevice.deviceId, fanMode);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.writeLog("Error setting DeviceManager setZWaveThermostatFanMode", ex);
            }
        }

        /// <summary>
        /// Prefers IHaThermostat on the controller for the device's providerType; otherwise uses
        /// the ZenWave controller.
        /// </summary>
        public void setZWaveThermostatFanMode(Guid deviceId, ThermoFanMode fanMode)
        {
            try
            {
                var haDevice = getDevice(deviceId);
                if (haDevice != null)
                {
                    var thermostatController = HaControllerFactory.getController(haDevice.providerType) as IHaThermostat;
                    if (thermostatController != null)
                    {
                        thermostatController.setThermostatFanMode(haDevice.providerDeviceId, fanMode);
                    }
                    else
                    {
                        var thermostatControllerv2 = HaControllerFactory.getController(DeviceProviderTypes.ZenWave) as HaZWaveController;
                        thermostatControllerv2.setFanMode(haDevice.deviceId, fanMode);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.writeLog("Error setting DeviceManager setZWaveThermostatFanMode", ex);
            }
        }

        /// <summary>
        /// The fallback passes the node id the caller gave, not one read from the device.
        /// </summary>
        public void setZWaveThermostatSystemState(byte nodeId, ThermoSystemMode mode)
        {
            try
            {
                var haDevice = getDevice(nodeId);
                if (haDevice != null)
                {
                    var thermostatController = HaControllerFactory.getController(haDevice.providerType) as IHaThermostat;
                    if (thermostatController != null)
                    {
                        thermostatController.setThermostatSystemState(haDevice.providerDeviceId, mode);
                    }
                    else
                    {
                        var thermostatControllerv2 = HaControllerFactory.getController(DeviceProviderTypes.ZenWave) as HaZWaveController;
                        thermostatControllerv2.setSystemMode(nodeId, mode);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.writeLog("Error setting DeviceManager setZWaveThermostatFanMode", ex);
            }
        }

        /// <summary>
        /// The controller comes from deviceProvider, and the fallback converts the device's nodeId
        /// to byte for setSystemMode.
        /// </summary>
        public void setZWaveThermostatSystemState(Guid deviceId, ThermoSystemMode mode)
        {
            try
            {
                var haDevice = getDevice(deviceId);
                if (haDevice != null)
                {
                    var thermostatController = dm.getController(haDevice.deviceId) as IHaThermostat;
                    if (thermostatController != null)
                    {
                        thermostatController.setThermostatSystemState(haDevice.providerDeviceId, mode);
                    }
                    else
                    {
                        var thermostatControllerv2 = HaControllerFactory.getController(DeviceProviderTypes.ZenWave) as HaZWaveController;
                        thermostatControllerv2.setSystemMode((byte)haDevice.nodeId, mode);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.writeLog("Error setting DeviceManager setZWaveThermostatFanMode", ex);
            }
        }
        #endregion

        #region Locks
        /// <summary>
        /// Lite licenses are refused before any lookup. Otherwise the code is sent to the device's
        /// IHaDoorCode controller and stored with EntryCode only when the lock confirms it. An
        /// unknown device returns a fresh CommandResult with default values; errors return success
        /// false with the exception message.
        /// </summary>
        public CommandResult setDoorCode(Guid deviceId, byte userId, string doorCode )
        {
            // 1/14/2016 - IHUi does not allow door codes to be set
            if (this.license.productType == global::SELNERIO.Common.LicenseType.Lite)
                return new CommandResult() { message = "This command requires the Standard or Pro edition of InControl", success = false };

            // 2/21/2016 - Changed this to return the result instead of boolean
            CommandResult result = new CommandResult();
            try
            {
                var haDevice = getDevice(deviceId);
                if (haDevice != null)
                {
                    var doorCodeController = dm.getController(haDevice.deviceId) as IHaDoorCode;
                    if (doorCodeController != null)
                    {
                        Logger.writeLog("DM: setUserCode", false);
                        var success = doorCodeController.setUserCode(haDevice.providerDeviceId, userId, doorCode);
                        Logger.writeLog("DM: setUserCode complete", false);
                        result.success = success;
                        if (success)
                            EntryCode.saveDoorCode(deviceId, userId, doorCode);
                        else
                            result.message = "Unexpected reply from lock. Door code may not have been saved properly.";
                        return result;
                    }
                    else
                    {
                        result.success = false;
                        result.message = "Controller does not support door codes.";
                        return result;
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.writeLog("Error during setDoorCode", ex);
                result.success = false;
                result.message = ex.Message;
                return result;
            }
            return result;
        }


        /// <summary>
        /// Sends a command to the attached device to read the user door code. 
        /// This should also update your stored codes for the device
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public string getDoorCode(Guid deviceId, byte userId)
        {
            // 0 undefined, '' if not set, else value
            string code = null;
            try
            {
                var haDevice = getDevice(deviceId);
                if (haDevice != null)
                {
                    // The controller comes from providerType here, not from deviceProvider. The
                    // code returned by the lock is stored with EntryCode as it came back.
                    var doorCodeController = HaControllerFactory.getController(haDevice.providerType) as IHaDoorCode;
                    if (doorCodeController != null)
                    {
                        code = doorCodeController.getUserCode(haDevice.providerDeviceId, userId);
                        EntryCode.saveDoorCode(deviceId, userId, code);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.writeLog("Error during getDoorCode", ex);
            }
            // Stays null for unknown devices, unsupported controllers and errors.
            return code;
        }

        /// <summary>
        /// Gets the max codes supported by the end device (0 for not supported, or nullable for can't find)
        /// </summary>
        public int? getMaxUserCodes(Guid deviceId)
        {
            int? maxCodes = null;
            try
            {
                var haDevice = getDevice(deviceId);
                if (haDevice != null)
                {
                    // The controller is chosen by providerType, and anything but a reply from
                    // IHaDoorCode leaves the result null.
                    var doorCodeController = HaControllerFactory.getController(haDevice.providerType) as IHaDoorCode;
                    if (doorCodeController != null)
                    {
                        maxCodes = doorCodeController.getMaxUserCodes(haDevice.providerDeviceId);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.writeLog("Error during getMaxUserCodes", ex);
                maxCodes = null;
            }
            return maxCodes;
        }


        /// <summary>
        /// Returns stored codes, first refreshing placeholders when fewer codes are stored than the
        /// device supports. Example: with a max of 8 and 5 stored rows, all 8 slots are rewritten
        /// and then read back. When the max is unknown, getMaxDoorCodes gives -1 and no refresh
        /// happens.
        /// </summary>
        public List<EntryCodeDto> getDoorCodes(Guid deviceId)
        {
            var maxDoorCodes = getMaxDoorCodes(deviceId);
            var currentCodes = EntryCode.getCodes(deviceId);
            if (currentCodes.Count < maxDoorCodes)
            {
                refreshDoorCodesFromDevice(deviceId);
                currentCodes = EntryCode.getCodes(deviceId);
            }

            return currentCodes;
        }

        /// <summary>
        /// Prefers the DeviceCodeMax metadata. When that is missing or not positive, it asks the
        /// device and stores the text of the answer, which is empty when the device returned null.
        /// Returns -1 only when no value came back; a reply of 0 is returned as 0.
        /// </summary>
        private int getMaxDoorCodes(Guid deviceId)
        {
            var maxDoorCodes = DeviceMetaData.getDeviceDoorCodeMax(deviceId);
            Logger.writeLog("Max door codes saved as: " + maxDoorCodes, true);
            if(!maxDoorCodes.HasValue || (maxDoorCodes <= 0))
            {
                Logger.writeLog("Requesting max door codes from device", true);
                maxDoorCodes = dm.getMaxUserCodes(deviceId);
                Logger.writeLog("Max door codes reported as: " + maxDoorCodes, true);
                DeviceMetaData.setDeviceMetaData(deviceId, DeviceMetaData.MetaDataKeys.DeviceCodeMax, maxDoorCodes.ToString());
            }
            return maxDoorCodes ?? -1;
        }

        /// <summary>
        /// Writes ? into every slot from 1 to the max in the EntryCode store, without sending any
        /// request to the lock. Because newDoorCode is always null, every slot receives ?. With a
        /// max of 4, slots 1 to 4 are written; with -1, none are.
        /// </summary>
        public void refreshDoorCodesFromDevice(Guid deviceId)
        {
            var maxDoorCodes = getMaxDoorCodes(deviceId);

            // reset all the door codes of the device in the db
            for(var x = (byte)1; x <= maxDoorCodes; x++)
            {
                string newDoorCode = null;
                EntryCode.saveDoorCode(deviceId, x, newDoorCode ?? "?");
            }
        }

        /// <summary>
        /// On confirmed deletion the slot is stored as an empty string, which differs from the ?
        /// placeholder that refreshDoorCodesFromDevice writes. Unknown devices and controllers
        /// without IHaDoorCode return a default CommandResult.
        /// </summary>
        public CommandResult deleteDoorCode(Guid deviceId, byte userId)
        {
            CommandResult result = new CommandResult();
            try
            {
                var haDevice = getDevice(deviceId);
                if (haDevice != null)
                {
                    var doorCodeController = HaControllerFactory.getController(haDevice.providerType) as IHaDoorCode;
                    if (doorCodeController != null)
                    {
                        result = doorCodeController.deleteUserCode(haDevice.providerDeviceId, userId);
                        if (result.success)
                            EntryCode.saveDoorCode(deviceId, userId, "");
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.writeLog("Error during getMaxUserCodes", ex);
                result.success = false;
                result.message = ex.Message;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Sends a special command. When the IHAControllerV2 send fails and resending is enabled,
        /// it retries in the background as setLevel does; other controllers get a single send with
        /// no result check. An unknown device or controller throws inside the try and is logged
        /// with an empty message.
        /// </summary>
        public void execute(System.Guid deviceId, SpecialCommand command, object value)
        {
            try
            {
                var device = getDevice(deviceId);
                var controller = dm.getController(device.deviceId) as IHAControllerV2;
                if (controller != null)
                {
                    // 5/18/2016 - Allow for resending in case of failure
                    var success = controller.executeSpecialCommand(device.providerDeviceId, command, value);
                    if (!success)
                    {
                        if (global::SELNERIO.ZWave.BusinessObjects.DBSettings.resendOnFailure)
                        {
                            Task.Factory.StartNew(() =>
                            {
                                var attempts = global::SELNERIO.ZWave.BusinessObjects.DBSettings.resendAttempts;
                                for (int attempt = 0; (!success) && (attempt < attempts); attempt++)
                                {
                                    System.Threading.Thread.Sleep(global::SELNERIO.ZWave.BusinessObjects.DBSettings.resendDelay);

                                    Logger.writeLog("Attempt #" + attempt + " to send execute command to " + device.deviceName);
                                    success = controller.executeSpecialCommand(device.providerDeviceId, command, value);
                                }

                            });
                        }
                    }
                }
                else
                {
                    dm.getController(device.deviceId).executeSpecialCommand(device.providerDeviceId, command, value);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("", ex);
            }
        }

        /// <summary>
        /// Any exception, including a missing controller for the type, becomes a failed result
        /// carrying the exception message.
        /// </summary>
        public ControllerTestResult testController(DeviceProviderTypes providerType)
        {
            try
            {
                return HaControllerFactory.getController(providerType).testController();
            }
            catch (Exception ex) { return new ControllerTestResult() { result = false, message = ex.Message }; }
        }

        /// <summary>
        /// Sends a playlist as uri and metaData entries of a dictionary; a device owned by
        /// HaSonosController gets it through its setPlayList. An unknown device throws, as there is
        /// no catch.
        /// </summary>
        public void setSonosPlaylist(Guid deviceId, string uri, string metaData)
        {
            var device = getDevice(deviceId);
            var controller = (dm.getController(device.deviceId) as IHAControllerV2);
            var controllerv1 = (dm.getController(device.deviceId) as IHaController);
            if (controllerv1 != null || controller != null)
            {
                // Controllers other than HaSonosController receive the playlist as a
                // PlaySonosPlaylist special command with uri and metaData keys, through
                // IHAControllerV2 when the controller has it.
                if(!(controllerv1 is HaSonosController)) 
                {
                    var data = new Dictionary<string, string>();
                    data.Add("uri", uri);
                    data.Add("metaData", metaData);
                
                    if (controller != null)
                        controller.executeSpecialCommand(device.providerDeviceId, SpecialCommand.PlaySonosPlaylist, data);
                    else
                        controllerv1.executeSpecialCommand(device.providerDeviceId, SpecialCommand.PlaySonosPlaylist, data);
                }
                else
                    ((HaSonosController)controllerv1).setPlayList(device.providerDeviceId, uri, metaData);
            }
        }


        /// <summary>
        /// Stops each active controller in turn. An exception from one ends the loop and reaches
        /// the caller.
        /// </summary>
        public void stop()
        {
            var allControllers = HaControllerFactory.getAllActiveController();
            foreach (IHaController controller in allControllers)
                controller.stop();
        }



        // 10/6/2016 - Customsensor functions
        public void createNewCustomSensorDevice(HaDevice device, string fromSensorReading, string newDeviceName)
        {
            // The new sensor gets a provider id built from the source device and reading. It is
            // saved as a customSensor row owned by CustomSensorController, read back, and tracked
            // at once through addDevice.
            var newProviderId = HaCustomSensorController.createNewSensorProviderId(device, fromSensorReading, newDeviceName);

            var dbDevice = DbHaDevice.getDevice(DbHaDevice.saveDevice(null, 0, newProviderId, newDeviceName, DeviceType.customSensor.ToString(), DeviceProviderTypes.CustomSensorController, "CustomSensorController"));
            getDeviceManager().addDevice(dbDevice);

        }

        /// <summary>
        /// Starts auto-configuration through IAutoConfiguration. Unsupported controllers give a
        /// failed result; an unknown device gives a default one.
        /// </summary>
        public CommandResult autoConfigure(Guid deviceId)
        {
            CommandResult result = new CommandResult();
            try
            {
                var haDevice = getDevice(deviceId);
                if (haDevice != null)
                {
                    var autoConfigControlller = dm.getController(haDevice.deviceId) as IAutoConfiguration;
                    if (autoConfigControlller != null)
                    {
                        result = autoConfigControlller.startAutoConfiguration(haDevice.providerDeviceId);
                    }
                    else
                    {
                        result.success = false;
                        result.message = "Controller does not support IAutoConfiguration.";
                    }
                }

            }
            catch (Exception ex)
            {
                result.message = ex.Message;
                result.success = false;
            }
            return result;
        }


        #region ActivateScene
        /// <summary>
        /// Activation without trigger data, so text placeholders can't refer to a triggering
        /// device.
        /// </summary>
        public void activateScene(Guid sceneId)
        {
            activateScene(sceneId, null);
        }

        /// <summary>
        /// Resolves placeholders to devices for TextParser and WebClientHelper. Short id 0 stands
        /// for the device that triggered the scene: with a trigger device whose shortId is 12, id 0
        /// returns device 12. Only listed devices are searched, and no match gives null.
        /// </summary>
        private HaDevice getDeviceByShortId(int shortId, TriggerMetaData tmd)
        {
            // if we need the trigger shortid, take it from metadata
            if (shortId == 0 && tmd != null)
                shortId = tmd.triggeringDevice.shortId;

            return this.devices.Where(s => s.shortId == shortId).FirstOrDefault();
        }

        /// <summary>
        /// Runs the whole scene on one background task: the pre-script, then each scene node in
        /// stored order, then the post-script. Delay nodes and commands sent directly, such as
        /// thermostat, lock and camera commands, run on that task and hold back later nodes.
        /// Switch, ramp and plain level commands start their own tasks and don't delay the next
        /// node. Any exception ends the rest of the scene and is logged.
        /// </summary>
        public void activateScene(Guid sceneId, TriggerMetaData tmd)
        {
            Task.Factory.StartNew(new Action(() =>
            {
                try
                {
                    var scene = global::SELNERIO.ZWave.Data.Scene.getScene(sceneId);

                    var nodes = global::SELNERIO.ZWave.Data.SceneNodes.getSceneDevices(scene.sceneId);

                    // The pre-script gets a rule named after the scene with the scene name as user
                    // data, plus the scene's nodes and the trigger data.
                    if (!string.IsNullOrEmpty(scene.scriptName))
                    {
                        // Get the file, build the ruleResult thing.
                        var ruleResult = new RulesDTO();
                        ruleResult.enableLogging = true;
                        ruleResult.scriptName = "activateScene.cs";
                        ruleResult.ruleName = scene.sceneName;
                        var userData = new List<RuleTriggerUserDataDTO>();
                        var userDto = new RuleTriggerUserDataDTO();
                        ruleResult.userData = userData;
                        userData.Add(new RuleTriggerUserDataDTO() { triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.SceneName, triggerData = scene.sceneName });

                        ZWave.Service.Rules.ScriptEngine.runScript(scene.scriptName, ruleResult, false, nodes, tmd);
                    }

                    Console.WriteLine("Activating scene {0}", scene.sceneName);

                    // 6/23/2016 - DO NOT change level on scene on or off devices.
                    var addCommands = true;

                    foreach (var n in nodes)
                    {
                        var threadDevice = n;

                        // 6/26 - Get the thread delay if it exists
                        NodeActionDTO action = null;
                        // Only a node's first action is used.
                        if (threadDevice.actions != null && threadDevice.actions.ToList().Count > 0)
                            action = threadDevice.actions.ToList()[0];

                        if (!n.noCommand)
                        {
                            // The pause blocks the scene task for endValue milliseconds, delaying
                            // every later node.
                            if (n.commandType == SceneCommandType.Delay)
                                System.Threading.Thread.Sleep(action.endValue);
                            else if (n.commandType == SceneCommandType.toggle)
                            {
                                // A toggle turns the device on when its cached level is 0 and off
                                // otherwise.
                                var node = getDevice(threadDevice.deviceId.Value);
                                if (node != null)
                                    setPower(n.deviceId.Value, node.level == 0);
                            }
                            else if (n.commandType == SceneCommandType.httpcommand)
                            {
                                // Each HTTP command gets its own helper. Device requests from that
                                // helper resolve short ids the same way notification text does.
                                var wc = new WebClientHelper();
                                wc.onError += new WebClientHelper.WebClientMessageEventHandler(wc_onError);
                                wc.onRequestDevice += new WebClientHelper.RequestHaDeviceEventHandler(wc_onRequestDevice);
                                wc.sendHttpCommand(n.httpCommandServerUrl, n.httpVerb, n.httpHeaders, n.httpData, tmd);
                            }
                            // notification command
                            else if (n.commandType == SceneCommandType.notificationCommand)
                            {
                                Guid? notificationDeviceId = n.notificationCommandDeviceId;
                                // A missing or empty target device falls back to the triggering
                                // device. The sticky flag is set whenever the node names a device
                                // itself, Guid.Empty included.
                                if (((n.notificationCommandDeviceId == null) || (n.notificationCommandDeviceId == Guid.Empty)) && (tmd != null) && (tmd.triggeringDevice != null))
                                    notificationDeviceId = tmd.triggeringDevice.deviceId;

                                string msg = global::SELNERIO.HA.DeviceController.Common.TextParser.parseData(n.notificationCommandTitle, getDeviceByShortId, tmd);

                                string subtext = global::SELNERIO.HA.DeviceController.Common.TextParser.parseData(n.notificationCommandSubText, getDeviceByShortId, tmd);

                                sendNotification(notificationDeviceId, msg, subtext, (n.notificationCommandDeviceId != null), true);
                            }
                            else if (n.commandType == SceneCommandType.sendEmailCommand)
                            {
                                try
                                {
                                    string subject = "";
                                    string body = "";
                                    // notificationDeviceId is computed but not used by the email command.
                                    Guid? notificationDeviceId = n.notificationCommandDeviceId;
                                    if (((n.notificationCommandDeviceId == null) || (n.notificationCommandDeviceId == Guid.Empty)) && (tmd != null) && (tmd.triggeringDevice != null))
                                        notificationDeviceId = tmd.triggeringDevice.deviceId;

                                    // Subject and body are expanded with the same placeholder
                                    // parser before sending. A failure is logged and the scene
                                    // continues.
                                    subject = global::SELNERIO.HA.DeviceController.Common.TextParser.parseData(n.sendEmailCommandSubject, getDeviceByShortId, tmd);

                                    body = global::SELNERIO.HA.DeviceController.Common.TextParser.parseData(n.sendEmailCommandBody, getDeviceByShortId, tmd);

                                    ScriptBase.sendEmail(n.sendEmailCommandEmailAddress, subject, body);
                                }
                                catch (Exception ex)
                                {
                                    Logger.writeLog("Error during Send Email Command", ex);
                                }
                            }
                            // 6/26/2016 - Change level from action start to end over time spane of action, with holds. Action and Trigger type = 3 implies range action type
                            else if (threadDevice.actions != null && threadDevice.actions.ToList().Count > 0)
                            {
                                if (addCommands)
                                {
                                    // Nodes with actions are dispatched by device type; a node
                                    // whose device isn't found is skipped.
                                    var node = getDevice(threadDevice.deviceId.Value);
                                    if (node != null)
                                    {
                                        // 12/8 - special support for the thermostat.
                                        // 9/1/2016 - support this for any thermostat device
                                        if (node.deviceType == DeviceType.thermostat)
                                        {
                                            // For thermostats, the action's startValue becomes
                                            // Cooling1 and its endValue Heating1. The node's uri
                                            // may name a fan mode and its metaData a system mode,
                                            // each applied only if it parses.
                                            setZWaveThermostatSetPoint(node.deviceId, "Cooling1", (int)(action.startValue));
                                            setZWaveThermostatSetPoint(node.deviceId, "Heating1", (int)(action.endValue));
                                            ThermoFanMode fan;
                                            if (n != null)
                                            {
                                                if (n.uri != null)
                                                    if (Enum.TryParse<ThermoFanMode>(n.uri, out fan))
                                                        setZWaveThermostatFanMode(node.deviceId, fan);
                                            }

                                            ThermoSystemMode system;
                                            if (n != null)
                                            {
                                                if (n.metaData != null)
                                                    if (Enum.TryParse<ThermoSystemMode>(n.metaData, out system))
                                                        setZWaveThermostatSystemState(node.deviceId, system);
                                            }

                                        }
                                        else if (node.deviceType == DeviceType.musicPlayer)
                                        {
                                            // A music player receives its playlist first. It is
                                            // then switched off for endValue 0 or set to endValue
                                            // as a level.
                                            dm.setSonosPlaylist(node.deviceId, n.uri, n.metaData);
                                            if (action.endValue == 0)
                                                setPower(threadDevice.deviceId.Value, false, new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeScene, changeTypeName = scene.sceneName, newLevel = 0 });
                                            else
                                                setLevel(threadDevice.deviceId.Value, (int)((byte)action.endValue), new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeScene, changeTypeName = scene.sceneName, newLevel = action.endValue });
                                        }
                                        else if (node.deviceType == DeviceType.switch_)
                                        {
                                            // Switches are only on or off: endValue 0 turns them
                                            // off and any other value turns them on, after
                                            // startDelay, on a separate task.
                                            if (action.endValue == 0)
                                            {
                                                Task.Factory.StartNew(() =>
                                                {
                                                    try
                                                    {
                                                        if (action.startDelay > 0)
                                                            System.Threading.Thread.Sleep(action.startDelay);

                                                        setPower(threadDevice.deviceId.Value, false, new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeScene, changeTypeName = scene.sceneName, newLevel = 0 });
                                                    }
                                                    catch { }
                                                });
                                            }
                                            else
                                            {
                                                Task.Factory.StartNew(() =>
                                                {
                                                    try
                                                    {
                                                        if (action.startDelay > 0)
                                                            System.Threading.Thread.Sleep(action.startDelay);

                                                        setPower(threadDevice.deviceId.Value, true, new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeScene, changeTypeName = scene.sceneName, newLevel = 1 });
                                                    }
                                                    catch { }
                                                });
                                            }
                                        }
                                        else if (node.deviceType == DeviceType.lock_ || node.deviceType == DeviceType.doorLock)
                                        {
                                            // Locks get power off for endValue 0 and power on
                                            // otherwise, sent directly on the scene task.
                                            if (action.endValue == 0)
                                                setPower(threadDevice.deviceId.Value, false, new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeScene, changeTypeName = scene.sceneName, newLevel = 0 });
                                            else
                                                setPower(threadDevice.deviceId.Value, true, new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeScene, changeTypeName = scene.sceneName, newLevel = 1 });
                                        }
                                        else if (node.deviceType == DeviceType.doorbell)
                                        {
                                            // Doorbells receive a Buzzer command with the node's
                                            // uri as its value.
                                            execute(threadDevice.deviceId.Value, SpecialCommand.Buzzer, n.uri);
                                        }
                                        else if (node.deviceType == DeviceType.piscine)
                                        {
                                            // Pool devices power off for endValue 0. Otherwise
                                            // metaData is split on |; with at least two fields,
                                            // the first two are parsed as numbers (0 when
                                            // unparseable) and written back from a Point, and the
                                            // third field is set to endValue, appended when
                                            // absent. A two-field string thus gains endValue as
                                            // its third field, and a longer one has its third
                                            // replaced, before being sent as setPOOL_CLEAN_END.
                                            // Fewer than two fields sends nothing.
                                            if (action.endValue == 0)
                                                setPower(threadDevice.deviceId.Value, false, new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeScene, changeTypeName = scene.sceneName, newLevel = 0 });
                                            else
                                            {
                                                var rateInformation = n.metaData;
                                                if (rateInformation != null)
                                                {
                                                    var data = rateInformation.Split('|').ToList();
                                                    if (data.Count >= 2)
                                                    {
                                                        double cleaningRate, returnRate;
                                                        double.TryParse(data[0], out cleaningRate);
                                                        double.TryParse(data[1], out returnRate);
                                                        var newData = new Point(cleaningRate, returnRate);
                                                        data[0] = newData.x.ToString();
                                                        data[1] = newData.y.ToString();
                                                        if (data.Count >= 3)
                                                            data[2] = action.endValue.ToString();
                                                        else
                                                            data.Add(action.endValue.ToString());

                                                        var sendData = string.Join("|", data);
                                                        execute(threadDevice.deviceId.Value, SpecialCommand.setPOOL_CLEAN_END, sendData);
                                                    }
                                                }
                                            }
                                        }
                                        else if (node.deviceType == DeviceType.ipCamera)
                                        {
                                            // Cameras with endValue above 0 wait startDelay on the
                                            // scene task and then go to presets. With
                                            // setStartValue and a positive startValue they step
                                            // through every preset in the range, so start 2 and
                                            // end 4 visits 2, 3 and 4 with milliSecondTimeSpan
                                            // between them. In every other case a single goto for
                                            // endValue is sent, including for zero and below.
                                            if (action.endValue > 0)
                                            {
                                                if (action.startDelay > 0)
                                                    System.Threading.Thread.Sleep(action.startDelay);

                                                // 7/17/2016 - support the preset timing options
                                                if (action.setStartValue && (action.startValue > 0))
                                                {
                                                    for (int preset = action.startValue; preset <= action.endValue; preset++)
                                                    {
                                                        processCommand(threadDevice.deviceId.Value, global::SELNERIO.HA.DeviceController.Common.Device.CameraDevice.createPresetGotoCommand(threadDevice.deviceId.Value, preset));
                                                        if (action.milliSecondTimeSpan > 0)
                                                            System.Threading.Thread.Sleep(action.milliSecondTimeSpan);
                                                    }
                                                }
                                                else
                                                    // 7/17/2016 - added nullable arguement to tell if we are a preset action or a special action (like record (-1), etc)
                                                    processCommand(threadDevice.deviceId.Value, global::SELNERIO.HA.DeviceController.Common.Device.CameraDevice.createPresetGotoCommand(threadDevice.deviceId.Value, action.endValue));
                                            }
                                            else
                                                processCommand(threadDevice.deviceId.Value, global::SELNERIO.HA.DeviceController.Common.Device.CameraDevice.createPresetGotoCommand(threadDevice.deviceId.Value, action.endValue));
                                        }
                                        else if( node.deviceType == DeviceType.scanCard)
                                        {
                                            // For scan cards, endValue 0 calls setPower with
                                            // powered true and 255 calls it with false. Any other
                                            // value is stored on the node and sent as a level, on
                                            // its own task.
                                            Task.Factory.StartNew(new Action(() =>
                                            {
                                                if (action.endValue == 0 || action.endValue == 255)
                                                {
                                                    setPower(threadDevice.deviceId.Value, action.endValue == 0, new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeScene, changeTypeName = scene.sceneName, newLevel = action.endValue });
                                                }
                                                else
                                                {
                                                    node.level = (byte)action.endValue;
                                                    setLevel(threadDevice.deviceId.Value, (int)(node.level), new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeScene, changeTypeName = scene.sceneName, newLevel = (int)(node.level) });
                                                }
                                            }
                                            ));

                                        }
                                        // Regular color/switch levels that live over time, (dashboard iOS scene implementation)
                                        else if (action.milliSecondTimeSpan > 0)
                                        {
                                            // Ramp: after startDelay and an optional jump to
                                            // startValue, the level moves one step toward endValue
                                            // every milliSecondTimeSpan, with each step sent
                                            // through setLevel. Going from 20 to 23 with 100 ms
                                            // sends 21, 22 and 23 over about 300 ms. With
                                            // abortIfDifferent set, a level that no longer matches
                                            // the last step set, such as a change reported by the
                                            // device, stops the ramp.
                                            Task.Factory.StartNew(new Action(() =>
                                            {

                                                if (action.startDelay > 0)
                                                    System.Threading.Thread.Sleep(action.startDelay);

                                                if (action.setStartValue)
                                                {
                                                    node.level = (byte)action.startValue;
                                                    setLevel(threadDevice.deviceId.Value, (int)(node.level), new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeScene, changeTypeName = scene.sceneName, newLevel = (int)(node.level) });
                                                }

                                                int previousLevel = (int)(node.level);
                                                while (node.level != action.endValue)
                                                {
                                                    // break if the current value is different than the last value (user override support).
                                                    if ((node.level != previousLevel) && (action.abortIfDifferent))
                                                        break;
                                                    if (node.level < action.endValue)
                                                    {
                                                        node.level++;
                                                        previousLevel = (int)(node.level);
                                                        // 12/4 - No more pinging needed on this call
                                                        setLevel(threadDevice.deviceId.Value, (int)(node.level), new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeScene, changeTypeName = scene.sceneName, newLevel = (int)(node.level) });
                                                    }
                                                    else
                                                    {
                                                        node.level--;
                                                        previousLevel = (int)(node.level);
                                                        // 12/4 - No more pinging needed on this call
                                                        setLevel(threadDevice.deviceId.Value, (int)(node.level), new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeScene, changeTypeName = scene.sceneName, newLevel = (int)(node.level) });
                                                    }

                                                    System.Threading.Thread.Sleep(action.milliSecondTimeSpan);
                                                }
                                            }));
                                        }
                                        // regular processes (dashboard iOS scene implementation)
                                        else
                                        {
                                            // All other devices: after startDelay, endValue 0
                                            // powers the device off and any other value is cast to
                                            // byte and set as its level.
                                            Task.Factory.StartNew(() =>
                                            {
                                                try
                                                {
                                                    if (action.startDelay > 0)
                                                        System.Threading.Thread.Sleep(action.startDelay);

                                                    if (action.endValue == 0)
                                                        setPower(threadDevice.deviceId.Value, false, new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeScene, changeTypeName = scene.sceneName, newLevel = 0 });
                                                    else
                                                        setLevel(threadDevice.deviceId.Value, (int)((byte)action.endValue), new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeScene, changeTypeName = scene.sceneName, newLevel = action.endValue });
                                                }
                                                catch { }
                                            });
                                        }
                                    }
                                }
                                else // skip the command, you are a scene on or off device, but scene on or off command is active
                                {
                                    setPower(threadDevice.deviceId.Value, false, new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeScene, changeTypeName = scene.sceneName, newLevel = 0 });
                                }
                            }
                        }
                    }

                    // The post-script runs once every node has been dispatched, but tasks started
                    // by nodes may still be running.
                    if (!string.IsNullOrEmpty(scene.scriptNamePost))
                    {
                        // Get the file, build the ruleResult thing.
                        var ruleResult = new RulesDTO();
                        ruleResult.enableLogging = true;
                        ruleResult.scriptName = "activateScene.cs";
                        ruleResult.ruleName = scene.sceneName;
                        var userData = new List<RuleTriggerUserDataDTO>();
                        var userDto = new RuleTriggerUserDataDTO();
                        ruleResult.userData = userData;
                        userData.Add(new RuleTriggerUserDataDTO() { triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.SceneName, triggerData = scene.sceneName });

                        ZWave.Service.Rules.ScriptEngine.runScript(scene.scriptNamePost, ruleResult, false, nodes, tmd);
                    }
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Error in activateSceneByGuid:" + ex.Message, ex);
                }
            }));
        }

        /// <summary>
        /// Sends to each registered push device through one cloud client built from the stored
        /// credentials. When that client isn't authenticated, one log line is written per
        /// registered device instead. An error ends the loop and is logged.
        /// </summary>
        public static void sendNotification(Guid? attachedDeviceId, string message, string subText, bool sticky, bool playSound)
        {
            // Send notifications to controller-service
            try
            {
                var helper = new global::SELNERIO.Common.InControlHaComWebClient(ZWave.BusinessObjects.DBSettings.cloudUserName, ZWave.BusinessObjects.DBSettings.cloudPassword);
                var pushList = ZWave.Data.RegisteredPushDevice.getRegisteredDevices();
                foreach (var key in pushList)
                {
                    if(helper.isAuthenticated)
                    {
                        helper.sendNotification(key.pushId, message, subText, sticky, attachedDeviceId, playSound);
                    }
                    else
                        Logger.writeLog("Unable to send notification. Not authenticated with SolroRen cloud server.");
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error during Notification Send Command", ex);
            }
        }

        /// <summary>
        /// Device request hook for WebClientHelper; it uses the same lookup rule as
        /// getDeviceByShortId.
        /// </summary>
        private HaDevice wc_onRequestDevice(int shortId, TriggerMetaData tmd)
        {
            return getDeviceByShortId(shortId, tmd);
        }

        private void wc_onError(string message)
        {
            Logger.writeLog("Error with httpCommand " + message);
        }
        #endregion


        #region LogWriterCallback
        /// <summary>
        /// These LogWriterCallback members forward to Logger unchanged.
        /// </summary>
        public void writeLog(string message)
        {
            Logger.writeLog(message);
        }

        public void writeLog(string message, Exception ex)
        {
            Logger.writeLog(message, ex);
        }

        public void writeLog(string message, bool showConsole)
        {
            Logger.writeLog(message, showConsole);
        }
        #endregion

        #region DataAccessCallback
        /// <summary>
        /// Metadata read for callers through DataAccessCallback. Errors are logged and give null.
        /// </summary>
        public string getDeviceMetaData(Guid deviceId, string dataName)
        {
            try
            {
                return global::SELNERIO.ZWave.Data.DeviceMetaData.getDeviceMetaData(deviceId, dataName);
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error with deviceMetaData retrieval", ex);
                return null;
            }
        }

        public void setDeviceMetaData(Guid deviceId, string dataName, string dataValue)
        {
            try
            {
                global::SELNERIO.ZWave.Data.DeviceMetaData.setDeviceMetaData(deviceId, dataName, dataValue);
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error with deviceMetaData set", ex);
            }
        }

        /// <summary>
        /// Setting read. Any error gives an empty string, with nothing logged.
        /// </summary>
        public string getDbSetting(string settingName)
        {
            try
            {
                return ZWave.BusinessObjects.DBSettings.getSetting(settingName);
            }
            catch { return ""; }
        }

        /// <summary>
        /// Setting write. Errors are swallowed without a log entry.
        /// </summary>
        public void setDbSetting(string settingName, string settingValue)
        {
            try
            {
                ZWave.BusinessObjects.DBSettings.setSetting(settingName, settingValue);
            }
            catch { }
        }


        /// <summary>
        /// Stores the type override for the device. Errors are swallowed.
        /// </summary>
        public void saveDeviceType(Guid deviceId, DeviceType deviceType)
        {
            try
            {
                ZWave.Data.DbHaDevice.setDeviceTypeOverridden(deviceId, deviceType);
            }
            catch { }
        }

        /// <summary>
        /// Errors while writing the device log are logged, not thrown.
        /// </summary>
        public void addDeviceLog(Guid deviceId, string logMessage, bool incomingMessage)
        {
            try
            {
                global::SELNERIO.ZWave.Data.DeviceLog.addLog(deviceId, logMessage, incomingMessage);
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error with device log add", ex);
            }
        }

        /// <summary>
        /// Forwards a device command to the controller found through deviceProvider when that
        /// controller implements IHaDeviceCommand. The deviceId is passed on, not the provider id.
        /// An unknown device gives a default result.
        /// </summary>
        public HaDeviceCommandResult processCommand(Guid deviceId, HaDeviceCommand jsonCommandData)
        {
            HaDeviceCommandResult result = new HaDeviceCommandResult();
            try
            {
                var device = getDevice(deviceId);
                if (device != null)
                {
                    var controller = getController(deviceId);
                    var commandController = controller as IHaDeviceCommand;
                    if (commandController != null)
                    {
                        result = commandController.processCommand(deviceId, jsonCommandData);
                    }
                    else
                    {
                        result.success = false;
                        result.message = "Controller does not implement interface IHaDeviceCommand.";
                    }
                }

            }
            catch (Exception ex)
            {
                result.message = ex.Message;
                result.success = false;
            }
            return result;
        }

        /// <summary>
        /// Lite licenses are refused. The controller is chosen by providerType and must implement
        /// IHaConfiguration; otherwise the result is a failure with the message Unknown error. An
        /// unknown device throws inside the try and returns the exception's message.
        /// </summary>
        public CommandResult setConfigurationParameter(Guid deviceId, byte parameterNumber, int size, int parameterValue)
        {
            try
            {
                // 6/21/2016 - parameter configuration not enabled
                if (this.license.productType == global::SELNERIO.Common.LicenseType.Lite)
                    return new CommandResult() { message = "This command requires the Standard or Pro edition of InControl", success = false };

                var device = getDevice(deviceId);

                var configController = HaControllerFactory.getController(device.providerType) as IHaConfiguration;
                if (configController != null)
                {
                    return configController.setConfigurationValue(device.providerDeviceId, parameterNumber, size, parameterValue);
                }
            }
            catch (Exception ex)
            {
                return new CommandResult() { success = false, message = ex.Message };
            }
            return new CommandResult() { success = false, message = "Unknown error." };
        }

        /// <summary>
        /// Topology comes only from the ZenWave controller, cast to HaZenZWaveController; the
        /// result is null when there is no such controller.
        /// </summary>
        public List<TopologyMapItem> getZwaveTopology()
        {
            var controller = HaControllerFactory.getController(DeviceProviderTypes.ZenWave);
            if (controller != null)
            {
                return ((HaZenZWaveController)controller).getTopology();
            }
            return null;
        }
        #endregion


        public delegate void DeviceErrorEventHandler(Guid deviceId, string message);

        /// <summary>
        /// Raises onDeviceError, then records a failure history entry. The change is not manual, so
        /// the entry is written only for devices with enableReporting set.
        /// </summary>
        public void raiseDeviceError(Guid deviceId, string message)
        {
            if (this.onDeviceError != null)
                this.onDeviceError(deviceId, message);

            this.addHistory(deviceId, new DeviceChangeType() { changeType = ChangeType.ChangeTypeFailure, changeTypeName = message });
        }

        public delegate void DeviceRecoveredEventHandler(Guid deviceId);

        /// <summary>
        /// Only raises the event; no history is written.
        /// </summary>
        public void raiseDeviceRecovered(Guid deviceId)
        {
            if (this.onDeviceRecovered != null)
                this.onDeviceRecovered(deviceId);
        }

        public event DeviceErrorEventHandler onDeviceError;
        public event DeviceRecoveredEventHandler onDeviceRecovered;






        #region Only Manager Functions

        /// <summary>
        /// Created in the constructor and refreshed from the device list unless the license is
        /// Lite.
        /// </summary>
        public RoomManager roomManager;
        public global::SELNERIO.HA.DeviceController.Common.HaControllerInterface.IrrigationScheduleManager irrigationManager;

        /// <summary>
        /// Maps each tracked device id to its provider type and controller name. addDevice fills
        /// it, and getController and getDevice use it as its own lock.
        /// </summary>
        private Dictionary<Guid, DeviceProviderTypeInfo> deviceProvider;
        /// <summary>
        /// Time of the last state change seen for each device, used for the one-second debounce.
        /// Access is guarded by locking the dictionary itself.
        /// </summary>
        private Dictionary<Guid, DateTime> deviceChangedLog = new Dictionary<Guid, DateTime>();
        /// <summary>
        /// Static, so a single lock covers event storage for all devices.
        /// </summary>
        private static object deviceEventLock = new object();

        /// <summary>
        /// Plug-in devices resolve by controller name, all others by provider type. An id that was
        /// never added throws KeyNotFoundException from the dictionary, and callers without their
        /// own catch pass it on.
        /// </summary>
        public IHaController getController(Guid deviceId)
        {
            DeviceProviderTypeInfo provider;
            lock (deviceProvider)
                provider = deviceProvider[deviceId];
            return (provider.providerType == DeviceProviderTypes.plugin) ? HaControllerFactory.getController(provider.controllerName) : HaControllerFactory.getController(provider.providerType);

        }

        #region HaDevice nodeId/DeviceId lookup here
        /// <summary>
        /// Resolves the controller as getController does, but any failure, including an unknown id
        /// or a missing controller, gives null. The object is requested from the controller, so
        /// hidden and over-cap devices are found too, unlike with the byte and name overloads.
        /// </summary>
        public HaDevice getDevice(Guid deviceId)
        {
            try
            {
                DeviceProviderTypeInfo provider;
                lock (deviceProvider)
                    provider = deviceProvider[deviceId];
                var controller = (provider.providerType == DeviceProviderTypes.plugin) ? HaControllerFactory.getController(provider.controllerName) : HaControllerFactory.getController(provider.providerType);
                return controller.getHaDevice(deviceId);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Searches only the devices list, so hidden devices and devices past the license cap are
        /// not found. Returns the first device whose providerDeviceId, taken as byte?, equals
        /// nodeId, or null.
        /// </summary>
        public HaDevice getDevice(byte nodeId)
        {
            return (from d in this.devices where (d.providerDeviceId as byte?) == nodeId select d).FirstOrDefault();
        }

        /// <summary>
        /// Case-insensitive match on name over the same visible list; a null deviceName throws.
        /// </summary>
        public HaDevice getDevice(string deviceName)
        {
            return (from d in this.devices where d.name.ToLower() == deviceName.ToLower() select d).FirstOrDefault();
        }
        #endregion

        #endregion
    }
}
