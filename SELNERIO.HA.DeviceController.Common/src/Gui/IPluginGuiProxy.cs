/*
 * Defines the host services a plugin window reaches through PluginGuiWindow: registering devices,
 * device metadata, named settings, logging and opening a camera viewer. It also covers managing
 * security passwords with their per-device and per-scene permissions. PluginGuiWindow keeps one
 * implementation in a static field, so a single proxy serves every window.
 */
using System;
using System.Collections.Generic;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;

namespace SELNERIO.HA.DeviceController.Common.Gui
{
    public interface IPluginGuiProxy
    {
        Guid addDevice(DeviceProviderTypes provider, string controllerName, DeviceType deviceType, object providerDeviceId, string deviceName);
        void saveDeviceMetaData(Guid deviceId, string dataName, string dataValue);
        string getDeviceMetaData(Guid deviceId, string dataName);
        string getSetting(string settingId);
        void setSetting(string settingId, string settingValue);
        void writeLog(string message);
        void writeLog(string message, Exception ex);
        void showCameraViewerWindow(string cameraPreviewLink);

        List<SecurityPasswordDto> getSecurityPasswords();
        /// <summary>
        /// Returns the id of the saved password; passwordId is nullable, and the PluginGuiWindow
        /// wrapper passes it through unchanged.
        /// </summary>
        Guid saveSecurityPassword(Guid? passwordId, string password, string passwordName, bool viewAllDevices, bool interactAllDevices, bool viewAllScenes, bool active);
        void removeSecurityPassword(Guid passwordId);

        List<SecurityPasswordDeviceDto> getPasswordDevices(Guid passwordId);
        Guid addPasswordDevice(Guid passwordId, Guid deviceId, bool view, bool interact);
        void removePasswordDevice(Guid passwordId, Guid deviceId);

        List<SecurityPasswordSceneDto> getPasswordScenes(Guid passwordId);
        Guid addPasswordScene(Guid passwordId, Guid sceneId, bool view);
        void removePasswordScene(Guid passwordId, Guid sceneId);

        List<HaDevice> getDevices();
        List<SceneDTO> getScenes();
    }
}
