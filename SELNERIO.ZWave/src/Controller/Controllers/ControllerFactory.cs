/*
 * Keeps one process-wide ControllerFactory that wraps a single static controller object and passes
 * device commands to it and its events back out. getController builds the instance lazily, and its
 * constructor calls createController. createController picks the controller type from
 * DBSettings.usbStickType, builds the controller and subscribes to its events. It passes on level
 * changes and found devices, and copies network-query and error state into DBSettings. Under
 * Autodetect, a timer probes for a ControlThink stick every ten seconds; once one is found, it
 * stores that type and calls createController again. Device operations go through only while
 * isConnected is true, and a controller error clears it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Data.SqlServerCe;
using System.Data.SqlClient;
using SELNERIO.Common;
using SELNERIO.ZWave.Data;
using SELNERIO.ZWave.Controller.Controllers.CtrlThink;
using SELNERIO.ZWave.BusinessObjects;

namespace SELNERIO.ZWave.Controller.Controllers
{
    public class ControllerFactory
    {
        /// <summary>
        /// Guards the lazy creation in getController.
        /// </summary>
        private static object controllerLock = new object();
        /// <summary>
        /// Static, so the built controller is shared by every factory instance, including one
        /// created after resetController.
        /// </summary>
        static IZController controller;
        public ControllerType controllerType { get; set; }
        /// <summary>
        /// Taken with TryEnter in createController; a call that finds it already held returns
        /// without building anything.
        /// </summary>
        private static object createControllerSync = new object();
        /// <summary>
        /// Set when a controller is built and cleared by a controller error; every gated method
        /// below checks it.
        /// </summary>
        public bool isConnected { get; set; }

        #region Events


        public event DeviceFoundEventHandler onDeviceFound;
        public event DeviceRemovedEventHandler onDeviceRemoved;
        public event DeviceLevelChanged onDeviceLevelChanged;

        /// <summary>
        /// Each raise method calls its event only when it has subscribers, and the handlers run
        /// synchronously on the thread that called the raise method.
        /// </summary>
        public void raiseLevelChanged(byte nodeId, byte newLevel, byte oldLevel)
        {
            if (onDeviceLevelChanged != null)
            {
                onDeviceLevelChanged(nodeId, newLevel, oldLevel);
            }
        }
        
        public void raiseOnDeviceFound(byte nodeId, string deviceName)
        {
            if (onDeviceFound != null)
            {
                onDeviceFound(nodeId, deviceName);
            }
        }

        public void raiseOnDeviceRemoved(byte nodeId)
        {
            if (onDeviceRemoved != null)
            {
                onDeviceRemoved(nodeId);
            }
        }
        #endregion
        static ControllerFactory instance;
        /// <summary>
        /// Private, so instances come only from getController. createController overwrites the
        /// given controllerType for every stick type except Autodetect.
        /// </summary>
        private ControllerFactory(ControllerType controllerType)
        {
            isConnected = false;
            this.controllerType = controllerType;
            createController();
        }

        /// <summary>
        /// Probes a ControlThink stick without touching the shared controller. A comPort above zero
        /// opens that port; otherwise the default constructor is used. Returns false whenever
        /// useControlThink is false.
        /// </summary>
        public static bool testController(bool useControlThink, int comPort)
        {
            if (useControlThink)
            {
                ControlThinkController target;
                if (comPort > 0)
                {
                    target = new ControlThinkController(comPort);
                }
                else
                {
                    target = new ControlThinkController();
                }
                return target.testController();
            }

           return false;
        }
        /// <summary>
        /// Lazy singleton under controllerLock. The first instance starts with type None, so under
        /// Autodetect createController builds nothing until the timer finds a stick.
        /// </summary>
        public static ControllerFactory getController()
        {
            lock (controllerLock)
            {
                if (instance == null)
                {
                    instance = new ControllerFactory(ControllerType.None);
                }
            }
            return instance;
        }

        /// <summary>
        /// Drops the cached instance, so the next getController builds a new one and runs
        /// createController again. The static controller field and the event subscriptions on it
        /// are left as they are.
        /// </summary>
        public static void resetController()
        {
            instance = null;
        }
        private void createController()
        {
            switch (DBSettings.usbStickType)
            {
                case UsbStickType.ControlThink:
                    this.controllerType = ControllerType.ControlThink;
                    break;
                case UsbStickType.Autodetect:
                    {
                        // Started once per factory, firing at once and then every ten seconds.
                        // controllerType stays as it was given, so with None the creation switch
                        // below builds nothing on this pass.
                        if (tmrCheckController == null)
                        {
                            tmrCheckController = new System.Threading.Timer(new TimerCallback(checkControllerConnection), null, TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(10));
                        }
                    }
                    break;
                default:
                    this.controllerType = ControllerType.OpenZWave;
                    break;
            }
           

            if (Monitor.TryEnter(createControllerSync))
            {
                try
                {
                    DBSettings.usbStickError = false;
                    // The OpenZWave type also gets a ControlThinkController, opened on
                    // DBSettings.openZWaveComPort. Any other type, such as None, leaves the
                    // controller field unchanged and isConnected false.
                    switch (controllerType)
                    {
                        case Controllers.ControllerType.ControlThink:
                            controller = new ControlThinkController();
                            this.isConnected = true;

                            break;
                        case Controllers.ControllerType.OpenZWave:
                            controller = new ControlThinkController(DBSettings.openZWaveComPort);
                            this.isConnected = true;
                            break;
                    }

                    // Handlers are attached and DBSettings is marked connected and no longer
                    // searching only when a controller exists.
                    if (controller != null)
                    {
                        controller.onDeviceLevelChanged += new DeviceLevelChanged(controller_onDeviceLevelChanged);
                        controller.onControllerError += new ControllerErrorEventHandler(controller_onControllerError);
                        controller.onNetworkQueryComplete += new EmptyEventHandler(controller_onNetworkQueryComplete);
                        controller.onNetworkQueryStart += new EmptyEventHandler(controller_onNetworkQueryStart);
                        controller.onDeviceFound += new DeviceFoundEventHandler(controller_onDeviceFound);
                        DBSettings.usbConnected = true;
                        DBSettings.usbStickSearching = false;
                    }
                }
                finally
                {
                    Monitor.Exit(createControllerSync);
                }
            }
        }

        void controller_onDeviceLevelChanged(byte nodeId, byte newLevel, byte oldLevel)
        {
            raiseLevelChanged(nodeId, newLevel, oldLevel);
        }

        void controller_onDeviceFound(byte nodeId, string deviceName)
        {
            raiseOnDeviceFound(nodeId, deviceName);
        }

        /// <summary>
        /// Network-query events only toggle DBSettings.hasActiveNetworkQuery.
        /// </summary>
        void controller_onNetworkQueryStart()
        {
            DBSettings.hasActiveNetworkQuery = true;
        }

        void controller_onNetworkQueryComplete()
        {
            DBSettings.hasActiveNetworkQuery = false;
        }

        /// <summary>
        /// Marks the factory disconnected, so the gated methods do nothing or return empty values,
        /// and flags the stick error in DBSettings; nothing here reconnects.
        /// </summary>
        void controller_onControllerError(string errorMessage)
        {
            this.isConnected = false;
            DBSettings.usbStickError = true;
        }
        static object syncControllerCheck = new object();
        Timer tmrCheckController;

        /// <summary>
        /// Timer callback. TryEnter makes a tick that overlaps a running probe return at once.
        /// Under Autodetect it tests for a ControlThink stick. On success it saves ControlThink as
        /// the stick type, stops the timer and rebuilds the controller through createController.
        /// Exceptions are swallowed, so a failed probe does not escape the timer thread.
        /// </summary>
        private void checkControllerConnection(object ignored)
        {
            if (Monitor.TryEnter(syncControllerCheck))
            {
                try
                {
                    switch (DBSettings.usbStickType)
                    {
                        case UsbStickType.ControlThink:
                            // For fixed stick types, a tick only updates controllerType and builds
                            // no controller.
                            controllerType = ControllerType.ControlThink;
                            break;
                        case UsbStickType.Autodetect:
                            DBSettings.usbStickSearching = true;
                            ControlThinkController controlThink = new ControlThinkController();
                            bool isValid = controlThink.testController();
                            if (isValid)
                            {
                                DBSettings.usbStickType = UsbStickType.ControlThink;
                                tmrCheckController.Dispose();
                                createController();
                                DBSettings.usbStickType = UsbStickType.ControlThink;
                            }
                            DBSettings.usbStickSearching = false;

                            break;
                        default:
                            controllerType = ControllerType.OpenZWave;
                            break;

                    }

                }
                catch (Exception)
                {
                }
                finally
                {
                    Monitor.Exit(syncControllerCheck);
                }
            }
        }
        /// <summary>
        /// Returns an empty list, rather than calling the controller, while disconnected.
        /// </summary>
        public List<RawZWaveDevice> getDevices()
        {
            if (isConnected)
            {
                return controller.getDevices();
            }
            return new List<RawZWaveDevice>();
        }

        /// <summary>
        /// While disconnected, logs the fact and returns a blank RawZWaveDevice instead of null.
        /// </summary>
        public RawZWaveDevice getDevice(byte nodeId, bool pollValues)
        {
            if (isConnected)
            {
                return controller.getDevice(nodeId, pollValues);
            }
            else
            {
                Logger.writeLog("isConnected = false, returning empty device");
                return new RawZWaveDevice();
            }
        }

        /// <summary>
        /// Returns 0 while disconnected.
        /// </summary>
        public byte getDeviceLevel(byte nodeId)
        {
            if (isConnected)
            {
                return controller.getDeviceCurrentLevel(nodeId);
            }
            return 0;
        }

        /// <summary>
        /// This setter and the ones below are silently ignored while disconnected.
        /// </summary>
        public void setDeviceLevel(byte nodeId, byte newLevel)
        {
            if (isConnected)
            {
                controller.setDeviceLevel(nodeId, newLevel);
            }
        }


        public void setPower(byte nodeId, bool poweredOn)
        {
            if (isConnected)
            {
                controller.setPowered(nodeId, poweredOn);
            }
        }

        public void setSetPoint(byte nodeId, string setPointName, decimal newTemperature)
        {
            if (isConnected)
            {
                controller.setSetPoint(nodeId, setPointName, newTemperature);
            }
        }
        public void setFanMode(byte nodeId, HA.DeviceController.Common.ThermoFanMode fanMode)
        {
            if (isConnected)
            {
                controller.setFanMode(nodeId, fanMode);
            }
        }

        public void setSystemMode(byte nodeId, HA.DeviceController.Common.ThermoSystemMode systemMode)
        {
            if (isConnected)
            {
                controller.setSystemMode(nodeId, systemMode);
            }
        }


        /// <summary>
        /// Unlike the other methods, disconnect and resetUsb do not check isConnected and call the
        /// static controller directly, so a controller must already have been built.
        /// </summary>
        public void disconnect()
        {
            controller.disconnectController();
        }
         
        /// <summary>
        /// The network configuration, add and remove methods start asynchronous controller
        /// operations that report through callback. While disconnected they do nothing and callback
        /// is not invoked.
        /// </summary>
        public void startBeginNetworkConfiguration(AsyncCallback callback)
        {
            if (isConnected)
            {
                controller.receiveNetworkUpdate(callback);
            }
        }

        public void startAddDevice(AsyncCallback callback)
        {
            if (isConnected)
            {
                controller.addDevice(callback);
            }
        }

        public void startRemoveDevice(AsyncCallback callback)
        {
            if (isConnected)
            {
                controller.removeDevice(callback);
            }
        }

        public void endReceiveNetworkConfiguration()
        {
            if (isConnected)
            {
                controller.endNetworkUpdate();
            }
        }

        public void resetUsb()
        {
            controller.resetUsbStick();
        }
    }
}
