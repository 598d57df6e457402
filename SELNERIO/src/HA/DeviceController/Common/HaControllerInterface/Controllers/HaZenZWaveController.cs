/*
 * Connects a Z-Wave controller reached over a COM port or a TCP socket to the home-automation
 * device layer. It subscribes to the controller's node events and turns them into HaDevice levels,
 * sensor readings, errors and status messages raised through the HaController base. trackDevice
 * fills a dictionary of devices keyed by node id; once finishedTracking runs, a background loop
 * registers every node the controller lists that the dictionary lacks. The constructor starts two
 * background threads, one polling nodes and one watching the link and reconnecting when it drops.
 * Most operations go through the nativeController property, which reconnects under a lock whenever
 * no instance exists or an error is flagged.
 */
using InControlZWaveController;
using InControlZWaveController.CommandClassReports;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.Device.ZWave;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface.Controllers;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.ZWave.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface.Controllers
{
	/// <summary>
	/// Many interface members unbox providerDeviceId with (byte), so callers must pass a boxed
	/// byte; a boxed int throws InvalidCastException.
	/// </summary>
	public class HaZenZWaveController : HaController, IHAControllerV2, IHaController, IHaAssociations, IHaThermostat, IHaConfiguration, IHaPoll, IHaDoorCode, IAutoConfiguration, IDataAccessor, IHACustomSensorResponder, IHAManufacturer, IHaWakeInterval, IHaIrrigationController
	{
		/// <summary>
		/// Metadata keys for a node's manufacturer id, product id, product type and
		/// auto-configuration flag; trackDevice reads the first two back and copies them onto the
		/// native node.
		/// </summary>
		public static string DATA_MANUFACTURE = "zwmanu";

		public static string DATA_PRODUCT = "zwpro";

		public static string DATA_PRODUCT_TYPE = "zwprodtype";

		public static string DATA_AUTOCONFIGURED = "zwautocon";

		/// <summary>
		/// Loop condition for the poll, monitor and new-device threads; stop clears it, and each
		/// loop then exits at its next check after its current sleep.
		/// </summary>
		private bool isOnline = true;

		/// <summary>
		/// Tracked devices keyed by Z-Wave node id; trackDevice adds to it and getHaDevices copies
		/// it, both under deviceSyncObject.
		/// </summary>
		private Dictionary<byte, SELNERIO.HA.DeviceController.Common.Device.ZWave.ZWaveHaDevice> devices = new Dictionary<byte, SELNERIO.HA.DeviceController.Common.Device.ZWave.ZWaveHaDevice>();

		private object deviceSyncObject = new object();

		/// <summary>
		/// Guards creating and replacing _nativeController in the nativeController getter and in
		/// toggleConnection.
		/// </summary>
		private object nativeControllerSynclock = new object();

		private Controller _nativeController;

		/// <summary>
		/// Time the "remove the USB stick" message was last raised; it starts at DateTime.MinValue,
		/// so the first access-denied failure always shows the message.
		/// </summary>
		private DateTime lastControllerErrorMessage;

		private DateTime lastLicenseRead;

		private License lic;

		/// <summary>
		/// Caches the license and re-reads the key once 20 minutes have passed. On first use lic is
		/// null and lastLicenseRead is DateTime.MinValue, so it reads at once. A read at minute 0
		/// is reused at minute 19 and replaced at minute 20.
		/// </summary>
		private License license
		{
			get
			{
				if (lic == null || new TimeSpan(DateTime.Now.Ticks - lastLicenseRead.Ticks).TotalMinutes >= 20.0)
				{
					lic = License.readKey();
					lastLicenseRead = DateTime.Now;
				}
				return lic;
			}
		}

		/// <summary>
		/// COM port number; connectToController refreshes it from DBSettings on each connect, and
		/// the access-denied and open-failure messages quote it.
		/// </summary>
		private int port;

		/// <summary>
		/// Chooses between a serial port name and a socket port name in connectToController.
		/// </summary>
		private UsbStickType stickType;

		/// <summary>
		/// Raised while startAutoConfiguration runs; the poll thread then skips its pass, and
		/// pollDevices stops at the next node.
		/// </summary>
		private bool pausePolling;

		/// <summary>
		/// Set by finishedTracking; until then checkNewDevices registers nothing, so stored devices
		/// are tracked before any node is treated as new.
		/// </summary>
		private bool isFinishedTracking;

		private Thread pollThread;

		/// <summary>
		/// Fixed name reported with each discovered device; the setter ignores its value.
		/// </summary>
		public string controllerName
		{
			get
			{
				return "HaZenZWaveController";
			}
			set
			{
			}
		}

		/// <summary>
		/// Forces a fresh connection under the controller lock. It disconnects the current
		/// instance, detaches handlers so the old instance no longer calls into this object, drops
		/// the reference and connects a new one.
		/// </summary>
		public void toggleConnection()
		{
			writeDebugConsole("nativeController locked in toggle connection");
			object controllerLock = nativeControllerSynclock;
			Monitor.Enter(controllerLock);
			try
			{
				_nativeController.disconnect();
				_nativeController.onDeviceLevelChanged -= _nativeController_onDeviceLevelChanged;
				_nativeController.onDeviceLog -= _nativeController_onDeviceLog;
				_nativeController.onDeviceError -= _nativeController_onDeviceError;
				_nativeController.onDeviceRecovered -= _nativeController_onDeviceRecovered;
				_nativeController.onSceneActivated -= _nativeController_onSceneActivated;
				_nativeController.onDeviceCCReportChanged -= _nativeController_onDeviceCCReportChanged;
				_nativeController.nodeCommunicationFailed -= _nativeController_nodeCommunicationFailed;
				_nativeController.onNodeDelayed -= _nativeController_onNodeDelayed;
				_nativeController.onFirmwareStatusChange -= _nativeController_onFirmwareStatusChange;
				_nativeController = null;
				connectToController();
			}
			finally
			{
				Monitor.Exit(controllerLock);
			}
			writeDebugConsole("nativeController unlocked in toggleConnection");
		}

		/// <summary>
		/// A shown status message without progress.
		/// </summary>
		private void raiseStatusMessage(Guid? deviceId, string message)
		{
			raiseStatusMessage(deviceId, message, 0.0, false, true);
		}

		/// <summary>
		/// Lazy accessor behind most operations. Under the lock it calls connectToController when
		/// no instance exists or hasControllerError is set, so a failed connection is retried on
		/// the next access. After a failed attempt the field still holds the new, unconnected
		/// instance, so callers get a non-null controller that may not be connected.
		/// </summary>
		private Controller nativeController
		{
			get
			{
				writeDebugConsole("NativeController outsideLock");
				object controllerLock = nativeControllerSynclock;
				Monitor.Enter(controllerLock);
				try
				{
					writeDebugConsole("nativeControlle inside lock");
					if (_nativeController == null || hasControllerError)
					{
						writeDebugConsole("Establishing nativeController connection");
						connectToController();
					}
					writeDebugConsole("nativeController about to unlock");
				}
				finally
				{
					Monitor.Exit(controllerLock);
				}
				return _nativeController;
			}
		}

		/// <summary>
		/// Gets the controller's topology and puts each tracked device's name onto its node;
		/// untracked nodes keep the name the controller gave.
		/// </summary>
		public List<TopologyMapItem> getTopology()
		{
			List<TopologyMapItem> topology = nativeController.getTopology();
			foreach (TopologyMapItem item in topology)
			{
				SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(item.nodeId);
				if (haDevice != null)
				{
					item.nodeName = haDevice.deviceName;
				}
			}
			return topology;
		}

		/// <summary>
		/// Builds the port name, creates a Controller, and attaches every handler and this object
		/// as its data accessor before connect, so events and metadata lookups made during
		/// connection are handled. It then connects with the stored network key. On success it
		/// clears any earlier error and announces the controller online; on failure it records an
		/// error message and detaches the handlers again.
		/// </summary>
		private void connectToController()
		{
			raiseStatusMessage(null, "Connecting z-wave controller...");
			// Picks up a changed port setting on each reconnect: built with port 3 while the
			// setting reads 5, it opens "COM5".
			if (port != DBSettings.openZWaveComPort)
			{
				port = DBSettings.openZWaveComPort;
			}
			string portName = "COM" + port;
			// The network stick type reaches the stick's Serial API over TCP at the gateway address.
			if (stickType == UsbStickType.OpenZwaveHttpGateway)
				portName = "socket:///" + DBSettings.zwaveGatewayIp + ":" + DBSettings.zwaveGatewayPort;
			// Built outside the try, so an exception from the constructor reaches the caller
			// instead of the handlers below.
			_nativeController = new Controller(portName);
			bool connectFailed = false;
			try
			{
				_nativeController.onDeviceLevelChanged += _nativeController_onDeviceLevelChanged;
				_nativeController.onDeviceLog += _nativeController_onDeviceLog;
				_nativeController.onDeviceError += _nativeController_onDeviceError;
				_nativeController.onDeviceRecovered += _nativeController_onDeviceRecovered;
				_nativeController.onSceneActivated += _nativeController_onSceneActivated;
				_nativeController.onDeviceCCReportChanged += _nativeController_onDeviceCCReportChanged;
				_nativeController.nodeCommunicationFailed += _nativeController_nodeCommunicationFailed;
				_nativeController.onNodeDelayed += _nativeController_onNodeDelayed;
				_nativeController.onControllerError += _nativeController_onControllerError;
				_nativeController.onFirmwareStatusChange += _nativeController_onFirmwareStatusChange;
				_nativeController.onDeviceIncludeStatusChange += _nativeController_onDeviceIncludeStatusChange;
				_nativeController.onDeviceEvent += _nativeController_onDeviceEvent;
				_nativeController.dataAccessor = this;
				// Uses a fixed fallback key when no network key is stored.
				string networkKey = DBSettings.getZwKey();
				if (networkKey == null)
				{
					networkKey = "<ZWAVE_NETWORK_KEY>";
				}
				_nativeController.connect(enableTracking: false, networkKey);
				// When recovering from an earlier failure this clears the flag, which stops the
				// getter from reconnecting on every access.
				if (hasControllerError)
				{
					controllerErrorMessage = $"Connection has been established with USB stick.";
					hasControllerError = false;
				}
				dismissControllerMessage();
			}
			catch (UnauthorizedAccessException ex)
			{
				// Access denied on the port gets its own handling: a throttled user message and
				// handler detachment.
				handleUnauthorizedControllerError(ex);
				connectFailed = true;
			}
			catch (Exception ex)
			{
				connectFailed = true;
				// The same access-denied case wrapped in another exception is unwrapped and
				// handled alike; the check uses the exact type, so subclasses go to the generic
				// branch.
				if (ex.InnerException != null && ex.InnerException.GetType() == typeof(UnauthorizedAccessException))
				{
					handleUnauthorizedControllerError(ex.InnerException);
				}
				else
				{
					Logger.writeLog("Error during controller connection", ex);
					hasControllerError = true;
					controllerErrorMessage = $"Can't open COM{port}. \r\n\r\n{ex.Message}";
				}
			}
			finally
			{
				// connectFailed is true only when a catch ran; it decides between detaching handlers and
				// announcing the controller online.
				if (connectFailed)
				{
					// The message includes whichever error text the catch branch recorded.
					raiseStatusMessage(null, "Unable to connect to z-wave controller: " + controllerErrorMessage);
					// Detaches from the failed instance so that only the instance from a later
					// retry calls into this object; errors while detaching are ignored.
					try
					{
						_nativeController.onDeviceLevelChanged -= _nativeController_onDeviceLevelChanged;
						_nativeController.onDeviceLog -= _nativeController_onDeviceLog;
						_nativeController.onDeviceError -= _nativeController_onDeviceError;
						_nativeController.onDeviceRecovered -= _nativeController_onDeviceRecovered;
						_nativeController.onSceneActivated -= _nativeController_onSceneActivated;
						_nativeController.onDeviceCCReportChanged -= _nativeController_onDeviceCCReportChanged;
						_nativeController.nodeCommunicationFailed -= _nativeController_nodeCommunicationFailed;
						_nativeController.onNodeDelayed -= _nativeController_onNodeDelayed;
						_nativeController.onControllerError -= _nativeController_onControllerError;
						_nativeController.onFirmwareStatusChange -= _nativeController_onFirmwareStatusChange;
						_nativeController.onDeviceIncludeStatusChange -= _nativeController_onDeviceIncludeStatusChange;
						_nativeController.onDeviceEvent -= _nativeController_onDeviceEvent;
						_nativeController.dataAccessor = null;
					}
					catch
					{
					}
				}
				else
				{
					raiseStatusMessage(null, "Z-Wave Controller Online");
				}
			}
		}

		/// <summary>
		/// Passes the inclusion status on; the node id is not used.
		/// </summary>
		private void _nativeController_onDeviceIncludeStatusChange(byte? nodeId, InclusionStatus status)
		{
			raiseDeviceInclusionStatusChange(status);
		}

		/// <summary>
		/// Turns firmware progress into device status messages: progress only while updating, plus
		/// a final error or success. Unknown nodes and other statuses are ignored.
		/// </summary>
		private void _nativeController_onFirmwareStatusChange(byte nodeId, FirmwareStatus status, double percentComplete, string message)
		{
			SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(nodeId);
			if (haDevice != null)
			{
				switch (status)
				{
				case FirmwareStatus.FirmwareStatus_Updating:
					raiseStatusMessage(haDevice.deviceId, "Updating Firmware", percentComplete, true, true);
					break;
				case FirmwareStatus.Firmware_Error:
					raiseStatusMessage(haDevice.deviceId, "Error updating firmware: " + message);
					break;
				case FirmwareStatus.Firmware_Success:
					raiseStatusMessage(haDevice.deviceId, "Updated firmware", percentComplete, false, true);
					break;
				}
			}
		}

		/// <summary>
		/// Disconnects and detaches handlers, swallowing every exception, including the one thrown
		/// when no instance exists. The field is left set, so the getter does not replace it unless
		/// hasControllerError is set.
		/// </summary>
		private void disconnectNativeController()
		{
			try
			{
				_nativeController.disconnect();
				_nativeController.onDeviceLevelChanged -= _nativeController_onDeviceLevelChanged;
				_nativeController.onDeviceLog -= _nativeController_onDeviceLog;
				_nativeController.onDeviceError -= _nativeController_onDeviceError;
				_nativeController.onDeviceRecovered -= _nativeController_onDeviceRecovered;
				_nativeController.onSceneActivated -= _nativeController_onSceneActivated;
				_nativeController.onDeviceCCReportChanged -= _nativeController_onDeviceCCReportChanged;
				_nativeController.nodeCommunicationFailed -= _nativeController_nodeCommunicationFailed;
				_nativeController.onNodeDelayed -= _nativeController_onNodeDelayed;
				_nativeController.onControllerError -= _nativeController_onControllerError;
				_nativeController.onDeviceIncludeStatusChange -= _nativeController_onDeviceIncludeStatusChange;
				_nativeController.onDeviceEvent -= _nativeController_onDeviceEvent;
				_nativeController.dataAccessor = null;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Raised by the controller itself. Setting hasControllerError makes the next
		/// nativeController access reconnect; the current instance is disconnected and failures
		/// doing so are ignored.
		/// </summary>
		private void _nativeController_onControllerError(string errorMessage)
		{
			hasControllerError = true;
			controllerErrorMessage = errorMessage;
			try
			{
				_nativeController.disconnect();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Reports the delay and counts it against the node. For an untracked node haDevice is
		/// null, so the dereference throws and the catch swallows it, and nothing is raised or
		/// counted.
		/// </summary>
		private void _nativeController_onNodeDelayed(byte nodeId, double delayMs, string commandName)
		{
			try
			{
				SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(nodeId);
				raiseOnDeviceDelay(haDevice.deviceId, delayMs);
				ZNode nativeDevice = getNativeDevice(nodeId);
				if (nativeDevice != null)
				{
					nativeDevice.errorCount++;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Logs, flags the error and sets the message shown on failure. It raises the user-facing
		/// message at most once per 10 minutes, then detaches handlers from the instance that could
		/// not open.
		/// </summary>
		private void handleUnauthorizedControllerError(Exception ex)
		{
			Logger.writeLog("Access denied. Please make sure no one else is using your COM port.", ex);
			hasControllerError = true;
			controllerErrorMessage = $"Access denied when opening COM{port}. This usually means that you have another program using your USB stick.";
			// Example: a failure at minute 0 raises the message; a failure at minute 5 stays
			// silent; a failure at minute 10 raises it again and resets the timer.
			if ((DateTime.Now - lastControllerErrorMessage).TotalMinutes >= 10.0)
			{
				raiseControllerMessage("Unable to connect to your USB stick. Please remove the USB stick for 10 seconds and then re-insert it.\r\n\r\nWaiting for controller...");
				lastControllerErrorMessage = DateTime.Now;
			}
			try
			{
				_nativeController.onDeviceLevelChanged -= _nativeController_onDeviceLevelChanged;
				_nativeController.onDeviceLog -= _nativeController_onDeviceLog;
				_nativeController.onDeviceRecovered -= _nativeController_onDeviceRecovered;
				_nativeController.onDeviceError -= _nativeController_onDeviceError;
				_nativeController.onSceneActivated -= _nativeController_onSceneActivated;
				_nativeController.nodeCommunicationFailed -= _nativeController_nodeCommunicationFailed;
				_nativeController.onDeviceCCReportChanged -= _nativeController_onDeviceCCReportChanged;
				_nativeController.onDeviceEvent -= _nativeController_onDeviceEvent;
				_nativeController.dataAccessor = null;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Turns an expired command into a device error, marks the node with a poll error and
		/// raises its error count, which feeds the poll thresholds in pollDevices. An untracked
		/// node throws on the dereference and is ignored.
		/// </summary>
		private void _nativeController_nodeCommunicationFailed(byte nodeId, string commandName)
		{
			try
			{
				SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(nodeId);
				// Failed BASIC_GET commands are dropped: no error is raised and nothing is
				// counted.
				if (commandName.Contains("BASIC_GET"))
				{
					return;
				}
				raiseOnDeviceError(haDevice.deviceId, $"Command expired:\r\n\r\nNode: {nodeId}\r\n{DateTime.Now}\r\nCommand: {commandName}");
				ZNode nativeDevice = getNativeDevice(nodeId);
				if (nativeDevice != null)
				{
					nativeDevice.hasPollError = true;
					nativeDevice.errorCount++;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Persists the node's whole report set each time any single report changes; keyName is not
		/// used.
		/// </summary>
		private void _nativeController_onDeviceCCReportChanged(ZNode device, CommandClassReport report, string keyName)
		{
			saveCCReports(device, keyName);
		}

		/// <summary>
		/// haDevice is dereferenced with no null check, so this expects the node to be tracked.
		/// </summary>
		private void _nativeController_onDeviceRecovered(ZNode device)
		{
			SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(device.nodeId);
			haDevice.hasError = false;
			raiseOnDeviceRecovered(haDevice.deviceId);
		}

		/// <summary>
		/// abortedErrorCount rises for every error, tracked node or not; pollDevices keeps polling
		/// up to 5 and stops or disables polling once it passes that. Only tracked devices get the
		/// error flag, text and event.
		/// </summary>
		private void _nativeController_onDeviceError(ZNode device, string message)
		{
			SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(device.nodeId);
			device.abortedErrorCount++;
			Logger.writeLog($"Node {device.nodeId}: {message}");
			if (haDevice != null)
			{
				haDevice.hasError = true;
				haDevice.errorText = message;
				raiseOnDeviceError(haDevice.deviceId, message);
			}
		}

		/// <summary>
		/// Looks up device metadata "scene_N" for the scene number (scene 3 reads "scene_3"). If
		/// that value parses as a Guid, the linked scene is activated first; the scene event is
		/// raised for any tracked device.
		/// </summary>
		private void _nativeController_onSceneActivated(ZNode device, byte sceneId)
		{
			string dataName = $"scene_{sceneId}";
			SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(device.nodeId);
			if (haDevice != null)
			{
				if (Guid.TryParse(getDeviceMetadata(haDevice.deviceId, dataName), out var linkedSceneId))
				{
					DeviceManager.getDeviceManager().activateScene(linkedSceneId);
				}
				raiseSceneActivatedByDevice(haDevice.deviceId, sceneId);
			}
		}

		/// <summary>
		/// Forwards node traffic to the device log only for tracked nodes.
		/// </summary>
		private void _nativeController_onDeviceLog(ZNode device, bool incomingMessage, string logMessage)
		{
			SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(device.nodeId);
			if (haDevice != null)
			{
				base.logMessage(haDevice.deviceId, logMessage, incomingMessage);
			}
		}

		/// <summary>
		/// Copies a node's state into its HaDevice: level, queue count, listening flag, last
		/// communication, thermostat fields and sensor readings. It first drops updates for node
		/// types whose license field is zero, and always drops energy types.
		/// </summary>
		private void _nativeController_onDeviceLevelChanged(ZNode device)
		{
			SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(device.nodeId);
			// Type checks are case-insensitive substring matches, so any type containing "sensor"
			// needs binarySensor licensed.
			if (device.type.ToLower().Contains("sensor") && license.binarySensor == 0)
			{
				return;
			}
			if (device.type.ToLower().Contains("entry") && license.lockSupport == 0)
			{
				return;
			}
			if (device.type.ToLower().Contains("thermostat") && license.thermostat == 0)
			{
				return;
			}
			// Nodes whose type contains "energy" never update here, whatever the license says.
			if (device.type.ToLower().Contains("energy"))
			{
				return;
			}
			if (haDevice != null)
			{
				// Power meters take their level from the first multilevel report whose sensor type
				// contains "power"; errors while reading it are ignored and leave the level
				// unchanged.
				if (haDevice.deviceType == DeviceType.PowerMeter)
				{
					try
					{
						foreach (KeyValuePair<string, CommandClassReport> ccReport in device.ccReports)
						{
							if (ccReport.Value is SensorMultiLevelReport { sensorType: var sensorType } sensorMultiLevelReport && sensorType.ToLower().Contains("power"))
							{
								haDevice.level = sensorMultiLevelReport.precisionScaleValue.calculatedValue;
								break;
							}
						}
					}
					catch
					{
					}
				}
				else
				{
					haDevice.level = device.level;
				}
				try
				{
					// Each field is read in its own try, so a failure in one does not stop the
					// rest of the update.
					haDevice.queuedCommandCount = ((device.queuedCommands != null) ? device.queuedCommands.Count : 0);
				}
				catch
				{
				}
				try
				{
					haDevice.isListening = device.IsListening;
				}
				catch
				{
				}
				haDevice.lastCommunication = device.lastCommunication;
				// The state change is raised before the stored temperature is overwritten, using
				// whole degrees Celsius truncated by the int cast: 21.5 to 22.0 raises (21, 22).
				// The comparison itself uses the decimal value.
				if (device is ThermostatZNode thermostatZNode && haDevice is Thermostat thermostat)
				{
					thermostat.stateTracker.lastLevelChange = DateTime.Now;
					if (thermostat.currentThermTempC != (decimal)thermostatZNode.currentTemperatureC)
					{
						haDevice.raiseStateChange((int)thermostat.currentThermTempC, (int)thermostatZNode.currentTemperatureC);
					}
					thermostat.currentThermTempF = (decimal)thermostatZNode.currentTemperatureF;
					thermostat.currentThermTempC = (decimal)thermostatZNode.currentTemperatureC;
					// States not listed leave the previous system state in place; FanOnly counts
					// as Off.
					switch (thermostatZNode.operatingState)
					{
					case ThermostatZNodeOperatingStates.Heating:
					case ThermostatZNodeOperatingStates.Heating2:
						thermostat.thermostatSystemState = ThermoSystemMode.Heating;
						break;
					case ThermostatZNodeOperatingStates.Cooling:
					case ThermostatZNodeOperatingStates.Cooling2:
						thermostat.thermostatSystemState = ThermoSystemMode.Cooling;
						break;
					case ThermostatZNodeOperatingStates.FanOnly:
						thermostat.thermostatSystemState = ThermoSystemMode.Off;
						break;
					}
					// Aux maps to Heating and Resume to Cooling; modes not listed leave the
					// previous mode.
					switch (thermostatZNode.operatingMode)
					{
					case ThermostatZNodeSystemMode.Off:
						thermostat.thermostatSystemMode = ThermoSystemMode.Off;
						break;
					case ThermostatZNodeSystemMode.Heat:
					case ThermostatZNodeSystemMode.Aux:
						thermostat.thermostatSystemMode = ThermoSystemMode.Heating;
						break;
					case ThermostatZNodeSystemMode.Cool:
					case ThermostatZNodeSystemMode.Resume:
						thermostat.thermostatSystemMode = ThermoSystemMode.Cooling;
						break;
					}
					// Auto fan speeds collapse to Auto and On speeds to On; unlisted values leave
					// the previous mode.
					switch (thermostatZNode.fanMode)
					{
					case ThermostatZNodeFanMode.AutoLow:
					case ThermostatZNodeFanMode.AutoHigh:
					case ThermostatZNodeFanMode.AutoMedium:
						thermostat.thermostatFanMode = ThermoFanMode.Auto;
						break;
					case ThermostatZNodeFanMode.OnLow:
					case ThermostatZNodeFanMode.OnHigh:
					case ThermostatZNodeFanMode.OnMedium:
						thermostat.thermostatFanMode = ThermoFanMode.On;
						break;
					}
					switch (thermostatZNode.fanState)
					{
					case TheremostatZNodeFanState.Idle:
						thermostat.thermostatFanState = ThermoFanState.Off;
						break;
					case TheremostatZNodeFanState.RunningHigh:
					case TheremostatZNodeFanState.RunningLow:
						thermostat.thermostatFanState = ThermoFanState.On;
						break;
					}
					// Set points are rebuilt on every update, so the list always mirrors the
					// node's current set points.
					thermostat.thermostatSetPoints.Clear();
					foreach (KeyValuePair<ThermostatZNodeSetPointTypes, ThermostatZNodeSetPoint> setpoint in thermostatZNode.setpoints)
					{
						decimal setPointTemperature = (decimal)setpoint.Value.precisionScaleValue.calculatedValue;
						// Only a scale-1 value under a Celsius preference is converted, through
						// Temperature.toCelcius and rounded to one decimal (20.04 becomes 20.0);
						// every other combination is stored as reported.
						if (DBSettings.temperaturePreference == TemperaturePreferance.Celcius && setpoint.Value.precisionScaleValue.scale == 1)
						{
							setPointTemperature = Math.Round((decimal)Temperature.toCelcius(setpoint.Value.precisionScaleValue.calculatedValue), 1);
						}
						thermostat.thermostatSetPoints.Add(new ThermoSetPoint
						{
							pointName = setpoint.Value.setpointType.ToString(),
							temperature = setPointTemperature
						});
					}
				}
				// Without reports the update ends here and existing sensor readings stay as they
				// were.
				if (device.ccReports == null || device.ccReports.Count <= 0)
				{
					return;
				}
				if (haDevice.sensorReadings == null)
				{
					haDevice.sensorReadings = new List<SensorReading>();
				}
				// Iterates a copy, so changes the controller makes to ccReports during the loop do
				// not break enumeration.
				foreach (KeyValuePair<string, CommandClassReport> ccReport in device.ccReports.ToList())
				{
					if (ccReport.Value is SensorMultiLevelReport sensorMultiLevelReport)
					{
						double value = sensorMultiLevelReport.precisionScaleValue.calculatedValue;
						string label = sensorMultiLevelReport.label;
						// Temperatures are converted to the user's preference: scale 0 under a
						// Fahrenheit preference becomes F, scale 1 under a Celsius preference
						// becomes C; any other pairing keeps the raw value and the report's own
						// label.
						if (sensorMultiLevelReport.sensorType.ToLower().Contains("temp"))
						{
							if (sensorMultiLevelReport.precisionScaleValue.scale == 0 && DBSettings.temperaturePreference == TemperaturePreferance.Fahrenheit)
							{
								value = Temperature.toFahrenheit(value);
								label = "F";
							}
							else if (sensorMultiLevelReport.precisionScaleValue.scale == 1 && DBSettings.temperaturePreference == TemperaturePreferance.Celcius)
							{
								value = Temperature.toCelcius(value);
								label = "C";
							}
						}
						// Updates in place when a reading with this key exists, so repeated
						// reports never duplicate readings.
						SensorReading existingSensorReading = getExistingSensorReading(haDevice.sensorReadings, sensorMultiLevelReport.keyName, sensorMultiLevelReport.sensorType);
						if (existingSensorReading != null)
						{
							existingSensorReading.label = label;
							existingSensorReading.value = value;
						}
						else
						{
							haDevice.sensorReadings.Add(new SensorReading
							{
								uniqueKey = sensorMultiLevelReport.keyName,
								label = label,
								name = sensorMultiLevelReport.sensorType,
								value = value
							});
						}
					}
					else
					{
						// Endpoints appear as readings named "End Point N" with an empty label;
						// setPower(Guid, string) later parses N back from the third word of that
						// name.
						if (ccReport.Value is MultiChannelEndpointReport multiChannelEndpointReport)
						{
							string endpointName = "End Point " + multiChannelEndpointReport.epNum;
							SensorReading existingSensorReading = getExistingSensorReading(haDevice.sensorReadings, endpointName, endpointName);
							if (existingSensorReading == null)
							{
								haDevice.sensorReadings.Add(new SensorReading
								{
									uniqueKey = endpointName,
									label = "",
									name = endpointName,
									value = multiChannelEndpointReport.level
								});
							}
							else
							{
								existingSensorReading.value = multiChannelEndpointReport.level;
							}
							continue;
						}
						// Battery reports are saved to the database, to the device and as the
						// "Battery" reading.
						if (ccReport.Value is BatteryReport batteryReport)
						{
							DbHaDevice.setBatteryLevel(haDevice.deviceId, batteryReport.batteryLevelPercent);
							haDevice.batteryLevel = batteryReport.batteryLevelPercent;
							setBatterySensorReading(haDevice, batteryReport.batteryLevelPercent);
						}
						else
						{
							// Any other report becomes a reading keyed by its display name, with a
							// null name treated as "" and the display value as its label.
							CommandClassReport report = ccReport.Value;
							string displayName = report.displayName ?? "";
							SensorReading existingSensorReading = getExistingSensorReading(haDevice.sensorReadings, displayName, displayName);
							if (existingSensorReading == null)
							{
								haDevice.sensorReadings.Add(new SensorReading
								{
									uniqueKey = displayName,
									label = report.displayValue,
									name = displayName,
									value = report.val
								});
							}
							else
							{
								existingSensorReading.value = report.val;
								existingSensorReading.label = report.displayValue;
							}
						}
					}
				}
				return;
			}
		}

		/// <summary>
		/// Finds an existing reading. An empty key matches on name instead of uniqueKey, so ("",
		/// "Temperature") finds the reading named "Temperature". Any exception, such as a null
		/// list, returns null.
		/// </summary>
		private static SensorReading getExistingSensorReading(List<SensorReading> readings, string keyName, string sensorType)
		{
			try
			{
				if (string.IsNullOrEmpty(keyName))
				{
					return readings.Where((SensorReading s) => s.name == sensorType).FirstOrDefault();
				}
				return readings.Where((SensorReading s) => s.uniqueKey == keyName).FirstOrDefault();
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Creates the readings list if needed and adds or updates a single "Battery" reading
		/// labelled "%".
		/// </summary>
		private static void setBatterySensorReading(SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice, double batteryLevelPercent)
		{
			if (haDevice != null && haDevice.sensorReadings == null)
			{
				haDevice.sensorReadings = new List<SensorReading>();
			}
			SensorReading existingSensorReading = getExistingSensorReading(haDevice.sensorReadings, "Battery", "Battery");
			if (existingSensorReading == null)
			{
				haDevice.sensorReadings.Add(new SensorReading
				{
					uniqueKey = "Battery",
					label = "%",
					name = "Battery",
					value = batteryLevelPercent
				});
			}
			else
			{
				existingSensorReading.value = batteryLevelPercent;
			}
		}

		/// <summary>
		/// Tears down the connection, empties the tracked devices and clears isOnline so the other
		/// loops exit; any exception along the way is swallowed and skips the steps after it.
		/// </summary>
		public void stop()
		{
			try
			{
				disconnectNativeController();
				devices.Clear();
				isOnline = false;
				pollThread.Abort();
			}
			catch
			{
			}
		}

		/// <summary>
		/// A background thread, so the monitor does not keep the process alive.
		/// </summary>
		private void zWaveControllerMonitorAsync()
		{
			new Thread(zWaveControllerMonitor)
			{
				IsBackground = true
			}.Start();
		}

		/// <summary>
		/// Starts polling at construction. The first isConnected check in the loop goes through the
		/// nativeController getter, which opens the connection, so no separate connect call is
		/// needed.
		/// </summary>
		public HaZenZWaveController(UsbStickType zwaveControllerType, int port, DataAccessCallback callback)
		{
			setDbAccessCallback(callback);
			this.port = port;
			stickType = zwaveControllerType;
			isOnline = true;
			pollThread = new Thread((ThreadStart)delegate
			{
				try
				{
					while (isOnline)
					{
						try
						{
							// Skips the pass during auto-configuration and while the controller is
							// not connected.
							if (!pausePolling && nativeController.isConnected)
							{
								pollDevices();
							}
						}
						catch (Exception ex)
						{
							Console.WriteLine("An error occurred while polling in pridevex controller." + ex.Message);
						}
						// Waits 5 seconds between passes, including after a failed pass.
						Thread.Sleep(5000);
					}
					Console.WriteLine("Terminating polling process for pridevex controller.");
				}
				catch (Exception ex)
				{
					Console.WriteLine("An error occurred while polling in pridevex controller." + ex.Message);
				}
			})
			{
				IsBackground = true
			};
			pollThread.Start();
			zWaveControllerMonitorAsync();
		}

		/// <summary>
		/// Sets the node's secure flag from the isSecuredDevice metadata when it parses as a bool
		/// ("False" turns it off even for a lock). When the value is missing or unparseable, the
		/// flag follows whether the node type contains "entry control". Any failure, such as a node
		/// that cannot be found, is ignored.
		/// </summary>
		private void checkSecurityFlag(SELNERIO.HA.DeviceController.Common.Device.HaDevice device, ZNode node)
		{
			try
			{
				if (node == null)
				{
					node = getNativeDevice((byte)device.nodeId);
				}
				string isSecuredSetting = getDeviceMetadata(device.deviceId, DeviceMetaDataKeys.isSecuredDevice.ToString());
				if (isSecuredSetting == null || !bool.TryParse(isSecuredSetting, out var isSecured))
				{
					node.isSecuredDevice = node.type.ToLower().Contains("entry control");
				}
				else
				{
					node.isSecuredDevice = isSecured;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Walks every controller node, updating state and polling tracked devices when they are
		/// due and healthy. It sleeps 1 second after each node, so a pass over 20 nodes takes about
		/// 20 seconds before the loop's own 5-second wait.
		/// </summary>
		private void pollDevices()
		{
			foreach (ZNode node in nativeController.devices)
			{
				if (pausePolling)
				{
					break;
				}
				SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(node.nodeId);
				if (haDevice != null)
				{
					try
					{
						haDevice.isListening = node.IsListening;
						haDevice.queuedCommandCount = node.queuedCommands.Count;
						checkSecurityFlag(haDevice, node);
					}
					catch
					{
					}
					try
					{
						haDevice.lastCommunication = node.lastCommunication;
					}
					catch
					{
					}
					// Polls only while all three error counters stay within their limits:
					// consecutive ≤ 10, busy ≤ 3, aborted ≤ 5.
					if (haDevice.pollDevice && node.consequtiveErrorCount <= 10 && node.appBusyError <= 3 && node.abortedErrorCount <= 5)
					{
						// Example: with pollDeviceSeconds 60 and the last poll 45 seconds ago, the
						// node is skipped on this pass.
						if (new TimeSpan(DateTime.Now.Ticks - haDevice.lastPollTime.Ticks).TotalSeconds < haDevice.pollDeviceSeconds)
						{
							continue;
						}
						// The timestamp is set before polling, so a poll that fails still waits a
						// full interval before the next try.
						haDevice.lastPollTime = DateTime.Now;
						// The controller's own node is never polled, but its poll time is still
						// advanced.
						if (node.nodeId == nativeController.id)
						{
							continue;
						}
						try
						{
							// Smart-route devices poll at the controller's default priority; all
							// others are queued at Low.
							if (haDevice.smartRoutePolling)
							{
								nativeController.pollDevice(node.nodeId);
							}
							else
							{
								nativeController.pollDevice(node.nodeId, QueuePriority.Low);
							}
						}
						catch (Exception)
						{
						}
					}
					else if (node.abortedErrorCount >= 5 && haDevice.pollDevice)
					{
						if (DBSettings.getShouldDisableAfterFailedPolls)
						{
							haDevice.errorText = "Polling disabled. Too many failed communication attempts.";
							haDevice.hasError = true;
							haDevice.pollDevice = false;
							raiseOnDeviceError(haDevice.deviceId, haDevice.errorText);
							Logger.writeLog("Polling disabled for nodeId " + node.nodeId + " because of too many failed communication attempts.", true);
						}
						haDevice.level = 0.0;
					}
					else if (node.appBusyError > 3 && haDevice.pollDevice)
					{
						haDevice.errorText = "Polling disabled. Too many APPLICATION_BUSY reported from device. Try resetting it (remove battery, opening air-gap).";
						haDevice.hasError = true;
						haDevice.pollDevice = false;
						Logger.writeLog("Polling disabled for nodeId " + node.nodeId + " because of too many APPLICATION_BUSY reports. Try rebooting device.", true);
					}
				}
				Thread.Sleep(1000);
			}
		}

		/// <summary>
		/// Every 30 seconds after tracking has finished, registers each controller node that has no
		/// tracked device. It guesses a type from the node type, refines it from manufacturer data
		/// and stores product info. An exception ends the pass, and remaining nodes wait for the
		/// next one.
		/// </summary>
		private void checkNewDevices()
		{
			while (isOnline)
			{
				try
				{
					if (isFinishedTracking)
					{
						foreach (ZNode node in nativeController.devices)
						{
							if (getHaDevice(node.nodeId) != null)
							{
								continue;
							}
							string suggestedName = "";
							DeviceType type = DeviceType.LightSwitch;
							// Unknown node types fall back to LightSwitch named "Other Device".
							switch (node.type)
							{
							case "Generic Controller":
							case "Static Controller":
								// Only node 1 gets the suggested name for the stick; other
								// controllers are named after their type.
								if (node.nodeId == 1)
								{
									suggestedName = "USB Stick";
								}
								type = DeviceType.ZWaveController;
								break;
							case "Sensor Notification":
							case "Sensor Multilevel":
								type = DeviceType.SensorMultiLevel;
								break;
							case "Entry Control":
								// This generic/specific pair becomes Garage; any other
								// entry-control node becomes DoorLock.
								if (node.genericType == 64 && node.specificType == 7)
								{
									type = DeviceType.Garage;
								}
								else
								{
									type = DeviceType.DoorLock;
								}
								break;
							case "Thermostat":
								type = DeviceType.THERMOSTAT;
								break;
							case "Switch Remote":
								suggestedName = "Remote Switch";
								type = DeviceType.LightSwitch;
								break;
							case "Switch Multilevel":
								type = DeviceType.LightSwitch;
								break;
							case "Switch Binary":
								type = DeviceType.BinarySwitch;
								break;
							case "Sensor Binary":
								type = DeviceType.BinarySensor;
								break;
							case "Energy":
								type = DeviceType.PowerMeter;
								break;
							case "Sensor Alarm":
								type = DeviceType.SmokeDetector;
								break;
							case "Wall Controller":
								suggestedName = "Wall controller";
								type = DeviceType.ZWaveController;
								break;
							default:
								suggestedName = "Other Device";
								type = DeviceType.LightSwitch;
								break;
							}
							raiseStatusMessage(null, $"Interviewing new device of type {type}");
							string deviceName = (string.IsNullOrEmpty(suggestedName) ? type.ToString() : suggestedName);
							// Listening nodes with no manufacturer data are interviewed once. When
							// the lookup still returns 0, the id becomes -255, so the node is not
							// interviewed again and its product info is not saved below.
							if (node.IsListening && node.manufacturerId == 0 && node.nodeId != nativeController.id)
							{
								nativeController.populateManufactureDetails(node);
								if (node.manufacturerId == 0)
								{
									node.manufacturerId = -255;
								}
							}
							// Only a real, positive manufacturer id can refine the type and name.
							if (node.manufacturerId > 0)
							{
								type = getTypeBasedOnManufactureInfo(node, type, out suggestedName);
								if (!string.IsNullOrEmpty(suggestedName))
								{
									deviceName = suggestedName;
								}
							}
							raiseStatusMessage(null, $"Adding new device {deviceName}");
							Logger.writeLog($"New device {node.nodeId} of type {node.type}");
							Guid? newDeviceId = raiseDiscoveredDeviceWithDeviceId(DeviceProviderTypes.openzwave, controllerName, type, node.nodeId, deviceName);
							// newDeviceId.Value throws if registration returned no id. The surrounding
							// catch then logs and retries this node on the next pass.
							if (DBSettings.recoveryMode)
							{
								DbHaDevice.setIsNewRecoveryDevice(newDeviceId.Value, true);
								getHaDevice(newDeviceId.Value).isNewRecoveryDevice = true;
							}
							if (node.manufacturerId >= 0 && newDeviceId.HasValue)
							{
								saveDeviceProductInfo(newDeviceId.Value, node);
							}
						}
					}
					Thread.Sleep(30000);
				}
				catch
				{
					Logger.writeLog("Error while checking for new z-wave devices");
					Thread.Sleep(30000);
				}
			}
		}

		/// <summary>
		/// Stores manufacturer and product ids as strings; the product type is stored only when the
		/// node has one.
		/// </summary>
		private void saveDeviceProductInfo(Guid newDeviceId, ZNode node)
		{
			setDeviceMetadata(newDeviceId, DATA_MANUFACTURE, node.manufacturerId.ToString());
			setDeviceMetadata(newDeviceId, DATA_PRODUCT, node.productId.ToString());
			if (node.productTypeId != null)
			{
				setDeviceMetadata(newDeviceId, DATA_PRODUCT_TYPE, node.productTypeId.ToString());
			}
		}

		/// <summary>
		/// Maps known manufacturer and product id pairs, and for some products the product type
		/// string, to a device type and suggested name. Any pair not listed returns defaultType
		/// with a null name. Example: manufacturer 134 with product 5 gives SensorMultiLevel named
		/// "Multi-Sensor".
		/// </summary>
		private DeviceType getTypeBasedOnManufactureInfo(ZNode node, DeviceType defaultType, out string suggestedDeviceName)
		{
			suggestedDeviceName = null;
			switch (node.manufacturerId)
			{
			case 134:
				switch (node.productId)
				{
				case 19:
					return DeviceType.LightSwitch;
				case 5:
					suggestedDeviceName = "Multi-Sensor";
					return DeviceType.SensorMultiLevel;
				case 27:
					return DeviceType.BinarySwitch;
				case 29:
					suggestedDeviceName = "Door Sensor";
					return DeviceType.BinarySensor;
				case 11:
					suggestedDeviceName = "Smart Strip";
					return DeviceType.ApplianceModule;
				case 98:
					suggestedDeviceName = "LED Bulb";
					return DeviceType.VariableLevelLightbulb;
				case 74:
					suggestedDeviceName = "Multi Sensor Gen5";
					return DeviceType.SensorMultiLevel;
				case 96:
					suggestedDeviceName = "Smart Switch 6";
					return DeviceType.GenericZWaveDevice;
				case 100:
					suggestedDeviceName = "Multi Sensor 6";
					return DeviceType.SensorMultiLevel;
				}
				break;
			case 2:
				if (node.productId == 3)
				{
					suggestedDeviceName = "Living Connect Thermostat";
					return DeviceType.THERMOSTAT;
				}
				break;
			case 144:
				if (node.productId == 1)
				{
					suggestedDeviceName = "Kwikset Lock";
					return DeviceType.DoorLock;
				}
				break;
			case 305:
				if (node.productId == 2)
				{
					suggestedDeviceName = "RGBW Bulb";
					return DeviceType.VariableLevelLightbulb;
				}
				break;
			case 265:
				if (node.productId == 3331)
				{
					suggestedDeviceName = "Blind Controller";
					return DeviceType.BlindController;
				}
				break;
			case 335:
				switch (node.productId)
				{
				// This product depends on the product type; an unlisted type still gives
				// ApplianceModule but with a null name.
				case 12336:
					if (node.productTypeId == "52 50")
					{
						suggestedDeviceName = "Light & TV Module";
						return DeviceType.ApplianceModule;
					}
					if (node.productTypeId == "57 4C")
					{
						suggestedDeviceName = "LeakZ";
						return DeviceType.ZWaveLeakSensor;
					}
					if (node.productTypeId == "47 44")
					{
						suggestedDeviceName = "Garage Door Opener";
						return DeviceType.Garage;
					}
					return DeviceType.ApplianceModule;
				case 12338:
					suggestedDeviceName = "Garage Door Opener";
					return DeviceType.Garage;
				case 13616:
					suggestedDeviceName = "Garage Door Opener";
					return DeviceType.Garage;
				// An unmatched product type falls through to defaultType.
				case 12597:
					if (node.productTypeId == "57 49")
					{
						suggestedDeviceName = "RainZ";
						return DeviceType.Irrigation;
					}
					break;
				}
				break;
			}
			return defaultType;
		}

		/// <summary>
		/// Waits while the controller is connecting, checking once a second, and gives up after a
		/// little over 30 seconds. It then searches the current node list and returns null when the
		/// node id is absent. Each nativeController access may itself reconnect.
		/// </summary>
		private ZNode getNativeDevice(byte nodeId)
		{
			writeDebugConsole("start getnativedevice");
			DateTime waitStart = DateTime.Now;
			writeDebugConsole($"NativeController:{nativeController == null}");
			while (nativeController.isConnecting)
			{
				Thread.Sleep(1000);
				if ((DateTime.Now - waitStart).TotalSeconds > 30.0)
				{
					break;
				}
			}
			writeDebugConsole("End getnativedevice");
			return nativeController.devices.Where((ZNode n) => n.nodeId == nodeId).FirstOrDefault();
		}

		/// <summary>
		/// Returns a new list under the lock; the device objects in it are the tracked instances
		/// themselves.
		/// </summary>
		public List<SELNERIO.HA.DeviceController.Common.Device.HaDevice> getHaDevices()
		{
			List<SELNERIO.HA.DeviceController.Common.Device.HaDevice> haDevices = new List<SELNERIO.HA.DeviceController.Common.Device.HaDevice>();
			object devicesLock = deviceSyncObject;
			Monitor.Enter(devicesLock);
			try
			{
				foreach (KeyValuePair<byte, SELNERIO.HA.DeviceController.Common.Device.ZWave.ZWaveHaDevice> device in devices)
				{
					haDevices.Add(device.Value);
				}
				return haDevices;
			}
			finally
			{
				Monitor.Exit(devicesLock);
			}
		}

		/// <summary>
		/// Unboxes the key as a byte, so a boxed int throws InvalidCastException; an unknown node
		/// returns null.
		/// </summary>
		public SELNERIO.HA.DeviceController.Common.Device.HaDevice getHaDevice(object providerId)
		{
			SELNERIO.HA.DeviceController.Common.Device.ZWave.ZWaveHaDevice zWaveHaDevice = null;
			if (devices.ContainsKey((byte)providerId))
			{
				zWaveHaDevice = devices[(byte)providerId];
			}
			return zWaveHaDevice;
		}

		/// <summary>
		/// Linear search over tracked devices by Guid; null when none matches.
		/// </summary>
		public SELNERIO.HA.DeviceController.Common.Device.HaDevice getHaDevice(Guid deviceId)
		{
			return devices.Values.Where((SELNERIO.HA.DeviceController.Common.Device.ZWave.ZWaveHaDevice d) => d.deviceId == deviceId).FirstOrDefault();
		}

		private void writeDebugConsole(string message)
		{
		}

		/// <summary>
		/// Builds a tracked device from its stored record. The node id comes from uniqueName, and 0
		/// is used when it does not parse. Stored manufacturer and product ids are copied onto the
		/// native node, thermostats get their stored set point types, and the device is registered
		/// under its node id.
		/// </summary>
		public SELNERIO.HA.DeviceController.Common.Device.HaDevice trackDevice(HaDeviceDto dbDevice)
		{
			SELNERIO.HA.DeviceController.Common.Device.ZWave.ZWaveHaDevice zWaveHaDevice = null;
			byte nodeId = 0;
			if (nodeId == 0)
			{
				byte.TryParse(dbDevice.uniqueName, out nodeId);
			}
			int manufacturerId = 0;
			int productId = 0;
			try
			{
				string storedManufacturerId = getDeviceMetadata(dbDevice.deviceId, DATA_MANUFACTURE);
				string storedProductId = getDeviceMetadata(dbDevice.deviceId, DATA_PRODUCT);
				writeDebugConsole("About to getDevice (trackDevice)");
				ZNode nativeDevice = getNativeDevice(nodeId);
				writeDebugConsole("Done with getDevice (trackDevicce)");
				// If the native node is missing, the first dereference throws after the
				// manufacturer id was parsed, so that id is kept while productId stays 0.
				if (int.TryParse(storedManufacturerId, out manufacturerId))
				{
					nativeDevice.manufacturerId = manufacturerId;
				}
				if (int.TryParse(storedProductId, out productId))
				{
					nativeDevice.productId = productId;
				}
			}
			catch (Exception ex)
			{
				_ = ex.Message;
			}
			switch (dbDevice.inControlDeviceType)
			{
			case DeviceType.THERMOSTAT:
				zWaveHaDevice = new Thermostat(nodeId, DBSettings.temperaturePreference);
				try
				{
					ThermostatZNode thermostatZNode = getNativeDevice(nodeId) as ThermostatZNode;
					// "setPoints" holds set point type names separated by "|"; empty entries and
					// names that do not parse as ThermostatZNodeSetPointTypes are skipped.
					string storedSetPoints = getDeviceMetadata(dbDevice.deviceId, "setPoints");
					if (storedSetPoints != null && thermostatZNode != null)
					{
						string[] setPointNames = storedSetPoints.Split(new string[1] { "|" }, StringSplitOptions.RemoveEmptyEntries);
						foreach (string setPointName in setPointNames)
						{
							if (Enum.TryParse<ThermostatZNodeSetPointTypes>(setPointName, out var setPointType))
							{
								ThermostatZNodeSetPoint thermostatZNodeSetPoint = new ThermostatZNodeSetPoint();
								thermostatZNodeSetPoint.setpointType = setPointType;
								thermostatZNode.addSetpoint(thermostatZNodeSetPoint);
							}
						}
					}
				}
				catch (Exception ex)
				{
					Logger.writeLog("getDeviceMetadata", ex);
				}
				break;
			default:
				zWaveHaDevice = new SELNERIO.HA.DeviceController.Common.Device.ZWave.ZWaveHaDevice(nodeId);
				break;
			}
			zWaveHaDevice.deviceId = dbDevice.deviceId;
			zWaveHaDevice.pollDevice = !dbDevice.disablePolling;
			zWaveHaDevice.manufactureId = manufacturerId;
			zWaveHaDevice.productId = productId;
			object devicesLock = deviceSyncObject;
			Monitor.Enter(devicesLock);
			try
			{
				// A duplicate node id keeps the device already registered, yet the newly built
				// object is still returned to the caller.
				if (!devices.ContainsKey(nodeId))
				{
					devices.Add(nodeId, zWaveHaDevice);
				}
			}
			finally
			{
				Monitor.Exit(devicesLock);
			}
			loadCCReports(zWaveHaDevice);
			// Seeds the battery reading from the stored level only when it is positive.
			if (dbDevice.batteryLevel > 0)
			{
				setBatterySensorReading(zWaveHaDevice, dbDevice.batteryLevel);
			}
			// The audit check runs on a background thread because it goes through
			// nativeController, which can block while connecting.
			new Thread((ThreadStart)delegate
			{
				try
				{
					if (isAuditNode(zWaveHaDevice.deviceId, nodeId))
					{
						nativeController.addAuditNode(nodeId);
					}
				}
				catch (Exception arg)
				{
					Logger.writeLog("Error setting up audit node.", arg);
				}
			})
			{
				IsBackground = true
			}.Start();
			return zWaveHaDevice;
		}

		private void loadCCReports(SELNERIO.HA.DeviceController.Common.Device.HaDevice device)
		{
			new Thread((ThreadStart)delegate
			{
				try
				{
				}
				catch
				{
				}
			})
			{
				IsBackground = true
			}.Start();
		}

		/// <summary>
		/// Stores the node's whole report dictionary as JSON under "ccRpt".
		/// TypeNameHandling.Objects writes $type for each object so derived report types can be
		/// told apart when read back. Untracked nodes and any failure are ignored.
		/// </summary>
		private void saveCCReports(ZNode device, string keyName)
		{
			try
			{
				SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(device.nodeId);
				if (haDevice != null)
				{
					string serializedReports = JsonConvert.SerializeObject(device.ccReports, new JsonSerializerSettings
					{
						TypeNameHandling = TypeNameHandling.Objects
					});
					if (serializedReports != null)
					{
						setDeviceMetadata(haDevice.deviceId, "ccRpt", serializedReports);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// A missing or unparseable value counts as false.
		/// </summary>
		private bool isAuditNode(Guid deviceId, int nodeId)
		{
			bool.TryParse(getDeviceMetadata(deviceId, "isAuditNode"), out var result);
			return result;
		}

		/// <summary>
		/// Called once stored devices have been tracked. It enables discovery, marks tracked
		/// devices the controller no longer lists, then starts the discovery loop on a background
		/// thread.
		/// </summary>
		public void finishedTracking()
		{
			isFinishedTracking = true;
			findRemovedDevices();
			new Thread((ThreadStart)delegate
			{
				try
				{
					checkNewDevices();
				}
				catch (Exception ex)
				{
					Logger.writeLog("Can't start checkNewDevices", ex);
				}
			})
			{
				IsBackground = true
			}.Start();
		}

		/// <summary>
		/// Marks tracked devices the controller does not list as not controller-backed. It does
		/// this only when the controller has no error and reports at least one node, so a failed or
		/// empty node list does not mark every device missing. Recovery mode skips it.
		/// </summary>
		private void findRemovedDevices()
		{
			try
			{
				if (DBSettings.recoveryMode)
				{
					return;
				}
				foreach (KeyValuePair<byte, SELNERIO.HA.DeviceController.Common.Device.ZWave.ZWaveHaDevice> device in devices)
				{
					SELNERIO.HA.DeviceController.Common.Device.ZWave.ZWaveHaDevice value = device.Value;
					if (getNativeDevice((byte)value.nodeId) == null && !hasControllerError && nativeController.devices != null && nativeController.devices.Count > 0)
					{
						value.isControllerBacked = false;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sends a level chosen by device type, then polls the node to refresh its level when
		/// polling is on; returns false for an unknown node.
		/// </summary>
		public bool setLevel(object providerDeviceId, int newLevel)
		{
			bool success = false;
			ZNode nativeDevice = getNativeDevice((byte)providerDeviceId);
			if (nativeDevice != null)
			{
				SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(providerDeviceId);
				if (haDevice != null && haDevice.deviceType == DeviceType.VariableLevelLightbulb)
				{
					success = nativeController.sendMultiLevelSet(nativeDevice.nodeId, (byte)newLevel);
				}
				else if (haDevice != null && haDevice.deviceType == DeviceType.BlindController)
				{
					// Blinds get a stop command only for levels strictly between 0 and 255; 0 or
					// 255 send nothing and return false.
					if (newLevel > 0 && newLevel < 255)
					{
						success = nativeController.sendMultiLevelStop(nativeDevice.nodeId);
					}
				}
				else if (haDevice.deviceType == DeviceType.LightSwitch && newLevel == 100)
				{
					// Z-Wave multilevel levels run 0–99, so a light switch at 100 is sent 99.
					success = nativeController.setLevel(nativeDevice.nodeId, 99);
				}
				else
				{
					success = nativeController.setLevel(nativeDevice.nodeId, (byte)newLevel);
				}
				if (haDevice.pollDevice)
				{
					nativeController.pollDevice(nativeDevice.nodeId);
				}
			}
			return success;
		}

		/// <summary>
		/// Locks get a lock operation after their secure flag is refreshed, garage doors a barrier
		/// operation, and everything else level 255 or 0. The last case polls after 5 seconds on
		/// the thread pool, giving the device time to change.
		/// </summary>
		public bool setPower(object providerDeviceId, bool powered)
		{
			bool result = false;
			ZNode node = getNativeDevice((byte)providerDeviceId);
			if (node != null)
			{
				SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(providerDeviceId);
				checkSecurityFlag(haDevice, node);
				if (haDevice != null && haDevice.deviceType == DeviceType.DoorLock)
				{
					Logger.writeLog($"{(node.isSecuredDevice ? "SEC" : "NO SEC")}: Sending LockOperation command to node {node.nodeId}");
					result = nativeController.sendLockOperation(node.nodeId, powered);
				}
				else if (haDevice != null && haDevice.deviceType == DeviceType.Garage)
				{
					result = nativeController.sendBarrierOperation(node.nodeId, powered);
				}
				else
				{
					result = nativeController.setLevel(node.nodeId, powered ? ((byte)255) : ((byte)0));
					if (haDevice.pollDevice)
					{
						Task.Factory.StartNew(delegate
						{
							Thread.Sleep(5000);
							nativeController.pollDevice(node.nodeId);
						});
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Parses a "|"-separated value: index 2 is brightness 0–255, 3 to 5 red, green and blue,
		/// and optional 6 white; fields 0 and 1 are not read. Fewer than six fields throws. It
		/// returns true whatever happens.
		/// </summary>
		public bool executeSpecialCommand(object providerDeviceId, SpecialCommand command, object value)
		{
			if (command == SpecialCommand.SetRGBWColor)
			{
				string[] colorFields = value.ToString().Split(new char[1] { '|' });
				double.TryParse(colorFields[3], out var red);
				double.TryParse(colorFields[4], out var green);
				double.TryParse(colorFields[5], out var blue);
				double white = 0.0;
				if (colorFields.Length >= 7)
				{
					double.TryParse(colorFields[6], out white);
				}
				int.TryParse(colorFields[2], out var brightness);
				// Scales brightness to a truncated percent, bumped to 1 when brightness is
				// non-zero: 128 becomes 50, and 2 gives 0.78, truncated to 0, then raised to 1.
				int brightnessPercent = (int)(brightness / 255.0 * 100.0);
				if (brightnessPercent <= 0 && brightness > 0)
				{
					brightnessPercent = 1;
				}
				nativeController.sendColorColorSwitchSet((byte)providerDeviceId, brightnessPercent, (byte)white, (byte)red, (byte)green, (byte)blue);
			}
			return true;
		}

		void IHaController.setLevel(object providerDeviceId, int newLevel)
		{
			// Explicit interface versions forward and discard the result.
			setLevel(providerDeviceId, newLevel);
		}

		void IHaController.setPower(object providerDeviceId, bool powered)
		{
			setPower(providerDeviceId, powered);
		}

		void IHaController.executeSpecialCommand(object providerDeviceId, SpecialCommand command, object value)
		{
		}

		/// <summary>
		/// Switches one endpoint of a multi-channel device. sensorName follows the reading name
		/// "End Point N", and its third space-separated word is parsed as N. The cached endpoint
		/// report is then set to the new state and the level handler rerun, so the reading shows
		/// the change without waiting for a report. Any failure is ignored.
		/// </summary>
		public void setPower(Guid deviceId, string sensorName, bool powered)
		{
			try
			{
				SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(deviceId);
				ZNode nativeDevice = getNativeDevice((byte)haDevice.providerDeviceId);
				if (nativeDevice == null)
				{
					return;
				}
				byte endpointNumber = byte.Parse(sensorName.Split(new char[1] { ' ' })[2]);
				// For manufacturer 0 with product 3 a binary-set command is sent first; the
				// default endpoint command follows in every case.
				if (haDevice.manufactureId == 0 && haDevice.productId == 3)
				{
					nativeController.sendMcEndPointPower(nativeDevice.nodeId, endpointNumber, QueuePriority.Normal, powered, useBinarySet: true);
				}
				nativeController.sendMcEndPointPower(nativeDevice.nodeId, endpointNumber, QueuePriority.Normal, powered);
				if (nativeDevice.getCCReport(MultiChannelEndpointReport.getKey(endpointNumber)) is MultiChannelEndpointReport multiChannelEndpointReport)
				{
					multiChannelEndpointReport.level = (powered ? 255 : 0);
					multiChannelEndpointReport.val = multiChannelEndpointReport.level;
					_nativeController_onDeviceLevelChanged(nativeDevice);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Opens a separate controller on the configured COM port with an empty key and reports
		/// success only when it connects; any exception sets false and the message.
		/// </summary>
		public ControllerTestResult testController()
		{
			ControllerTestResult controllerTestResult = new ControllerTestResult();
			try
			{
				Controller controller = new Controller("COM" + DBSettings.openZWaveComPort);
				controller.connect(enableTracking: false, "");
				if (controller.isConnected)
				{
					controllerTestResult.result = true;
					controller.disconnect();
				}
			}
			catch (Exception ex)
			{
				controllerTestResult.result = false;
				controllerTestResult.message = ex.Message;
			}
			return controllerTestResult;
		}

		/// <summary>
		/// Combines native node and tracked device details; both must exist for the node.
		/// </summary>
		public HaDeviceDetails getDeviceDetails(object providerDeviceId)
		{
			byte nodeId = (byte)providerDeviceId;
			ZNode nativeDevice = getNativeDevice(nodeId);
			SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(nodeId);
			return new HaDeviceDetails
			{
				lastCommunication = nativeDevice.lastCommunication,
				queuedCommandCount = nativeController.getQueuedCommandCount(nodeId),
				pollTimeSeconds = haDevice.pollDeviceSeconds,
				pollDevice = haDevice.pollDevice,
				smartRoutePolling = haDevice.smartRoutePolling,
				auditNode = isAuditNode(haDevice.deviceId, haDevice.nodeId)
			};
		}

		public AssociationCommandResult getDeviceAssociates(byte groupId, object providerDeviceId)
		{
			AssociationCommandResult associationCommandResult = new AssociationCommandResult();
			List<Guid> associatedIds = new List<Guid>();
			try
			{
				if (getNativeDevice((byte)providerDeviceId) == null)
				{
					Logger.writeLog("Device is null in getDeviceAssociates. NodeId: " + providerDeviceId);
				}
				Logger.writeLog($"Retrieving device associations for {providerDeviceId} and group {groupId}...");
				// A null list means the device did not answer.
				List<byte> groupAssociations = nativeController.getGroupAssociations((byte)providerDeviceId, groupId);
				if (groupAssociations == null)
				{
					associationCommandResult.success = false;
					associationCommandResult.errorMessage = "The {deviceName} did not respond to the associated device request. Please verify that your device is awake and within range.";
					return associationCommandResult;
				}
				// Iterates a copy; associated nodes that are not tracked are logged and left out.
				foreach (byte nodeId in new List<byte>(groupAssociations))
				{
					SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(nodeId);
					if (haDevice != null)
					{
						associatedIds.Add(haDevice.deviceId);
					}
					else
					{
						Logger.writeLog($"Associated node {nodeId} is unknown.");
					}
				}
				associationCommandResult.success = true;
				associationCommandResult.associatedIds = associatedIds;
				return associationCommandResult;
			}
			catch (Exception ex)
			{
				Logger.writeLog("Error in HaZenZWaveController.getDeviceAssociates", ex);
				associationCommandResult.success = false;
				associationCommandResult.errorMessage = "Error retrieving associated devices. See logfile for more details.";
			}
			return associationCommandResult;
		}

		public AssociationCommandResult associateDevice(byte groupId, object providerDeviceId, object toProviderDeviceId)
		{
			AssociationCommandResult associationCommandResult = new AssociationCommandResult();
			Logger.writeLog("Setting device association...");
			ZNode nativeDevice = getNativeDevice((byte)toProviderDeviceId);
			// The node looked up from toProviderDeviceId is passed first and providerDeviceId
			// second.
			associationCommandResult.success = nativeController.setAssociation(nativeDevice.nodeId, (byte)providerDeviceId, groupId);
			if (!associationCommandResult.success)
			{
				associationCommandResult.errorMessage = "Device did not respond.";
			}
			return associationCommandResult;
		}

		public AssociationCommandResult removeAssociatedDevice(byte groupId, object providerDeviceId, object fromProviderDeviceId)
		{
			AssociationCommandResult associationCommandResult = new AssociationCommandResult();
			ZNode nativeDevice = getNativeDevice((byte)fromProviderDeviceId);
			associationCommandResult.success = nativeController.removeAssociation(nativeDevice.nodeId, (byte)providerDeviceId, groupId);
			if (!associationCommandResult.success)
			{
				associationCommandResult.errorMessage = "Device did not respond.";
			}
			return associationCommandResult;
		}

		public void setThermostatSetPoint(object deviceProviderId, string setPointName, decimal temperatureValue, bool isCelcius)
		{
			ZNode nativeDevice = getNativeDevice((byte)deviceProviderId);
			// The set point name is matched case-insensitively; an unknown name sends nothing.
			if (Enum.TryParse<ThermostatZNodeSetPointTypes>(setPointName, ignoreCase: true, out var setPointType))
			{
				nativeController.setThermostatSetpoint(nativeDevice.nodeId, (byte)setPointType, temperatureValue, isCelcius);
			}
		}

		public void setThermostatFanMode(object deviceProviderId, ThermoFanMode fanMode)
		{
			ZNode nativeDevice = getNativeDevice((byte)deviceProviderId);
			nativeController.setThermostatFanMode(nativeDevice.nodeId, fanMode);
		}

		public void setThermostatSystemState(object deviceProviderId, ThermoSystemMode mode)
		{
			ZNode nativeDevice = getNativeDevice((byte)deviceProviderId);
			nativeController.setThermostatSystemMode(nativeDevice.nodeId, mode);
		}

		public ConfigurationCommandResult getConfigurationValue(object providerDeviceId, byte parameterNumber)
		{
			return nativeController.getConfigurationValue((byte)providerDeviceId, parameterNumber);
		}

		public CommandResult setConfigurationValue(object providerDeviceId, byte parameterNumber, int size, int parameterValue)
		{
			return nativeController.setConfigurationValue((byte)providerDeviceId, parameterNumber, size, parameterValue);
		}

		/// <summary>
		/// Fetches manufacturer details the first time a node lacks them and stores them when the
		/// lookup succeeds, then polls the node.
		/// </summary>
		public byte? pollDevice(object providerDeviceId)
		{
			ZNode nativeDevice = getNativeDevice((byte)providerDeviceId);
			if (nativeDevice.manufacturerId == 0)
			{
				SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(providerDeviceId);
				nativeController.populateManufactureDetails(nativeDevice);
				if (nativeDevice.manufacturerId != 0)
				{
					saveDeviceProductInfo(haDevice.deviceId, nativeDevice);
				}
			}
			return nativeController.pollDevice(nativeDevice.nodeId);
		}

		public bool setUserCode(object providerDeviceId, byte userId, string userCode)
		{
			return nativeController.setDoorUserCode((byte)providerDeviceId, userId, userCode);
		}

		public string getUserCode(object providerDeviceId, byte userId)
		{
			return nativeController.getUserCode((byte)providerDeviceId, userId);
		}

		public int getMaxUserCodes(object providerDeviceId)
		{
			return nativeController.getMaxUserCodes((byte)providerDeviceId);
		}

		public CommandResult deleteUserCode(object providerDeviceId, byte userId)
		{
			return nativeController.deleteUserCode((byte)providerDeviceId, userId);
		}

		/// <summary>
		/// Pauses polling for the whole run; the finally resumes it even when configuration throws.
		/// After configuring, it stores product info, marks success and re-derives the device type
		/// from manufacturer data.
		/// </summary>
		public CommandResult startAutoConfiguration(object providerDeviceId)
		{
			pausePolling = true;
			try
			{
				SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(providerDeviceId);
				CommandResult commandResult = nativeController.autoConfigureDevice((byte)providerDeviceId);
				if (haDevice != null)
				{
					ZNode nativeDevice = getNativeDevice((byte)providerDeviceId);
					if (nativeDevice.productId != 0)
					{
						saveDeviceProductInfo(haDevice.deviceId, nativeDevice);
					}
					if (commandResult.success)
					{
						setDeviceMetadata(haDevice.deviceId, DATA_AUTOCONFIGURED, "true");
					}
					string suggestedDeviceName = "";
					haDevice.deviceType = getTypeBasedOnManufactureInfo(nativeDevice, haDevice.deviceType, out suggestedDeviceName);
					saveDeviceType(haDevice.deviceId, haDevice.deviceType);
				}
				return commandResult;
			}
			finally
			{
				pausePolling = false;
			}
		}

		/// <summary>
		/// Data accessor for the native controller: per-node values live in the tracked device's
		/// metadata. An untracked node returns null, and its writes are dropped.
		/// </summary>
		public string getData(byte nodeId, string dataName)
		{
			try
			{
				SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(nodeId);
				return getDeviceMetadata(haDevice.deviceId, dataName);
			}
			catch
			{
			}
			return null;
		}

		public void saveData(byte nodeId, string dataName, string dataValue)
		{
			try
			{
				SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(nodeId);
				setDeviceMetadata(haDevice.deviceId, dataName, dataValue);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Any exception from the controller is logged and reported as false.
		/// </summary>
		public bool healNode(byte nodeId)
		{
			try
			{
				return nativeController.healNode(nodeId);
			}
			catch (Exception arg)
			{
				Logger.writeLog("Unable to heal node", arg);
				return false;
			}
		}

		public void healNode(Guid deviceId)
		{
			try
			{
				SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(deviceId);
				ZNode nativeDevice = getNativeDevice((byte)haDevice.providerDeviceId);
				nativeController.healNode(nativeDevice.nodeId);
			}
			catch (Exception arg)
			{
				Logger.writeLog("Unable to heal node", arg);
			}
		}

		/// <summary>
		/// Reads manufacturer and firmware details fresh from the device; any failure returns an
		/// empty ManufacturerInfo.
		/// </summary>
		public ManufacturerInfo getManufacturerInfo(Guid deviceId)
		{
			try
			{
				SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(deviceId);
				ZNode nativeDevice = getNativeDevice((byte)haDevice.providerDeviceId);
				nativeController.populateManufactureDetails(nativeDevice);
				nativeController.populateFirmwareDetails(nativeDevice);
				return new ManufacturerInfo
				{
					manufacturerId = nativeDevice.manufacturerIdString,
					productId = nativeDevice.productIdString,
					firmwareId = nativeDevice.firmwareId,
					firmwareChecksum = nativeDevice.checksum,
					firmewareChecksumString = nativeDevice.checksumString,
					productType = nativeDevice.productTypeId
				};
			}
			catch (Exception)
			{
				return new ManufacturerInfo();
			}
		}

		public bool updateOtaFirmware(Guid deviceId, string fileName)
		{
			SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(deviceId);
			return nativeController.updateFirmware((byte)haDevice.nodeId, fileName);
		}

		public bool addNodeNetworkWide()
		{
			byte? nodeId = nativeController.addNodeNetworkWide();
			if (nodeId.HasValue)
			{
				// A byte? with a value boxes as a plain byte, so the (byte) unboxing in
				// startAutoConfiguration works.
				startAutoConfiguration(nodeId);
			}
			return nodeId.HasValue;
		}

		public bool cancelZwaveCommand()
		{
			return nativeController.cancelCurrentOperation();
		}

		public bool excludeNode()
		{
			return nativeController.removeNode();
		}

		/// <summary>
		/// Returns false for an unknown device instead of contacting the controller.
		/// </summary>
		public bool setWakeupInterval(Guid deviceId, int intervalSeconds)
		{
			SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(deviceId);
			if (haDevice != null)
			{
				return nativeController.setWakeupInterval((byte)haDevice.nodeId, intervalSeconds);
			}
			return false;
		}

		public int getWakeupInterval(Guid deviceId)
		{
			return 0;
		}

		public IrrigationData getIrrigationData(Guid deviceId)
		{
			SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(deviceId);
			if (haDevice != null)
			{
				return nativeController.getIrrigationData((byte)haDevice.nodeId);
			}
			return null;
		}

		/// <summary>
		/// Updates the current-zone display only when the valve run was accepted.
		/// </summary>
		public bool startZone(Guid deviceId, int zoneNumber, int durationSeconds)
		{
			SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(deviceId);
			if (haDevice != null)
			{
				bool started = nativeController.irrigationValveRun((byte)haDevice.providerDeviceId, zoneNumber, durationSeconds);
				if (started)
				{
					updateCurrentZone(deviceId, zoneNumber, durationSeconds);
				}
				return started;
			}
			return false;
		}

		/// <summary>
		/// Shows the running zone as the device level and as one reading keyed "cIrrZone", renamed
		/// "Zone N". Minutes are rounded up: 90 seconds on zone 3 gives 2 and "Watering Zone 3 - 2
		/// minutes remaining"; 60 seconds gives "1 minute".
		/// </summary>
		public void updateCurrentZone(Guid deviceId, int zoneNumber, long secondsRemaining)
		{
			SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(deviceId);
			if (haDevice != null)
			{
				haDevice.level = zoneNumber;
				string readingKey = "cIrrZone";
				if (haDevice.sensorReadings == null)
				{
					haDevice.sensorReadings = new List<SensorReading>();
				}
				SensorReading sensorReading = getExistingSensorReading(haDevice.sensorReadings, readingKey, "irrigationZone");
				if (sensorReading == null)
				{
					sensorReading = new SensorReading
					{
						uniqueKey = readingKey,
						label = "Minutes",
						name = "Current Zone"
					};
					haDevice.sensorReadings.Add(sensorReading);
				}
				sensorReading.name = "Zone " + zoneNumber;
				sensorReading.value = Math.Ceiling(secondsRemaining / 60.0);
				haDevice.status = $"Watering Zone {zoneNumber} - {Math.Ceiling(secondsRemaining / 60.0)} minute{((Math.Ceiling(secondsRemaining / 60.0) > 1.0) ? "s" : "")} remaining";
			}
		}

		public bool stopZone(Guid deviceId, int zoneNumber)
		{
			SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(deviceId);
			return true;
		}

		/// <summary>
		/// Looks up the device from the event, replaces its id with the tracked device's Guid, and
		/// forwards it. Binary sensors become BinarySensor events, multilevel sensors ButtonPress,
		/// and other types keep their event type.
		/// </summary>
		private void _nativeController_onDeviceEvent(DeviceEventArgs eventArgs)
		{
			SELNERIO.HA.DeviceController.Common.Device.HaDevice haDevice = getHaDevice(eventArgs.deviceId);
			if (haDevice != null)
			{
				eventArgs.deviceId = haDevice.deviceId;
				switch (haDevice.deviceType)
				{
				case DeviceType.BinarySensor:
					eventArgs.eventType = DeviceEventTypes.BinarySensor;
					break;
				case DeviceType.SensorMultiLevel:
					eventArgs.eventType = DeviceEventTypes.ButtonPress;
					break;
				}
				raiseDeviceEvent(eventArgs);
			}
		}

		/// <summary>
		/// Checks the link every 5 seconds. After a connection has been seen and then lost, it
		/// detaches handlers and retries connectToController every 5 seconds while the port is
		/// available, until connected.
		/// </summary>
		private void zWaveControllerMonitor()
		{
			bool wasConnected = false;
			while (isOnline)
			{
				try
				{
					if (nativeController.isConnected)
					{
						wasConnected = true;
					}
					try
					{
						if (!nativeController.isConnected && wasConnected)
						{
							disconnectNativeController();
							wasConnected = false;
							while (!nativeController.isConnected)
							{
								raiseStatusMessage(null, "Z-Wave Controller is disconnected");
								if (nativeController.isComAvailable)
								{
									connectToController();
								}
								Thread.Sleep(5000);
							}
							raiseStatusMessage(null, "Z-Wave Controller is online");
						}
						else
						{
							raiseStatusMessage(null, "Z-Wave Controller Online");
						}
					}
					catch
					{
					}
				}
				catch
				{
				}
				Thread.Sleep(5000);
			}
		}
	}
}
