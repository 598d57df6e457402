/*
 * Exposes virtual devices whose level mirrors one sensor reading of another device, named by a
 * provider id of the form "providerType|deviceGuid|sensorKey". trackDevice adds a virtual device
 * to trackedDevices. A background thread started in the constructor polls every ten seconds: it
 * resolves each linked device through DeviceManager, copies the matching reading into the virtual
 * device's level, and subscribes to the linked device's state-change event so updates also arrive
 * between polls. setLevel and setPower forward commands to the linked device's controller when
 * that controller implements IHACustomSensorResponder. trackedDevices is read by the poll thread,
 * the event handler and outside callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common;
using System.Threading;
using System.Xml.Serialization;
using SELNERIO.Common;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface.Controllers
{
    public class HaCustomSensorController : HaController, IHaController
    {
        Thread pollThread;

        public string controllerName
        {
            get { return "CustomSensorController"; }
            set { }
        }

        public string controllerErrorMessage { get; set; }
        public bool hasControllerError { get; set; }

        private List<HaDevice> trackedDevices;

        public HaCustomSensorController()
        {
            trackedDevices = new List<HaDevice>();
            // The loop never exits and any exception is swallowed. Because Sleep sits inside the
            // try, a throw from pollDevices skips the ten-second wait and the next poll starts at
            // once.
            pollThread = new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        pollDevices();
                        Thread.Sleep(10000);
                    }
                    catch { }
                }
            });
            // As a background thread it does not keep the process alive, and stop() does not end
            // it.
            pollThread.IsBackground = true;
            pollThread.Start();
        }

        public List<HaDevice> getHaDevices()
        {
            return trackedDevices;
        }

        private void pollDevices()
        {
            foreach (var tdev in trackedDevices)
            {
                try
                {
                    //get the linked sensor and get the current sensor level for our tracked device
                    var linkedDeviceId = getDeviceIdOfLinkedDevice(tdev);
                    var linkedProviderType = getProviderTypeOfLinkedDevice(tdev);
                    var deviceSensorName = getSensorNameOfLinkedDevice(tdev);

                    // With a malformed id the guid is empty. Any exception here is caught per
                    // device, so the remaining tracked devices are still polled.
                    var linkedHaDevice = DeviceManager.getDeviceManager().getController(linkedDeviceId).getHaDevice(linkedDeviceId);

                    if (linkedHaDevice != null && linkedHaDevice.sensorReadings != null)
                    {
                        //find the sensor on the linked device
                        SensorReading sr = null;
                        // The sensor segment is tried first as a reading's uniqueKey, then as its
                        // name. For "…|…|temp", a reading whose uniqueKey is "temp" wins over one
                        // only named "temp".
                        sr = linkedHaDevice.sensorReadings.Where(s => s.uniqueKey == deviceSensorName).FirstOrDefault();

                        //if the sensor is not found by its key, look it up by name
                        if (sr == null)
                            sr = linkedHaDevice.sensorReadings.Where(s => s.name == deviceSensorName).FirstOrDefault();

                        if (sr != null)
                            tdev.level = sr.value;


                        //register for state changes (if this device supports events)
                        linkedHaDevice.onDeviceChangeState -= device_onDeviceChangeState;
                        // Removing the handler before adding it keeps one subscription per linked
                        // device, even though this runs on every ten-second poll.
                        linkedHaDevice.onDeviceChangeState += device_onDeviceChangeState;

                    }
                }
                catch (Exception ex)
                {

                }
            }
        }

        public HaDevice getHaDevice(object providerId)
        {
            // == on object compares references, not string contents, so a string id matches only
            // when it is the very instance stored in providerDeviceId.
            return trackedDevices.Where(d => d.providerDeviceId == providerId).FirstOrDefault();
        }

        public HaDevice getHaDevice(Guid deviceId)
        {
            return trackedDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
        }

        public HaDevice trackDevice(global::SELNERIO.HA.DeviceController.Common.HaDeviceDto haDbDevice)
        {
            HaDevice dev = new HaDevice();
            dev.providerDeviceId = haDbDevice.uniqueName;
            trackedDevices.Add(dev);
            return dev;
        }

        void device_onDeviceChangeState(Guid deviceId, ChangeStateType changeType, double oldLevel, double newLevel)
        {
            //find tracked devices that are linked to this deviceId
            var dev = DeviceManager.getDeviceManager().getDevice(deviceId);
            // A tracked device matches when its provider id text contains the changed device's
            // guid, which in practice is its middle segment. Unlike polling, the sensor is matched
            // by name only, not by uniqueKey.
            foreach (var trackedDev in trackedDevices.Where(t => t.providerDeviceId.ToString().Contains(dev.deviceId.ToString())))
            {
                //find linked sensor on the dev
                if (dev.sensorReadings != null)
                {
                    string deviceSensorName = getSensorNameOfLinkedDevice(trackedDev);
                    var linkedSensor = dev.sensorReadings.Where(sr => sr.name == deviceSensorName).FirstOrDefault();
                    if(linkedSensor != null)
                    {
                        //update the level and the last communication
                        trackedDev.level = linkedSensor.value;
                        // lastCommunication is refreshed only here on events, never by polling.
                        trackedDev.lastCommunication = DateTime.Now;
                    }
                }
            }

        }

        public void finishedTracking()
        {
        }

        public void setLevel(object providerDeviceId, int newLevel)
        {
            // Any positive level means on: 1 or 255 powers on, while 0 or a negative value powers
            // off.
            setPower(providerDeviceId, newLevel > 0);
        }

        public void setPower(object providerDeviceId, bool powered)
        {
            HaDevice dev = getHaDevice(providerDeviceId);

            var linkedProviderType = getProviderTypeOfLinkedDevice(dev);
            var deviceSensorName = getSensorNameOfLinkedDevice(dev);

            try
            {
                //make sure this is a responder
                var linkedDeviceId = getDeviceIdOfLinkedDevice(dev);
                // The controller is looked up by the middle guid segment. If it is not an
                // IHACustomSensorResponder, nothing is sent and the level stays unchanged.
                var controller = DeviceManager.getDeviceManager().getController(linkedDeviceId);

                var sensorResponder = controller as IHACustomSensorResponder;
                if (sensorResponder != null)
                {
                    //find the sensor name
                    var linkedHaDevice = controller.getHaDevice(linkedDeviceId);
                    if (linkedHaDevice != null && linkedHaDevice.sensorReadings != null)
                    {
                        sensorResponder.setPower(linkedHaDevice.deviceId, deviceSensorName, powered);
                    }

                    //udpate the level of the virtual device
                    dev.level = powered ? 255 : 0;
                }
            }
            catch (Exception ex)
            {
                // Any failure while resolving or commanding the linked device is logged under this
                // message and not rethrown.
                Logger.writeLog("Error polling custom sensor device", ex);
            }
        }

        public void executeSpecialCommand(object providerDeviceId, SpecialCommand command, object value)
        {
            //do nothing
        }

        public ControllerTestResult testController()
        {
            // Always reports success, without checking any linked device.
            return new ControllerTestResult() { result = true };
        }

        public void stop()
        {
        }


        public static DeviceProviderTypes getProviderTypeOfLinkedDevice(HaDevice haDevice)
        {
            DeviceProviderTypes providerType;

            string[] split = haDevice.providerDeviceId.ToString().Split('|');
            // The id must split into exactly three parts. Otherwise, or when the first part is not
            // an enum name, ZWaveProvider is returned as the default.
            if (split.Length == 3)
            {
                string providerTypeText = split[0];
                if (Enum.TryParse<DeviceProviderTypes>(providerTypeText, out providerType))
                    return providerType;
            }

            return DeviceProviderTypes.ZWaveProvider;
        }

        public static Guid getDeviceIdOfLinkedDevice(HaDevice haDevice)
        {
            string[] split = haDevice.providerDeviceId.ToString().Split('|');
            Guid linkedDeviceId;

            // Returns the empty guid when the id is not three parts or the middle part is not a
            // guid.
            if (split.Length == 3 && Guid.TryParse(split[1], out linkedDeviceId))
                return linkedDeviceId;
            else
                return new Guid();
        }

        string getSensorNameOfLinkedDevice(HaDevice haDevice)
        {
            string[] split = haDevice.providerDeviceId.ToString().Split('|');

            // A sensor key that itself contains '|' yields more than three parts, so all three
            // parsers fall back to their defaults.
            if (split.Length == 3)
                return split[2];
            else
                return "";
        }

        public static string createNewSensorProviderId(HaDevice device, string fromSensorReading, string newDeviceName)
        {
            // Builds the three-part id the parsers above read back: the source device's provider
            // type name, its deviceId, then the sensor reading key or name.
            return String.Format("{0}|{1}|{2}", device.providerType.ToString(), device.deviceId, fromSensorReading);
        }

        public HaDeviceDetails getDeviceDetails(object providerDeviceId)
        {
            // Returns empty details whatever id is passed.
            return new HaDeviceDetails();
        }
    }
}
