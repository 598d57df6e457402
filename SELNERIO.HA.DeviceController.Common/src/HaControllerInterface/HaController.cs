using SELNERIO.HA.DeviceController.Common.Device;
using System;
using System.ComponentModel;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    /// <summary>
    /// Base class for device controllers; raise and callback helpers do nothing when no subscriber
    /// or callback is set.
    /// </summary>
    public class HaController : INotifyPropertyChanged
    {
        private string _controllerErrorMessage;
        private bool _hasControllerError;

        /// <summary>
        /// Raises PropertyChanged only on an actual change, so bindings update without redundant
        /// notifications.
        /// </summary>
        public string controllerErrorMessage 
        {
            get
            {
                return _controllerErrorMessage;
            }
            protected set
            {
                if (_controllerErrorMessage != value)
                {
                    _controllerErrorMessage = value;
                    onPropertyChanged("controllerErrorMessage");
                }
            }
        }

        public bool hasControllerError 
        {
            get
            {
                return _hasControllerError;
            }
            protected set
            {
                if (value != _hasControllerError)
                {
                    _hasControllerError = value;
                    onPropertyChanged("hasControllerError");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(string prop)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this,new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// Callback by which the controller will notify the server that a device has been discovered
        /// that is not currently being tracked by the server.
        /// </summary>
        public event DiscoveredUnTrackedDeviceHandler onDiscoveredUnTrackedDevice;

        /// <summary>
        /// Returns the id the server assigned, or null when no handler is attached.
        /// </summary>
        protected System.Nullable<Guid> raiseDiscoveredDeviceWithDeviceId(DeviceProviderTypes providerType, string controllerName, DeviceType deviceType, object providerDeviceId, string deviceName)
        {
            if(onDiscoveredUnTrackedDevice != null)
            {
                return onDiscoveredUnTrackedDevice(providerType, controllerName, deviceType, providerDeviceId, deviceName);
            }
            return null;
        }


        /// <summary>
        /// Callback for sending a progress status update, with percentage complete.
        /// </summary>
        /// <param name="deviceId">Device id of progressing operation. Null if inclusion/exclustion/global progress update.</param>
        /// <param name="message">Progress message text</param>
        /// <param name="percent">Percent Complete</param>
        /// <param name="showPercent">Flag to show percent</param>
        /// <param name="showMessage">Flag to show text message</param>
        public delegate void StatusMessageReceived(System.Nullable<Guid> deviceId, bool showMessage, bool showPercent, string message, double percent);
        public event StatusMessageReceived onStatusMessageReceived;

        /// <summary>
        /// The parameter order differs from the delegate; arguments are reordered here to match it.
        /// </summary>
        protected void raiseStatusMessage(System.Nullable<Guid> deviceId, string message, double percent, bool showPercent, bool showMessage)
        {
            if (onStatusMessageReceived != null)
            {
                onStatusMessageReceived(deviceId, showMessage, showPercent, message, percent);
            }
        }

        /// <summary>
        /// Callback by which the controller will notify the server of a change in the device interclusion status
        /// </summary>
        /// <param name="status"></param>
        public delegate void DeviceIncludeStatusChangeEventHandler(InclusionStatus status);
        public event DeviceIncludeStatusChangeEventHandler onDeviceIncludeStatusChange;

        protected void raiseDeviceInclusionStatusChange(InclusionStatus status)
        {
            if (onDeviceIncludeStatusChange != null)
            {
                onDeviceIncludeStatusChange(status);
            }
        }

        /// <summary>
        /// Same as raiseDiscoveredDeviceWithDeviceId, but the assigned id is discarded.
        /// </summary>
        protected void raiseDiscoveredDevice(DeviceProviderTypes providerType, string controllerName, DeviceType deviceType, object providerDeviceId, string deviceName)
        {
            if (onDiscoveredUnTrackedDevice != null)
            {
                onDiscoveredUnTrackedDevice(providerType, controllerName, deviceType, providerDeviceId, deviceName);
            }
        }

        public delegate void SceneActivatedFromDeviceEventHandler(Guid deviceId, byte sceneId);
        public event SceneActivatedFromDeviceEventHandler onSceneActivatedByDevice;
        protected void raiseSceneActivatedByDevice(Guid deviceId, byte sceneId)
        {
            if (onSceneActivatedByDevice != null)
            {
                onSceneActivatedByDevice(deviceId, sceneId);
            }
        }

        public delegate void DeviceErrorEventHandler(Guid deviceId, string message);
        public event DeviceErrorEventHandler onDeviceError;
        protected void raiseOnDeviceError(Guid deviceId, string message)
        {
            if (onDeviceError != null)
            {
                onDeviceError(deviceId, message);
            }
        }

        public delegate void DeviceDelayEventHander(Guid deviceId, double delayMs);
        public event DeviceDelayEventHander onDeviceDelay;
        protected void raiseOnDeviceDelay(Guid deviceId, double delayMs)
        {
            if (onDeviceDelay != null)
            {
                onDeviceDelay(deviceId, delayMs);
            }
        }

        public delegate void DeviceRecoveredEventHandler(Guid deviceId);
        public event DeviceRecoveredEventHandler onDeviceRecovered;
        protected void raiseOnDeviceRecovered(Guid deviceId)
        {
            if (onDeviceRecovered != null)
            {
                onDeviceRecovered(deviceId);
            }
        }

        public delegate void ControllerRaiseMessage(string message);
        public event ControllerRaiseMessage onControllerRaiseMessage;
        protected void raiseControllerMessage(string message)
        {
            if (onControllerRaiseMessage != null)
            {
                onControllerRaiseMessage(message);
            }
        }

        public event EventHandler onDismissControllerMessage;
        protected void dismissControllerMessage()
        {
            if (onDismissControllerMessage != null)
            {
                onDismissControllerMessage(this, new EventArgs());
            }
        }

        /// <summary>
        /// Stores an entry in the device's log (what getDeviceLogs reads) through the data access
        /// callback; nothing is stored until setDbAccessCallback is called.
        /// </summary>
        protected void logMessage(Guid deviceId, string logMessage, bool incomingMessage)
        {
            if (dbCallback != null)
            {
                dbCallback.addDeviceLog(deviceId, logMessage, incomingMessage);
            }
        }

        /// <summary>
        /// Set through setLogWriterCallback; until then every writeLog call does nothing.
        /// </summary>
        private LogWriterCallback logcallback;
        protected void writeLog(string message)
        {
            if(logcallback != null)
            {
                logcallback.writeLog(message);
            }
        }

        protected void writeLog(string message, Exception ex)
        {
            if (logcallback != null)
            {
                logcallback.writeLog(message,ex);
            }
        }

        protected void writeLog(string message, bool showConsole)
        {
            if (logcallback != null)
            {
                logcallback.writeLog(message,showConsole);
            }
        }

        /// <summary>
        /// Set through setDbAccessCallback; until then reads return null or empty and writes do
        /// nothing.
        /// </summary>
        DataAccessCallback dbCallback;
        protected string getDeviceMetadata(Guid deviceId, string dataName)
        {
            if (dbCallback != null)
            {
                return dbCallback.getDeviceMetaData(deviceId, dataName);
            }
            return null;
        }

        /// <summary>
        /// Server DB Settings use string key to store string value
        /// </summary>
        /// <param name="dbSettingName"></param>
        /// <returns></returns>
        protected string getDbSetting(string dbSettingName)
        {
            if (dbCallback != null)
            {
                return dbCallback.getDbSetting(dbSettingName);
            }
            // Returns an empty string here, while getDeviceMetadata returns null when there is no
            // callback.
            return "";
        }

        /// <summary>
        /// Server DB Settings use string key to store string value
        /// </summary>
        /// <param name="dbSettingName"></param>
        /// <param name="settingValue"></param>
        protected void setDbSetting(string dbSettingName, string settingValue)
        {
            if (dbCallback != null)
            {
                dbCallback.setDbSetting(dbSettingName, settingValue);
            }
        }

        protected void setDeviceMetadata(Guid deviceId, string dataName, string dataValue)
        {
            if (dbCallback != null)
            {
                dbCallback.setDeviceMetaData(deviceId, dataName, dataValue);
            }
        }

        /// <summary>
        /// This can be called if you want to save the device type (power, door, motion) to the DB
        /// some controllers may have power and metertaing switches and doors
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="deviceType"></param>
        public void saveDeviceType(Guid deviceId, DeviceType deviceType)
        {
            if (dbCallback != null)
            {
                dbCallback.saveDeviceType(deviceId, deviceType);
            }
        }

        public void setLogWriterCallback(LogWriterCallback callback)
        {
            logcallback = callback;
        }

        public void setDbAccessCallback(DataAccessCallback callback)
        {
            dbCallback = callback;
        }

        /**
         * Raise event that indicates there is a significant event to the device itself
         * like the device was armed or disarmed or something relating to the device as
         * it is using it.
         */
        protected void raiseDeviceEvent(DeviceEventArgs eventInfo)
        {
            if (this.onDeviceEvent != null)
            {
                this.onDeviceEvent(eventInfo);
            }
        }

        public event DeviceEventHandler onDeviceEvent;
    }
}
