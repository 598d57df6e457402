/*
 * Turns on the fan of the thermostat at node 67 for ten seconds and then sets the fan back to
 * Auto; if the fan already reports On, it does nothing.
 */
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.Device.ZWave;
using System;
using System.Collections.Generic;
using System.Threading;
using SELNERIO.ZWave.Service.Rules;

/// <summary>
/// Used to activate thermostat fan for a set period of time
/// </summary>
public class ThermostatFanRunTimed : ScriptBase, ScriptInterface
{
	public void runScript()
	{
		try
		{
			int thermostatNodeId = 67;
			int runTime = 10; // seconds.

			// The as cast yields null when the node is not a Thermostat, and the exception that
			// follows is caught and logged below.
			Thermostat therm = getNode(thermostatNodeId) as Thermostat;
			if (therm.thermostatFanState != ThermoFanState.On)
			{
				dm.setZWaveThermostatFanMode(therm.deviceId, ThermoFanMode.On);
				// Blocks the script thread for runTime * 1000 = 10,000 ms.
				Thread.Sleep(runTime * 1000);
				dm.setZWaveThermostatFanMode(therm.deviceId, ThermoFanMode.Auto);
			}
		}
		catch (Exception ex)
		{
			this.writeFileLog("Error during thermostatFanRunTimed script" , ex);
		}
	}

    SELNERIO.Common.RulesDTO ScriptInterface.rule { get { return this.rule; } set { this.rule = value; } }
    List<SELNERIO.Common.SceneDeviceDTO> ScriptInterface.sceneDevices { get { return sceneDevices; } set { sceneDevices = value; } }
    TriggerMetaData ScriptInterface.triggerMetaData { get{return this.triggerMetaData;} set{this.triggerMetaData = value;} }
}
