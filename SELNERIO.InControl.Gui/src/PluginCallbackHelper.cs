/*
 * Implements the plugin-facing proxy interface by forwarding each call to the application's own
 * stores. Devices and their metadata go to the web-service proxy, settings to DBSettings, and
 * security passwords with their device and scene links to SecurityPasswords. Logging goes to
 * Logger. The two list methods copy the proxy's collections into new lists and return whatever was
 * copied before any failure. The camera method opens a modal viewer window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.Gui;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.InControl.Gui.HaProxy;
using System.ServiceModel;
using SELNERIO.Common;


namespace SELNERIO.InControl.Gui
{
    public class PluginCallbackHelper : IPluginGuiProxy
    {
        #region IPluginGuiProxy Members

        /// <summary>
        /// Returns the Guid the proxy assigns to the new device; providerDeviceId is passed on
        /// untyped, as given.
        /// </summary>
        public Guid addDevice(DeviceProviderTypes provider, string controllerName, DeviceType deviceType, object providerDeviceId, string deviceName)
        {
            return InControl.Gui.HaProxy.WebServiceProxy.getHaServiceProxy().addNewDevice(provider, controllerName, deviceType, providerDeviceId, deviceName);
        }

        public void saveDeviceMetaData(Guid deviceId, string dataName, string dataValue)
        {
            SELNERIO.InControl.Gui.HaProxy.WebServiceProxy.setDeviceMetaData(deviceId, dataName, dataValue);
        }

        public string getDeviceMetaData(Guid deviceId, string dataName)
        {
            return InControl.Gui.HaProxy.WebServiceProxy.getDeviceMetaData(deviceId, dataName);
        }

        public string getSetting(string settingIdentifier)
        {
            return DBSettings.getSetting(settingIdentifier);
        }

        public void setSetting(string settingIdentifier, string settingValue)
        {
            DBSettings.setSetting(settingIdentifier, settingValue);
        }

        public List<SecurityPasswordDto> getSecurityPasswords()
        {
            return SecurityPasswords.getSecurityPasswords();
        }

        public List<SecurityPasswordDeviceDto> getPasswordDevices(Guid passwordId)
        {
            return SecurityPasswords.getPasswordDevices(passwordId);
        }

        public List<SecurityPasswordSceneDto> getPasswordScenes(Guid passwordId)
        {
            return SecurityPasswords.getPasswordScenes(passwordId);
        }

        public Guid saveSecurityPassword(Guid? passwordId, string password, string passwordName, bool viewAllDevices, bool interactAllDevices, bool viewAllScenes, bool active)
        {
            return SecurityPasswords.saveSecurityPassword(passwordId, password, passwordName, viewAllDevices, interactAllDevices, viewAllScenes, active);
        }

        public Guid addPasswordDevice(Guid passwordId, Guid deviceId, bool view, bool interact)
        {
            return SecurityPasswords.addPasswordDevice(passwordId, deviceId, view, interact);
        }

        public Guid addPasswordScene(Guid passwordId, Guid sceneId, bool view)
        {
            return SecurityPasswords.addPasswordScene(passwordId, sceneId, view);
        }

        public void removePasswordDevice(Guid passwordId, Guid deviceId)
        {
            SecurityPasswords.removePasswordDevice(passwordId, deviceId);
        }

        public void removePasswordScene(Guid passwordId, Guid sceneId)
        {
            SecurityPasswords.removePasswordScene(passwordId, sceneId);
        }


        public void removeSecurityPassword(Guid passwordId)
        {
            SecurityPasswords.removePassword(passwordId);
        }

        /// <summary>
        /// Copies each proxy entry's haDevice into a fresh list, so callers cannot change the
        /// proxy's collection through it. If fetching or enumerating throws, the error is swallowed
        /// and the devices copied so far are returned, which may be none.
        /// </summary>
        public List<HaDevice> getDevices()
        {
            List<HaDevice> tempList = new List<HaDevice>();
            try
            {
                foreach (var item in SELNERIO.InControl.Gui.HaProxy.WebServiceProxy.getHaServiceProxy().devices)
                {
                    tempList.Add(item.haDevice);
                }
            }
            catch
            {
            }
            return tempList;
        }

        /// <summary>
        /// Follows the same pattern as getDevices, taking each entry's serviceScene, including the
        /// swallowed errors and partial result.
        /// </summary>
        public List<SceneDTO> getScenes()
        {
            List<SceneDTO> tempList = new List<SceneDTO>();
            try
            {
                foreach (var item in SELNERIO.InControl.Gui.HaProxy.WebServiceProxy.getHaServiceProxy().scenes)
                {
                    tempList.Add(item.serviceScene);
                }
            }
            catch
            {
            }
            return tempList;
        }

        /// <summary>
        /// Both overloads forward to Logger, so plugin messages land in the application log.
        /// </summary>
        public void writeLog(string message)
        {
            Logger.writeLog(message);
        }

        public void writeLog(string message, Exception ex)
        {
            Logger.writeLog(message, ex);
        }

        #endregion

        #region IPluginGuiProxy Members


        /// <summary>
        /// The URL is set before the window opens so that Play can use it, and ShowDialog blocks
        /// the calling plugin until the viewer closes.
        /// </summary>
        public void showCameraViewerWindow(string feedUrl)
        {
            CameraViewer cameraViewer = new CameraViewer();
            cameraViewer.playerUrl = feedUrl;
            cameraViewer.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            cameraViewer.ShowDialog();
        }

        #endregion
    }
}
