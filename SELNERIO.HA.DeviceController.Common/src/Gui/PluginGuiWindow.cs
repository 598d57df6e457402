/*
 * Base WPF window for plugin screens that forwards every host request to one IPluginGuiProxy, set
 * through setWebServiceProxyCallback. Each wrapper checks the proxy first. Before one is set,
 * calls do nothing and return a default Guid, null or a new empty list instead of throwing.
 * Because the proxy is static, setting it once serves every window instance, and it must be set
 * before any window's data calls have an effect.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Collections.Concurrent;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
using SELNERIO.HA.DeviceController.Common.Device;


namespace SELNERIO.HA.DeviceController.Common.Gui
{
    /// <summary>
    /// This Window can be used to provide a window to the UI for a PlugIn object.
    /// </summary>
    public class PluginGuiWindow : Window
    {
        /// <summary>
        /// Shared by every PluginGuiWindow and subclass, so replacing it redirects windows that are
        /// already open too.
        /// </summary>
        private static IPluginGuiProxy callback = null;

        /// <summary>
        /// Passing null switches all windows back to the no-op fallbacks.
        /// </summary>
        public static void setWebServiceProxyCallback(IPluginGuiProxy callback)
        {
            PluginGuiWindow.callback = callback;
        }

        /// <summary>
        /// Protected, so only derived windows can register devices; returns the id the proxy gives
        /// back, or a default Guid when no proxy is set.
        /// </summary>
        protected Guid addDevice(DeviceProviderTypes provider, string controllerName, DeviceType deviceType, object providerDeviceId, string deviceName)
        {
            if (callback != null)
            {
                return callback.addDevice(provider, controllerName, deviceType, providerDeviceId, deviceName);
            }

            return new Guid();
        }

        /// <summary>
        /// Forwards to the proxy's saveDeviceMetaData; with no proxy the value is silently dropped.
        /// </summary>
        protected void setDeviceMetaData(Guid deviceId, string dataName, string dataValue)
        {
            if (callback != null)
            {
                callback.saveDeviceMetaData(deviceId, dataName, dataValue);
            }
        }

        /// <summary>
        /// Returns null both when no proxy is set and whenever the proxy itself returns null, so a
        /// null result does not show which case occurred.
        /// </summary>
        protected string getDeviceMetaData(Guid deviceId, string dataName)
        {
            if (callback != null)
            {
                return callback.getDeviceMetaData(deviceId, dataName);
            }

            return null;
        }

        /**
         * Retrieve Named Setting data.  This string value can be used
         * to store any type of string including JSON objects.
         */
        public string getSetting(string settingId)
        {
            // Null here can mean no proxy, so callers storing JSON need to handle null before
            // parsing.
            if (callback != null)
            {
                return callback.getSetting(settingId);
            }
            return null;
        }

        /**
         * Save a named setting to the persistent store.  This setting can
         * hold any string including JSON objects.
         */
        public void setSetting(string settingId, string settingValue)
        {
            // Without a proxy the setting is not persisted, and a later getSetting returns null.
            if (callback != null)
            {
                callback.setSetting(settingId, settingValue);
            }
        }

        /// <summary>
        /// Each call without a proxy returns a fresh empty list, so adding to it changes nothing on
        /// the host.
        /// </summary>
        public List<SecurityPasswordDto> getSecurityPasswords() 
        {
            if (callback != null) 
            {
                return callback.getSecurityPasswords();
            }
            return new List<SecurityPasswordDto>();
        }

        /// <summary>
        /// Forwards all seven arguments in the same order; the permission flags are not checked
        /// here.
        /// </summary>
        public Guid saveSecurityPassword(Guid? passwordId, string password, string passwordName, bool viewAllDevices, bool interactAllDevices, bool viewAllScenes, bool active) 
        {
            if (callback != null) 
            {
                return callback.saveSecurityPassword(passwordId, password, passwordName, viewAllDevices, interactAllDevices, viewAllScenes, active);
            }
            return new Guid();
        }

        public void removeSecurityPassword(Guid passwordId) 
        {
            if (callback != null) 
            {
                callback.removeSecurityPassword(passwordId);
            }
        }

        /// <summary>
        /// Named differently from the proxy: this calls getPasswordDevices, and saveSecurityDevice
        /// below calls addPasswordDevice.
        /// </summary>
        public List<SecurityPasswordDeviceDto> getSecurityDevices(Guid passwordId) 
        {
            if (callback != null) 
            {
                return callback.getPasswordDevices(passwordId);
            }
            return new List<SecurityPasswordDeviceDto>();
        }

        public List<SecurityPasswordSceneDto> getSecurityScenes(Guid passwordId)
        {
            if (callback != null)
            {
                return callback.getPasswordScenes(passwordId);
            }
            return new List<SecurityPasswordSceneDto>();
        }

        public Guid saveSecurityDevice(Guid passwordId, Guid deviceId, bool view, bool interact) 
        {
            if (callback != null) 
            {
                return callback.addPasswordDevice(passwordId, deviceId, view, interact);
            }
            return new Guid();
        }

        public void removeSecurityDevice(Guid passwordId, Guid deviceId) 
        {
            if (callback != null) 
            {
                callback.removePasswordDevice(passwordId, deviceId);
            }
        }

        /// <summary>
        /// Calls addPasswordScene; a scene grant carries only a view flag, while device grants also
        /// carry interact.
        /// </summary>
        public Guid saveSecurityScene(Guid passwordId, Guid sceneId, bool view)
        {
            if (callback != null)
            {
                return callback.addPasswordScene(passwordId, sceneId, view);
            }
            return new Guid();
        }

        public void removeSecurityScene(Guid passwordId, Guid sceneId)
        {
            if (callback != null)
            {
                callback.removePasswordScene(passwordId, sceneId);
            }
        }

        /**
         * Get a list representation of the devices curretnly in the database.
         */
        public List<HaDevice> getDevices()
        {
            // Returns the proxy's list as is; without a proxy an empty list comes back, so an
            // empty result may also mean the window is not connected.
            if (callback != null)
            {
                return callback.getDevices();
            }
            return new List<HaDevice>();
        }

        public List<SceneDTO> getScenes() 
        {
            if (callback != null)
            {
                return callback.getScenes();
            }
            return new List<SceneDTO>();
        }


        /**
         * Write log to server log file
         */
        public void writeLog(string message)
        {
            if (callback != null)
            {
                callback.writeLog(message);
            }
        }

        /**
         * Write Exception information to the server log file.
         */
        public void writeLog(string message, Exception ex)
        {
            if (callback != null)
            {
                callback.writeLog(message, ex);
            }
        }

        /// <summary>
        /// Calls the proxy's showCameraViewerWindow with the URL unchanged; no window opens when no
        /// proxy is set.
        /// </summary>
        public void showVideoPreviewWindow(string previewUrl) 
        {
            if (callback != null) 
            {
                callback.showCameraViewerWindow(previewUrl);
            }
        }
    }
}
