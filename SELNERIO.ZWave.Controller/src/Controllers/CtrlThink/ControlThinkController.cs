/*
 * Wraps the ControlThink Z-Wave SDK behind IZController. One static ZWaveController is shared by
 * all instances and reached only through the controller property, which creates, reconnects and,
 * every 30 minutes, recycles it under a lock. Read methods turn SDK devices into RawZWaveDevice or
 * RawThermostat records through populateDevice. Write methods look a node up by id and set its
 * level, power or thermostat values. Add, remove and network-receive operations store the caller's
 * callback in one field and answer through wrapper callbacks, while controller level reports are
 * relayed as onDeviceLevelChanged.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using ControlThink.ZWave;
using ControlThink.ZWave.Devices;
using ControlThink;
using ControlThink.ZWave.Devices.Specific;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
// SELNERIO.Common also holds a Temperature (conversion helpers); here it is the SDK's value.
using Temperature = ControlThink.ZWave.Devices.Temperature;

#endregion

namespace SELNERIO.ZWave.Controller.Controllers.CtrlThink
{
    /// <summary>
    /// Instances differ only in comPort and their own event subscribers; whichever instance's
    /// access rebuilds the shared controller decides the port it connects on.
    /// </summary>
    public class ControlThinkController : IZController
    {
        #region Private Static Fields

        /// <summary>
        /// Guards creation, recycling and event hooking of the shared _controller across threads
        /// and instances; calls made on the returned controller run outside the lock.
        /// </summary>
        private static object controllerSync = new object();
        /// <summary>
        /// Compared with the current time in populateDevice to gate the device dump log line at
        /// five hours or more.
        /// </summary>
        private static DateTime lastDeviceDumpLog;
        /// <summary>
        /// Starts at DateTime.MinValue, so the very first property access already counts as more
        /// than 30 minutes overdue and recycles the controller it just created.
        /// </summary>
        private static DateTime lastControllerDisconnect;

        /// <summary>
        /// Shared by every instance; only the controller property assigns it.
        /// </summary>
        private static ZWaveController _controller;

        #endregion

        #region Private Fields

        /// <summary>
        /// Node ids already subscribed and added to group 1 by monitorDevice; replaced with an
        /// empty map whenever this instance hooks a new controller, since its entries refer to
        /// devices of the previous one.
        /// </summary>
        private Dictionary<byte, ZWaveDevice> monitoredDevices = new Dictionary<byte, ZWaveDevice>();
        /// <summary>
        /// One slot shared by receiveNetworkUpdate, addDevice and removeDevice; starting another of
        /// these before the first finishes replaces the callback the first will invoke.
        /// </summary>
        private AsyncCallback networkUpdateFinishedCallback;
        /// <summary>
        /// The shared controller this instance last hooked its events to.
        /// </summary>
        private ZWaveController hookedController;

        #endregion

        #region Private Properties

        /// <summary>
        /// This will make sure we are connected to the controller.  If not, it will try to connect.
        /// </summary>
        private ZWaveController controller
        {
            get
            {
                try
                {
                    lock (controllerSync)
                    {
                        // A null controller is created here so the recycle check can inspect it.
                        // On the first access it is unconnected with the timestamp still at
                        // MinValue, so it is disposed, the timestamp is set, and a fresh one is
                        // created and connected in the block below.
                        if (_controller == null)
                        {
                            _controller = new ZWaveController();
                        }

                        //Every 30 minutes we should disconnect and dispose so we don't hold a dead connection to the USB
                        if (new TimeSpan(DateTime.Now.Ticks - lastControllerDisconnect.Ticks).TotalMinutes >= 30)
                        {
                            // Devices are disposed before disconnecting; failures there are
                            // ignored so that the disconnect and dispose still run.
                            if (_controller.IsConnected)
                            {
                                try
                                {
                                    foreach (ZWaveDevice device in _controller.Devices)
                                    {
                                        device.Dispose();
                                    }
                                }
                                catch { }
                                _controller.Disconnect();
                            }
                            _controller.Dispose();
                            _controller = null;

                            // Reset only when a recycle actually ran, so the next recycle comes 30
                            // minutes after this access.
                            lastControllerDisconnect = DateTime.Now;
                        }

                        if (_controller == null)
                        {
                            _controller = new ZWaveController();

                            // comPort 0 uses the parameterless Connect; any other value is
                            // formatted as a port name, e.g. 3 becomes "com3".
                            if (comPort == 0)
                            {
                                _controller.Connect();
                            }
                            else
                            {
                                _controller.Connect("com" + comPort);
                            }
                        }

                        // Each instance hooks its events once on every new controller it sees,
                        // so each controller gets exactly one handler per event per instance.
                        if (hookedController != _controller)
                        {
                            // Comparing references hooks events once per controller object per
                            // instance; after a recycle the new controller gets fresh handlers,
                            // and the emptied map makes monitorDevice subscribe again.
                            hookedController = _controller;
                            monitoredDevices = new Dictionary<byte, ZWaveDevice>();
                            _controller.HailReceived += new ZWaveController.HailReceivedEventHandler(_controller_HailReceived);
                            _controller.LevelChanged += new ZWaveController.LevelChangedEventHandler(_controller_LevelChanged);
                        }

                        // Reconnects a controller that exists but has lost its connection, such as
                        // after disconnectController.
                        if (!_controller.IsConnected)
                        {
                            _controller.Connect();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged and reported through onControllerError instead of
                    // thrown, so callers receive whatever _controller holds, which can be null or
                    // unconnected.
                    Logger.writeLog(String.Format("Could not connect to ZWave Controller. Please make sure the USB stick is plugged in."), ex);
                    raiseErrorHandlerEvent("Could not connect to ControlThink USB Controller.");
                }

                return _controller;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Port number used whenever the shared controller is rebuilt or probed; 0 selects the
        /// parameterless Connect.
        /// </summary>
        public int comPort { get; set; }

        #endregion

        #region Constructor(s)

        public ControlThinkController()
        {
            comPort = 0;
        }

        public ControlThinkController(int comPort)
        {
            this.comPort = comPort;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a list of all the devices that are currently installed
        /// on the controller.  If an empty list is returned then there are no
        /// devices that are installed.
        /// </summary>
        /// <returns>A list of devices that are currently installed.</returns>
        public List<RawZWaveDevice> getDevices()
        {
            // Start and complete events bracket the scan, with one onDeviceFound per device in
            // between carrying the node id and the DeviceType name; an exception from a device
            // read skips the complete event.
            raiseOnNetworkQueryStartEvent();
            List<RawZWaveDevice> result = new List<RawZWaveDevice>();

            foreach (ZWaveDevice device in controller.Devices)
            {
                // Polling is on, so each device is queried for its live level or thermostat values
                // during the scan.
                RawZWaveDevice deviceCommon = populateDevice(device, true);
                raiseDeviceFound(deviceCommon.nodeId, deviceCommon.deviceType.ToString());
                result.Add(deviceCommon);
            }

            raiseOnNetworkQueryCompleteEvent();

            return result;
        }

        public RawZWaveDevice getDevice(byte nodeId, bool pollValues)
        {
            // If the lookup returns null, populateDevice returns a blank record with nodeId 0 and
            // isError false.
            ZWaveDevice device = controller.Devices.GetByNodeID(nodeId);
            return populateDevice(device, pollValues);
        }

        /// <summary>
        /// Subscribes to a sensor's level events and puts the controller's own node into the
        /// sensor's group 1, at most once per node id for each hooked controller.
        /// </summary>
        private void monitorDevice(ZWaveDevice device)
        {
            if (!monitoredDevices.ContainsKey(device.NodeID))
            {
                monitoredDevices.Add(device.NodeID, device);
                // device_LevelChanged only logs; values reach onDeviceLevelChanged through the
                // controller-level handler hooked in the controller property.
                device.LevelChanged += new ZWaveDevice.LevelChangedEventHandler(device_LevelChanged);

                // The controller's own node, looked up by its NodeID, is the device that gets
                // added to the sensor's group.
                ZWaveDevice me = controller.Devices.GetByNodeID(controller.NodeID);
                me.LevelChanged += new ZWaveDevice.LevelChangedEventHandler(device_LevelChanged);

                try
                {
                    bool controllerAlreadyInGroup = false;
                    // Group 1 is scanned first so the controller is not added twice when the
                    // sensor already lists it; errors from group access are logged and the device
                    // stays in the map.
                    foreach (ZWaveDevice existingDevice in device.Groups[1])
                    {
                        if (existingDevice.NodeID == controller.NodeID)
                        {
                            controllerAlreadyInGroup = true;
                            break;
                        }
                    }

                    int groupCount = device.Groups[1].Count;

                    if (!controllerAlreadyInGroup)
                    {
                        device.Groups[1].Add(me);
                    }
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Error in monitorDevice", ex);
                }
            }
        }

        /// <summary>
        /// Builds the record by exact runtime type name: GeneralThermostatV2 yields a
        /// RawThermostat, three sensor types are set up for monitoring, and everything else is read
        /// as a level device. With pollValues false no device values are queried, so the result
        /// carries type and node id but no name.
        /// </summary>
        private RawZWaveDevice populateDevice(ZWaveDevice device, bool pollValues)
        {
            RawZWaveDevice toReturn = new RawZWaveDevice();
            toReturn.isError = false;

            // A null device gives a default record: nodeId 0, level 0, no name, default
            // deviceType, isError false.
            if (device == null)
            {
                return toReturn;
            }

            try
            {
                // Logs the node id, SDK class and mapped DeviceType when at least five hours
                // separate now from lastDeviceDumpLog; any failure while building the line is
                // ignored.
                if (new TimeSpan(DateTime.Now.Ticks - lastDeviceDumpLog.Ticks).TotalHours >= 5)
                {
                    Logger.writeLog(String.Format("Found device {0} of type {1} & Internal type of {2}: ", device.NodeID.ToString(), device.GetType().ToString(), getDeviceType(device)));
                }
            }
            catch { }

            //Detect internal types
            switch (device.GetType().ToString())
            {
                // Matches on the full type name string, so subclasses of these SDK types fall
                // through to the default case.
                case "ControlThink.ZWave.Devices.Specific.GeneralThermostatV2":
                    try
                    {
                        // Replaces the base record with a RawThermostat, whose constructor
                        // prepares the empty set-point list that is filled below.
                        toReturn = new RawThermostat();
                        toReturn.deviceType = DeviceType.Thermostat;

                        GeneralThermostatV2 thermostat = (GeneralThermostatV2)device;

                        #region Poll (some) Thermostat Values
                        if (pollValues)
                        {

                            #region Refresh Temp
                            // Each thermostat read sits in its own try, so one failing query sets
                            // isError while the remaining values are still attempted.
                            try
                            {
                                //Refresh Temp
                                ((RawThermostat)toReturn).currentThermTempC = (thermostat.ThermostatTemperature.ToCelsius());
                                ((RawThermostat)toReturn).currentThermTempF = (thermostat.ThermostatTemperature.ToFahrenheit());                                
                            }
                            catch (Exception ex)
                            {
                                Logger.writeLog(String.Format("Unable to query temp from device {0}: {1}", device.NodeID, ex.Message));
                                toReturn.isError = true;
                            }
                            #endregion

                            #region Refresh Fan Mode
                            try
                            {
                                //Refresh Fan Mode
                                ThermostatFanMode fanMode = thermostat.ThermostatFanMode;

                                // Fan modes fold into the two this layer knows: Auto or AutoLow
                                // become Auto, On or LowOn become On; any other mode leaves the
                                // default value.
                                switch (fanMode)
                                {
                                    case ThermostatFanMode.Auto:
                                    case ThermostatFanMode.AutoLow:
                                        ((RawThermostat)toReturn).thermostatFanMode = ThermoFanMode.Auto;
                                        break;
                                    case ThermostatFanMode.On:
                                    case ThermostatFanMode.LowOn:
                                        ((RawThermostat)toReturn).thermostatFanMode = ThermoFanMode.On;
                                        break;
                                    default:
                                        //We do not handle anything else
                                        break;
                                }
                            }
                            catch
                            {
                                toReturn.isError = true;
                            }
                            #endregion

                            #region Refresh Operation (System) Mode
                            try
                            {
                                //Refresh Operation Mode
                                ThermostatMode opMode = thermostat.ThermostatMode;

                                // Auto, HeatCool and Fan are all reported as Cool, Heat and
                                // AuxHeat as Heat, and Off as Off; any other mode leaves the
                                // default.
                                switch (opMode)
                                {
                                    case ThermostatMode.Cool:
                                    case ThermostatMode.Auto:
                                    case ThermostatMode.HeatCool:
                                    case ThermostatMode.Fan:
                                        ((RawThermostat)toReturn).thermostatSystemMode = ThermoSystemMode.Cool;
                                        break;
                                    case ThermostatMode.Heat:
                                    case ThermostatMode.AuxHeat:
                                        ((RawThermostat)toReturn).thermostatSystemMode = ThermoSystemMode.Heat;
                                        break;
                                    case ThermostatMode.Off:
                                        ((RawThermostat)toReturn).thermostatSystemMode = ThermoSystemMode.Off;
                                        break;
                                    default:
                                        //Not handling anything else
                                        break;
                                }
                            }
                            catch
                            {
                                toReturn.isError = true;
                            }
                            #endregion
                            #region Refresh Set Points
                            try
                            {
                                //Refresh Set Points
                                foreach (ThermostatSetpointType setPointType in thermostat.SupportedThermostatSetpoints)
                                {
                                    // Each supported setpoint is stored under its enum name with
                                    // the raw value in the device's own scale, without conversion;
                                    // setSetPoint parses that name back.
                                    Temperature thermoTemp = thermostat.ThermostatSetpoints[setPointType].Temperature;
                                    ((RawThermostat)toReturn).thermostatSetPoints.Add(new SELNERIO.HA.DeviceController.Common.Device.ZWave.ThermoSetPoint() { pointName = setPointType.ToString(), temperature = thermoTemp.Value});
                                }
                            }
                            catch
                            {
                                toReturn.isError = true;
                            }
                            #endregion
                            #region Refresh Fan State (if running or stopped)
                            // Any fan state other than Off is reported as On.
                            try
                            {
                                //Refresh Fan State
                                if (thermostat.ThermostatFanState == ControlThink.ZWave.Devices.ThermostatFanState.Off)
                                {
                                    ((RawThermostat)toReturn).thermostatFanState = ThermoFanState.Off;
                                }
                                else
                                {
                                    ((RawThermostat)toReturn).thermostatFanState = ThermoFanState.On;
                                }                                
                            }
                            catch (Exception ex)
                            {
                                toReturn.isError = true;
                            }
                            #endregion
                            #region Refresh (Cool/Heat) State

                            // Not wrapped in its own try: a failure here reaches the outer catch,
                            // which sets isError and logs, while the values read earlier stay
                            // filled.
                            ThermostatOperatingState operationState = thermostat.ThermostatOperatingState;

                            // Only the Cool and Heat operating states map through; every other
                            // state becomes Off.
                            switch (operationState)
                            {
                                case ThermostatOperatingState.Cool:
                                    ((RawThermostat)toReturn).thermostatSystemState = ThermoSystemMode.Cool;
                                    break;
                                case ThermostatOperatingState.Heat:
                                    ((RawThermostat)toReturn).thermostatSystemState = ThermoSystemMode.Heat;
                                    break;
                                default:
                                    ((RawThermostat)toReturn).thermostatSystemState = ThermoSystemMode.Off;
                                    break;
                            }
                            #endregion
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        toReturn.isError = true;
                        Logger.writeLog("Error during Thermostat query and setup:" + ex.Message);
                    }
                    break;
                case "ControlThink.ZWave.Devices.Specific.RoutingMultilevelSensor":
                case "ControlThink.ZWave.Devices.BinarySensor":
                case "ControlThink.ZWave.Devices.Specific.RoutingBinarySensor":
                    // Turning polling off also keeps the name read below from running for sensors;
                    // monitorDevice subscribes to their level changes instead.
                    device.PollEnabled = false;
                    toReturn.deviceType = DeviceType.Sensor;

                    monitorDevice(device);

                    // Sensor records are always flagged isError, whether or not polling was
                    // requested.
                    toReturn.isError = true;
                    break;
                default:
                    #region Standard Devices
                    // Only timeout, not-responding and busy exceptions are caught and flagged; any
                    // other exception from the level read propagates out of populateDevice and out
                    // of getDevices.
                    if (pollValues)
                    {
                        try
                        {
                            toReturn.level = device.Level;
                        }
                        catch (CommandTimeoutException ex1)
                        {
                            //Device is offline
                            toReturn.isError = true;
                        }
                        catch (DeviceNotRespondingException ex2)
                        {
                            //Device is offline
                            toReturn.isError = true;
                        }
                        catch (DeviceBusyException ex3)
                        {
                            //Device is offline
                            toReturn.isError = true;
                        }
                    }
                    #endregion

                    //Get Device Type
                    toReturn.deviceType = getDeviceType(device);
                    break;
            }

            #region Get Node Id
            try
            {
                // Read after the type switch so every branch, including the thermostat branch that
                // replaced the record, gets the node id.
                toReturn.nodeId = device.NodeID;
            }
            catch { };
            #endregion
            #region Get Name
            try
            {
                // The name is queried only when polling is both requested and enabled on the
                // device, so sensors never get one; errors are ignored.
                if (device.PollEnabled && pollValues)
                {
                    toReturn.name = device.Name;
                }
            }
            catch (Exception ex)
            {

            }
            #endregion


            return toReturn;
        }

        /// <summary>
        /// oldLevel is supplied by the caller; the only shown caller passes 0.
        /// </summary>
        private void raiseLevelChangedEvent(byte nodeId, byte newLevel, byte oldLevel)
        {
            if (onDeviceLevelChanged != null)
            {
                onDeviceLevelChanged(nodeId, newLevel, oldLevel);
            }
        }

        /// <summary>
        /// Logs only; a sender that is not a ZWaveDevice is logged as node -1.
        /// </summary>
        private void device_LevelChanged(object sender, LevelChangedEventArgs e)
        {
            try
            {
                Logger.writeLog(String.Format("Received LevelChanged event from node Id {0} to level {1}", (sender as ZWaveDevice == null ? -1 : (sender as ZWaveDevice).NodeID), e.Level.ToString()));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Relays controller-wide level reports as onDeviceLevelChanged with the origin node id,
        /// the new level and 0 as the old level; exceptions, including those thrown by subscribers,
        /// are swallowed.
        /// </summary>
        private void _controller_LevelChanged(object sender, ZWaveController.LevelChangedEventArgs e)
        {
            try
            {
                raiseLevelChangedEvent(e.OriginDevice.NodeID, e.Level, 0);
            }
            catch { }
        }

        private void _controller_HailReceived(object sender, ZWaveController.HailReceivedEventArgs e)
        {

        }

        /// <summary>
        /// Compares exact types rather than inheritance, and any unlisted type defaults to Light;
        /// e.g. BinaryPowerSwitch gives BasicLight and BinarySceneSwitch gives Button.
        /// </summary>
        private static DeviceType getDeviceType(ZWaveDevice device)
        {
            if (device.GetType() == typeof(MultilevelSceneSwitch))
            {
                return DeviceType.Light;
            }
            if (device.GetType() == typeof(MultilevelPowerSwitch))
            {
                return DeviceType.Light;
            }
            if (device.GetType() == typeof(PortableRemoteController))
            {
                return DeviceType.ZWaveController;
            }
            if (device.GetType() == typeof(BinaryPowerSwitch))
            {
                return DeviceType.BasicLight;
            }
            if (device.GetType() == typeof(GeneralThermostatV2))
            {
                return DeviceType.Thermostat;
            }
            if (device.GetType() == typeof(PcController))
            {
                return DeviceType.ZWaveController;
            }
            if (device.GetType() == typeof(BinarySceneSwitch))
            {
                return DeviceType.Button;
            }
            return DeviceType.Light;
        }

        public byte getDeviceCurrentLevel(byte nodeId)
        {
            try
            {
                // A missing node or a failed read is logged with the node id and rethrown with its
                // original stack.
                return controller.Devices.GetByNodeID(nodeId).Level;
            }
            catch (Exception ex)
            {
                Logger.writeLog(String.Format("Error in getDeviceCurrentLevel for nodeId {0}: {1}", nodeId, ex.Message));
                throw;
            }
        }

        public void setDeviceLevel(byte nodeId, byte newLevel)
        {
            // No error handling here: lookup or command failures reach the caller, unlike
            // setSetPoint and setFanMode, which log and swallow them.
            ZWaveDevice device = controller.Devices.GetByNodeID(nodeId);
            device.Level = newLevel;
        }

        public void setPowered(byte nodeId, bool poweredOn)
        {
            ZWaveDevice device = controller.Devices.GetByNodeID(nodeId);

            if (poweredOn)
            {
                device.PowerOn();
            }
            else
            {
                device.PowerOff();
            }
        }

        public void setSetPoint(byte nodeId, string setPointName, decimal newTemperature)
        {
            try
            {
                ZWaveDevice device = controller.Devices.GetByNodeID(nodeId);
                if (device.GetType() == typeof(GeneralThermostatV2))
                {
                    GeneralThermostatV2 thermostat = (GeneralThermostatV2)device;

                    ThermostatSetpointType setpointType;
                    // The parse is case-insensitive, so names stored by populateDevice from the
                    // enum round-trip; an unknown name, or a device that is not exactly
                    // GeneralThermostatV2, changes nothing.
                    if (Enum.TryParse<ThermostatSetpointType>(setPointName, true, out setpointType))
                    {
                        // Keeps the scale the device currently reports, so newTemperature is read
                        // in that scale, e.g. 72 on a Fahrenheit setpoint sets 72 F.
                        TemperatureScale tempScale = thermostat.ThermostatSetpoints[setpointType].Temperature.Scale;
                        thermostat.ThermostatSetpoints[setpointType].Temperature = new Temperature(newTemperature, tempScale);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in setSetPoint:" + ex.Message);
            }
        }

        public void setFanMode(byte nodeId, ThermoFanMode fanMode)
        {
            try
            {
                ZWaveDevice device = controller.Devices.GetByNodeID(nodeId);

                if (device.GetType() == typeof(GeneralThermostatV2))
                {
                    GeneralThermostatV2 thermostat = (GeneralThermostatV2)device;
                    ThermostatFanMode[] supportedModes = thermostat.SupportedThermostatFanModes;

                    // Picks the first supported variant, Auto before AutoLow and On before LowOn;
                    // if neither variant is supported, the fan mode is left unchanged.
                    if (fanMode == ThermoFanMode.Auto)
                    {
                        if (supportedModes.Contains<ThermostatFanMode>(ThermostatFanMode.Auto))
                        {
                            thermostat.ThermostatFanMode = ThermostatFanMode.Auto;

                        }
                        else if (supportedModes.Contains<ThermostatFanMode>(ThermostatFanMode.AutoLow))
                        {
                            thermostat.ThermostatFanMode = ThermostatFanMode.AutoLow;
                        }
                    }
                    else if (fanMode == ThermoFanMode.On)
                    {
                        if (supportedModes.Contains<ThermostatFanMode>(ThermostatFanMode.On))
                        {
                            thermostat.ThermostatFanMode = ThermostatFanMode.On;
                        }
                        else if (supportedModes.Contains<ThermostatFanMode>(ThermostatFanMode.LowOn))
                        {
                            thermostat.ThermostatFanMode = ThermostatFanMode.LowOn;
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
        /// Heat and Cool map directly and any other ThermoSystemMode sends Off; there is no try, so
        /// failures reach the caller.
        /// </summary>
        public void setSystemMode(byte nodeId, ThermoSystemMode systemMode)
        {
            ZWaveDevice device = controller.Devices.GetByNodeID(nodeId);

            if (device.GetType() == typeof(GeneralThermostatV2))
            {
                GeneralThermostatV2 thermostat = (GeneralThermostatV2)device;
                ThermostatMode[] supportedModes = thermostat.SupportedThermostatModes;

                if (systemMode == ThermoSystemMode.Heat)
                {
                    thermostat.ThermostatMode = ThermostatMode.Heat;
                }
                else if (systemMode == ThermoSystemMode.Cool)
                {
                    thermostat.ThermostatMode = ThermostatMode.Cool;
                }
                else
                {
                    thermostat.ThermostatMode = ThermostatMode.Off;
                }
            }
        }

        /// <summary>
        /// The caller's callback is later invoked with null rather than the SDK result, so it only
        /// learns that the receive finished.
        /// </summary>
        public void receiveNetworkUpdate(AsyncCallback callback)
        {
            networkUpdateFinishedCallback = callback;
            AsyncCallback wrapperCallback = new AsyncCallback(controllerFinished);
            controller.BeginReceiveConfiguration(wrapperCallback, null);
        }

        private void controllerFinished(object rawAsyncResult)
        {
            networkUpdateFinishedCallback(null);
        }

        /// <summary>
        /// Passes "AddDevice" as the async state so the shared completion handler picks the
        /// matching End call; if the start fails, the callback runs at once with the exception
        /// text.
        /// </summary>
        public void addDevice(AsyncCallback callback)
        {
            try
            {
                networkUpdateFinishedCallback = callback;
                AsyncCallback wrapperCallback = new AsyncCallback(addDeviceFinished);
                controller.BeginAddDevice(wrapperCallback, "AddDevice");
            }
            catch (Exception ex)
            {
                ControllerAsyncResult failedResult = new ControllerAsyncResult();
                failedResult.message = ex.Message;
                callback(failedResult);
            }
        }

        /// <summary>
        /// Completion for both add and remove: branches on the state string, raises onDeviceFound
        /// or onDeviceRemoved for a returned device, and hands the stored callback a
        /// ControllerAsyncResult whose message is empty on success or holds the exception text. A
        /// state matching neither branch still calls back with an empty message.
        /// </summary>
        public void addDeviceFinished(object rawAsyncResult)
        {
            IAsyncResult asyncResult = rawAsyncResult as IAsyncResult;
            ControllerAsyncResult newResult = new ControllerAsyncResult();
            newResult.message = "";

            if (asyncResult.AsyncState.ToString() == "AddDevice")
            {
                try
                {
                    ZWaveDevice device = controller.EndAddDevice(asyncResult);

                    if (device != null)
                    {
                        raiseDeviceFound(device.NodeID, getDeviceType(device).ToString());
                    }
                }
                catch (Exception ex)
                {
                    newResult.message = ex.Message;
                }
            }
            else if (asyncResult.AsyncState.ToString() == "RemoveDevice")
            {
                try
                {
                    ZWaveDevice device = controller.EndRemoveDevice(asyncResult);
                    if (device != null)
                    {
                        raiseDeviceRemoved(device.NodeID);
                    }
                }
                catch (Exception ex)
                {
                    newResult.message = ex.Message;
                }
            }

            networkUpdateFinishedCallback(newResult);
        }

        public void removeDevice(AsyncCallback callback)
        {
            try
            {
                networkUpdateFinishedCallback = callback;
                // Shares addDeviceFinished; the "RemoveDevice" state selects EndRemoveDevice
                // there.
                AsyncCallback wrapperCallback = new AsyncCallback(addDeviceFinished);
                controller.BeginRemoveDevice(wrapperCallback, "RemoveDevice");
            }
            catch (Exception ex)
            {
                ControllerAsyncResult failedResult = new ControllerAsyncResult();
                failedResult.message = ex.Message;
                callback(failedResult);
            }
        }

        public void endNetworkUpdate()
        {

        }

        public void resetUsbStick()
        {
            // Reading the property may reconnect or recycle first, and it returns null only when
            // creation failed, which this check catches; the property is read again for the call.
            if (controller != null)
            {
                controller.HardReset();
            }
        }

        public void disconnectController()
        {
            try
            {
                // Errors are ignored; the next controller access sees IsConnected false and
                // reconnects.
                controller.Disconnect();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Probes the configured port with a separate ZWaveController, leaving the shared one
        /// alone; true means Connect did not throw, and the probe is disconnected either way.
        /// </summary>
        public bool testController()
        {

            ZWaveController testController = null;
            try
            {
                testController = new ZWaveController();
                if (comPort == 0)
                {
                    testController.Connect();
                }
                else
                {
                    testController.Connect("com" + comPort);
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                if (testController != null)
                {
                    if (testController.IsConnected)
                    {
                        testController.Disconnect();
                    }
                }
            }
        }

        #endregion

        #region Events

        #region Controller Error Event

        public event ControllerErrorEventHandler onControllerError;

        /// <summary>
        /// Raised only from the controller property when connecting fails.
        /// </summary>
        private void raiseErrorHandlerEvent(String error)
        {
            if (onControllerError != null)
            {
                onControllerError(error);
            }
        }

        #endregion

        #region Device Level Changed
        public event DeviceLevelChanged onDeviceLevelChanged;
        #endregion

        #region Network Query Start Event

        public event EmptyEventHandler onNetworkQueryStart;

        public event EmptyEventHandler onNetworkQueryComplete;

        public event DeviceFoundEventHandler onDeviceFound;

        public event DeviceRemovedEventHandler onDeviceRemoved;

        /// <summary>
        /// deviceName is the DeviceType enum name, not the device's own name, in both shown
        /// callers.
        /// </summary>
        private void raiseDeviceFound(byte nodeId, String deviceName)
        {
            if (onDeviceFound != null)
            {
                onDeviceFound(nodeId, deviceName);
            }
        }

        private void raiseDeviceRemoved(byte nodeId)
        {
            if (onDeviceRemoved != null)
            {
                onDeviceRemoved(nodeId);
            }
        }

        private void raiseOnNetworkQueryStartEvent()
        {
            if (onNetworkQueryStart != null)
            {
                onNetworkQueryStart();
            }
        }

        private void raiseOnNetworkQueryCompleteEvent()
        {
            if (onNetworkQueryComplete != null)
            {
                onNetworkQueryComplete();
            }
        }
        #endregion

        #endregion
    }
}
