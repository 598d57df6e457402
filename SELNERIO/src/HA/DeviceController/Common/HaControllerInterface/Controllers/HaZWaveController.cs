/*
 * Bridges a ControlThink Z-Wave controller to the HA device layer. The nativeController property
 * connects the library controller lazily, rebuilds it every 30 minutes or whenever it is found
 * disconnected, and hooks its level and hail events. A background thread calls pollDevices every
 * 30 seconds. Each pass copies levels and thermostat readings from the native nodes onto
 * ZWaveHaDevice objects, which trackDevice stores by node id; once finishedTracking has been
 * called, nodes with no tracked device are reported as discoveries. Command methods look up the
 * native node by id and write to it, while add, remove and reset first pause polling and wait for
 * the poll loop to go idle; their results are kept by command id for checkCommandStatus.
 */
using System;
using ControlThink.ZWave;
using ControlThink.ZWave.Devices;
using ControlThink.ZWave.Devices.Specific;
using ZWaveDevice = ControlThink.ZWave.Devices.ZWaveDevice;
using Temperature = ControlThink.ZWave.Devices.Temperature;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.Device.ZWave;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.ZWave.Data;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Net;
using System.Threading;


namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface.Controllers
{
    public class HaZWaveController : HaController, IHaController, IHaAssociations
    {

        #region Private Variables
        /// <summary>
        /// Backing field for nativeController. Only the nativeController getter and testController
        /// assign it, and testController clears it to force a fresh connection.
        /// </summary>
        ControlThink.ZWave.ZWaveController _nativeController = null;
        /// <summary>
        /// Chooses how the getter connects: Auto, Serial using port, or OpenZwaveHttpGateway using
        /// the gateway settings. testController reloads it from DBSettings.
        /// </summary>
        UsbStickType zWaveControllerType;
        /// <summary>
        /// COM port number for Serial mode. The getter appends it to "COM", so 3 gives "COM3".
        /// </summary>
        int port;
        /// <summary>
        /// Fixed name passed with each discovered device. The setter discards any value assigned to
        /// it.
        /// </summary>
        public String controllerName { get { return "haZWaveController"; } set { } }
        /// <summary>
        /// Start of the current connection window. It starts at construction, so the first forced
        /// reconnect comes 30 minutes after the controller object is built.
        /// </summary>
        private DateTime lastControllerDisconnect = DateTime.Now;
        /// <summary>
        /// Written by the nativeController getter on every access: cleared when the access
        /// succeeds, set when connecting throws.
        /// </summary>
        public bool hasControllerError { get;  set; }
        /// <summary>
        /// Holds the exception message from the last failed getter access, or "" after a successful
        /// one. testController returns this text.
        /// </summary>
        public string controllerErrorMessage { get; set; }
        /// <summary>
        /// Serialises the getter's teardown and rebuild, so the poll thread and command threads
        /// cannot build two controllers at once.
        /// </summary>
        public object controllerSync = new object();
        /// <summary>
        /// Every use of the controller in this class goes through this getter, so any call may tear
        /// down, create or reconnect the native controller before it is used.
        /// </summary>
        ControlThink.ZWave.ZWaveController nativeController
        {
            get
            {
                try
                {
                    lock (controllerSync)
                    {
                        // Elapsed time is computed from the tick difference. For example, a last
                        // disconnect at 10:00 and an access at 10:31 gives 31 minutes, which is at
                        // least 30, so the controller is torn down and rebuilt.
                        if (new TimeSpan(DateTime.Now.Ticks - lastControllerDisconnect.Ticks).TotalMinutes >= 30)
                        {
                            // Each teardown step has its own try, so a failure in one step does
                            // not stop the later ones. This includes the case where
                            // _nativeController is still null.
                            try
                            {
                                _nativeController.LevelChanged -= nativeController_LevelChanged;
                            }
                            catch
                            {
                            }
                            try
                            {
                                _nativeController.HailReceived -= _nativeController_HailReceived;
                            }
                            catch
                            {
                            }
                            try
                            {
                                _nativeController.Disconnect();

                            }
                            catch
                            {
                            }
                            // Clearing the field makes the check below build a new controller, and
                            // resetting the time starts the next 30-minute window.
                            _nativeController = null;
                            lastControllerDisconnect = DateTime.Now;
                        }

                        // A rebuild also happens whenever the library reports the current
                        // controller as not connected, not only after the timed teardown.
                        if (_nativeController == null || !_nativeController.IsConnected)
                        {
                            _nativeController = new ControlThink.ZWave.ZWaveController();
                            // Connection target by stick type: Auto lets the library find the
                            // stick, Serial uses the COM port, and the gateway type uses an IP
                            // endpoint. Any other value creates a controller without connecting
                            // it.
                            if (zWaveControllerType == UsbStickType.Auto)
                                _nativeController.Connect();
                            else if (zWaveControllerType == UsbStickType.Serial)
                                _nativeController.Connect("COM" + port);
                            else if (zWaveControllerType == UsbStickType.OpenZwaveHttpGateway)
                            {
                                // If the gateway IP from DBSettings does not parse, Connect is not
                                // called and no exception is raised. The new controller stays
                                // unconnected while the error flag below is still cleared.
                                if (IPAddress.TryParse(DBSettings.zwaveGatewayIp, out IPAddress gatewayAddress))
                                {
                                    IPEndPoint remoteAddress = new IPEndPoint(gatewayAddress, DBSettings.zwaveGatewayPort);
                                    _nativeController.Connect(remoteAddress);
                                }
                            }
                            // Handlers are attached only to a newly created instance, so each
                            // instance gets one subscription per event. If Connect throws, this
                            // line is skipped and the instance keeps no handlers.
                            _nativeController.LevelChanged += nativeController_LevelChanged;
                            _nativeController.HailReceived += _nativeController_HailReceived;
                        }
                        // This runs even when nothing was rebuilt, so any successful access wipes
                        // an earlier error.
                        hasControllerError = false;
                        controllerErrorMessage = "";
                    }
                }
                catch (Exception ex)
                {
                    // On failure the getter still returns whatever _nativeController holds, which
                    // may be a new, unconnected instance or null. Callers dereference the result
                    // directly.
                    hasControllerError = true;
                    controllerErrorMessage = ex.Message;
                }
                return _nativeController;
            }
        }

        /// <summary>
        /// Nodes whose LevelChanged event monitorDevice has subscribed, keyed by node id. The key
        /// check in monitorDevice keeps a node from being subscribed twice, and nothing here
        /// removes entries.
        /// </summary>
        private Dictionary<byte, ControlThink.ZWave.Devices.ZWaveDevice> monitoredDevices = new Dictionary<byte, ControlThink.ZWave.Devices.ZWaveDevice>();

        /// <summary>
        /// Poll loop thread, started by the constructor. It ends when isOnline is cleared or when
        /// stop aborts it.
        /// </summary>
        Thread pollThread;
        /// <summary>
        /// Guards devices in trackDevice and getHaDevices. The getHaDevice lookups read the
        /// dictionary without taking it.
        /// </summary>
        readonly object deviceSyncObject = new object();
        /// <summary>
        /// Tracked HA devices keyed by Z-Wave node id. trackDevice fills it, and polling, events
        /// and commands look devices up here.
        /// </summary>
        Dictionary<byte, ZWaveHaDevice> devices = new Dictionary<byte, ZWaveHaDevice>();
        /// <summary>
        /// Loop condition for the poll thread. disconnect, dispose and stop clear it.
        /// </summary>
        bool isOnline = true;
        /// <summary>
        /// True while a poll pass is running. waitForQuietUsbStick waits for it to drop before
        /// stick commands start.
        /// </summary>
        bool isPollingActive = false;
        /// <summary>
        /// Set by the stick command methods. It is checked before each poll pass and before each
        /// node inside a pass.
        /// </summary>
        bool pausePolling = false;
        /// <summary>
        /// Gate for discovery reporting, set by finishedTracking. Until it is set, untracked nodes
        /// found by polling are ignored.
        /// </summary>
        bool isFinishedInitialTracking = false;

        #endregion

        #region IHaController Methods
        /// <summary>
        /// The poll thread starts at once. A pass that runs before trackDevice has been called
        /// finds every node untracked and, while isFinishedInitialTracking is false, reports none
        /// of them.
        /// </summary>
        public HaZWaveController(UsbStickType zwaveControllerType, int port)
        {
            isOnline = true;
            zWaveControllerType = zwaveControllerType;
            this.port = port;

            // Each cycle polls unless paused, then sleeps 30 seconds. isOnline is rechecked only
            // after the sleep, so a stop request can take up to 30 seconds to end the loop. Any
            // exception that escapes ends the thread silently.
            pollThread = new Thread(new ThreadStart(() =>
            {
                try
                {
                    while (isOnline)
                    {
                        if (!pausePolling)
                        {
                            isPollingActive = true;
                            pollDevices();
                        }
                        // Cleared after every cycle, whether the pass ran, was skipped, or
                        // returned early because of a pause.
                        isPollingActive = false;
                        Thread.Sleep(30000);
                    }
                }
                catch
                {
                }
            }));
            // As a background thread it does not keep the process alive at shutdown.
            pollThread.IsBackground = true;
            pollThread.Start();

        }

        /// <summary>
        /// Walks every node the native controller lists. Tracked nodes with polling enabled get
        /// their values read according to the node's library type. Tracked nodes with polling
        /// disabled only get a response time of about zero. Untracked nodes may be reported as
        /// discoveries. An exception that escapes the per-node handling ends the whole pass, and
        /// the next pass starts 30 seconds later.
        /// </summary>
        private void pollDevices()
        {
            try
            {
                try
                {
                    // The count is logged in its own try, so a failed controller access here does
                    // not stop the loop below from trying again.
                    Logger.writeLog("ZWave Device Count: " + nativeController.Devices.Count);
                }
                catch
                {
                }
                foreach (ControlThink.ZWave.Devices.ZWaveDevice device in nativeController.Devices)
                {
                    // Returning mid-pass lets the loop clear isPollingActive quickly, which is
                    // what waitForQuietUsbStick waits for when add, remove or reset pauses
                    // polling.
                    if (pausePolling)
                        return;
                    byte nodeId = device.NodeID;
                    // The byte node id is boxed and passed to the object overload of getHaDevice,
                    // which returns null for untracked nodes.
                    ZWaveHaDevice haDevice = getHaDevice(device.NodeID) as ZWaveHaDevice;
                    if (haDevice != null)
                    {
                        long startTicks = DateTime.Now.Ticks;
                        // Errors are cleared before each read, so hasError and errorText describe
                        // only the current pass.
                        if (haDevice.pollDevice)
                        {
                            haDevice.hasError = false;
                            haDevice.errorText = "";
                            // The switch matches the exact runtime type name. A subclass whose
                            // name is not listed falls to the default branch and is read as a
                            // plain level.
                            switch (device.GetType().ToString())
                            {
                                case "ControlThink.ZWave.Devices.Thermostat":
                                    ControlThink.ZWave.Devices.Thermostat thermostat = (ControlThink.ZWave.Devices.Thermostat)device;
                                    // This cast requires the node to be tracked as
                                    // DeviceType.Thermostat, because only then does trackDevice
                                    // create this type. Otherwise the cast throws and the outer
                                    // catch ends the pass.
                                    SELNERIO.HA.DeviceController.Common.Device.ZWave.Thermostat thermHA = (SELNERIO.HA.DeviceController.Common.Device.ZWave.Thermostat)haDevice;
                                    if (thermostat is ControlThink.ZWave.Devices.Specific.GeneralThermostat)
                                    {
                                        Logger.writeLog("Plain thermostat detected as GeneralThermostat");
                                        assignThermostat1Values(thermostat as ControlThink.ZWave.Devices.Specific.GeneralThermostatV2, thermHA);
                                    }
                                    else if (thermostat is ControlThink.ZWave.Devices.Specific.GeneralThermostatV2)
                                    {
                                        Logger.writeLog("Plain thermostat detected as GeneralThermostat2");
                                        assignThermostat2Values(thermostat, thermHA);
                                    }
                                    else // Just a thermostat
                                    {
                                        // A plain thermostat exposes only Level, which is copied
                                        // unconverted into both the Celsius and Fahrenheit fields
                                        // and into level.
                                        Logger.writeLog("Plain thermostat, no special properties found.");
                                        try
                                        {
                                            thermHA.currentThermTempC = thermostat.Level;
                                            thermHA.currentThermTempF = thermostat.Level;
                                            thermHA.level = thermostat.Level;
                                        }
                                        catch
                                        {
                                            ((HaDevice)thermHA).errorText = "Command timed out.";
                                            ((HaDevice)thermHA).hasError = true;
                                        }
                                    }
                                    break;
                                case "ControlThink.ZWave.Devices.Specific.GeneralThermostat":
                                    assignThermostat1Values(device, haDevice);
                                    break;
                                case "ControlThink.ZWave.Devices.Specific.GeneralThermostatV2":
                                    assignThermostat2Values(device, haDevice);
                                    break;
                                // Sensors are not read by polling. monitorDevice subscribes to
                                // their level changes and adds the controller to their association
                                // group 1, so readings arrive as events. After the first call for
                                // a node, later calls do nothing.
                                case "ControlThink.ZWave.Devices.Specific.RoutingMultilevelSensor":
                                case "ControlThink.ZWave.Devices.BinarySensor":
                                case "ControlThink.ZWave.Devices.Specific.RoutingBinarySensor":
                                    monitorDevice(device);
                                    break;
                                case "ControlThink.ZWave.Devices.RemoteSwitch":
                                    // Any exception from reading a RemoteSwitch level is recorded
                                    // on the device, and polling goes on to the next node.
                                    try
                                    {
                                        haDevice.level = device.Level;
                                    }
                                    catch (Exception ex)
                                    {
                                        haDevice.errorText = "Command timed out.";
                                        haDevice.hasError = true;
                                        Logger.writeLog("Error polling RemoteSwitch. NodeId " + haDevice.providerDeviceId, ex);
                                    }
                                    break;
                                default:
                                    // Only these three library exceptions are handled per node.
                                    // Any other exception from the Level read reaches the outer
                                    // catch and skips the remaining nodes in this pass.
                                    try
                                    {
                                        haDevice.level = device.Level;
                                    }
                                    catch (ControlThink.ZWave.CommandTimeoutException cte)
                                    {
                                        haDevice.errorText = "Command timed out.";
                                        haDevice.hasError = true;
                                        Logger.writeLog("Error polling device level. NodeId " + haDevice.providerDeviceId, cte);
                                    }
                                    catch (DeviceNotRespondingException dne)
                                    {
                                        haDevice.errorText = "Device not responding.";
                                        haDevice.hasError = true;
                                        Logger.writeLog("Error polling device level. NodeId " + haDevice.providerDeviceId, dne);
                                    }
                                    catch (DeviceBusyException dbe)
                                    {
                                        haDevice.errorText = "Device reports busy.";
                                        haDevice.hasError = true;
                                        Logger.writeLog("Error polling device level. NodeId " + haDevice.providerDeviceId, dbe);
                                    }
                                    break;
                            }

                        }
                        // Ticks are 100 ns units, so a read taking 2,500,000 ticks stores 250. The
                        // cast truncates fractions of a millisecond.
                        long endTicks = DateTime.Now.Ticks;
                        haDevice.responseTime = (long)new TimeSpan(endTicks - startTicks).TotalMilliseconds;
                    }
                    else //if found device is null, notify item tracker of new device
                    {
                        // Nothing here records that a node was reported. While getHaDevice still
                        // returns null for it, the node is raised again on every pass.
                        if (isFinishedInitialTracking)
                        {
                            try
                            {
                                // Library type names are mapped to HA device types. PcController
                                // counts as a Switch, and any name not listed stays Unknown.
                                DeviceType hDeviceType = DeviceType.Unknown;
                                switch (device.GetType().ToString())
                                {
                                    case "ControlThink.ZWave.Devices.Thermostat":
                                    case "ControlThink.ZWave.Devices.Specific.GeneralThermostat":
                                    case "ControlThink.ZWave.Devices.Specific.GeneralThermostatV2":
                                        hDeviceType = DeviceType.Thermostat;
                                        break;
                                    case "ControlThink.ZWave.Devices.BinarySensor":
                                    case "ControlThink.ZWave.Devices.Specific.RoutingBinarySensor":
                                        hDeviceType = DeviceType.BinarySensor;
                                        break;
                                    case "ControlThink.ZWave.Devices.Specific.RoutingMultilevelSensor":
                                        hDeviceType = DeviceType.MultilevelSensor;
                                        break;
                                    case "ControlThink.ZWave.Devices.RemoteSwitch":
                                    case "ControlThink.ZWave.Devices.Specific.PcController":
                                        hDeviceType = DeviceType.Switch;
                                        break;
                                    case "ControlThink.ZWave.Devices.Specific.BinaryPowerSwitch":
                                        hDeviceType = DeviceType.BinarySwitch;
                                        break;
                                    default:
                                        break;
                                }
                                // The name falls back to the DeviceType text when reading Name
                                // throws or returns an empty string. For example, an unnamed
                                // BinaryPowerSwitch is reported as "BinarySwitch".
                                string hDeviceName = hDeviceType.ToString();
                                try
                                {
                                    hDeviceName = device.Name;
                                    if (String.IsNullOrEmpty(hDeviceName))
                                    {
                                        hDeviceName = hDeviceType.ToString();
                                    }
                                }
                                catch { }
                                Logger.writeLog(string.Format("New Z-Wave device found: [NodeId:{0}][DeviceType:{1}][Name:{2}][ControlThinkType:{3}]", device.NodeID, hDeviceType.ToString(), hDeviceName, device.GetType().ToString()));
                                this.raiseDiscoveredDevice(SELNERIO.HA.DeviceController.Common.DeviceProviderTypes.ZWave, controllerName, hDeviceType, device.NodeID, hDeviceName);
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches anything thrown from controller access or per-node handling. The pass
                // ends and the thread sleeps until the next cycle.
                Logger.writeLog("Error polling Z-Wave devices", ex);
            }

        }

        /// <summary>
        /// Copies temperature, fan mode, system mode, set points, fan state and operating state
        /// from a GeneralThermostat. Each read has its own try, so one failure sets hasError but
        /// the later reads still run. The cast on the next line is outside any try; if it fails,
        /// the exception goes to pollDevices. If haDevice is not an HA Thermostat, nothing is
        /// written.
        /// </summary>
        private static void assignThermostat1Values(ControlThink.ZWave.Devices.ZWaveDevice device, ZWaveHaDevice haDevice)
        {
            ControlThink.ZWave.Devices.Specific.GeneralThermostat thermostat = ((ControlThink.ZWave.Devices.Specific.GeneralThermostat)device);
            SELNERIO.HA.DeviceController.Common.Device.ZWave.Thermostat thermHA = haDevice as SELNERIO.HA.DeviceController.Common.Device.ZWave.Thermostat;
            if (thermHA != null)
            {
                try
                {
                    // Both units come from the same device reading, so the two fields always
                    // describe one measurement.
                    thermHA.currentThermTempC = thermostat.ThermostatTemperature.ToCelsius();
                    thermHA.currentThermTempF = thermostat.ThermostatTemperature.ToFahrenheit();
                }
                catch (Exception ex)
                {
                    Logger.writeLog(string.Format("Unable to query temp from device {0}: {1}", device.NodeID, ex.Message));
                    thermHA.hasError = true;
                    thermHA.errorText = ex.Message;
                }
                try
                {
                    // The library's two Auto modes map to HA fan mode Off, and Circulation and
                    // OnOrHigh map to On. Any other value leaves the previous HA fan mode
                    // unchanged.
                    switch (thermostat.ThermostatFanMode)
                    {
                        case ThermostatFanMode.AutoOrHigh: // High
                        case ThermostatFanMode.AutoOrLow: // Low
                            thermHA.thermostatFanMode = ThermoFanMode.Off;
                            break;
                        case ThermostatFanMode.CirculationOrOff:
                        case ThermostatFanMode.OnOrHigh:
                            thermHA.thermostatFanMode = ThermoFanMode.On;
                            break;
                    }
                }
                catch
                {
                    thermHA.hasError = true;
                }
                try
                {
                    // All heating variants collapse to Heat and both cooling variants to Cool.
                    // Unlisted modes keep the previous HA system mode.
                    switch (thermostat.ThermostatMode)
                    {
                        case ThermostatMode.Heat:
                        case ThermostatMode.AuxiliaryHeat:
                        case ThermostatMode.Furnace:
                        case ThermostatMode.EnergySavingsHeat:
                            thermHA.thermostatSystemMode = ThermoSystemMode.Heat;
                            break;
                        case ThermostatMode.Cool:
                        case ThermostatMode.EnergySavingsCool:
                            thermHA.thermostatSystemMode = ThermoSystemMode.Cool;
                            break;
                        case ThermostatMode.Off:
                            thermHA.thermostatSystemMode = ThermoSystemMode.Off;
                            break;
                    }
                }
                catch
                {
                    thermHA.hasError = true;
                }
                try
                {
                    // The set point list is cleared and rebuilt on each poll. If a read fails
                    // partway, the list holds only the set points read before the failure.
                    ThermostatSetpointType[] supportedPointTypes = thermostat.SupportedThermostatSetpoints;
                    thermHA.thermostatSetPoints.Clear();
                    foreach (ThermostatSetpointType stp in supportedPointTypes)
                    {
                        ControlThink.ZWave.Devices.Temperature tmp = thermostat.ThermostatSetpoints[stp].Temperature;
                        // pointName is the enum member's ToString text, which setSetPoint later
                        // parses back with Enum.TryParse.
                        thermHA.thermostatSetPoints.Add(new ThermoSetPoint() { pointName = stp.ToString(), temperature = tmp.Value });
                        try
                        {
                            Logger.writeLog(string.Format("Device {0} Setpoint {1} {2}", device.NodeID, stp.ToString(), tmp.Value));
                        }
                        catch { }
                    }
                }
                catch
                {
                    thermHA.hasError = true;
                }

                try
                {
                    // Any fan state other than Off counts as Running.
                    if (thermostat.ThermostatFanState == ThermostatFanState.Off)
                    {
                        thermHA.thermostatFanState = ThermoFanState.Off;
                    }
                    else
                    {
                        thermHA.thermostatFanState = ThermoFanState.Running;
                    }
                }
                catch (Exception ex)
                {
                    thermHA.hasError = true;
                }
                // Like the reads above, a failed read marks the error and keeps the last state, so
                // the poll goes on to the next node.
                ThermostatOperatingState opState;
                try
                {
                    opState = thermostat.ThermostatOperatingState;
                }
                catch
                {
                    thermHA.hasError = true;
                    return;
                }
                // Only Cooling and Heating are told apart. Every other operating state is reported
                // as Off.
                if (opState == ThermostatOperatingState.Cooling)
                {
                    thermHA.thermostatSystemState = ThermoSystemMode.Cool;
                    return;
                }
                if (opState == ThermostatOperatingState.Heating)
                {
                    thermHA.thermostatSystemState = ThermoSystemMode.Heat;
                    return;
                }
                thermHA.thermostatSystemState = ThermoSystemMode.Off;
            }
        }

        /// <summary>
        /// Does the same mapping as assignThermostat1Values but for a GeneralThermostatV2, without
        /// per-set-point logging. Here the operating state read has no try of its own, so its
        /// failure reaches the outer catch. That catch logs the failure and records the message as
        /// errorText.
        /// </summary>
        private static void assignThermostat2Values(ControlThink.ZWave.Devices.ZWaveDevice device, ZWaveHaDevice haDevice)
        {
            // The cast is inside the outer try, so a type mismatch is logged and written to the HA
            // device instead of escaping to pollDevices.
            ControlThink.ZWave.Devices.Specific.GeneralThermostatV2 thermostat = ((ControlThink.ZWave.Devices.Specific.GeneralThermostatV2)device);
            SELNERIO.HA.DeviceController.Common.Device.ZWave.Thermostat thermHA = haDevice as SELNERIO.HA.DeviceController.Common.Device.ZWave.Thermostat;
            try
            {
                if (thermHA != null)
                {
                    try
                    {
                        thermHA.currentThermTempC = thermostat.ThermostatTemperature.ToCelsius();
                        thermHA.currentThermTempF = thermostat.ThermostatTemperature.ToFahrenheit();
                    }
                    catch (Exception ex)
                    {
                        Logger.writeLog(string.Format("Unable to query temp from device {0}: {1}", device.NodeID, ex.Message));
                        thermHA.hasError = true;
                        thermHA.errorText = ex.Message;
                    }
                    try
                    {
                        switch (thermostat.ThermostatFanMode)
                        {
                            case ThermostatFanMode.AutoOrHigh: // High
                            case ThermostatFanMode.AutoOrLow: // Low
                                thermHA.thermostatFanMode = ThermoFanMode.Off;
                                break;
                            case ThermostatFanMode.CirculationOrOff:
                            case ThermostatFanMode.OnOrHigh:
                                thermHA.thermostatFanMode = ThermoFanMode.On;
                                break;
                        }
                    }
                    catch
                    {
                        thermHA.hasError = true;
                    }
                    try
                    {
                        switch (thermostat.ThermostatMode)
                        {
                            case ThermostatMode.Heat:
                            case ThermostatMode.AuxiliaryHeat:
                            case ThermostatMode.Furnace:
                            case ThermostatMode.EnergySavingsHeat:
                                thermHA.thermostatSystemMode = ThermoSystemMode.Heat;
                                break;
                            case ThermostatMode.Cool:
                            case ThermostatMode.EnergySavingsCool:
                                thermHA.thermostatSystemMode = ThermoSystemMode.Cool;
                                break;
                            case ThermostatMode.Off:
                                thermHA.thermostatSystemMode = ThermoSystemMode.Off;
                                break;
                        }
                    }
                    catch
                    {
                        thermHA.hasError = true;
                    }
                    try
                    {
                        ThermostatSetpointType[] supportedPointTypes = thermostat.SupportedThermostatSetpoints;
                        thermHA.thermostatSetPoints.Clear();
                        foreach (ThermostatSetpointType stp in supportedPointTypes)
                        {
                            ControlThink.ZWave.Devices.Temperature tmp = thermostat.ThermostatSetpoints[stp].Temperature;
                            thermHA.thermostatSetPoints.Add(new ThermoSetPoint() { pointName = stp.ToString(), temperature = tmp.Value });
                        }
                    }
                    catch
                    {
                        thermHA.hasError = true;
                    }

                    try
                    {
                        if (thermostat.ThermostatFanState == ThermostatFanState.Off)
                        {
                            thermHA.thermostatFanState = ThermoFanState.Off;
                        }
                        else
                        {
                            thermHA.thermostatFanState = ThermoFanState.Running;
                        }
                    }
                    catch (Exception ex)
                    {
                        thermHA.hasError = true;
                    }
                    // Unlike the V1 method, a failure here is caught by the outer handler, which
                    // also sets errorText.
                    ThermostatOperatingState opState = thermostat.ThermostatOperatingState;
                    if (opState == ThermostatOperatingState.Cooling)
                    {
                        thermHA.thermostatSystemState = ThermoSystemMode.Cool;
                    }
                    else if (opState == ThermostatOperatingState.Heating)
                    {
                        thermHA.thermostatSystemState = ThermoSystemMode.Heat;
                    }
                    else
                    {
                        thermHA.thermostatSystemState = ThermoSystemMode.Off;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error during Thermostat query and setup:" + ex.Message);
                thermHA.hasError = true;
                thermHA.errorText = ex.Message;
            }
        }
        
        /// <summary>
        /// Node lookup by id through the nativeController getter, so this call can reconnect the
        /// controller first.
        /// </summary>
        ControlThink.ZWave.Devices.ZWaveDevice getNativeDevice(byte providerDictionaryKey)
        {
            return nativeController.Devices.GetByNodeID(providerDictionaryKey);
        }

        /// <summary>
        /// Collects the HA device ids of the members of association group groupId.
        /// </summary>
        public AssociationCommandResult getDeviceAssociates(byte groupId, object providerDeviceId)
        {
            // Guids of the HA devices that are members of the group. The list stays empty when the
            // group holds no tracked nodes.
            System.Collections.Generic.List<System.Guid> ids = new System.Collections.Generic.List<Guid>();
            AssociationCommandResult result = new AssociationCommandResult();
            try
            {
                ZWaveDevice device = nativeController.Devices.GetByNodeID((byte)providerDeviceId);
                // A missing device or group collection is only logged. The access that follows
                // then throws, and the catch returns a failed result.
                if (device == null)
                    Logger.writeLog("Device is null in getDeviceAssociates");
                if (device.Groups == null)
                    Logger.writeLog("Device.Groups is null in getDeviceAssociates");
                // Indexing the device's association groups by groupId; the returned collection is
                // walked only when it is non-null.
                ZWaveDeviceCollection assignedDevices = device.Groups[groupId];
                if (assignedDevices != null)
                {
                    foreach (ZWaveDevice dev in assignedDevices)
                    {

                        SELNERIO.HA.DeviceController.Common.Device.HaDevice haDev = getHaDevice(dev.NodeID);
                        // An associated node that is not tracked (the stick itself, for one) has
                        // no HA device id and is left out.
                        if (haDev != null)
                            ids.Add(haDev.deviceId);
                    }
                }
                // Success with an empty list means the group was read but held no tracked members.
                result.success = true;
                result.associatedIds = ids;
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in HaZWaveController.getDeviceAssociates", ex);
                result.success = false;
                result.errorMessage = "Unable to get associated devices. Please see logfile for more details.";
            }
            return result;
        }

        /// <summary>
        /// The node named by toProviderDeviceId is the one whose group gains providerDeviceId as a
        /// member. Both ids must be boxed bytes; unboxing any other type throws here, outside any
        /// try, to the caller.
        /// </summary>
        public AssociationCommandResult associateDevice(byte groupId, object providerDeviceId, object toProviderDeviceId)
        {
            ZWaveDevice device = nativeController.Devices.GetByNodeID((byte)toProviderDeviceId);
            return associateDevice(groupId, device, (byte)providerDeviceId);
        }

        /// <summary>
        /// The node named by fromProviderDeviceId is the one whose group loses providerDeviceId.
        /// The same boxed-byte requirement applies.
        /// </summary>
        public AssociationCommandResult removeAssociatedDevice(byte groupId, object providerDeviceId, object fromProviderDeviceId)
        {
            ZWaveDevice device = nativeController.Devices.GetByNodeID((byte)fromProviderDeviceId);
            return removeAssociatedDevice(groupId, device, (byte)providerDeviceId);
        }
        /// <summary>
        /// Adding a node that is already in the group is skipped and still reported as success, so
        /// repeated calls give the same result. Any library exception becomes a failed result
        /// carrying its message.
        /// </summary>
        public AssociationCommandResult associateDevice(byte groupId, ZWaveDevice device, byte associatedNodeId)
        {
            try
            {
                bool alreadyAdded = false;
                foreach (ZWaveDevice dev in device.Groups[groupId])
                {
                    if (dev.NodeID == associatedNodeId)
                    {
                        alreadyAdded = true;
                        break;
                    }
                }
                var count = device.Groups[groupId].Count;
                if (!alreadyAdded)
                {
                    // The member is resolved to the controller's own device object for that node
                    // id before being added to the group.
                    ZWaveDevice nativeDevice = nativeController.Devices.GetByNodeID(associatedNodeId);
                    device.Groups[groupId].Add(nativeDevice);
                }
                return new AssociationCommandResult() { success = true };
            }
            catch (Exception ex)
            {
                return new AssociationCommandResult() { success = false, errorMessage = ex.Message };
            }
        }
        /// <summary>
        /// Removes the matching member, and returns success whether or not it was found.
        /// </summary>
        public AssociationCommandResult removeAssociatedDevice(byte groupId, ZWaveDevice device, byte removingNodeId)
        {
            try
            {
                // The loop breaks right after Remove, so the enumerator is never advanced over the
                // changed collection. If no member matches, the group is left as it is.
                foreach (ZWaveDevice dev in device.Groups[groupId])
                {
                    if (dev.NodeID == removingNodeId)
                    {
                        device.Groups[groupId].Remove(dev);
                        break;
                    }
                }
                return new AssociationCommandResult() { success = true };
            }
            catch (Exception ex)
            {
                return new AssociationCommandResult() { success = false, errorMessage = ex.Message };
            }
        }

        /// <summary>
        /// Subscribes once to a sensor node's LevelChanged and makes sure the controller is in the
        /// node's association group 1. The controller's own node is never monitored.
        /// </summary>
        private void monitorDevice(ZWaveDevice device)
        {
            if (!monitoredDevices.ContainsKey(device.NodeID))
            {
                if (device.NodeID == nativeController.NodeID)
                    return;
                // The node is recorded before the association step. If that step throws, the node
                // is not retried on later polls; the failure is only logged.
                monitoredDevices.Add(device.NodeID, device);
                device.LevelChanged += device_LevelChanged;
                // The controller's own entry in the device list is what gets added to the sensor's
                // group.
                ZWaveDevice controllerDevice = nativeController.Devices.GetByNodeID(nativeController.NodeID);
                try
                {
                    bool alreadyAdded = false;
                    // The membership check keeps the controller from being added to group 1 a
                    // second time.
                    foreach (ZWaveDevice dev in device.Groups[1])
                    {
                        if (dev.NodeID == nativeController.NodeID)
                        {
                            alreadyAdded = true;
                            break;
                        }
                    }
                    var count = device.Groups[1].Count;
                    if (!alreadyAdded)
                    {
                        device.Groups[1].Add(controllerDevice);
                    }
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Error in monitorDevice", ex);
                }
            }
        }

        /// <summary>
        /// Copies the reported level onto the tracked HA device. For an untracked node getHaDevice
        /// returns null, and the resulting exception is swallowed.
        /// </summary>
        void device_LevelChanged(object sender, LevelChangedEventArgs e)
        {
            try
            {
                var device = sender as ZWaveDevice;
                if (device != null)
                {
                    HaDevice haDev = getHaDevice(device.NodeID);
                    haDev.level = e.Level;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Controller-wide level event. The level is read from the origin device rather than from
        /// the event arguments.
        /// </summary>
        void nativeController_LevelChanged(object sender, ControlThink.ZWave.ZWaveController.LevelChangedEventArgs e)
        {
            try
            {
                if (e.OriginDevice != null)
                {
                    HaDevice haDev = getHaDevice(e.OriginDevice.NodeID);
                    haDev.level = e.OriginDevice.Level;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// nodeId is kept outside the try so the log line can name the node even when the lookup
        /// fails. It is 0 when no origin device was given.
        /// </summary>
        void _nativeController_HailReceived(object sender, ControlThink.ZWave.ZWaveController.HailReceivedEventArgs e)
        {
            byte nodeId = 0;
            try
            {
                if (e.OriginDevice != null)
                {
                    nodeId = e.OriginDevice.NodeID;
                    HaDevice haDev = getHaDevice(nodeId);
                    byte nativeLevel = getNativeDevice(nodeId).Level;
                    haDev.level = e.OriginDevice.Level;
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in hailReceived from nodeId " + nodeId, ex);
            }
        }

        /// <summary>
        /// Copies the tracked devices into a new list under the lock. Callers can iterate it
        /// freely, but the entries are the live device objects.
        /// </summary>
        public System.Collections.Generic.List<HaDevice> getHaDevices()
        {
            System.Collections.Generic.List<HaDevice> haDevices = new System.Collections.Generic.List<HaDevice>();
            lock (deviceSyncObject)
            {
                foreach (var d in this.devices)
                {
                    haDevices.Add(d.Value);
                }
            }
            return haDevices;
        }

        /// <summary>
        /// The command runs on a task and the method returns before it is sent. Failures are only
        /// logged, and a providerDeviceId that is not exactly a byte is ignored without any
        /// message.
        /// </summary>
        public void setLevel(object providerDeviceId, int newLevel)
        {
            System.Console.WriteLine(String.Format("setLevel: {0} to {1}", providerDeviceId, newLevel));
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    if (providerDeviceId.GetType() == typeof(byte))
                    {

                        ZWaveDevice device = this.getNativeDevice((byte)providerDeviceId);
                        HaDevice haDevice = this.getHaDevice(providerDeviceId);
                        if (device != null)
                        {
                            // A request of 100 is sent as 99; for example, 100 becomes 99 while 50
                            // is sent unchanged. The HA level below stores the same adjusted
                            // value.
                            if (newLevel == 100)
                                newLevel = 99;
                            device.Level = (byte)@newLevel;
                            // The HA level is updated as soon as the write returns, without
                            // waiting for a poll.
                            haDevice.level = (byte)newLevel;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Error during ZDevice setLevel", ex);
                }
            });
        }
        /// <summary>
        /// Runs on a task like setLevel and returns at once. The HA level is not changed here; it
        /// follows through the next poll or level event.
        /// </summary>
        public void setPower(object providerDeviceId, bool powered)
        {
            System.Console.WriteLine(String.Format("setPower: {0} to {1}", providerDeviceId, powered));
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    if (providerDeviceId.GetType() == typeof(byte))
                    {

                        ZWaveDevice device = this.getNativeDevice((byte)providerDeviceId);
                        HaDevice haDevice = this.getHaDevice(providerDeviceId);
                        if (device != null)
                        {
                            if (powered)
                            {
                                device.PowerOn();
                            }
                            else
                            {
                                device.PowerOff();
                            }
                        }
                        else
                        {
                            Logger.writeLog("No device found for node id " + providerDeviceId + ". Check controller connection.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Error during ZDevice setPower", ex);
                }
            });
        }

        /// <summary>
        /// Creates and registers the HA device for a stored record. When nodeId is 0, the id is
        /// parsed from uniqueName, so "12" gives node 12 and text that does not parse leaves 0.
        /// </summary>
        public HaDevice trackDevice(HaDeviceDto dbDevice)
        {
            ZWaveHaDevice device = null;
            byte nodeId = dbDevice.nodeId;
            if (nodeId == 0)
            {
                byte.TryParse(dbDevice.uniqueName, out nodeId);
            }
            // Only Thermostat records get the thermostat subtype, which the poll code needs for
            // its thermostat casts. Every other type gets a plain ZWaveHaDevice.
            switch (dbDevice.inControlDeviceType)
            {
                case DeviceType.Thermostat:
                    device = new SELNERIO.HA.DeviceController.Common.Device.ZWave.Thermostat(nodeId, DBSettings.temperaturePreference);
                    break;
                case DeviceType.BinarySensor:
                case DeviceType.BinarySwitch:
                case DeviceType.MultilevelSensor:
                case DeviceType.Switch:
                default:
                    device = new ZWaveHaDevice(nodeId);
                    break;
            }
            device.pollDevice = !dbDevice.disablePolling;
            lock (deviceSyncObject)
            {
                // For a node id that is already tracked, the existing entry is kept, and the newly
                // built object is returned without being stored.
                if (!devices.ContainsKey(nodeId))
                    devices.Add(nodeId, device);
            }
            return device;
        }
        /// <summary>
        /// Takes a boxed byte node id; unboxing any other type throws. Returns null for an
        /// untracked node. A byte or object argument selects this overload, while a Guid selects
        /// the deviceId overload.
        /// </summary>
        public HaDevice getHaDevice(object providerId)
        {
            ZWaveHaDevice device = null;
            if (devices.ContainsKey((byte)providerId))
            {
                device = devices[(byte)providerId];
            }
            return device;
        }

        /// <summary>
        /// Acts only on nodes whose exact type is GeneralThermostatV2. Failures, including an
        /// unknown deviceId, are logged and not rethrown.
        /// </summary>
        public void setSetPoint(System.Guid deviceId, string setPointName, decimal newTemperature)
        {
            try
            {
                HaDevice dev = getHaDevice(deviceId);
                ZWaveDevice device = getNativeDevice((byte)dev.providerDeviceId);
                if (device.GetType() == typeof(ControlThink.ZWave.Devices.Specific.GeneralThermostatV2))
                {
                    ControlThink.ZWave.Devices.Specific.GeneralThermostatV2 thermostat = ((ControlThink.ZWave.Devices.Specific.GeneralThermostatV2)device);
                    ControlThink.ZWave.Devices.ThermostatSetpointType setPointType;
                    // The name is matched case-insensitively against ThermostatSetpointType
                    // members, so the pointName values written by polling parse back here. A name
                    // that matches no member leaves the device unchanged.
                    if (Enum.TryParse<ControlThink.ZWave.Devices.ThermostatSetpointType>(setPointName, true, out setPointType))
                    {
                        // The device's current scale is kept, so newTemperature is read in that
                        // scale, Celsius or Fahrenheit.
                        var scale = thermostat.ThermostatSetpoints[setPointType].Temperature.Scale;
                        thermostat.ThermostatSetpoints[setPointType].Temperature = new Temperature(newTemperature, scale);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in setSetPoint:" + ex.Message);
            }
        }

        /// <summary>
        /// Reverses the poll mapping for GeneralThermostatV2 nodes only. Off prefers AutoOrLow over
        /// AutoOrHigh, and On prefers OnOrHigh over CirculationOrOff. If neither supported mode is
        /// offered, nothing is sent. Errors are logged only.
        /// </summary>
        public void setFanMode(System.Guid deviceId, SELNERIO.HA.DeviceController.Common.ThermoFanMode fanMode)
        {
            try
            {
                HaDevice dev = getHaDevice(deviceId);
                ZWaveDevice device = nativeController.Devices.GetByNodeID((byte)dev.providerDeviceId);
                if (device.GetType() == typeof(ControlThink.ZWave.Devices.Specific.GeneralThermostatV2))
                {
                    ControlThink.ZWave.Devices.Specific.GeneralThermostatV2 thermostat = ((ControlThink.ZWave.Devices.Specific.GeneralThermostatV2)device);
                    ControlThink.ZWave.Devices.ThermostatFanMode[] supportedModes = thermostat.SupportedThermostatFanModes;
                    if (fanMode == ThermoFanMode.Off) //Auto/High or Auto/Low
                    {
                        if (supportedModes.Contains(ThermostatFanMode.AutoOrLow))
                        {
                            thermostat.ThermostatFanMode = ThermostatFanMode.AutoOrLow;
                        }
                        else if (supportedModes.Contains(ThermostatFanMode.AutoOrHigh))
                        {
                            thermostat.ThermostatFanMode = ThermostatFanMode.AutoOrHigh;
                        }
                    }
                    else if (fanMode == ThermoFanMode.On) //Circulation Or Off/High
                    {
                        if (supportedModes.Contains(ThermostatFanMode.OnOrHigh))
                        {
                            thermostat.ThermostatFanMode = ThermostatFanMode.OnOrHigh;
                        }
                        else if (supportedModes.Contains(ThermostatFanMode.CirculationOrOff))
                        {
                            thermostat.ThermostatFanMode = ThermostatFanMode.CirculationOrOff;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Unable to setFanMode: " + ex.Message);
            }
        }

        /// <summary>
        /// The byte nodeId selects the object overload of getHaDevice. There is no try, so an
        /// untracked node or a failed write throws to the caller. Any mode other than Cool or Heat
        /// is sent as Off.
        /// </summary>
        public void setSystemMode(byte nodeId, ThermoSystemMode systemMode)
        {
            HaDevice dev = getHaDevice(nodeId);
            ZWaveDevice device = nativeController.Devices.GetByNodeID((byte)dev.providerDeviceId);
            if (device.GetType() == typeof(ControlThink.ZWave.Devices.Specific.GeneralThermostatV2))
            {
                ControlThink.ZWave.Devices.Specific.GeneralThermostatV2 thermostat = ((ControlThink.ZWave.Devices.Specific.GeneralThermostatV2)device);
                var modes = thermostat.SupportedThermostatModes;
                if (systemMode == ThermoSystemMode.Cool)
                {
                    thermostat.ThermostatMode = ThermostatMode.Cool;
                }
                else if (systemMode == ThermoSystemMode.Heat)
                {
                    thermostat.ThermostatMode = ThermostatMode.Heat;
                }
                else
                {
                    thermostat.ThermostatMode = ThermostatMode.Off;
                }
            }
        }
        /// <summary>
        /// Linear search over the tracked devices by HA device id, taken without the lock. Returns
        /// null when no device matches.
        /// </summary>
        public HaDevice getHaDevice(Guid deviceId)
        {
            return devices.Values.Where(d => d.deviceId == deviceId).FirstOrDefault();
        }
        /// <summary>
        /// Only stops the poll loop, which exits after its current sleep. The native controller
        /// stays connected.
        /// </summary>
        public void disconnect()
        {
            isOnline = false;
        }

        public void dispose()
        {
            isOnline = false;
        }

        /// <summary>
        /// Does nothing for Z-Wave devices.
        /// </summary>
        public void executeSpecialCommand(object deviceId, SpecialCommand command, object value)
        {
        }

        /// <summary>
        /// From this call on, polling reports untracked nodes as discovered devices.
        /// </summary>
        public void finishedTracking()
        {
            isFinishedInitialTracking = true;
        }


        /// <summary>
        /// Reloads the stick type and port from DBSettings, drops the current controller, and
        /// returns whether a freshly built one is connected, together with the getter's error text.
        /// </summary>
        public ControllerTestResult testController()
        {
            ControllerTestResult result = new ControllerTestResult() { result = false };
            zWaveControllerType = DBSettings.usbStickType;
            this.port = DBSettings.openZWaveComPort;
            try
            {
                // This access goes through the getter, so it may itself connect before
                // disconnecting. Failures are ignored because the field is cleared next in any
                // case.
                nativeController.Disconnect();
            }
            catch
            {
            }
            _nativeController = null;
            // The getter sees a null field and builds a new controller using the reloaded
            // settings.
            ControlThink.ZWave.ZWaveController controller = nativeController;
            result.result = controller.IsConnected;
            result.message = this.controllerErrorMessage;
            return result;
        }
        void associateNodeToGroup(byte nodeId)
        {
            ZWaveDevice node = getNativeDevice(nodeId);
        }

        /// <summary>
        /// Clears the loop flag and aborts the poll thread. On runtimes where Thread.Abort is
        /// unsupported, the exception is swallowed and the loop still ends through isOnline.
        /// </summary>
        public void stop()
        {
            try
            {
                isOnline = false;
                pollThread.Abort();
            }
            catch
            {
            }
        }

        /// <summary>
        /// lastCommunication and queuedCommandCount are fixed values. The poll settings come from
        /// the tracked HA device, so an untracked node throws to the caller.
        /// </summary>
        public SELNERIO.HA.DeviceController.Common.HaDeviceDetails getDeviceDetails(object providerDeviceId)
        {
            byte nodeId = (byte)providerDeviceId;
            ZWaveDevice device = getNativeDevice(nodeId);
            SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(nodeId);
            return new HaDeviceDetails { lastCommunication = new DateTime(2000, 01, 01), queuedCommandCount = 0, pollTimeSeconds = haDevice.pollDeviceSeconds, pollDevice = haDevice.pollDevice };
        }
        /// <summary>
        /// Waits in 1-second steps for the current poll pass to finish, for at most about 30
        /// seconds, which is when the timer task sets abortLoop. It returns true only if polling
        /// was still active when the wait ended.
        /// </summary>
        bool waitForQuietUsbStick()
        {
            bool abortLoop = false;
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(30000);
                abortLoop = true;
            });
            while (isPollingActive && !abortLoop)
            {
                Thread.Sleep(1000);
            }
            return isPollingActive;
        }
        /// <summary>
        /// Pauses polling, waits for the stick to go quiet, and starts add mode. It returns at once
        /// with instructions. The same result object is stored in commandStage, and the callback
        /// later fills it in for checkCommandStatus to report.
        /// </summary>
        public ZwaveCommandResult startAddDevice()
        {
            ZwaveCommandResult result = new ZwaveCommandResult() { commandId = System.Guid.NewGuid() };
            // Disable polling while using these command functions.
            pausePolling = true;
            waitForQuietUsbStick();
            try
            {

                // The callback runs when the stick leaves add mode. It sets commandCompleted
                // first, then overwrites success and message with the outcome.
                nativeController.BeginAddDevice(new AsyncCallback((i) =>
                    {
                        try
                        {
                            result.commandCompleted = true;
                            IAsyncResult ir = (IAsyncResult)i;
                            // A null device from EndAddDevice is treated as a failed add.
                            ZWaveDevice device = nativeController.EndAddDevice(ir);
                            if (device != null)
                            {
                                result.success = true;
                                result.message = String.Format("Successfully added new device of type {0}. Device will be available shortly.", device.GetType().ToString());
                            }
                            else
                            {
                                result.success = false;
                                result.message = "Unable to add new device. Please try again.";
                            }
                        }
                        catch (Exception ex)
                        {
                            result.success = false;
                            result.message = ex.Message;
                        }
                        // Unpause Polling once the stick has left add mode
                        pausePolling = false;

                    }), null);
                result.success = true;
                result.message = "Please move to a close proximity and activate the device you wish to add.";
                // The result is stored only when BeginAddDevice did not throw. On failure the
                // caller gets the error directly, and no entry exists for the command id.
                commandStage.Add(result.commandId, result);
            }
            catch (Exception ex)
            {
                // When add mode cannot start, polling resumes here because no callback will run.
                result.success = false;
                result.message = ex.Message;
                // Unpause Polling
                pausePolling = false;
            }
            return result;
        }

        /// <summary>
        /// Works like startAddDevice but for remove mode, and likewise stores its result for later
        /// status checks.
        /// </summary>
        public ZwaveCommandResult startRemoveDevice()
        {
            ZwaveCommandResult result = new ZwaveCommandResult() { commandId = System.Guid.NewGuid() };
            // Disable polling while using these command functions.
            pausePolling = true;
            waitForQuietUsbStick();
            try
            {

                nativeController.BeginRemoveDevice(new AsyncCallback((i) =>
                {
                    try
                    {
                        result.commandCompleted = true;
                        IAsyncResult ir = (IAsyncResult)i;
                        ZWaveDevice device = nativeController.EndRemoveDevice(ir);
                        if (device != null)
                        {
                            result.success = true;
                            result.message = String.Format("Successfully removed device.", device.GetType().ToString());
                            try
                            {
                                // The HA record update is best effort. Errors, including a removed
                                // node that was never tracked, are ignored.
                                DbHaDevice.setHidden(this.getHaDevice(device.NodeID).deviceId, false);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            result.success = false;
                            result.message = "Unable to remove device. Please try again.";
                        }
                    }
                    catch (Exception ex)
                    {
                        result.success = false;
                        result.message = ex.Message;
                    }
                    // Unpause Polling once the stick has left remove mode
                    pausePolling = false;

                }), null);
                result.success = true;
                result.message = "Please move to a close proximity and activate the device you wish to remove.";
                commandStage.Add(result.commandId, result);
            }
            catch (Exception ex)
            {
                result.success = false;
                result.message = ex.Message;
                // Unpause Polling
                pausePolling = false;
            }
            return result;

        }

        /// <summary>
        /// Runs the hard reset synchronously, so the result is already complete when returned. It
        /// is stored in commandStage only on success, and polling resumes whether the reset
        /// succeeded or not.
        /// </summary>
        public ZwaveCommandResult resetUsbStick()
        {
            ZwaveCommandResult result = new ZwaveCommandResult() { commandId = System.Guid.NewGuid() };
            // Disable polling while using these command functions.
            pausePolling = true;
            waitForQuietUsbStick();
            try
            {
                Logger.writeLog("About to reset USB stick");
                nativeController.HardReset();
                Logger.writeLog("Hard Reset complete");
                result.success = true;
                result.message = String.Format("Usb Stick has been reset");
                result.commandCompleted = true;
                this.commandStage.Add(result.commandId, result);
            }
            catch (Exception ex)
            {
                result.success = false;
                result.message = ex.Message;
                Logger.writeLog("Hard Reset error", ex);
            }
            // Unpause Polling
            pausePolling = false;
            return result;

        }


        /// <summary>
        /// Starts receiving configuration and stores the result for later checks. Polling resumes
        /// as soon as the call returns, not when the callback completes.
        /// </summary>
        public ZwaveCommandResult startReceiveNetworkUpdates()
        {
            ZwaveCommandResult result = new ZwaveCommandResult() { commandId = System.Guid.NewGuid() };
            // Disable polling while using these command functions.
            pausePolling = true;
            waitForQuietUsbStick();
            try
            {

                nativeController.BeginReceiveConfiguration(new AsyncCallback((i) =>
                {
                    try
                    {
                        result.commandCompleted = true;
                        IAsyncResult ir = (IAsyncResult)i;
                        // The boolean from EndReceiveConfiguration decides success. Exceptions
                        // become a failed result carrying their message.
                        if (nativeController.EndReceiveConfiguration(ir))
                        {
                            result.success = true;
                            result.message = String.Format("Successfully received network updates.");
                        }
                        else
                        {
                            result.success = false;
                            result.message = "Unable to receive network updates. Please try again.";
                        }
                    }
                    catch (Exception ex)
                    {
                        result.success = false;
                        result.message = ex.Message;
                    }

                }), null);
                result.success = true;
                result.message = "Please move to a close proximity to your controller. You are ready to begin receiving network updates.";
                commandStage.Add(result.commandId, result);
            }
            catch (Exception ex)
            {
                result.success = false;
                result.message = ex.Message;
            }
            // Unpause Polling
            pausePolling = false;
            return result;

        }

        /// <summary>
        /// Sends no command to the controller. It pauses polling, stores a successful result with
        /// instructions, and resumes polling.
        /// </summary>
        public ZwaveCommandResult startSendNetworkUpdates()
        {
            ZwaveCommandResult result = new ZwaveCommandResult() { commandId = System.Guid.NewGuid() };
            // Disable polling while using these command functions.
            pausePolling = true;
            waitForQuietUsbStick();
            try
            {
                result.success = true;
                result.message = "Please move to a close proximity to your controller. You are ready to begin receiving network updates.";
                commandStage.Add(result.commandId, result);
            }
            catch (Exception ex)
            {
                result.success = false;
                result.message = ex.Message;
            }
            // Unpause Polling
            pausePolling = false;
            return result;

        }

        /// <summary>
        /// Results by command id, written by the stick command methods and read by
        /// checkCommandStatus. Entries are never removed here, and asynchronous callbacks keep
        /// updating the stored objects after they are added.
        /// </summary>
        Dictionary<Guid, ZwaveCommandResult> commandStage = new Dictionary<Guid, ZwaveCommandResult>();
        /// <summary>
        /// Check the status of a zwave command. This function returns the command's result.
        /// </summary>
        /// <param name="commandId"></param>
        /// <returns></returns>
        public ZwaveCommandResult checkCommandStatus(Guid commandId)
        {
            // An unknown id, including one whose command failed to start, returns null.
            if (commandStage.ContainsKey(commandId))
            {
                return commandStage[commandId];
            }
            return null;
        }
        #endregion
    }
}
