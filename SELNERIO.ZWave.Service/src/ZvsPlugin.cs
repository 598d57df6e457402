using System;
using System.Collections.Generic;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;

namespace SELNERIO.ZWave.Service
{
	/// <summary>
	/// A class that allows creation of plugins for InControl
	/// </summary>
	public class ZvsPlugin
	{
		private string applicationName;
		private string friendlyName;
		private string licenseRegisteredDate;
		protected bool IsReady { get; set; }
		protected DeviceManager dm;
		
		private DateTime lastLicenseRead;
		private SELNERIO.Common.License lic;
		private SELNERIO.Common.License license
		{
			get 
			{ 
				if (lic == null || new System.TimeSpan(DateTime.Now.Ticks - lastLicenseRead.Ticks).TotalMinutes >= 2)
				{
					lic = SELNERIO.Common.License.readKey(); 
				}
				return lic;
			}
		}

		/// <summary>
		/// Constructs the default plugin for specified application
		/// </summary>
		/// <param name="applicationName">The name of the application</param>
		/// <param name="friendlyName">The friendly name used for plugins</param>
		/// <param name="licenseRegisteredDate">The license registered date</param>
		public ZvsPlugin(string applicationName, string friendlyName, string licenseRegisteredDate)
		{
			this.applicationName = applicationName;
			this.friendlyName = friendlyName;
			this.licenseRegisteredDate = licenseRegisteredDate;
			dm = DeviceManager.getDeviceManager();
			dm.onDeviceLevelChange += new DeviceManager.haDeviceLevelChangedEventHandler(dm_onDeviceLevelChange);
		}

		private void dm_onDeviceLevelChange(Guid deviceId, ChangeStateType changeType, double oldLevel, double newLevel)
		{
			deviceChangedLevel(deviceId, changeType, (int)oldLevel, (int)newLevel);
		}

		/// <summary>
		/// Called when the plugin is first initialized. 
		/// </summary>
		public virtual void initialize()
		{
		}

		/// <summary>
		/// Called when plugin should startup
		/// </summary>
		public virtual void startPlugin()
		{
		}

		/// <summary>
		/// Called when plugin should stop
		/// </summary>
		public virtual void stopPlugin()
		{
		}

		/// <summary>
		/// Called after a regular interval. The interval is defined by settings
		/// </summary>
		/// <param name="settingValue">the settingValue type</param>
		protected virtual void settingChanged(string UniqueIdentifier, string settingValue)
		{
		}

		/// <summary>
		/// called when an external command (such as an sms) needs to be processed
		/// </summary>
		/// <param name="queuedCommandId">the exteernal command that needs to be processed</param>
		protected virtual void processCommand(int queuedCommandId)
		{
		}


		/// <summary>
		/// Called when a group should be activated
		/// </summary>
		/// <param name="groupID">the group that should be activated</param>
		protected virtual void activateGroup(int groupID)
		{
		}

		/// <summary>
		/// Called when a group should be deactivated
		/// </summary>
		/// <param name="groupID">the group that should be deactivated</param>
		protected virtual void deactivateGroup(int groupID)
		{
		}

		/// <summary>
		/// Gets the application name and version.
		/// </summary>
		protected string applicationNameAndVersion
		{
			get { return "InControlHA"; }
		}

		/// <summary>
		/// calls when the service sends an update that lets the plugin know a device has changed its level
		/// </summary>
		/// <param name="deviceId">the device that changed callback</param>
		/// <param name="changeType">the update</param>
		/// <param name="oldLevel">the value before the change</param>
		/// <param name="newLevel">the value after the change</param>
		protected virtual void deviceChangedLevel(Guid deviceId, ChangeStateType changeType, int oldLevel, int newLevel)
		{
		}

		/// <summary>
		/// Creates a new setting that can be used by all plugins. If the setting already exists it is not changed
		/// </summary>
		/// <param name="pluginSetting">The setting to define. Its value only becomes active if the setting does not already exist</param>
		protected void defineOrUpdateSetting(PluginSetting pluginSetting)
		{
			if (string.IsNullOrEmpty(DBSettings.getSetting(pluginSetting.uniqueIdentifier)))
			{
				DBSettings.setSetting(pluginSetting.uniqueIdentifier, pluginSetting.value);
			}
		}

		/// <summary>
		/// Gets a User defined setting by name. Please see defineOrUpdateSetting to 
		/// define the setting before calling this.
		/// </summary>
		/// <param name="settingName">Name of the setting</param>
		/// <returns>The value of the setting or null if no setting exists</returns>
		protected string getSettingValue(string settingName)
		{
			return DBSettings.getSetting(settingName);
		}

		/// <summary>
		/// Gets the scenes that are currently defined in the service. 
		/// </summary>
		/// <returns>A list of scenes that exist in the service</returns>
		protected List<SELNERIO.HA.DeviceController.Common.SceneDTO> getScenes()
		{
			return null;
		}

		/// <summary>
		/// Activates a specific scene
		/// </summary>
		/// <param name="sceneId">the scene to activate</param>
		protected void activateScene(Guid sceneId)
		{
			dm.activateScene(sceneId);
		}



	}
}
