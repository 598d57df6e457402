/*
 * Base class for service plugins: subclasses override deviceChangedLevel to react to level
 * changes. They call protected helpers to read settings, write logs, look up devices and scenes,
 * and control devices or activate scenes. Every helper forwards to one ServicePluginAccessHelper
 * held in a static field, so all plugin instances share it. Until setServicePluginAccessHelper is
 * called, the helpers do nothing and return null or empty lists.
 */
using System;
using System.Collections.Generic;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;

namespace SELNERIO.HA.DeviceController.Common.ServicePlugin
{
    public class ServicePlugin
    {
        /// <summary>
        /// Static, so setting it once connects every ServicePlugin subclass instance, and passing
        /// null disconnects them all.
        /// </summary>
        private static ServicePluginAccessHelper servicePluginHelper = null;

        public static void setServicePluginAccessHelper(ServicePluginAccessHelper helper)
        {
            servicePluginHelper = helper;
        }

        /// <summary>
        /// Writes defaultValue only when the stored value is null, so a value already set, even an
        /// empty string, is kept; for example defineSetting("x", "5") after x was set to "9" leaves
        /// "9".
        /// </summary>
        protected void defineSetting(string settingIdentifier, string defaultValue)
        {
            if (servicePluginHelper != null)
            {
                if (servicePluginHelper.getSetting(settingIdentifier) == null)
                {
                    servicePluginHelper.setSetting(settingIdentifier, defaultValue);
                }
            }
        }

        /// <summary>
        /// Null means either no helper or no stored value; calling defineSetting first gives a
        /// setting a default.
        /// </summary>
        protected string getSetting(string settingIdentifier)
        {
            if (servicePluginHelper != null)
            {
                return servicePluginHelper.getSetting(settingIdentifier);
            }

            return null;
        }

        /// <summary>
        /// Empty by default, so plugins that do not override it ignore level changes.
        /// </summary>
        public virtual void deviceChangedLevel(Guid deviceId, ChangeStateType changeType, int oldLevel, int newLevel)
        {
        }

        protected void writeLog(string message)
        {
            if (servicePluginHelper != null)
            {
                servicePluginHelper.writeLog(message);
            }
        }

        protected void writeLog(string message, Exception ex)
        {
            if (servicePluginHelper != null)
            {
                servicePluginHelper.writeLog(message,ex);
            }
        }

        /// <summary>
        /// Null when no helper is set, so callers need to check the result before use.
        /// </summary>
        protected HaDevice getDevice(Guid deviceId)
        {
            if (servicePluginHelper != null)
            {
                return servicePluginHelper.getDevice(deviceId);
            }

            return null;
        }

        protected List<SceneDTO> getScenes()
        {
            if (servicePluginHelper != null)
            {
                return servicePluginHelper.getScenes();
            }

            return new List<SceneDTO>();
        }

        protected List<HaDevice> getDevices() 
        {
            if (servicePluginHelper != null)
            {
                return servicePluginHelper.getDevices();
            }

            return new List<HaDevice>();
        }

        /// <summary>
        /// The three thermostat helpers pass the enum value, or the set point name and decimal
        /// temperature, unchanged to the helper; nothing is validated here.
        /// </summary>
        protected void setZWaveThermostatFanMode(Guid deviceId, ThermoFanMode fanMode)
        {
            if (servicePluginHelper != null)
            {
                servicePluginHelper.setZWaveThermostatFanMode(deviceId, fanMode);
            }
        }

        protected void setZWaveThermostatSystemState(Guid deviceId, ThermoSystemMode systemMode)
        {
            if (servicePluginHelper != null)
            {
                servicePluginHelper.setZWaveThermostatSystemState(deviceId, systemMode);
            }
        }

        protected void setZWaveThermostatSetPoint(Guid deviceId, string setPointName, decimal temp)
        {
            if (servicePluginHelper != null)
            {
                servicePluginHelper.setZWaveThermostatSetPoint(deviceId, setPointName, temp);
            }
        }

        /// <summary>
        /// The byte type limits level to 0 to 255; no further range check is made here.
        /// </summary>
        protected void setLevel(Guid deviceId, byte level)
        {
            if (servicePluginHelper != null)
            {
                servicePluginHelper.setLevel(deviceId, level);
            }
        }

        protected void setPower(Guid deviceId, bool powered)
        {
            if (servicePluginHelper != null)
            {
                servicePluginHelper.setPower(deviceId, powered);
            }
        }

        protected void activateScene(Guid sceneId)
        {
            if (servicePluginHelper != null)
            {
                servicePluginHelper.activateScene(sceneId);
            }
        }
    }
}
