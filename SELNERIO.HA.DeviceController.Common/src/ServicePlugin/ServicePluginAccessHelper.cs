using System;
using System.Collections.Generic;

using SELNERIO.HA.DeviceController.Common.Device;

namespace SELNERIO.HA.DeviceController.Common.ServicePlugin
{
    //Just an alternative API method for plugin.
    public interface ServicePluginAccessHelper
    {
        /// <summary>
        /// This is a helper method which can be used to update per-user values which will be automatically
        /// persisted by teh dal process to and from storage.  This is useful, for example, to declare a setting
        /// defaults as part of the configuration, i.e. MyBooleanFlag="false", as a default for devices.
        /// 
        /// Default value overrides are persisted by name, and are only applicable to specific controller
        /// classes.
        /// </summary>
        void setSetting(string settingName, string settingValue);


        /// <summary>
        /// Retrieves a per-controller setting value from the file system for use as a default.   See the comments
        /// for setSetting, and if no setting or matching controller class can be found returns Null.
        /// </summary>
        string getSetting(string settingName);

        /// <summary>
        /// This mirrors LogWriterCallback, so plugins get logging through the helper without being
        /// handed a callback.
        /// </summary>
        void writeLog(string message, Exception ex);

        void writeLog(string message);


        /// <summary>
        /// Devices are looked up only by Guid, because the provider-id lookup that IHaController
        /// offers is not available to plugins.
        /// </summary>
        HaDevice getDevice(Guid deviceId);

        List<HaDevice> getDevices();

        List<SceneDTO> getScenes();

        //Subset of API
        void setZWaveThermostatSetPoint(Guid deviceId, string setPointName, decimal temp);

        void setZWaveThermostatSystemState(Guid deviceId, ThermoSystemMode systemMode);

        void setZWaveThermostatFanMode(Guid deviceId, ThermoFanMode fanMode);

        /// <summary>
        /// The level is a byte here, whereas IHaController.setLevel takes an int that each
        /// controller maps to its own range.
        /// </summary>
        void setLevel(Guid deviceId, byte level);

        /// <summary>
        /// The device is addressed by Guid, so a plugin never handles the provider id that
        /// controllers use for the same call.
        /// </summary>
        void setPower(Guid deviceId, bool powered);

        /// <summary>
        /// Scenes are identified by Guid, which a plugin can take from the SceneDTO entries that
        /// getScenes returns.
        /// </summary>
        void activateScene(Guid sceneId);
    }
}
