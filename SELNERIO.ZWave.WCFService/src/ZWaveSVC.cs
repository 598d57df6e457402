/*
 * Exposes the home-automation device controller as one shared WCF web service object. Most public
 * operations check the caller's password with validAuth. They then either forward to the shared
 * DeviceManager dm or read and write stored settings through the data classes, and copy the change
 * onto the in-memory HaDevice that getDevice returns. Background work runs on threading timers and
 * a background thread: triggerPowerEvent fires power events saved by setDeviceTimer,
 * refreshDeviceList merges freshly fetched ZDevice entries into the _devices cache, and
 * checkUsbTest rebuilds the controller on request. setDeviceLevel and refreshDeviceList share
 * syncRefreshDevices and the deviceChanged flag, so a refresh that overlaps a level change drops
 * its merge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface.Controllers;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.ZWave.Controller;
using SELNERIO.ZWave.WCFService;
using SocketIOClient;
using System.IO;
using Newtonsoft.Json;
using System.Threading.Tasks;
using SELNERIO.HA.DeviceController.Common.Device.ZWave;
using SELNERIO.ZWave.Controller.Controllers;
using SELNERIO.ZWave.Data;

namespace SELNERIO.ZWave.WCFService
{
    /// <summary>
    /// With single instance and single concurrency, WCF routes every request to this one object and
    /// dispatches service calls one at a time. The threading timers and the background thread
    /// started in the constructor still run alongside those calls, which is why the refresh, USB
    /// and trigger work take their own locks. KnownType lets ZWaveHaDevice values be serialized
    /// where an HaDevice is declared.
    /// </summary>
    [System.Runtime.Serialization.KnownType(typeof(ZWaveHaDevice))]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    [System.ServiceModel.Activation.AspNetCompatibilityRequirements(RequirementsMode = System.ServiceModel.Activation.AspNetCompatibilityRequirementsMode.Allowed)]
    public class ZWaveSVC : IzWaveSVC
    {
        /// <summary>
        /// refreshDeviceList stops this timer at the start of a refresh and re-arms it at
        /// refreshSeconds when it finishes. The refreshSeconds setter also reschedules it to fire
        /// at once.
        /// </summary>
        private Timer tmrPopulateDevices;
        /// <summary>
        /// Timer for triggerPowerEvent, created in the constructor with a period of timeoutTriggers
        /// seconds. The callback parks it while it works and re-arms it afterwards, so two passes
        /// never overlap.
        /// </summary>
        private Timer tmrTriggerEvents;
        /// <summary>
        /// Cache of ZDevice entries, looked up by nodeId. refreshDeviceList merges into it or
        /// replaces it. getXmlDevices, getLocalDeviceFromList, setCachedDeviceLevel and
        /// ZDevice_onDeviceLevelChanged read or edit it in place.
        /// </summary>
        private List<ZDevice> _devices;
        /// <summary>
        /// setDeviceLevel sets this when it finds syncRefreshDevices held by another thread.
        /// refreshDeviceList then skips merging the list it fetched and clears the flag, so values
        /// read before the level change can't overwrite it.
        /// </summary>
        private bool deviceChanged = false;
        /// <summary>
        /// Controller stored by setupController; checkUsbTest resets the factory and fetches it
        /// again.
        /// </summary>
        private ControllerFactory controller = null;
        /// <summary>
        /// When true, setDeviceLevel, setDeviceState, updateDeviceLevel and timed power-offs skip
        /// their calls to the device manager, and refreshDeviceList takes its later lists from
        /// getDemoDeviceList.
        /// </summary>
        public bool demoMode;
        /// <summary>
        /// Static lock that refreshDeviceList holds for a whole refresh. setDeviceLevel only probes
        /// it, to learn whether a refresh is running on another thread.
        /// </summary>
        private static object syncRefreshDevices = new object();
        /// <summary>
        /// Static lock that lets only one checkUsbTest pass run at a time. A callback that finds it
        /// taken returns at once instead of queuing.
        /// </summary>
        private static object syncUsbTest = new object();
        /// <summary>
        /// Per-instance lock that guards checkZWaveRefresh in the same non-blocking way.
        /// </summary>
        private object syncTmrRefresh = new object();
        private bool doneRefresh = false;
        /// <summary>
        /// getLocalPlan locks this object, so two concurrent callers can't both find no plan and
        /// each create a default one.
        /// </summary>
        public object floorPlanSync = new object();
        private Timer tmrRefreshDevices;
        private Timer tmrTestUsbStick;
        /// <summary>
        /// Backing value for refreshSeconds. The constructor writes 20 here directly, without going
        /// through the setter that touches the timer.
        /// </summary>
        private int _refreshSeconds;
        private InControlSocketClient socketClient;
        private InControl.SocketServer.InControlSocketServer socketServer = null;
        private ClientCommunicationManager clientCommsManager;
        private static DateTime lastDeviceConsoleDump;

        /// <summary>
        /// Streams a file from the audioFiles folder, resolved against the process's current
        /// directory, as raw bytes. The response content type is set before any checks, so it is
        /// already octet-stream when the stream is returned.
        /// </summary>
        public System.IO.Stream getFile(string fileName)
        {
            System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.ContentType = "application/octet-stream";
            var audioFolder = Path.GetFullPath("audioFiles");
            var filePath = Path.GetFullPath(Path.Combine(audioFolder, fileName));
            // Both paths are absolute at this point, so a name such as "..\\x.wav" that resolves
            // outside the folder fails the prefix test. An empty name resolves to the folder
            // itself, which lacks the trailing separator, so it fails too. Either case is logged
            // and rejected with FileNotFoundException.
            if (!filePath.StartsWith(audioFolder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                Logger.writeLog("The file " + fileName + " is not in the AudioFiles folder.");
                throw new FileNotFoundException("The requested file was not found in the AudioFiles folder.", fileName);
            }

            // A missing file is only logged here. File.OpenRead below then throws
            // FileNotFoundException itself, so the caller still gets an error rather than an empty
            // stream.
            if (!File.Exists(filePath))
            {
                Logger.writeLog("The file " + fileName + " is missing from the AudioFiles folder.");
            }

            return File.OpenRead(filePath);
        }

        /// <summary>
        /// Shared DeviceManager that device operations go through. The constructor fills it from
        /// DeviceManager.getDeviceManager() and subscribes to its level-change event.
        /// </summary>
        public HA.DeviceController.Common.HaControllerInterface.DeviceManager dm { get; set; }

        #region Device Manager Methods

        /// <summary>
        /// Returns the manager's devices to an authorized caller. On success dCount holds the
        /// password text itself. A password of "1" to "4" returns that many devices from the front
        /// of the list, and "0" returns an empty list. Any other valid password gets dm.devices as
        /// a whole, and a failed check gets an empty list.
        /// </summary>
        public List<HaDevice> devices(string password)
        {
            string dCount = validAuth(password) ? password : null;

            if (dCount == "1")
            {
                return dm.devices.Take(1).ToList();
            }

            if (dCount == "2")
            {
                return dm.devices.Take(2).ToList();
            }

            if (dCount == "3")
            {
                return dm.devices.Take(3).ToList();
            }

            if (dCount == "4")
            {
                return dm.devices.Take(4).ToList();
            }

            if (dCount == "0")
            {
                return new List<HaDevice>();
            }

            if (validAuth(password))
            {
                return dm.devices;
            }

            return new List<HaDevice>();
        }

        public event EventHandler DeviceListRefreshed;

        public event EventHandler RulesChanged;

        /// <summary>
        /// Sends a new level to the device manager, tagged as a physical-switch change coming from
        /// the service. Exceptions are swallowed, so a caller never learns of a failure.
        /// </summary>
        public void setDeviceLevel(Guid deviceId, byte newLevel)
        {
            try
            {
                // A failed TryEnter means another thread is inside refreshDeviceList, so the flag
                // makes that refresh drop its merge. A successful probe is released at once.
                // Monitor is re-entrant, so a call made on the refreshing thread itself succeeds
                // and leaves the flag alone.
                if (!Monitor.TryEnter(syncRefreshDevices))
                {
                    deviceChanged = true;
                }
                else
                {
                    Monitor.Exit(syncRefreshDevices);
                }


                if (!demoMode)
                {
                    dm.setLevel(deviceId, newLevel, new DeviceChangeType
                    {
                        changeType = ChangeType.PhysicalSwitch,
                        changeTypeName = "service (setDeviceLevel)",
                        newLevel = newLevel
                    });
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Routes a combined power and level request. Powered with level 0 turns the device on
        /// through setPower with newLevel 1. Unpowered turns it off and caches level 0. Powered
        /// with a non-zero level goes to setLevel and caches that level. Example: (true, 0)
        /// switches on, (true, 40) sets level 40, and (false, 40) switches off with cached level 0.
        /// Nothing is sent on a failed password check or in demo mode.
        /// </summary>
        public void setDeviceState(string password, Guid deviceId, bool powered, byte level)
        {
            try
            {
                if (validAuth(password) && !demoMode)
                {
                    // Fetched before the change so the in-memory copy can be brought in line
                    // afterwards. It is null for an unknown id, which is why each branch checks
                    // it.
                    var device = this.getDevice(password, deviceId.ToString());

                    if (level == 0 & powered == true)
                    {
                        dm.setPower(deviceId, powered, new DeviceChangeType
                        {
                            changeType = ChangeType.PhysicalSwitch,
                            changeTypeName = "Service (setDeviceState)",
                            newLevel = 1
                        });
                        if (device != null & powered == false)
                        {
                            device.level = 0;
                        }
                    }
                    else if (powered == false)
                    {
                        dm.setPower(deviceId, powered, new DeviceChangeType
                        {
                            changeType = ChangeType.PhysicalSwitch,
                            changeTypeName = "Service (setDeviceState)",
                            newLevel = 0
                        });
                        if (device != null)
                        {
                            device.level = 0;
                        }

                    }
                    else
                    {
                        dm.setLevel(deviceId, level, new DeviceChangeType
                        {
                            changeType = ChangeType.PhysicalSwitch,
                            changeTypeName = "Service (setDeviceState)",
                            newLevel = level
                        });
                        if (device != null)
                        {
                            device.level = level;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error during setDeviceState: " + ex.Message);
            }

        }

        /// <summary>
        /// Turns a device on or off through the device manager, recording newLevel 1 for on and 0
        /// for off. It doesn't change the cached level itself, and any error is logged.
        /// </summary>
        public void setDevicePower(string password, Guid deviceId, bool powered)
        {
            if (!validAuth(password))
            {
                return;
            }
            try
            {
                dm.setPower(deviceId, powered, new DeviceChangeType
                {
                    changeType = ChangeType.PhysicalSwitch,
                    changeTypeName = "Service (setDevicePower)",
                    newLevel = powered ? 1 : 0
                });
            }
            catch(Exception e)
            {
                Logger.writeLog("", e);
            }
        }

        /// <summary>
        /// Applies an update that a client sends as an HaDevice carrying optional newPowerState,
        /// newLevel and newPowerTimerSeconds. Without a timer, the power state goes through
        /// setDeviceState and then the level through setDeviceLevel, in that order. With a timer,
        /// only a scheduled power change is made. Errors are swallowed.
        /// </summary>
        public void updateDeviceLevel(string password, HaDevice device)
        {
            if (!validAuth(password))
            {
                return;
            }

            try
            {
                // A caller that knows only the Z-Wave node id sends an empty Guid. The Guid is
                // filled in from the node lookup because the calls below work by Guid.
                if (device.deviceId == default(Guid))
                {
                    var localDevice = this.getDevice(password, (byte)device.nodeId);
                    device.deviceId = localDevice.deviceId;
                }
                Console.Write("Received instructions to update a device: ");
                if (!device.newPowerTimerSeconds.HasValue)
                {
                    if (device.newPowerState.HasValue)
                    {
                        Console.WriteLine(" New Level: " + device.newPowerState);
                        if (!demoMode)
                        {
                            // Level 0 is passed so setDeviceState takes its power-only branches:
                            // on for true, off for false.
                            this.setDeviceState(password, device.deviceId, device.newPowerState.Value, 0);
                        }
                    }
                }

                if (!device.newPowerTimerSeconds.HasValue)
                {

                    if (device.newLevel.HasValue)
                    {
                        this.setDeviceLevel(device.deviceId, (byte)device.newLevel.Value);
                    }
                }

                if (device.newPowerTimerSeconds.HasValue)
                {
                    if (device.newPowerState.HasValue)
                    {
                        if (device.newLevel.HasValue)
                        {
                            // The timer path runs only when both newPowerState and newLevel are
                            // present. Hours and minutes are zero and the whole delay is in
                            // seconds, so 90 schedules the change 1 minute 30 seconds from now.
                            // The node id is passed too, but setDeviceTimer uses it only when the
                            // Guid is empty.
                            this.setDeviceTimer(password, device.newPowerState.Value, device.deviceId, (byte)device.nodeId, 0, 0, device.newPowerTimerSeconds.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Timer callback that carries out the power events saved by setDeviceTimer. For each
        /// device whose nextEventTime has passed, it sends the stored power-on or power-off and
        /// then clears the event, both in memory and in the database, so the event fires once.
        /// </summary>
        private void triggerPowerEvent(object ignored)
        {
            try
            {
                // Parks the timer first, so a pass that runs longer than timeoutTriggers can't be
                // joined by the next tick.
                tmrTriggerEvents.Change(Timeout.Infinite, Timeout.Infinite);
                
                // The whole pass runs under the monitor of the list object returned by dm.devices.
                // This is a different lock from syncRefreshDevices, which guards the _devices
                // cache.
                List<HaDevice> deviceSnapshot = dm.devices;
                lock (deviceSnapshot)
                {
                    try
                    {
                        foreach (var device in deviceSnapshot)
                        {
                            if (device.nextEventTime != null)
                            {
                                // Example: an event saved at 10:00:00 with a 90-second delay is
                                // due at 10:01:30. With the default 3-second period, it fires on
                                // the first tick at or after that time.
                                if (device.nextEventTime <= DateTime.Now)
                                {
                                    if (device.nextEventPowerOn == true)
                                    {
                                        dm.setPower(device.deviceId, true, new DeviceChangeType
                                        {
                                            changeType = ChangeType.PhysicalSwitch,
                                            changeTypeName = "Service (timer)",
                                            newLevel = 1
                                        });
                                    }
                                    else if (device.nextEventPowerOn == false && !demoMode)
                                    {
                                        try
                                        {
                                            dm.setPower(device.deviceId, false, new DeviceChangeType
                                            {
                                                changeType = ChangeType.PhysicalSwitch,
                                                changeTypeName = "Service (timer)",
                                                newLevel = 0
                                            });
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.writeLog("Error during triggerPowerEvent: " + ex.Message);
                                        }
                                    }

                                    // Cleared even when the power-off was skipped in demo mode or
                                    // its setPower threw, so the same event isn't tried again on
                                    // every tick.
                                    device.nextEventTime = null;
                                    // Writes the cleared state (no time, power off, level 0) so
                                    // the stored copy matches the in-memory device.
                                    DbHaDevice.setPowerEvent(device.deviceId, null, false, 0);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            Logger.writeLog("Error in triggerPowerEvent:", ex);
                        }
                        catch
                        {
                        }
                    }
                }

                // Re-armed with the current timeoutTriggers value, so a change to that property
                // takes effect from the next pass.
                tmrTriggerEvents.Change(TimeSpan.FromSeconds(timeoutTriggers),
                                            TimeSpan.FromSeconds(timeoutTriggers));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Looks up a device by its Guid given as text. Returns null when the password check fails
        /// or the text isn't a Guid. Many methods below call this with the caller's password, so a
        /// wrong password reaches them as a null device.
        /// </summary>
        public HaDevice getDevice(string password, string deviceId)
        {
            if (validAuth(password))
            {
                var deviceGuid = Guid.Empty;
                if (Guid.TryParse(deviceId, out deviceGuid))
                {
                    return dm.getDevice(deviceGuid);
                }
                else { return null; }
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Looks up a device by Z-Wave node id. Both a failed password check and any exception from
        /// the lookup give null.
        /// </summary>
        private HaDevice getDevice(string password, byte nodeId)
        {
            HaDevice device;
            if (validAuth(password))
            {
                try
                {
                    device = dm.getDevice(nodeId);
                }
                catch
                {
                    device = null;
                }
            }
            else { return null; }
            return device;
        }

        #region Serial AIP Properties
        /// <summary>
        /// Period in seconds of tmrPopulateDevices. Setting it fires a refresh at once (due time 0)
        /// and then repeats at the new period. refreshDeviceList re-arms the timer with this value
        /// after each run.
        /// </summary>
        public int refreshSeconds
        {
            get
            {
                return this._refreshSeconds;
            }
            set
            {
                this._refreshSeconds = value;
                tmrPopulateDevices.Change(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(this.refreshSeconds));
            }
        }

        /// <summary>
        /// Period in seconds of the power-event timer. The constructor sets 3 before creating the
        /// timer, and triggerPowerEvent reads it again each time it re-arms.
        /// </summary>
        public int timeoutTriggers { get; set; }

        #endregion

        /// <summary>
        /// Builds the service. It attaches to the shared DeviceManager and its level-change event,
        /// logs version and stick settings, sets the default periods (20 s refresh, 3 s triggers),
        /// starts the power-event timer with a zero due time, and hands client communications to a
        /// background thread. A failure is logged instead of thrown, so the object can come into
        /// being only partly set up.
        /// </summary>
        public ZWaveSVC(bool demoMode)
        {
            try
            {
                this.dm = HA.DeviceController.Common.HaControllerInterface.DeviceManager.getDeviceManager();
                // Level changes reported by the manager reach dm_onDeviceLevelChange, which writes
                // level logs for devices that have reporting enabled.
                this.dm.onDeviceLevelChange += dm_onDeviceLevelChange;

                this.demoMode = demoMode;
                // Startup logging only; an exception while reading the settings is swallowed so it
                // can't stop construction.
                try
                {
                    var version = Assembly.GetExecutingAssembly().GetName().Version;
                    var comPort = DBSettings.openZWaveComPort;
                    var runAsService = DBSettings.runAsService;
                    var stickType = DBSettings.usbStickType;
                    var usePridevex = DBSettings.usePridevexZWave;

                    Logger.writeLog(string.Format("Starting version {0}\r\n\tZenLib: {1}\r\n\tStickType:{2}\r\n\tComPort:{3}\r\n\tService:{4}", version, usePridevex, stickType, comPort, runAsService));
                }
                catch
                {
                }

                this._refreshSeconds = 20;
                // Set before the timer below is built, because the timer's period is read from
                // this property at that moment.
                this.timeoutTriggers = 3;


                //Setup timers needed for housekeeping.
                this.tmrTriggerEvents = new Timer(new TimerCallback(this.triggerPowerEvent), null, TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(this.timeoutTriggers));


                // ClientCommunicationManager is created and started on its own thread, so its
                // startup doesn't hold up the constructor. IsBackground lets the process exit
                // without waiting for that thread.
                Thread th = new Thread(new ThreadStart(() =>
                {
                    this.clientCommsManager = new ClientCommunicationManager(this);
                    this.clientCommsManager.startCommunications();
                }));
                th.IsBackground = true;
                th.Start();

            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in ZWaveSVC Constructor: " + ex.Message + " " + ex.StackTrace);
            }
        }

        private void startHttpServer()
        {
            Thread th = new Thread(new ThreadStart(() =>
            {
                try
                {
                    string root = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "web");
                }
                catch { }
            }));
            th.IsBackground = true;
            th.Start();



        }

       

        /// <summary>
        /// Handler for web requests that match no file. Only names containing ".axcs" are
        /// considered. The directory part is dropped and the name is compared in lower case, so
        /// "/api/JSON.axcs" becomes "json.axcs". That request is passed to the web UI proxy of
        /// clientCommsManager and true is returned. Any other name returns false, meaning not
        /// handled.
        /// </summary>
        private bool httpServer_onFileNotFound(string fileName, HttpListenerContext context)
        {
            if (fileName.Contains(".axcs"))
            {
                fileName = Path.GetFileName(fileName);
                switch (fileName.ToLower())
                {
                    case "json.axcs":
                        this.clientCommsManager.webUiProxy.sendMessage(context);
                        return true;
                }
            }
            return false;
        }

        private void stopHttpServer()
        {

        }

        /// <summary>
        /// Handles level changes from the device manager on a thread-pool task, so the thread
        /// raising the event isn't held up by the database write.
        /// </summary>
        void dm_onDeviceLevelChange(Guid deviceId, HA.DeviceController.Common.HaControllerInterface.ChangeStateType changeType, double oldLevel, double newLevel)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The stored password is used, so validAuth passes whether or not a password
                    // is required. An unknown id gives a null device, and the dereference below
                    // throws into the empty catch.
                    var device = this.getDevice(DBSettings.password, deviceId.ToString());
                    if (device.enableReporting == true)
                    {
                        // newLevel is cast to int, which drops any fraction: 49.7 is logged as 49.
                        LevelLogger.addLevelLog(device.deviceId, (int)newLevel);
                    }

                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// Copies a level reported for a node onto the first cached ZDevice with that node id.
        /// Unknown node ids are ignored.
        /// </summary>
        private void ZDevice_onDeviceLevelChanged(byte nodeId, byte newLevel, byte oldLevel)
        {
            var localDevice = this._devices.Where(d => d.nodeId == nodeId).FirstOrDefault();
            if (localDevice != null)
            {
                localDevice.level = newLevel;
            }
        }

        private void setupController()
        {
            this.controller = ControllerFactory.getController();
        }

        

        /// <summary>
        /// Callback that rebuilds the controller when the usbTest setting is raised. The error,
        /// connected and request flags are cleared before ControllerFactory is reset and the
        /// controller fetched again. A request is therefore acted on once even if the rebuild
        /// throws, and then the error is only logged.
        /// </summary>
        private void checkUsbTest(object ignored)
        {
            if (Monitor.TryEnter(syncUsbTest))
            {
                try
                {
                    if (DBSettings.usbTest)
                    {
                        DBSettings.usbStickError = false;
                        DBSettings.usbConnected = false;
                        DBSettings.usbTest = false;
                        ControllerFactory.resetController();
                        setupController();
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        Logger.writeLog("Error in checkUsbTest:", ex);
                    }
                    catch { }
                }
                finally
                {

                    Monitor.Exit(syncUsbTest);
                }
            }

        }

        #region HouseKeeping Methods & Events
        /// <summary>
        /// Reloads the ZDevice list and folds it into the _devices cache. The populate timer is
        /// parked during the work. When setDeviceLevel flagged a change during the run, the fetched
        /// list is dropped so it can't undo that change. DeviceListRefreshed is raised after each
        /// completed run.
        /// </summary>
        private void refreshDeviceList(object ignored)
        {
            //Do not allow more than 1 refresh at a time.

            if (Monitor.TryEnter(syncRefreshDevices))
            {
                try
                {

                    Console.WriteLine("Refreshing device list...");
                    long startTicks = DateTime.Now.Ticks;

                    // Parking the timer keeps a slow fetch from piling up further callbacks. Each
                    // one would only fail TryEnter, but there would be no point starting them.
                    tmrPopulateDevices.Change(Timeout.Infinite, Timeout.Infinite);
                    List<ZDevice> devicesForPopulation = null;
                    // The first load, with an empty or missing cache, calls getDevices with true.
                    // Later loads call it without the argument, or use the demo list in demo mode.
                    if ((this._devices == null) || (this._devices.Count == 0))
                    {
                        devicesForPopulation = ZDevice.getDevices(true);
                    }
                    else
                    {
                        if (!demoMode)
                        {
                            devicesForPopulation = ZDevice.getDevices();
                        }
                        else
                        {
                            devicesForPopulation = getDemoDeviceList();
                        }
                    }

                    // deviceChanged is read after the fetch, so a level change made while the
                    // fetch was running still cancels the merge.
                    if ((!this.deviceChanged))
                    {
                        lock (this._devices)
                        {
                            if (this._devices != null)
                            {
                                #region Merged device list
                                // When the counts match, the lists are merged device by device. A
                                // different count replaces the whole cache with the fetched list.
                                if (this._devices.Count == devicesForPopulation.Count) 
                                {
                                    //Merge changes into our existing set...
                                    foreach (ZDevice device in devicesForPopulation)
                                    {
                                        // Matching is by node id; the first cached entry with that
                                        // id is taken.
                                        var localDevice = this._devices.Where(cd => cd.nodeId == device.nodeId).FirstOrDefault();
                                        if (localDevice != null)
                                        {
                                            // autoToggleOff is copied even from entries that
                                            // report an error, so this setting stays current when
                                            // the rest of the cached entry is kept.
                                            localDevice.autoToggleOff = device.autoToggleOff;
                                        }

                                        // An entry flagged isDeviceError leaves the cached copy in
                                        // place. If no cached copy exists, the entry is not added
                                        // at all.
                                        if (!device.isDeviceError)
                                        {
                                            if (localDevice != null)
                                            {
                                                // The cached object is swapped for the fetched one
                                                // rather than updated field by field. Code still
                                                // holding the old ZDevice reference keeps seeing the
                                                // old values.
                                                this._devices.Remove(localDevice);
                                                this._devices.Add(device);

                                                //Raise the device event changed.
                                                if (localDevice.level != device.level)
                                                {
                                                    // Arguments are node, new level, old level. Example:
                                                    // node 3 cached at 0 and fetched at 99 raises (3,
                                                    // 99, 0).
                                                    ZDevice.fireOnDeviceLevelChangedEvent(localDevice.nodeId, device.level, localDevice.level);
                                                }
                                                else
                                                {
                                                    // When the level is unchanged, the fetched object
                                                    // inherits the old lastLevelChange, so the time of
                                                    // the last real change survives the swap.
                                                    device.stateTracker.lastLevelChange = localDevice.stateTracker.lastLevelChange;
                                                }
                                            }
                                            else
                                            {
                                                // A fetched node with no cached match is appended,
                                                // even though the counts were equal.
                                                this._devices.Add(device);
                                            }
                                        }
                                    }
                                } 
                                #endregion
                                else
                                {
                                    // Replacing the field means references obtained earlier
                                    // through getXmlDevices keep pointing at the old list.
                                    this._devices = devicesForPopulation;
                                }
                            }

                        }
                    }
                    // Cleared whether or not the merge ran, so one level change cancels at most
                    // one refresh.
                    deviceChanged = false;

                    // Elapsed time comes from the tick difference; 10,000 ticks are one
                    // millisecond, so 25,000,000 ticks prints 2.5 seconds.
                    TimeSpan elapsed = new TimeSpan(DateTime.Now.Ticks - startTicks);
                    Console.WriteLine("Finished refreshing device list in " + elapsed.TotalSeconds + " seconds.");
                    // Handlers run on this thread while syncRefreshDevices is still held.
                    raiseRefreshedList();
                    // Re-armed only at the end, so the next refresh starts refreshSeconds after
                    // this one finished, not after it started.
                    tmrPopulateDevices.Change(TimeSpan.FromSeconds(this.refreshSeconds), TimeSpan.FromSeconds(this.refreshSeconds));
                }
                catch (Exception ex)
                {
                    try
                    {
                        Logger.writeLog("Error in refreshDeviceList:", ex);
                    }
                    catch (Exception ex2)
                    {
                    }
                }
                finally
                {
                    Monitor.Exit(syncRefreshDevices);
                }
            }
        }

        /// <summary>
        /// Calls ZDevice.refreshZDevices while doneRefresh is false. TryEnter makes an overlapping
        /// call return without waiting, and errors are logged.
        /// </summary>
        private void checkZWaveRefresh(object ignored)
        {
            if (Monitor.TryEnter(syncTmrRefresh))
            {
                try
                {
                    if (!(doneRefresh))
                    {
                        ZDevice.refreshZDevices();
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        Logger.writeLog("Error in checkZWaveRefresh:", ex);
                    }
                    catch (Exception ex2)
                    {
                    }
                }
                finally
                {
                    Monitor.Exit(syncTmrRefresh);
                }
            }
        }

       

        /// <summary>
        /// Demo-mode device source. When the cache is empty it is filled with nine dimmers named
        /// "Room 1" to "Room 9" on nodes 1 to 9, plus two plug-in dimmers "Outlet 1" and "Outlet 2"
        /// on nodes 1 and 2. Each gets a random level from 0 to 98, because Random.Next excludes
        /// its upper bound, and the seed is the current millisecond. A filled cache is returned as
        /// it is.
        /// </summary>
        private List<ZDevice> getDemoDeviceList()
        {

            if ((_devices == null) || (_devices.Count <= 0))
            {
                Random rnd = new Random(DateTime.Now.Millisecond);
                for (int loopDimmer = 1; loopDimmer < 10; loopDimmer++)
                {
                    _devices.Add(new ZDevice
                    {
                        deviceType = DeviceType.Dimmer,
                        level = (byte)rnd.Next(0, 99),
                        name = string.Format("Room {0}", loopDimmer),
                        nodeId = (byte)loopDimmer
                    });
                }

                for (int loopDimmer = 1; loopDimmer < 3; loopDimmer++)
                {
                    _devices.Add(new ZDevice
                    {
                        deviceType = DeviceType.PlugInDimmer,
                        level = (byte)rnd.Next(0, 99),
                        name = string.Format("Outlet {0}", loopDimmer),
                        nodeId = (byte)loopDimmer
                    });
                }
            }

            // The cache list itself is returned, so refreshDeviceList merges this list into the
            // same object.
            return _devices;

        }
        #endregion

        #region Thermostat

        /// <summary>
        /// Changes one named set point. nodeId is tried as a byte first and then as a Guid, so "12"
        /// means node 12 while a Guid string names the device directly. Text that is neither
        /// changes nothing. Errors, including an unknown node, are logged with the node text.
        /// </summary>
        public void setThermoSetpoint(string password, string nodeId, string setPointName, decimal temperatureValue)
        {
            //Changes a thermostat set point (Cooling, Heating or Energy setting).

            if (validAuth(password))
            {
                try
                {
                    Logger.writeLog(string.Format("Thermostat setpoint {0} going to {1}", setPointName, temperatureValue));
                    HaDevice dev = null;
                    byte nodeIdByte;

                    if (byte.TryParse(nodeId, out nodeIdByte))
                    {
                        dev = this.getDevice(password, nodeIdByte);
                        dm.setZWaveThermostatSetPoint(dev.deviceId, setPointName, temperatureValue);
                    }
                    else
                    {
                        Guid deviceGuid;
                        if (Guid.TryParse(nodeId, out deviceGuid))
                        {
                            dev = this.getDevice(password, nodeId);
                            dm.setZWaveThermostatSetPoint(deviceGuid, setPointName, temperatureValue);
                        }
                        
                    }

                    // Only a Thermostat in memory is updated; other device types just receive the
                    // manager call. If no set point has this name, FirstOrDefault gives null, the
                    // assignment throws, and the catch logs it.
                    var thermostat = dev as Thermostat;
                    if ((dev != null) && (thermostat != null))
                    {
                        thermostat
                            .thermostatSetPoints
                            .Where(s => s.pointName == setPointName)
                            .FirstOrDefault().temperature = temperatureValue;
                    }
                }
                catch (Exception ex)
                {
                    Logger.writeLog(string.Format("Unable to set thermostat (Node:{0}) setpoint: {1} ", nodeId, ex.Message));
                }
            }
        }

        /// <summary>
        /// Sets the thermostat fan mode. Unlike setThermoSetpoint, nodeId is tried as a Guid first
        /// and then as a node byte. Afterwards the cached Thermostat, fetched with the stored
        /// password by the parsed Guid, gets the new mode.
        /// </summary>
        public void setThermoFanMode(string password, string nodeId, ThermoFanMode fanMode)
        {
            if (validAuth(password))
            {
                try
                {
                    Guid deviceGuid;
                    byte nodeIdByte;
                    if (Guid.TryParse(nodeId, out deviceGuid))
                    {
                        dm.setZWaveThermostatFanMode(deviceGuid, fanMode);
                    }
                    else if (byte.TryParse(nodeId, out nodeIdByte))
                    {
                        dm.setZWaveThermostatFanMode(nodeIdByte, fanMode);
                    }

                    var thermostat = this.getDevice(SELNERIO.ZWave.BusinessObjects.DBSettings.password, deviceGuid.ToString()) as Thermostat;
                    if (thermostat != null)
                    {
                        thermostat.thermostatFanMode = fanMode;
                    }
                }
                catch (Exception ex)
                {
                    Logger.writeLog(string.Format("Unable to setThermoFanMode (Node:{0}) setpoint: {1} ", nodeId, ex.Message));
                }
               
            }
        }

        /// <summary>
        /// Same sequence as setThermoFanMode, for the system mode: Guid first, then node byte, then
        /// the cached Thermostat's thermostatSystemMode is updated.
        /// </summary>
        public void setThermoSystemMode(string password, string nodeId, ThermoSystemMode systemMode)
        {
            if (validAuth(password))
            {
                try
                {
                    Guid deviceGuid;
                    byte nodeIdByte;
                    if (Guid.TryParse(nodeId, out deviceGuid))
                    {
                        dm.setZWaveThermostatSystemState(deviceGuid, systemMode);
                    }
                    else if (byte.TryParse(nodeId, out nodeIdByte))
                    {
                        dm.setZWaveThermostatSystemState(nodeIdByte, systemMode);
                    }

                    var thermostat = this.getDevice(SELNERIO.ZWave.BusinessObjects.DBSettings.password, deviceGuid.ToString()) as Thermostat;
                    if (thermostat != null)
                    {
                        thermostat.thermostatSystemMode = systemMode;
                    }
                }
                catch (Exception ex)
                {
                    Logger.writeLog(string.Format("Unable to setThermoFanMode (Node:{0}) setpoint: {1} ", nodeId, ex.Message));
                }

            }
        }

        #endregion

        #region In-Memory Device Methods
        /// <summary>
        /// Renames a device. The request is written to the console before the password check. The
        /// database is written first and the in-memory device second. If the device isn't in
        /// memory, the second step throws after the new name is already stored, and the error is
        /// logged.
        /// </summary>
        public void setDeviceName(string password, Guid nodeId, string deviceName)
        {
            Console.WriteLine("Received command to rename device {0} to {1}", nodeId, deviceName);
            if (validAuth(password))
            {
                try
                {
                    DbHaDevice.setDeviceName(nodeId, deviceName);

                    HaDevice dev = this.getDevice(password, nodeId.ToString());
                    dev.deviceName = deviceName;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error renaming device " + ex.Message);
                    Logger.writeLog("Error during setDeviceName: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Second entry point for the same rename, delegating to setDeviceName.
        /// </summary>
        public void renameDevice(string password, Guid deviceId, string deviceName)
        {
            this.setDeviceName(password, deviceId, deviceName);
        }

        /// <summary>
        /// Passes the same flag to DbHaDevice.setHidden and to the in-memory visible property. As
        /// in setDeviceName, memory is updated only after the database write succeeds.
        /// </summary>
        public void setDeviceHidden(string password, Guid deviceId, bool visible)
        {
            if (validAuth(password))
            {
                try
                {
                    DbHaDevice.setHidden(deviceId, visible);
                    HaDevice dev = this.getDevice(password, deviceId.ToString());
                    dev.visible = visible;

                }
                catch (Exception ex)
                {
                    Logger.writeLog("Error during setDeviceHidden", ex);
                }
            }
        }

        /// <summary>
        /// Returns the cache field itself. The caller sees later merges until refreshDeviceList
        /// assigns a new list, and after that keeps the old one.
        /// </summary>
        public List<ZDevice> getXmlDevices()
        {
            return this._devices;
        }

        /// <summary>
        /// First cached ZDevice with the node id, or null when none matches.
        /// </summary>
        private ZDevice getLocalDeviceFromList(byte nodeId)
        {
            return this._devices
                       .Where(d => d.nodeId == nodeId)
                       .FirstOrDefault();
        }

        /// <summary>
        /// Sets the level on the first cached entry with the node id and stops. A later entry with
        /// the same id, as in the demo list, is left alone.
        /// </summary>
        private void setCachedDeviceLevel(byte nodeId, byte newLevel)
        {
            foreach (ZDevice device in this._devices)
            {
                if (device.nodeId == nodeId)
                {
                    device.level = newLevel;
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Schedules a power change relative to now. The node id is used to find the device only
        /// when the Guid is empty. The trigger time and direction go onto the in-memory device,
        /// where triggerPowerEvent looks for them, and are saved with level 99 for on or 0 for off.
        /// Example: 1 h 30 min 0 s at 09:00 gives 10:30. There is no catch here, so an unknown
        /// device makes the assignment throw to the caller.
        /// </summary>
        public void setDeviceTimer(string password, bool powered, Guid deviceID, byte? nodeId, int hours, int minutes, int seconds)
        {
            //Saves a timer event to do when a device should be powered on/off (depending upon the value of powered) after so many hours/minutes/seconds from now.
            if (validAuth(password))
            {
                HaDevice devToTimer;
                if ((nodeId != null) && (deviceID == default(Guid)))
                {
                    devToTimer = dm.getDevice(nodeId.Value);
                    deviceID = devToTimer.deviceId;
                }
                else
                {
                    devToTimer = dm.getDevice(deviceID);
                }

                // Built from local time. The Add calls carry over into larger units, so 0 h 0 min
                // 3600 s gives the same time as 1 h.
                DateTime newTrigger = DateTime.Now;
                newTrigger = newTrigger.AddHours(hours);
                newTrigger = newTrigger.AddMinutes(minutes);
                newTrigger = newTrigger.AddSeconds(seconds);


                devToTimer.nextEventTime = newTrigger;
                devToTimer.nextEventPowerOn = powered;

                DbHaDevice.setPowerEvent(deviceID, newTrigger, powered, powered ? (byte)99 : (byte)0);
            }
        }

        /// <summary>
        /// Raises DeviceListRefreshed synchronously on the calling thread, with empty event args,
        /// when anyone has subscribed.
        /// </summary>
        private void raiseRefreshedList()
        {
            if (this.DeviceListRefreshed != null)
            {
                this.DeviceListRefreshed.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shuts the service down. Both timers are parked with Infinite so no new callbacks start,
        /// then the device manager is stopped. Timer.Change doesn't wait for callbacks that are
        /// already running.
        /// </summary>
        internal void stop()
        {

            if (this.tmrPopulateDevices != null)
            {
                this.tmrPopulateDevices.Change(Timeout.Infinite, Timeout.Infinite);
            }
            if (this.tmrTriggerEvents != null)
            {
                this.tmrTriggerEvents.Change(Timeout.Infinite, Timeout.Infinite);
            }

            this.dm.stop();
            this.stopHttpServer();
        }

        /// <summary>
        /// Returns the stored floor plan, creating one named "Default Plan" when none exists. The
        /// lock makes check-then-create a single step for callers that come through here.
        /// </summary>
        private SELNERIO.ZWave.BusinessObjects.FloorPlanDTO getLocalPlan()
        {
            lock (floorPlanSync)
            {
                var plan = SELNERIO.ZWave.Data.FloorPlan.getPlan();
                if (plan == null)
                {
                    SELNERIO.ZWave.Data.FloorPlan.createPlan("Default Plan");
                    plan = SELNERIO.ZWave.Data.FloorPlan.getPlan();
                }
                return plan;
            }
        }

        /// <summary>
        /// Lists the devices placed on the single local plan. A failed password check gives an
        /// empty list rather than null.
        /// </summary>
        public List<FloorPlanDeviceDTO> getFloorPlan(string password)
        {
            if (validAuth(password))
            {
                var plan = this.getLocalPlan();
                return SELNERIO.ZWave.Data.FloorPlanDevice.getDevices(plan.planId, false);
            }
            return new List<FloorPlanDeviceDTO>();
        }

        /// <summary>
        /// Returns the local plan's metadata. A failed check or any error gives null, and errors
        /// are logged.
        /// </summary>
        public FloorPlanMetaData getFloorPlanMetaData(string password)
        {
            try
            {
                if (validAuth(password))
                {
                    var plan = this.getLocalPlan();
                    return SELNERIO.ZWave.Data.FloorPlan.getMetaData(plan.planId);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in getScenes", ex);
            }
            return null;
        }

        /// <summary>
        /// Serves floor-plan images by id. The fixed id "background.png" returns the plan's base64
        /// background. Any other id must be a stored image Guid: Guid.Parse throws FormatException
        /// on other text, and nothing here catches it. A failed password check returns an empty
        /// FloorPlanFileData.
        /// </summary>
        public FloorPlanFileData getFloorPlanFile(string password, string imageId)
        {
            if (validAuth(password))
            {
                if (imageId == "background.png")
                {
                    var plan = this.getLocalPlan();
                    return new FloorPlanFileData
                        {
                            fileData = plan.imageBackgroundB64,
                            imageId = imageId,
                        };
                }
                else
                {
                    var planImage = SELNERIO.ZWave.Data.DeviceImage.getDeviceImage(Guid.Parse(imageId));
                    return new FloorPlanFileData
                    {
                        fileData = planImage.imageDataB64,
                        imageId = imageId,
                        imageType = planImage.imageName
                    };
                }
            }
            return new FloorPlanFileData();
        }

        

        /// <summary>
        /// Decodes the base64 upload and stores it as the background of the plan from getLocalPlan.
        /// Invalid base64 makes Convert.FromBase64String throw FormatException, which is logged.
        /// </summary>
        public void setFloorPlanBg(string password, Guid planId, string fileBytesB64)
        {
            try
            {
                if (validAuth(password))
                {
                    var plan = this.getLocalPlan();
                    var fileBytes = Convert.FromBase64String(fileBytesB64);
                    SELNERIO.ZWave.Data.FloorPlan.setPlanBg(plan.planId, fileBytes);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in setFloorPlanBg (service)", ex);
            }
        }

        /// <summary>
        /// Places a device on a plan at x, y with its off and on image ids. An empty plan id means
        /// the local plan. Errors are swallowed.
        /// </summary>
        public void addFloorPlanDevice(string password, Guid planId, Guid deviceId, int x, int y, Guid imgOff, Guid imgOn)
        {
            try
            {
                if (validAuth(password))
                {
                    if (planId == default(Guid))
                    {
                        planId = this.getLocalPlan().planId;
                    }

                    SELNERIO.ZWave.Data.FloorPlan.addDevice(planId, deviceId, x, y, imgOff, imgOn);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Updates the stored position of the entry identified by planDeviceId. Errors are
        /// swallowed.
        /// </summary>
        public void setFloorPlanDeviceXy(string password, Guid planDeviceId, double x, double y)
        {
            try
            {
                if (validAuth(password))
                {
                    SELNERIO.ZWave.Data.FloorPlan.setDeviceXY(planDeviceId, x, y);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Updates the stored scale of the entry identified by planDeviceId. Errors are swallowed.
        /// </summary>
        public void setFloorPlanDeviceScale(string password, Guid planDeviceId, double scale)
        {
            try
            {
                if (validAuth(password))
                {
                    SELNERIO.ZWave.Data.FloorPlan.setDeviceScale(planDeviceId, scale);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Removes the entry identified by planDeviceId. Errors are swallowed.
        /// </summary>
        public void removeFloorPlanDevice(string password, Guid planDeviceId)
        {
            try
            {
                if (validAuth(password))
                {
                    SELNERIO.ZWave.Data.FloorPlan.removeDevice(planDeviceId);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Decodes a base64 image, stores it for the given device state and returns the id that
        /// DeviceImage.setDeviceImage gives. A failed check or any error, including bad base64,
        /// returns null.
        /// </summary>
        public Guid? saveFloorPlanGraphic(string password, DeviceImageTypes deviceState, string b64GraphicContent)
        {
            try
            {
                if (validAuth(password))
                {
                    var bytes = Convert.FromBase64String(b64GraphicContent);
                    return SELNERIO.ZWave.Data.DeviceImage.setDeviceImage(deviceState, bytes);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in saveFloorPlanGraphic", ex);
            }
            return null;
        }

        /// <summary>
        /// Lists rooms from the database and overlays live occupancy values from the device
        /// manager's room manager for each room it knows. Rooms it doesn't know keep their stored
        /// values. Any error returns an empty list.
        /// </summary>
        public List<RoomDTO> getRooms(string password)
        {
            try
            {
                if (validAuth(password))
                {
                    var rooms = SELNERIO.ZWave.Data.Room.getRooms();
                    foreach (var room in rooms)
                    {
                        var managedRoom = this.dm.roomManager.getRoom(room.roomId);
                        if (managedRoom != null)
                        {
                            room.occupancyTimer = managedRoom.getTimeUnOccupied();
                            room.isOccupied = managedRoom.isOccupied;
                            room.occupanyTimeout = managedRoom.occupancyTimeout;
                            // Start times that are null or DateTime.MinValue are sent as null, so
                            // clients see no start time rather than year 1.
                            room.occupancyStartTime = (managedRoom.occupancyStartTime == null
                                                        || managedRoom.occupancyStartTime == DateTime.MinValue)
                                                            ? null :
                                                        managedRoom.occupancyStartTime;

                            room.occupanyTimerStartTime = (managedRoom.occupanyTimerStartTime == null
                                                        || managedRoom.occupanyTimerStartTime == DateTime.MinValue)
                                                            ? null :
                                                        managedRoom.occupanyTimerStartTime;
                        }
                    }
                    return rooms;
                }
                return new List<RoomDTO>();
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in getRooms:" + ex.Message, ex);
                return new List<RoomDTO>();
            }
        }

        /// <summary>
        /// Puts a device in a room, or takes it out of its room when roomId is null, then copies
        /// roomId onto the in-memory device. Errors are swallowed.
        /// </summary>
        public void setDeviceRoom(string password, Guid deviceId, Guid? roomId)
        {
            try
            {
                if (validAuth(password))
                {
                    if (roomId != null)
                    {
                        Logger.writeLog(string.Format("Saving {0} to room {1}", deviceId, roomId));
                        SELNERIO.ZWave.Data.Room.setDeviceRoom(roomId.Value, deviceId);
                    }
                    else
                    {
                        Logger.writeLog(string.Format("Removing device {0} from room", deviceId));
                        SELNERIO.ZWave.Data.Room.removeDevice(deviceId);
                    }

                    HaDevice dev = this.getDevice(password, deviceId.ToString());
                    dev.roomId = roomId;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Passes the optional id and the name to Room.saveRoom and returns the id it gives. A
        /// failed check or any error returns null.
        /// </summary>
        public Guid? saveRoom(string password, Guid? roomId, string roomName)
        {
            try
            {
                if (validAuth(password))
                {
                    return SELNERIO.ZWave.Data.Room.saveRoom(roomId, roomName);
                }
            }
            catch (Exception ex)
            {
            }
            return null;

        }

        /// <summary>
        /// Saves the room's occupancy and auto-dim options, then calls reloadRoomManagerAsync on
        /// the shared device manager. Errors are swallowed.
        /// </summary>
        public void saveRoomManagementOptions(string password, Guid roomId,
                                                bool enableRmOccupancy, 
                                                bool enableRmAutoDim, 
                                                int rmOccupancyTimeoutMins, 
                                                DateTime? rmAutoDimStartTime, 
                                                bool enableRoBackOn)
        {
            try
            {
                if (validAuth(password))
                {
                    Data.Room.saveRoom(roomId, enableRmOccupancy, enableRmAutoDim, rmOccupancyTimeoutMins, rmAutoDimStartTime, enableRoBackOn);
                    HA.DeviceController.Common.HaControllerInterface.DeviceManager.getDeviceManager().reloadRoomManagerAsync();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Deletes the room record. Errors are swallowed.
        /// </summary>
        public void deleteRoom(string password, Guid roomId)
        {
            try
            {
                if (validAuth(password))
                {
                    SELNERIO.ZWave.Data.Room.deleteRoom(roomId);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Time of the last license read; MinValue until the first read, so the first access always
        /// reads.
        /// </summary>
        private DateTime lastLicenseRead = DateTime.MinValue;
        private License lic;
        /// <summary>
        /// License from License.readKey, cached for two minutes. Example: read at 10:00:00, a call
        /// at 10:01:59 gets the cached value and one at 10:02:00 or later reads again. A null
        /// result is read again on every call.
        /// </summary>
        public License license
        {
            get
            {
                
                if (lic == null || new TimeSpan(DateTime.Now.Ticks - lastLicenseRead.Ticks).TotalMinutes >= 2)
                {
                    lic = License.readKey();
                    lastLicenseRead = DateTime.Now;
                }
                return lic;
            }
        }

        /// <summary>
        /// Returns the stored scenes, trimmed to license.maxScenes. Errors are logged and give
        /// null.
        /// </summary>
        public List<SceneDTO> getScenes(string password)
        {
            try
            {
                var scenes = ZWave.Data.Scene.getScenes();
                // int.MaxValue means no limit. With maxScenes 5 and 8 stored scenes, only the
                // first 5 in stored order are returned.
                if (license.maxScenes < int.MaxValue)
                {
                    scenes = scenes.Take(license.maxScenes).ToList();
                }
                return scenes;
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in getScenes", ex);
            }
            return null;
        }

        /// <summary>
        /// POST form of activateScene, passing the activate flag through.
        /// </summary>
        public void activateScenePost(string password, string sceneName, bool activate)
        {
            this.activateScene(password, sceneName, activate);
        }

        /// <summary>
        /// Answers a CORS preflight request: it allows any origin, the POST method and the listed
        /// request headers, and advertises OPTIONS and POST. Outside a web request
        /// WebOperationContext.Current is null, and the resulting exception is swallowed.
        /// </summary>
        public void options()
        {
            try
            {

                System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.Headers.Add("X-MyHeader", "value");
                System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.Headers.Add("Public", "OPTIONS, POST");
                System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");
                System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Methods", "POST");
                System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Headers", "Origin, X-Requested-With, Content-Type, Accept");
            }
            catch (Exception)
            {
            }

           
        }

        /// <summary>
        /// GET form of activateScene, always with activate true.
        /// </summary>
        public void activateSceneGet(string password, string sceneName)
        {
            this.activateScene(password, sceneName, true);
        }

        /// <summary>
        /// Activates every scene stored under the given name, one after another, through
        /// activateSceneByGuid. A name with no match does nothing.
        /// </summary>
        public void activateScene(string password, string sceneName, bool activate)
        {
            try
            {
                if (validAuth(password))
                {
                    var scenes = SELNERIO.ZWave.Data.Scene.getScenes(sceneName);
                    foreach (var scene in scenes)
                    {
                        this.activateSceneByGuid(password, scene.sceneId, activate);
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in activateScene:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Hands the scene id to the device manager; failures are logged.
        /// </summary>
        public void activateSceneByGuid(string password, Guid sceneId, bool activate)
        {
            if (validAuth(password))
            {
                try
                {
                    dm.activateScene(sceneId);
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Error in activateSceneByGuid:" + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Saves a scene and returns its id. A failed password check or a save error returns a
        /// newly generated Guid, which matches no stored scene.
        /// </summary>
        public Guid saveScene(string password, Guid? sceneId, string sceneName)
        {
            if (validAuth(password))
            {
                try
                {
                    return ZWave.Data.Scene.saveScene(sceneId, sceneName);
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Error in saveScene", ex);
                    return Guid.NewGuid();
                }
            }
            else
            {
                return Guid.NewGuid();
            }
        }

        /// <summary>
        /// A negative level removes the device from the scene; otherwise the level is stored. The
        /// cast to byte keeps only the low 8 bits in an unchecked context, so 300 becomes 44;
        /// levels are expected within 0 to 255.
        /// </summary>
        public void saveSceneDevice(string password, Guid sceneId, Guid deviceId, int level, string uri, string metaData)
        {
            if (validAuth(password))
            {
                try
                {
                    if (level >= 0)
                    {
                        Console.WriteLine("Saving scene device to level " + level);
                        ZWave.Data.Scene.setDeviceLevel(sceneId, deviceId, (byte)level, uri, metaData);
                    }
                    else
                    {
                        Console.WriteLine("Removing scene device " + level);
                        ZWave.Data.Scene.removeDevice(sceneId, deviceId);
                    }
                }
                catch (Exception ex)
                {
                    Logger.writeLog("", ex);
                }
            }
        }

       

        /// <summary>
        /// Saves a trigger and then raises RulesChanged with null event args. If the save throws,
        /// the exception is swallowed and no event is raised.
        /// </summary>
        public void saveSceneTrigger(string password, Guid sceneId, SceneTrigger sceneTrigger)
        {
            if (validAuth(password))
            {
                try
                {
                    ZWave.Data.Scene.saveSceneTrigger(sceneId, sceneTrigger);
                    if (this.RulesChanged != null)
                    {
                        this.RulesChanged(this, null);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Removes a trigger and raises RulesChanged. Errors are swallowed, and then no event is
        /// raised.
        /// </summary>
        public void removeSceneTrigger(string password, Guid sceneId, Guid  triggerId)
        {
            if (validAuth(password))
            {
                try
                {
                    ZWave.Data.Scene.removeSceneTrigger(sceneId, triggerId);
                    if (this.RulesChanged != null)
                    {
                        this.RulesChanged(this, null);
                    }
                }
                catch
                {
                }
            }
        }
        
        /// <summary>
        /// Returns a scene's triggers. Time triggers whose repeatStartDate is DateTime.MinValue get
        /// 1 January 2000 instead before the list is sent. A failure in that loop is logged and the
        /// triggers are still returned. A failed lookup or password check gives null.
        /// </summary>
        public List<SceneTrigger> getSceneTriggers(string password, Guid sceneId)
        {
            if (validAuth(password))
            {
                try
                {
                    var triggers = ZWave.Data.Scene.getSceneTriggers(sceneId);
                    try
                    {
                        foreach (var trigger in triggers)
                        {
                            var timeTrigger = trigger as SceneTimeTrigger;
                            if (timeTrigger != null && timeTrigger.repeatStartDate == DateTime.MinValue) 
                            {
                                Logger.writeLog("ST:Fixing MinDate.");
                                timeTrigger.repeatStartDate = new DateTime(2000, 1, 1);
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        Logger.writeLog("ST:Error during test serializer",ex);
                    }

                    return triggers;
                }
                catch (Exception ex)
                {
                    Logger.writeLog("ST:error getSceneTriggers", ex);
                }
            }
            return null;
        }
        
        /// <summary>
        /// Saves one scene command with its order and value dictionary. A null commandId is passed
        /// straight to Scene.saveCommand. Errors are swallowed.
        /// </summary>
        public void saveSceneCommand(string password, Guid sceneId, Guid? commandId, SceneCommandType commandType, int commandOrder, Dictionary<string, object> commandValues)
        {
            if (validAuth(password))
            {
                try
                {
                    ZWave.Data.Scene.saveCommand(sceneId, commandId, commandType, commandOrder, commandValues);
                }
                catch (Exception ex)
                {
                }
            }

        }

        /// <summary>
        /// Stores start and end values for a scene device. Both are bytes already, so no cast is
        /// needed. The console line shows only the start value.
        /// </summary>
        public void saveSceneDeviceStartEndValue(string password, Guid sceneId, Guid? sceneDeviceId, Guid deviceId, byte startValue, byte endValue)
        {
            if (validAuth(password))
            {
                try
                {
                    Console.WriteLine("Saving scene device to level " + startValue);
                    ZWave.Data.Scene.setDeviceLevel(sceneId, sceneDeviceId, deviceId, startValue, endValue);

                }
                catch (Exception ex) { Logger.writeLog("", ex); }
            }
        }

        /// <summary>
        /// Removes a scene device by its own id rather than by scene and device; errors are logged.
        /// </summary>
        public void removeSceneDevice(string password, Guid sceneDeviceId)
        {
            if (validAuth(password))
            {
                try
                {
                    ZWave.Data.Scene.removeDevice(sceneDeviceId);
                }
                catch (Exception ex)
                {
                    Logger.writeLog("", ex);
                }
            }
        }

        /// <summary>
        /// Devices of a scene; null on a failed check or any error.
        /// </summary>
        public List<SceneDeviceDTO> getSceneDevices(string password, Guid sceneId)
        {
            if (!(validAuth(password)))
            {
                return null;
            }

            try
            {
                return ZWave.Data.SceneNodes.getSceneDevices(sceneId);
            }
            catch (Exception ex)
            {
                Logger.writeLog("", ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes a scene and then raises RulesChanged; errors are logged.
        /// </summary>
        public void deleteScene(string password, Guid sceneId)
        {
            try
            {
                if (validAuth(password))
                {
                    ZWave.Data.Scene.deleteScene(sceneId);
                    if (this.RulesChanged != null)
                    {
                        this.RulesChanged(this, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("deleteScene failed with an error", ex);
            }
        }

        /// <summary>
        /// Stores a uri and metadata string for a scene device; errors are logged.
        /// </summary>
        public void saveSceneMetaData(string password, Guid sceneDeviceId, string uri, string metaData)
        {
            if (validAuth(password))
            {
                try
                {
                    ZWave.Data.Scene.saveDeviceMetaData(sceneDeviceId, uri, metaData);
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Error saving scene meta data", ex);
                }
            }
        }

        /// <summary>
        /// Stores the position of a scene device within its scene; errors are logged.
        /// </summary>
        public void saveSceneDeviceOrder(string password, Guid sceneDeviceId, int order)
        {
            try
            {
                if (validAuth(password))
                {
                    ZWave.Data.Scene.saveSceneDeviceOrder(sceneDeviceId, order);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error saving advanced scene options", ex);
            }
        }

        /// <summary>
        /// Stores per-action options keyed by sceneActionId: whether to set a start level, the
        /// start level, two delays and the abortIfDifferent flag. Errors are logged.
        /// </summary>
        public void saveSceneAdvancedOptions(string password, Guid sceneActionId,
                                                    bool setStartLevel, 
                                                    int startLevel, 
                                                    int startDelay, 
                                                    int levelChangeDelay,
                                                    bool abortIfDifferent)
        {
            try
            {
                if (validAuth(password))
                {
                    ZWave.Data.SceneNodes.saveNodeAction(sceneActionId, setStartLevel, startLevel, startDelay, levelChangeDelay, abortIfDifferent);
                }
            }
            catch(Exception ex)
            {
                Logger.writeLog("Error saving advanced scene options", ex);
            }
        }

        /// <summary>
        /// Stores a script name for a scene together with the isPostScript flag; errors are logged.
        /// </summary>
        public void saveSceneScript(string password, Guid sceneId, string scriptName, bool isPostScript)
        {
            try
            {
                if (validAuth(password))
                {
                    ZWave.Data.Scene.setSceneScript(sceneId, scriptName, isPostScript);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error saveSceneScript", ex);
            }
        }

        /// <summary>
        /// Saves a condition and raises RulesChanged; errors are logged and then no event is
        /// raised.
        /// </summary>
        public void saveSceneCondition(string password, Guid sceneId, SceneCondition condition)
        {
            try
            {
                if (validAuth(password))
                {
                    ZWave.Data.Scene.saveSceneCondition(sceneId, condition);
                    if (this.RulesChanged != null)
                    {
                        this.RulesChanged(this, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error saveSceneCondition", ex);
            }
        }

        /// <summary>
        /// Removes a condition and raises RulesChanged; errors are logged.
        /// </summary>
        public void removeSceneCondition(string password, Guid sceneId, Guid conditionId)
        {
            try
            {
                if (validAuth(password))
                {
                    ZWave.Data.Scene.removeCondition(sceneId, conditionId);
                    if (this.RulesChanged != null)
                    {
                        this.RulesChanged(this, null);
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.writeLog("Error removeSceneCondition", ex);
            }
        }

        /// <summary>
        /// Conditions of a scene. A failed check or any error gives an empty list, not null.
        /// </summary>
        public List<SceneCondition> getSceneConditions(string password, Guid sceneId)
        {
            try
            {
                if (validAuth(password))
                {
                    return ZWave.Data.Scene.getSceneConditions(sceneId);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error getSceneConditions", ex);
            }
            return new List<SceneCondition>();
        }

        /// <summary>
        /// Forwards a special command and its untyped value to dm.execute; failures are logged.
        /// </summary>
        public void doSpecialCommand(string password, Guid deviceId, SpecialCommand command, object value)
        {
            if (validAuth(password))
            {
                try
                {
                    dm.execute(deviceId, command, value);
                }
                catch(Exception ex)
                {
                    Logger.writeLog("Error in doSpecialCommand", ex);
                }
            }
        }

        /// <summary>
        /// Rules tied to a scene; null on a failed check or any error.
        /// </summary>
        public List<RulesDTO> getSceneRules(string password, Guid sceneId) 
        {
            try
            {
                if (validAuth(password))
                {
                    return ZWave.Data.Rules.getSceneRules(sceneId);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the rules, capped by license.maxRules in the same way getScenes is capped by
        /// maxScenes. Null on a failed check or any error.
        /// </summary>
        public List<RulesDTO> getRules(string password)
        {
            try
            {
                if (validAuth(password))
                {
                    var rules = Data.Rules.getRules(true);
                    if (license.maxRules < int.MaxValue)
                    {
                        rules = rules.Take(license.maxRules).ToList();
                    }
                    return rules;
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error", ex);
            }
            return null;
        }

        /// <summary>
        /// Saves a rule, raises RulesChanged and then returns the id from Rules.saveRule. A failed
        /// check or any error returns null and raises nothing.
        /// </summary>
        public Guid? saveRule(string password, Guid? ruleId, string ruleName, string description, bool enabled, bool enableLogging, string scriptName, int triggerTypeId)
        {
            try
            {
                if (validAuth(password))
                {
                    var id = Data.Rules.saveRule(ruleId, ruleName, description, enabled, enableLogging, scriptName, triggerTypeId);
                    if (this.RulesChanged != null)
                    {
                        this.RulesChanged(this, null);
                    }
                    return id;
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error", ex);
            }
            return null;
        }

        /// <summary>
        /// Saves one rule data value, raises RulesChanged and returns its id; null on a failed
        /// check or any error.
        /// </summary>
        public Guid? saveRuleData(string password, Guid? ruleDataId, int triggerTypeDataTemplateId, Guid triggerId, Guid ruleId, string ruleValue)
        {
            try
            {
                if (validAuth(password))
                {
                   var id = ZWave.Data.RuleUserData.saveRuleData(ruleDataId, triggerTypeDataTemplateId, triggerId, ruleId, ruleValue);
                   if (this.RulesChanged != null)
                   {
                       this.RulesChanged(this, null);
                   }
                   return id;
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error", ex);
            }
            return null;
        }

        /// <summary>
        /// Data values for a rule and trigger event type. The start is logged before the password
        /// check, and the count after the lookup. If the lookup gave null, reading Count throws,
        /// which is logged, and null is returned.
        /// </summary>
        public List<RuleUserDataDTO> getRulesData(string password, Guid ruleId, int triggerEventTypeId)
        {
            try
            {
                Logger.writeLog(string.Format("RD: Starting getRulesData for ruleId {0} and triggerEventTypeId {1}", ruleId, triggerEventTypeId));
                if (validAuth(password))
                {
                    var rulesData = Data.RuleUserData.getRulesData(ruleId, triggerEventTypeId);
                    Logger.writeLog(string.Format("RD: Found {0} data", rulesData.Count));
                    return rulesData;
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in getRulesData.", ex);
            }
            return null;
        }

        /// <summary>
        /// Runs the same query and logging as getRulesData.
        /// </summary>
        public List<RuleUserDataDTO> getRulesDataTest(Guid ruleId, int triggerEventTypeId)
        {
            try
            {
                Logger.writeLog(string.Format("RD: Starting getRulesData for ruleId {0} and triggerEventTypeId {1}", ruleId, triggerEventTypeId));
                
                    var rulesData = Data.RuleUserData.getRulesData(ruleId, triggerEventTypeId);
                    Logger.writeLog(string.Format("RD: Found {0} data", rulesData.Count));
                    return rulesData;
                
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in getRulesData.", ex);
            }
            return null;
        }

        /// <summary>
        /// Trigger types and their events; null on a failed check or any error.
        /// </summary>
        public List<RuleTriggerTypeEventsDTO> getTriggers(string password)
        {
            try
            {
                if (validAuth(password))
                {
                    return Data.RuleTriggerTypeEvent.getTriggers();
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error", ex);
            }
            return null;
        }

        /// <summary>
        /// Event log entries of a rule; null on a failed check or any error.
        /// </summary>
        public List<RuleEventLogDto> getLogs(string password, Guid ruleId)
        {
            try
            {
                if (validAuth(password))
                {
                    return Data.RuleEventLog.getLogs(ruleId);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error", ex);
            }
            return null;
        }

        /// <summary>
        /// Deletes a rule and raises RulesChanged; errors are logged.
        /// </summary>
        public void deleteRule(string password, Guid ruleId)
        {
            try
            {
                if (validAuth(password))
                {
                    ZWave.Data.Rules.deleteRule(ruleId);
                    if (this.RulesChanged != null)
                    {
                        this.RulesChanged(this, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error during deleteRule: ", ex);
            }
        }

        /// <summary>
        /// Conditions of a rule. Note that the argument order here is ruleId first, then password.
        /// Null on a failed check or any error.
        /// </summary>
        public List<RuleConditionDto> getRuleConditions(Guid ruleId, string password)
        {
            try
            {
                if (validAuth(password))
                {
                    return ZWave.Data.Rules.getRuleConditions(ruleId);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error during deleteRule: ", ex);
            }

            return null;
        }

        /// <summary>
        /// Saves a rule condition with up to six data strings. success is set true only after the
        /// save returns. On an error, success is false and message carries the exception text. On a
        /// failed password check the new result is returned without being set.
        /// </summary>
        public CommandResult saveRuleCondition(Guid conditionId, Guid ruleId, RuleConditionTypes conditionType, string password, string data1, string data2, string data3, string data4, string data5, string data6)
        {
            CommandResult result = new CommandResult();
            try
            {
                if (validAuth(password))
                {
                    ZWave.Data.Rules.saveCondition(conditionId, ruleId, conditionType, data1, data2, data3, data4, data5, data6);
                    result.success = true;
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error during saveRuleCondition: ", ex);
                result.success = false;
                result.message = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Deletes a rule condition, reporting success or the exception text in the same way as
        /// saveRuleCondition.
        /// </summary>
        public CommandResult deleteRuleCondition(Guid conditionId, string password)
        {
            CommandResult result = new CommandResult();
            try
            {
                if (validAuth(password))
                {
                    ZWave.Data.Rules.deleteCondition(conditionId);
                    result.success = true;
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error during saveRuleCondition: ", ex);
                result.success = false;
                result.message = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Version of the executing assembly, the same value the constructor logs at startup.
        /// </summary>
        public System.Version getServerVersion()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
        }

        /// <summary>
        /// Stores a level preset for a device given as Guid text or as a node byte, then mirrors it
        /// on the in-memory device. The level is cast to byte. Errors are swallowed.
        /// </summary>
        public void setLevelPreset(string password, string deviceIdRaw, string phoneId, int presetLocation, int presetLevel)
        {
            try
            {
                if (validAuth(password))
                {
                    Guid deviceGuid;
                    byte nodeIdByte;
                    if (Guid.TryParse(deviceIdRaw, out deviceGuid))
                    {
                        DbLevelPreset.setLevelPreset(deviceGuid, phoneId, presetLocation, (byte)presetLevel);
                    }
                    else if (byte.TryParse(deviceIdRaw, out nodeIdByte))
                    {
                        // For a node byte, the Guid comes from the node lookup so the preset is
                        // stored against the device's Guid.
                        deviceGuid = this.getDevice(password, nodeIdByte).deviceId;
                        DbLevelPreset.setLevelPreset(deviceGuid, phoneId, presetLocation, (byte)presetLevel);
                    }

                    var device = this.getDevice(password, deviceGuid.ToString());
                    if (device != null)
                    {
                        // The first cached preset at this location is overwritten, phoneId
                        // included. If there is none, a new one is appended, so memory matches the
                        // stored preset.
                        var preset = device.levelPresets.Where(p => p.presetLocation == presetLocation).FirstOrDefault();
                        if (preset == null)
                        {
                            preset = new LevelPreset();
                            device.levelPresets.Add(preset);
                        }

                        preset.level = (byte)presetLevel;
                        preset.phoneId = phoneId;
                        preset.presetLocation = presetLocation;
                    }
                }
                
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves the auto toggle-off flag and its seconds, then copies both onto the in-memory
        /// device. Errors are swallowed.
        /// </summary>
        public void setAutoToggle(string password, Guid deviceId, bool autoToggle, int seconds)
        {
            try
            {
                if (validAuth(password))
                {
                    DbHaDevice.setToggleOff(deviceId,autoToggle);
                    DbHaDevice.setToggleOffSeconds(deviceId, seconds);
                    HaDevice dev = this.getDevice(password, deviceId.ToString());
                    dev.autoToggleOff = autoToggle;
                    dev.autoToggleSeconds = seconds;
                    
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Stores polling as a disabled flag, so the value is inverted: enablePolling true writes
        /// disabled false. The in-memory pollDevice gets the value as given.
        /// </summary>
        public void setDevicePollingEnabled(string password, Guid deviceId, bool enablePolling)
        {
            try
            {
                if (validAuth(password))
                {
                    DbHaDevice.setDisabledPolling(deviceId, !enablePolling);
                    HaDevice dev = this.getDevice(password, deviceId.ToString());
                    dev.pollDevice = enablePolling;
                }
            }
            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// Saves the smart-route polling flag and mirrors it on the in-memory device; errors are
        /// swallowed.
        /// </summary>
        public void setDeviceSmartRoutePollingEnabled(string password, Guid deviceId, bool enableSmartRoutePolling)
        {
            try
            {
                if (validAuth(password))
                {
                    DbHaDevice.setSmartRoutePolling(deviceId, enableSmartRoutePolling);
                    HaDevice dev = this.getDevice(password, deviceId.ToString());
                    dev.smartRoutePolling = enableSmartRoutePolling;
                }
            }
            catch (Exception ex)
            {

            }
        }

        #region Test
        /// <summary>
        /// Fixed reply that confirms the service answers.
        /// </summary>
        public string test()
        {
            return "This is a test message, your server is running!";
        }

        /// <summary>
        /// Returns a fixed one-item list: a thermostat on node 123 with sample values, built fresh
        /// on each call.
        /// </summary>
        public List<ZDevice> testDevices()
        {
            Console.WriteLine("Sending FULL test device list as output.");
            return new List<ZDevice>() { new ZDevice() 
                        { 
                            nodeId = (byte)123, 
                            name = "Test Device", 
                            currentThermTemp = 1, 
                            deviceType = DeviceType.Thermostat, 
                            isDeviceError = false,
                            newPowerState = true,
                            newLevel = (byte)1,
                            errorText = "Nothing",
                            lastLevelUpdate = DateTime.Now
                        } 
            };
        }
        #endregion

        /// <summary>
        /// Decides whether a call may proceed. With no password required, any value passes, null
        /// included. With a password required, the value must equal the stored one exactly; string
        /// equality is ordinal and case-sensitive, so "ABC" doesn't match "abc". An exception while
        /// reading settings gives false.
        /// </summary>
        public bool validAuth(string password)
        {
            bool isValid = false;
            try
            {
                isValid = (DBSettings.requiresPassword == false) ||
                        ((DBSettings.requiresPassword == true) && (DBSettings.password == password));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error during validAuth: " + ex.Message);
            }
            return isValid;
        }

        /// <summary>
        /// Forwards the provider type to dm.testController and returns its result.
        /// </summary>
        public ControllerTestResult testController(DeviceProviderTypes providerType)
        {
            return this.dm.testController(providerType);
        }

        /// <summary>
        /// Stores the overridden device type, then sets it on the in-memory device; errors are
        /// swallowed.
        /// </summary>
        public void setDeviceType(string password, Guid deviceId, DeviceType newDeviceType)
        {
            try
            {
                if (validAuth(password))
                {
                    DbHaDevice.setDeviceTypeOverridden(deviceId, newDeviceType);
                    HaDevice dev = this.getDevice(password, deviceId.ToString());
                    dev.deviceType = newDeviceType;
                }
            }
            catch(Exception ex)
            {
            }
        }

        /// <summary>
        /// Reads the members of an association group. The controller is chosen by the device's
        /// provider type and must implement IHaAssociations; otherwise an error result is returned.
        /// A failed password check returns an explicit error result, and exceptions give a generic
        /// one.
        /// </summary>
        public AssociationCommandResult getAssociatedDevices(string password, byte groupId, Guid deviceId)
        {
            try
            {
                if (validAuth(password))
                {
                    var dev = this.getDevice(password, deviceId.ToString());
                    var ctlr = HaControllerFactory.getController(dev.providerType);

                    if (dev == null)
                    {
                        Logger.writeLog("Unexpected: Device is null encountered in getAssociatedDevices");
                    }
                    if (ctlr == null)
                    {
                        Logger.writeLog("Unexpected: Controller is null encountered in getAssociatedDevices");
                    }
                    var ctlrAssociations = ctlr as IHaAssociations;

                    if (ctlrAssociations != null)
                    {
                        var associationResult = ctlrAssociations.getDeviceAssociates(groupId, dev.providerDeviceId);
                        if (associationResult.errorMessage != null)
                        {
                            // Example: "{deviceName} did not respond" for a device named "Porch"
                            // becomes "Porch did not respond".
                            associationResult.errorMessage = associationResult.errorMessage.Replace("{deviceName}", dev.name);
                        }
                        return associationResult;
                    }
                    else
                    {
                        return new AssociationCommandResult
                        {
                            success = false,
                            errorMessage = "Controller does not support associations."
                        };
                    }
                    
                }
                else
                {
                    Logger.writeLog("Invalid password supplied for getAssociatedDevices");
                    return new AssociationCommandResult
                    {
                        success = false,
                        errorMessage = "Invalid password supplied."
                    };
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Unable to get associated devices.", ex);
                return new AssociationCommandResult
                {
                    success = false,
                    errorMessage = "Unable to get associated devices. See logfile for more details."
                };
            }
        }

        /// <summary>
        /// Adds toDeviceId to association group groupId of deviceId, provided the license product
        /// type is not None. The controller is chosen by the target device's provider type.
        /// </summary>
        public AssociationCommandResult associateDevice(string password, byte groupId, Guid deviceId, Guid toDeviceId)
        {
            try
            {

                if (this.license.productType == LicenseType.None)
                {
                    return new AssociationCommandResult
                    {
                        errorMessage = "This command requires the Standard or Pro edition of InControl.",
                        success = false
                    };
                }
                
                // The password is checked only inside getDevice. A wrong password gives null here,
                // the dereference below throws, and the catch returns the generic failure result.
                var toDev = this.getDevice(password, toDeviceId.ToString());
                var dev = this.getDevice(password, deviceId.ToString());
                var ctlrAssociations = HaControllerFactory.getController(toDev.providerType) as IHaAssociations;
                if (ctlrAssociations != null)
                {
                    return ctlrAssociations.associateDevice(groupId, dev.providerDeviceId, toDev.providerDeviceId);
                }
                else
                {
                    return new AssociationCommandResult
                    {
                        success = false,
                        errorMessage = "This controller does not support associations"
                    };
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Unable to associate devices", ex);
                return new AssociationCommandResult
                {
                    success = false,
                    errorMessage = "Unable to assicate device. Please see the logfile for details."
                };
            }
        }

        /// <summary>
        /// Removes an association in the same way as associateDevice, choosing the controller by
        /// fromDev's provider type. There is no license check on this path.
        /// </summary>
        public AssociationCommandResult removeAssociatedDevice(string password, byte groupId, Guid deviceId, Guid fromDeviceId)
        {
            try
            {
                var fromDev = this.getDevice(password, fromDeviceId.ToString());
                var dev = this.getDevice(password, deviceId.ToString());
                var ctlrAssociations = HaControllerFactory.getController(fromDev.providerType) as IHaAssociations;
                if (ctlrAssociations != null)
                {
                    return ctlrAssociations.removeAssociatedDevice(groupId, dev.providerDeviceId, fromDev.providerDeviceId);
                }
                else
                {
                    return new AssociationCommandResult
                    {
                        success = false,
                        errorMessage = "This controller does not support associations"
                    };
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Unable to associate devices", ex);
                return new AssociationCommandResult
                {
                    success = false,
                    errorMessage = "Unable to remove device association. Please see the logfile for details."
                };
            }
        }

        /// <summary>
        /// Guids of the devices mirrored by a host device. An unknown host makes the dereference
        /// throw, which is logged, and null is returned.
        /// </summary>
        public List<Guid> getMirroredDevices(string password, Guid mirrorHostDeviceId)
        {
            if (validAuth(password))
            {
                try
                {
                    return getDevice(password, mirrorHostDeviceId.ToString()).mirroredDevices.Select(m => m.deviceId).ToList();
                }
                catch(Exception ex)
                {
                    Logger.writeLog("Error in getMirroredDevices", ex);
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Saves the mirror link, then adds the mirror device to the host's in-memory list. The
        /// order means a failed save leaves memory unchanged.
        /// </summary>
        public void mirrorDevice(string password, Guid hostDeviceId, Guid mirrorDeviceId)
        {
            if (validAuth(password))
            {
                try
                {
                    var hostDev = this.getDevice(password, hostDeviceId.ToString());
                    var mirrorDev = this.getDevice(password, mirrorDeviceId.ToString());
                    DeviceMirror.mirrorDevice(hostDeviceId, mirrorDeviceId);
                    hostDev.mirroredDevices.Add(mirrorDev);
                }
                catch(Exception ex)
                {
                    Logger.writeLog("Error in mirrorDevice", ex);
                }
            }
        }

        /// <summary>
        /// Deletes the mirror link, then removes the mirror device from the host's in-memory list.
        /// List.Remove takes out only the first matching entry.
        /// </summary>
        public void removeMirrorDevice(string password, Guid hostDeviceId, Guid mirrorDeviceId)
        {
            if (validAuth(password))
            {
                try
                {
                    var hostDev = this.getDevice(password, hostDeviceId.ToString());
                    var mirrorDev = this.getDevice(password, mirrorDeviceId.ToString());
                    DeviceMirror.deleteMirrorDevice(hostDeviceId, mirrorDeviceId);
                    hostDev.mirroredDevices.Remove(mirrorDev);
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Error in removeMirrorDevice", ex);
                }
            }
        }

        /// <summary>
        /// Maps the four Z-Wave controller commands to the HaZWaveController calls and returns
        /// their result. checkZWaveCommandStatus takes a command Guid to query a command's status.
        /// Any other command type, a missing Z-Wave controller, a failed check or an error returns
        /// null.
        /// </summary>
        public ZwaveCommandResult executeZWaveControllerCommand(string password, ZWaveControllerCommandType commandType)
        {
            try
            {
                if (validAuth(password))
                {
                    var ctlr = HaControllerFactory.getController(DeviceProviderTypes.ZWave) as HaZWaveController;
                    if (ctlr != null)
                    {
                        switch (commandType)
                        {
                            case ZWaveControllerCommandType.StartAdd:
                                return ctlr.startAddDevice();

                            case ZWaveControllerCommandType.StartRemove:
                                return ctlr.startRemoveDevice();

                            case ZWaveControllerCommandType.ResetUsbStick:
                                return ctlr.resetUsbStick();

                            case ZWaveControllerCommandType.StartReceiveNetworkUpdates:
                                return ctlr.startReceiveNetworkUpdates();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.writeLog("Error in executeZWaveControllerCommand", ex);
            }
            return null;
        }

        /// <summary>
        /// Status of a Z-Wave controller command by id; null when there is no Z-Wave controller, on
        /// a failed check, or on an error.
        /// </summary>
        public ZwaveCommandResult checkZWaveCommandStatus(string password, Guid commandId)
        {
            try
            {
                if(validAuth(password))
                {
                    var ctlr = HaControllerFactory.getController(DeviceProviderTypes.ZWave) as HaZWaveController;
                    if (ctlr != null)
                    {
                        return ctlr.checkCommandStatus(commandId);
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.writeLog("Error in checkZWaveCommandStatus", ex);
            }
            return null;
        }

        /// <summary>
        /// The manager's hidden devices; an empty list on a failed check or any error.
        /// </summary>
        public List<HaDevice> getHiddenDevices(string password)
        {
            try
            {
                if (validAuth(password))
                {
                    return this.dm.hiddenDevices;
                }
            }
            catch(Exception ex)
            {
                Logger.writeLog("Error during getHiddenDevices", ex);
            }
            return new List<HaDevice>();
        }

        /// <summary>
        /// Deletes the device record, then marks the in-memory device invisible instead of removing
        /// it from the manager's list.
        /// </summary>
        public void deleteDevice(string password, Guid deviceId)
        {
            try
            {
                if (validAuth(password))
                {
                    DbHaDevice.deleteDevice(deviceId);
                    HaDevice dev = this.getDevice(password, deviceId.ToString());
                    dev.visible = false;
                }
            }
            catch(Exception ex)
            {
                Logger.writeLog("Error deleteDevice", ex);
            }
        }

        /// <summary>
        /// Reads one configuration parameter from a device. The license product type must not be
        /// None. The device's controller must implement IHaConfiguration, or a failure result is
        /// returned.
        /// </summary>
        public ConfigurationCommandResult getConfigurationParameter(string password, Guid deviceId, byte parameterNumber)
        {
            var returnValue = new ConfigurationCommandResult();
            try
            {
                if (validAuth(password))
                {
                    if (this.license.productType == LicenseType.None)
                    {
                        return new ConfigurationCommandResult
                        {
                            message = "This command requires the Standard or Pro edition of InControl.",
                            success = false
                        };
                    }
                    
                    
                    var dev = this.getDevice(password, deviceId.ToString());
                    var configurationController = HaControllerFactory.getController(dev.providerType) as IHaConfiguration;
                    if (configurationController != null)
                    {
                        return configurationController.getConfigurationValue(dev.providerDeviceId, parameterNumber);
                    }
                    else
                    {
                        returnValue.success = false;
                        returnValue.message = "Your controller does not support configuration values.";
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error getConfigurationParameter", ex);
                returnValue.success = false;
                // Any exception is reported as a device that didn't answer, with the exception
                // text appended. On a failed password check, returnValue goes back without being
                // set.
                returnValue.message = "The device did not respond with a configuration report. Please make sure the device is awake and that it supports this configuration value. \r\n\r\n" + ex.Message;
            }
            return returnValue;
        }

        /// <summary>
        /// Passes parameter number, size and value to the device manager and returns its result. An
        /// error gives a failure result carrying the exception text, and a failed password check
        /// gives "Unknown error.".
        /// </summary>
        public CommandResult setConfigurationParameter(string password, Guid deviceId, byte parameterNumber, int size, int parameterValue)
        {
            try
            {
                if (validAuth(password))
                {
                    return dm.setConfigurationParameter(deviceId, parameterNumber, size, parameterValue);

                }
            }
            catch(Exception ex)
            {
                Logger.writeLog("Error setConfigurationParameter", ex);
                return new CommandResult
                {
                    success = false,
                    message = ex.Message
                };
            }
            return new CommandResult
            {
                success = false,
                message = "Unknown error."
            };
        }

        /// <summary>
        /// Asks the device manager to create a custom sensor device named newDeviceName from one
        /// reading of an existing device; errors are logged.
        /// </summary>
        public void createSensorDevice(string password, Guid fromDeviceId, string fromSensorReading, string newDeviceName)
        {
            try
            {
                if (validAuth(password))
                {
                    var dev = this.getDevice(password, fromDeviceId.ToString());
                    this.dm.createNewCustomSensorDevice(dev, fromSensorReading, newDeviceName);
                }
            }
            catch(Exception ex)
            {
                Logger.writeLog("Error createSensorDevice", ex);
            }
        }

        public string getDeviceWhoIs(string password, Guid deviceId)
        {

            return "";
        }

        /// <summary>
        /// Builds the details view of a device. The device's controller supplies the base details,
        /// or an empty object when it returns null. The service-side flags from the in-memory
        /// device and from DeviceMetaData are then copied on top. The numbered log lines trace how
        /// far a request got, and an error gives null.
        /// </summary>
        public HaDeviceDetails getDeviceDetails(string password, Guid deviceId)
        {
            try
            {
                if (validAuth(password))
                {
                    Logger.writeLog("Properties requested for device " + deviceId);
                    var dev = this.getDevice(password, deviceId.ToString());
                    Logger.writeLog("Found device: " + (dev == null ? "no" : "yes"));
                    var props = this.dm.getController(deviceId).getDeviceDetails(dev.providerDeviceId);
                    if (props == null)
                    {
                        props = new HaDeviceDetails();
                    }
                    Logger.writeLog("getDeviceDetails: 1");
                    props.enableReporting = dev.enableReporting;
                    props.mobileHidden = dev.mobileHidden;
                    props.shortId = dev.shortId;
                    props.pushUpdates = dev.pushUpdates;
                    Logger.writeLog("getDeviceDetails: 2");
                    props.allowRoomManagerUse = Data.DeviceMetaData.getDeviceAllowRoomManagerUse(dev.deviceId);
                    props.queueCommandsUntilWake = Data.DeviceMetaData.getQueueCommandsUntilWake(dev.deviceId);
                    props.neverUseSecureComms = Data.DeviceMetaData.getNeverUseSecureComms(dev.deviceId);
                    props.markOfflineNoComms = Data.DeviceMetaData.getShouldOfflineOnFailedPoll(dev.deviceId);
                    Logger.writeLog("getDeviceDetails: 3");
                    try
                    {
                        // Serialized only for the log. A serialization failure is ignored, so the
                        // details are still returned.
                        var json = Newtonsoft.Json.JsonConvert.SerializeObject(props);
                        Logger.writeLog("getDeviceDetails json: " + json);
                    }
                    catch { }

                    // Example: an unset lastCommunication of DateTime.MinValue (year 1), or any
                    // date in the year 2000 or before, becomes 1 January 2000.
                    if (props.lastCommunication.Year <= 2000)
                    {
                        props.lastCommunication = new DateTime(2000,1,1);
                    }

                    return props;
                }
             
            }
            catch(Exception ex)
            {
                Logger.writeLog("Error with getDeviceDetails (svc)", ex);
            }
            return null;
        }

        /// <summary>
        /// Saves the poll interval in seconds and copies it onto the in-memory device when one
        /// exists; errors are swallowed.
        /// </summary>
        public void setDevicePollTime(string password, Guid deviceId, int pollSeconds)
        {
            try
            {
                if (validAuth(password))
                {
                    DbHaDevice.setDevicePollSeconds(deviceId, pollSeconds);
                    var device = this.getDevice(password, deviceId.ToString());
                    if (device != null)
                    {
                        device.pollDeviceSeconds = pollSeconds;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Asks the device manager for an immediate poll and returns its byte result. A failed
        /// check or an error gives null.
        /// </summary>
        public byte? forcePoll(string password, Guid deviceId)
        {
            try
            {
                if (validAuth(password))
                {
                    return this.dm.forcePoll(deviceId);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error during forcePoll", ex);
            }
            return null;
        }

        /// <summary>
        /// Stored log entries of a device; null on a failed check or any error.
        /// </summary>
        public List<DeviceLogDto> getDeviceLogs(string password, Guid deviceId)
        {
            try
            {
                if (validAuth(password))
                {
                    return ZWave.Data.DeviceLog.getLogs(deviceId);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in getDeviceLogs", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the stored channelId setting as the installation's id; null on a failed check or
        /// any error.
        /// </summary>
        public string getUniqueId(string password)
        {
            try
            {
                if (validAuth(password))
                {
                    return DBSettings.channelId;
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in getDeviceLogs", ex);
            }
            return null;
        }

        /// <summary>
        /// Entry codes of a lock device from the device manager; null on a failed check or any
        /// error.
        /// </summary>
        public List<EntryCodeDto> getDoorCodes(string password, Guid deviceId)
        {
            try
            {
                if (validAuth(password))
                {
                    return this.dm.getDoorCodes(deviceId);
                }
            }
            catch(Exception ex)
            {
                Logger.writeLog("Error in getDoorCodes", ex);
            }
            return null;
        }

        /// <summary>
        /// Sets the code for one user slot through the device manager and returns its result. An
        /// error gives the exception text, and a failed check gives "Unknown failure.".
        /// </summary>
        public CommandResult setDoorCode(string password, Guid deviceId, byte userId, string doorCode)
        {
            try
            {
                if (validAuth(password))
                {
                    return this.dm.setDoorCode(deviceId, userId, doorCode);
                }
            }
            catch(Exception ex)
            {
                Logger.writeLog("Error in getDoorCodes", ex);
                return new CommandResult
                {
                    success = false,
                    message = ex.Message
                };
            }
            return new CommandResult
            {
                success = false,
                message = "Unknown failure."
            };
        }

        /// <summary>
        /// Deletes the code in slot userId through the device manager. An error gives the exception
        /// text, and a failed check gives a generic failure.
        /// </summary>
        public CommandResult deleteDoorCode(string password, Guid deviceId, byte userId, string doorCode)
        {
            try
            {
                if (validAuth(password))
                {
                    return this.dm.deleteDoorCode(deviceId, userId);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in getDoorCodes", ex);
                return new CommandResult
                {
                    message = ex.Message,
                    success = false
                };
            }

            return new CommandResult()
            {
                success = false,
                message = "Unknown error. Please see logs for more details."
            };
        }

        /// <summary>
        /// Code stored in one user slot; null on a failed check or any error.
        /// </summary>
        public string getDoorCode(string password, Guid deviceId, byte userId)
        {
            try
            {
                if (validAuth(password))
                {
                    return this.dm.getDoorCode(deviceId, userId);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in getDoorCodes", ex);
            }
            return null;
        }

        public void getCameraFeed(string password, Guid deviceId)
        {
            try
            {
                validAuth(password);
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in getCameraFeed", ex);
            }
            
        }

        /// <summary>
        /// Last base64 image held by a camera device. Null when the device isn't a CameraDevice, on
        /// a failed check, or on an error.
        /// </summary>
        public string getCameraSnapshot(string password, Guid deviceId)
        {
            try
            {
                if (validAuth(password))
                {
                    var device = this.getDevice(password, deviceId.ToString()) as CameraDevice;

                    if (device != null)
                    {
                        return device.b64Image;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in getCameraSnapshot", ex);
            }
            return null;
        }

        /// <summary>
        /// Runs the device manager's automatic configuration for a device. An error sets success
        /// false with the exception text, and a failed check returns a new, unset result.
        /// </summary>
        public CommandResult autoConfigure(string password, Guid deviceId)
        {
            CommandResult result = new CommandResult();
            try
            {
                if (validAuth(password))
                {
                    result = dm.autoConfigure(deviceId);
                    return result;
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in getDoorCodes", ex);
                result.success = false;
                result.message = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Registers a device the controller doesn't track and returns its new id. A failed check
        /// or an error returns new Guid(), the empty Guid.
        /// </summary>
        public Guid addNewDevice(string password, DeviceProviderTypes provider, string controllerName, DeviceType deviceType, object providerDeviceId, string deviceName)
        {
            try
            {
                if (validAuth(password))
                {
                    return HaControllerFactory.addUnTrackedDevice(provider, controllerName, deviceType, providerDeviceId, deviceName);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error adding new device", ex);
            }
            return new Guid();
        }

        /// <summary>
        /// Stores one named metadata value for a device; errors are swallowed.
        /// </summary>
        public void setDeviceMetaData(string password, Guid deviceId, string dataName, string dataValue)
        {
            try
            {
                if (validAuth(password))
                {
                    DeviceMetaData.setDeviceMetaData(deviceId, dataName, dataValue);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Reads one named metadata value for a device; null on a failed check or any error.
        /// </summary>
        public string getDeviceMetaData(string password, Guid deviceId, string dataName)
        {
            try
            {
                if (validAuth(password))
                {
                    return DeviceMetaData.getDeviceMetaData(deviceId, dataName);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error with meta data", ex);
                return null;
            }
            return null;
        }

        /// <summary>
        /// Runs each command in the list through the device manager, in order. A failed command
        /// doesn't stop the later ones.
        /// </summary>
        public HaDeviceCommandResult processCommands(string password, List<HaDeviceCommand> jsonCommandData)
        {
            var returnValue = new HaDeviceCommandResult() { success = true };
            try
            {
                if (validAuth(password))
                {
                    foreach (var cmd in jsonCommandData)
                    {
                        var result = this.dm.processCommand(cmd.deviceId, cmd);
                        if (!result.success)
                        {
                            // Messages are collected with a line break in front of each one.
                            // Concatenating with a null message gives "", so failures "A" and "B"
                            // produce "\r\nA\r\nB". An exception stops the loop and only sets
                            // success false, as does a null list.
                            returnValue.message = returnValue.message + "\r\n" + result.message;
                            returnValue.success = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error with processCommand", ex);
                returnValue.success = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Sets the reporting flag in memory and then in the database. dm_onDeviceLevelChange reads
        /// the in-memory flag to decide whether to log levels. An unknown device throws before
        /// anything is stored.
        /// </summary>
        public void setDeviceReporting(string password, Guid deviceId, bool enabled)
        {
            try
            {
                if (validAuth(password))
                {
                    var device = this.getDevice(password, deviceId.ToString());
                    device.enableReporting = enabled;
                    DbHaDevice.setDeviceReporting(deviceId, enabled);
                    
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error with processCommand", ex);
            }
        }

        /// <summary>
        /// Sets the mobile-hidden flag in memory and then in the database; an unknown device throws
        /// before the database write, and the error is logged.
        /// </summary>
        public void setMobileHidden(string password, Guid deviceId, bool hidden)
        {
            try
            {
                if (validAuth(password))
                {
                    var device = this.getDevice(password, deviceId.ToString());
                    device.mobileHidden = hidden;
                    DbHaDevice.setMobileHidden(deviceId, hidden);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error with setMobileHidden", ex);
            }
        }

        /// <summary>
        /// Same order for the push-updates flag: memory first, then the database, with errors
        /// logged.
        /// </summary>
        public void setPushDeviceUpdates(string password, Guid deviceId, bool pushEnabled)
        {
            try
            {
                if (validAuth(password))
                {
                    var device = this.getDevice(password, deviceId.ToString());
                    device.pushUpdates = pushEnabled;
                    DbHaDevice.setPushDeviceUpdates(deviceId, pushEnabled);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error with setMobileHidden", ex);
            }
        }

        /// <summary>
        /// Registers a push target. deviceType is cast straight to PushDeviceType, and an int
        /// outside the enum's named values still converts. Errors are swallowed.
        /// </summary>
        public void savePushDevice(string password, string pushId, string deviceName, int deviceType)
        {
            try
            {
                if (validAuth(password))
                {
                    Data.RegisteredPushDevice.saveRegisteredDevice(pushId, deviceName, (PushDeviceType)deviceType);
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Removes a registered push target by id; errors are swallowed.
        /// </summary>
        public void deletePushDevice(string password, Guid pushDeviceId)
        {
            try
            {
                if (validAuth(password))
                {
                    Data.RegisteredPushDevice.removeRegisteredDevice(pushDeviceId);
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Stored as a visible flag, so the value is inverted: hidden true writes mobile-visible
        /// false.
        /// </summary>
        public void setSceneHidden(string password, Guid sceneId, bool hidden)
        {
            try
            {
                if (validAuth(password))
                {
                    ZWave.Data.Scene.setSceneMobileVisible(sceneId, !hidden);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("setSceneHidden failed with an error", ex);
            }
        }

        /// <summary>
        /// Stores the no-command flag of a scene device; errors are logged.
        /// </summary>
        public void setSceneDeviceNoCommand(string password, Guid sceneId, Guid sceneDeviceId, bool noCommand)
        {
            try
            {
                if (validAuth(password))
                {
                    Data.SceneNodes.setNoCommand(sceneId, sceneDeviceId, noCommand);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error with getDeviceLevelLogs", ex);
            }
        }

        /// <summary>
        /// Level log entries of a device between startDate and endDate; null on a failed check or
        /// any error.
        /// </summary>
        public List<LevelLogDto> getDeviceLevelLogs(string password, Guid deviceId, DateTime startDate, DateTime endDate)
        {
            try
            {
                if (validAuth(password))
                {
                    return Data.LevelLogger.getLevelLogs(deviceId, startDate, endDate);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error with getDeviceLevelLogs", ex);
            }
            return null;
        }

        /// <summary>
        /// All registered push targets; null on a failed check or any error.
        /// </summary>
        public List<RegisteredPushDeviceDto> getRegisteredPushDevices(string password)
        {
            try
            {
                if (validAuth(password))
                {
                    return Data.RegisteredPushDevice.getRegisteredDevices();
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error with getDeviceLevelLogs", ex);
            }
            return null;
        }

        
    }
}
