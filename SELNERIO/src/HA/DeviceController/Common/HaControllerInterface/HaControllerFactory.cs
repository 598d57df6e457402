/*
 * Keeps one shared controller per key in a static, lock-guarded dictionary and wires each new
 * controller's events to the DeviceManager singleton. Controllers are either created from a
 * provider type and settings, or registered from an instance supplied by the caller.
 * addUnTrackedDevice is the discovery handler several controllers get: it saves an unknown device
 * to the database and loads it into the DeviceManager. forgetControllers stops and drops every
 * cached controller, so the next getController call builds fresh instances.
 */
namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    using global::SELNERIO.HA.DeviceController.Common.HaControllerInterface.Controllers;
    using global::SELNERIO.ZWave.BusinessObjects;
    using global::SELNERIO.Common;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    public class HaControllerFactory
    {
        /// <summary>
        /// Returns an HaController from the cache or informs how to create a new one if needed
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        static Dictionary<String, IHaController> controllers = new Dictionary<String, IHaController>();
        /// <summary>
        /// Guards every read and write of the controllers dictionary across all the static methods.
        /// </summary>
        static object syncObject = new object();


        /// <summary>
        /// Registers the given instance under its controllerName only if that name is not cached
        /// yet; otherwise the cached controller is returned and the argument is not wired or used.
        /// </summary>
        public static IHaController getController(IHaController controller)
        {
            lock (syncObject)
            {
                // The instance is cast to HaController to reach its events and callbacks, so it
                // must derive from HaController.
                if (!controllers.ContainsKey(controller.controllerName))
                {
                    (controller as HaController).onDiscoveredUnTrackedDevice += new DiscoveredUnTrackedDeviceHandler(addUnTrackedDevice);
                    (controller as HaController).setLogWriterCallback(DeviceManager.getDeviceManager());
                    (controller as HaController).setDbAccessCallback(DeviceManager.getDeviceManager());
                    (controller as HaController).PropertyChanged += haController_PropertyChanged;

                    (controller as HaController).onDeviceError += newZenZWave_onDeviceError;

                    controllers.Add(controller.controllerName, controller);
                }
            }
            return controllers[controller.controllerName];
        }

        /// <summary>
        /// Raises an alert only when controllerErrorMessage changes while hasControllerError is
        /// true; other property changes and senders that are not HaController are ignored.
        /// </summary>
        static void haController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "controllerErrorMessage")
            {
                HaController controller = sender as HaController;
                if (controller != null)
                {
                    if (controller.hasControllerError)
                    {
                        global::SELNERIO.ZWave.Data.Alert.createAlert(controller.controllerErrorMessage, 10);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up by name only and never creates a controller; unknown names return null.
        /// </summary>
        public static IHaController getController(String controllerName)
        {
            lock (syncObject)
            {
                if (controllers.ContainsKey(controllerName)) {
                    return controllers[controllerName];
                } else
                    return null;
            }
        }

        /// <summary>
        /// Select the default controller for the given protocol
        /// </summary>
        /// <param name="providerType"></param>
        /// <returns></returns>
        public static IHaController getController(DeviceProviderTypes providerType)
        {

            // Keys here are enum names such as "Clipsal", while the instance overload keys by
            // controllerName, so the two overloads fill the same entry only when those strings
            // match.
            lock (syncObject)
            {
                if (!controllers.ContainsKey(providerType.ToString()))
                {
                    switch (providerType)
                    {
                        // For Z-Wave, an XSTICK gets HaZWaveController, and any other stick gets
                        // HaZenZWaveController when the COM port is above 0; with neither, nothing
                        // is cached and the method returns null.
                        case DeviceProviderTypes.ZWave:
                            {
                                // Just one Z-Wave option
                                if (DBSettings.usbStickType == UsbStickType.XSTICK)
                                {
                                    HaZWaveController newZWave = new HaZWaveController(DBSettings.usbStickType, DBSettings.openZWaveComPort);
                                    newZWave.onDiscoveredUnTrackedDevice += new DiscoveredUnTrackedDeviceHandler(addUnTrackedDevice);
                                    newZWave.setLogWriterCallback(DeviceManager.getDeviceManager());
                                    newZWave.setDbAccessCallback(DeviceManager.getDeviceManager());

                                    newZWave.PropertyChanged += haController_PropertyChanged;
                                    controllers.Add(DeviceProviderTypes.ZWave.ToString(), newZWave);
                                }
                                else if (DBSettings.openZWaveComPort > 0)
                                {
                                    // Only the Zen controller gets scene, delay, recovery,
                                    // message, status and inclusion events forwarded to the
                                    // DeviceManager.
                                    HaZenZWaveController newZenZWave = new HaZenZWaveController(DBSettings.usbStickType, DBSettings.openZWaveComPort, DeviceManager.getDeviceManager());
                                    newZenZWave.PropertyChanged += haController_PropertyChanged;

                                    newZenZWave.onDiscoveredUnTrackedDevice += new DiscoveredUnTrackedDeviceHandler(addUnTrackedDevice);
                                    newZenZWave.setLogWriterCallback(DeviceManager.getDeviceManager());
                                    newZenZWave.setDbAccessCallback(DeviceManager.getDeviceManager());
                                    newZenZWave.onSceneActivatedByDevice += new HaController.SceneActivatedFromDeviceEventHandler(newZenZWave_onSceneActivatedByDevice);
                                    newZenZWave.onDeviceError += new HaController.DeviceErrorEventHandler(newZenZWave_onDeviceError);
                                    newZenZWave.onDeviceDelay += new HaController.DeviceDelayEventHander(newZenZWave_onDeviceDelay);
                                    newZenZWave.onDeviceRecovered += new HaController.DeviceRecoveredEventHandler(newZenZWave_onDeviceRecovered);
                                    newZenZWave.onDismissControllerMessage += new EventHandler(newZenZWave_onDismissControllerMessage);
                                    newZenZWave.onControllerRaiseMessage += new HaController.ControllerRaiseMessage(newZenZWave_onControllerRaiseMessage);
                                    newZenZWave.onStatusMessageReceived += new HaController.StatusMessageReceived(newZenZWave_onStatusMessageReceived);
                                    newZenZWave.onDeviceIncludeStatusChange += new HaController.DeviceIncludeStatusChangeEventHandler(newZenZWave_onDeviceIncludeStatusChange);
                                    controllers.Add(DeviceProviderTypes.ZWave.ToString(), newZenZWave);
                                }
                                break;
                            }
                        case DeviceProviderTypes.Clipsal:
                            {
                                // Building the Clipsal controller opens its sockets at once, while
                                // this lock is held.
                                HaClipsalController newClipsal = new HaClipsalController();
                                newClipsal.onDiscoveredUnTrackedDevice += new DiscoveredUnTrackedDeviceHandler(addUnTrackedDevice);
                                newClipsal.setLogWriterCallback(DeviceManager.getDeviceManager());
                                newClipsal.setDbAccessCallback(DeviceManager.getDeviceManager());

                                newClipsal.PropertyChanged += haController_PropertyChanged;
                                controllers.Add(DeviceProviderTypes.Clipsal.ToString(), newClipsal);
                                break;
                            }
                        case DeviceProviderTypes.XiaomiSensor:
                            {
                                // The Xiaomi sensor and recovery controllers get no discovery
                                // handler, so devices they find are not saved through
                                // addUnTrackedDevice.
                                HaCustomSensorController newSensorController = new HaCustomSensorController();
                                newSensorController.setLogWriterCallback(DeviceManager.getDeviceManager());
                                newSensorController.PropertyChanged += haController_PropertyChanged;
                                controllers.Add(DeviceProviderTypes.XiaomiSensor.ToString(), newSensorController);
                                break;
                            }
                        case DeviceProviderTypes.Recovery:
                            {
                                var newRecoveryController = new global::SELNERIO.HA.DeviceController.Common.HaControllerInterface.Controllers.RecoveryController();
                                newRecoveryController.setLogWriterCallback(DeviceManager.getDeviceManager());
                                newRecoveryController.PropertyChanged += haController_PropertyChanged;
                                controllers.Add(DeviceProviderTypes.Recovery.ToString(), newRecoveryController);
                                break;
                            }
                        case DeviceProviderTypes.Presence:
                            var newPresenceController = new global::SELNERIO.HA.DeviceController.Common.HaControllerInterface.Controllers.HaPhonePresenceController();
                            newPresenceController.setLogWriterCallback(DeviceManager.getDeviceManager());
                            newPresenceController.PropertyChanged += haController_PropertyChanged;
                            newPresenceController.onDiscoveredUnTrackedDevice += new DiscoveredUnTrackedDeviceHandler(addUnTrackedDevice);
                            controllers.Add(DeviceProviderTypes.Presence.ToString(), newPresenceController);
                            break;

                    }
                }
            }

            // The result is read after the lock is released, so a forgetControllers call running
            // at the same moment can make this return null.
            if (controllers.ContainsKey(providerType.ToString()))
            {
                return controllers[providerType.ToString()];
            }
            else
            {
                return null;
            }
        }

        static void newZenZWave_onDeviceIncludeStatusChange(InclusionStatus status)
        {
            DeviceManager.getDeviceManager().raiseDeviceInclusionStatusChange(status);
        }

        static void newZenZWave_onStatusMessageReceived(Guid? deviceId, bool showMessage, bool showPercent, String message, double percent)
        {
            DeviceManager.getDeviceManager().raiseShowStatus(deviceId, showMessage, showPercent, message, percent);
        }

        /// <summary>
        /// Each controller is stopped first, then the dictionary is replaced, so later lookups
        /// create new controllers instead of reusing stopped ones.
        /// </summary>
        public static void forgetControllers()
        {
            lock (syncObject)
            {
                foreach (KeyValuePair<string, Common.HaControllerInterface.IHaController> controller in controllers)
                {
                    controller.Value.stop();
                }

                controllers = new Dictionary<String, IHaController>();
            }
        }

        /// <summary>
        /// The delay is shown in whole seconds: 2400 ms becomes 2.4 and formats as "2 second
        /// delay".
        /// </summary>
        static void newZenZWave_onDeviceDelay(Guid deviceId, double delayMs)
        {
            DeviceManager.getDeviceManager().addHistory(deviceId, new global::SELNERIO.Common.DeviceChangeType() { changeType = global::SELNERIO.Common.ChangeType.DELAYED, changeTypeName = String.Format("{0:0} second delay", (delayMs / 1000.0)) });
        }

        static void newZenZWave_onControllerRaiseMessage(String message)
        {
            DeviceManager.getDeviceManager().raiseControllerMessage(message, "Message", true);
        }

        static void newZenZWave_onDismissControllerMessage(object sender, EventArgs e)
        {
            DeviceManager.getDeviceManager().raiseDismissControllerMessage();
        }

        static void newZenZWave_onDeviceRecovered(Guid deviceId)
        {
            DeviceManager.getDeviceManager().raiseDeviceRecovered(deviceId);
        }

        static void newZenZWave_onDeviceError(Guid deviceId, string message)
        {
            DeviceManager.getDeviceManager().raiseDeviceError(deviceId, message);
        }

        /// <summary>
        /// Failures from scene handling are swallowed so they do not reach the controller that
        /// raised the event.
        /// </summary>
        static void newZenZWave_onSceneActivatedByDevice(Guid deviceId, byte sceneId)
        {
            try
            {
                DeviceManager.getDeviceManager().raiseSceneActivatedByDevice(deviceId, sceneId);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves a device the database has not seen for this provider and id, disables polling for
        /// meter-type devices, and loads the saved record into the DeviceManager. It returns the
        /// new id, or new Guid() when the device was already known or saving failed, so callers
        /// cannot tell those two cases apart from the result.
        /// </summary>
        public static Guid addUnTrackedDevice(DeviceProviderTypes providerType, string controllerName, DeviceType deviceType, object providerId, string deviceName)
        {
            try
            {
                if (global::SELNERIO.ZWave.Data.DbHaDevice.getDevice(providerType, providerId) == null)
                {
                    // Haven't found this device in the database before, so add it.

                    byte zWaveId = 0;
                    // Only Z-Wave ids are read as a node byte: "5" gives 5, while a non-numeric id
                    // or one above 255 leaves 0. Other providers always store 0.
                    if (providerType == DeviceProviderTypes.ZWave)
                    {
                        byte.TryParse(providerId.ToString(), out zWaveId);
                    }

                    Guid deviceId = global::SELNERIO.ZWave.Data.DbHaDevice.saveDevice(null, zWaveId, providerId.ToString(), deviceName, deviceType.ToString(), providerType, controllerName);

                    // Turn off auto polling for some device types
                    try
                    {
                        // Energy-meter and power-sell types get polling disabled, and a failure
                        // here does not undo the save above.
                        switch (deviceType)
                        {
                            case DeviceType.ENERGY_METER:
                            case DeviceType.ENERGY_METER_DAY:
                            case DeviceType.ENERGY_METER_WEEK:
                            case DeviceType.ENERGY_METER_MONTH:
                            case DeviceType.ENERGY_METER_YEAR:
                            case DeviceType.POWER_SELECTOR_SELL:
                                {
                                    global::SELNERIO.ZWave.Data.DbHaDevice.setDisabledPolling(deviceId, true);
                                    break;
                                }
                        }
                    }
                    catch
                    {
                    }

                    // Load it into the devices in case the home does not support include devices (and won't raise OnDeviceAdded)
                    HaDeviceDto haDeviceDto = global::SELNERIO.ZWave.Data.DbHaDevice.getDevice(deviceId);
                    // Loading the device here means it appears even when no device-added event
                    // follows.
                    DeviceManager.getDeviceManager().addDevice(haDeviceDto);
                    return deviceId;
                }
                else
                {
                    Console.WriteLine("Received notice of new device, but device was already found previously. Ignoring.");
                }

            }
            catch (Exception e)
            {
                global::SELNERIO.Common.Logger.writeLog("Unable to add new device", e);
                Console.WriteLine("Unable to add new device: {0}", e.Message);
            }
            return new Guid();
        }

        /// <summary>
        /// Returns a snapshot copied under the lock, so callers can iterate it while controllers
        /// are added or forgotten.
        /// </summary>
        public static List<IHaController> getAllActiveController()
        {
            List<IHaController> result = new List<IHaController>();
            lock (syncObject)
            {
                foreach (KeyValuePair<string, IHaController> item in controllers)
                {
                    result.Add(item.Value);
                }
            }
            return result;
        }
    }
}
