/*
 * Host operations a plugin can call: registering devices, device metadata and settings, security
 * passwords with per-device and per-scene rights, listing devices and scenes, logging, and opening
 * a camera viewer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.HA.DeviceController.Common.Device;

namespace SELNERIO.HA.DeviceController.Common.Gui
{
    /// <summary>
    /// This interface outlines the properties and methods that a child plugin is allowed to access from the main GUI
    /// </summary>
    public interface IPluginGuiProxy
    {
        Guid addDevice(DeviceProviderTypes provider, string controllerName, DeviceType deviceType, object providerDeviceId, string deviceName);
        void saveDeviceMetaData(Guid deviceId, string dataName, string dataValue);
        string getDeviceMetaData(Guid deviceId, string dataName);
        string getSetting(string settingIdentifier);
        void setSetting(string settingIdentifier, string settingValue);
        List<SecurityPasswordDto> getSecurityPasswords();
        List<SecurityPasswordDeviceDto> getPasswordDevices(Guid passwordId);
        List<SecurityPasswordSceneDto> getPasswordScenes(Guid passwordId);
        /// <summary>
        /// The Guid returned is the passwordId that addPasswordDevice, addPasswordScene and the
        /// remove methods take.
        /// </summary>
        Guid saveSecurityPassword(Guid? passwordId, string password, string passwordName, bool viewAllDevices, bool interactAllDevices, bool viewAllScenes, bool active);
        void removeSecurityPassword(Guid passwordId);
        /// <summary>
        /// Devices carry separate view and interact rights; scenes carry only a view right.
        /// </summary>
        Guid addPasswordDevice(Guid passwordId, Guid deviceId, bool view, bool interact);
        Guid addPasswordScene(Guid passwordId, Guid sceneId, bool view);
        void removePasswordDevice(Guid passwordId, Guid deviceId);
        void removePasswordScene(Guid passwordId, Guid sceneId);
        List<HaDevice> getDevices();
        List<SceneDTO> getScenes();
        void writeLog(string message);
        void writeLog(string message, Exception ex);
        void showCameraViewerWindow(string feedUrl);
    }
}
