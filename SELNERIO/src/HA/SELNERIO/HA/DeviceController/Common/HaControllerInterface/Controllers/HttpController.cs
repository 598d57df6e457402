/*
 * Holds devices whose set-level and set-power URLs are stored as metadata, keeping them in a plain
 * list that trackDevice fills. Each tracked device gets the two URL entries, read through
 * getDeviceMetadata and keyed by its deviceId. Lookups search the list with LINQ without locking.
 * Every command, detail, test and stop call throws NotSupportedException, so this controller only
 * tracks devices and serves them with their metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface.Controllers
{
    public class HttpController : HaController, IHaController
    {
        /// <summary>
        /// Metadata keys under which each device's URLs are stored and read back.
        /// </summary>
        public const string META_SET_LEVEL_URL = "httpc_set_level_url";
        public const string META_SET_POWER_URL = "httpc_set_power_url";

        private List<HaDevice> localDevices = new List<HaDevice>(); 


        #region Implementation of IHaController

        /// <summary>
        /// Name assigned to the controller by the ZWController
        /// </summary>
        public string controllerName
        {
            // Delegates to the static method so the same name is available without an instance.
            get { return getControllerName(); }
            set { }
        }

        public List<HaDevice> getHaDevices()
        {
            return localDevices;
        }

        public HaDevice getHaDevice(object providerId)
        {
            // Matches on the string form of both ids and returns null when no device matches.
            return this.localDevices.Where(d => d.providerDeviceId.ToString() == providerId.ToString()).FirstOrDefault();
        }

        public HaDevice getHaDevice(Guid deviceId)
        {
            return this.localDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
        }

        /// <summary>
        /// Ask this controller to track the given device. The device had already been added to
        /// the DB by the DeviceController. So we simply need to load its information following
        /// its loading operations.
        /// </summary>
        public HaDevice trackDevice(HaDeviceDto haDevice)
        {
            // create the actual device
            HaDevice device = new HaDevice()
            {
                level = 0,
                providerDeviceId = haDevice.uniqueName,
                deviceId = haDevice.deviceId,
                name = haDevice.deviceName
            };

            // The device is listed before its metadata loads, so if a metadata read throws, the
            // device stays in the list without its URLs.
            localDevices.Add(device);

            // now load meta data for this device
            device.metaData.Add(META_SET_LEVEL_URL, getDeviceMetadata(device.deviceId, META_SET_LEVEL_URL));
            // Both keys are added for every device, whatever value getDeviceMetadata returns.
            device.metaData.Add(META_SET_POWER_URL, getDeviceMetadata(device.deviceId, META_SET_POWER_URL));

            return device;
        }

        public void finishedTracking()
        {
        }

        public void setLevel(object providerDeviceId, Int32 newLevel)
        {
            // Callers get an exception rather than a silent no-op for any device.
            throw new NotSupportedException();
        }

        public void setPower(object providerDeviceId, Boolean powered)
        {
            throw new NotSupportedException();
        }

        public void executeSpecialCommand(object providerDeviceId, SpecialCommand command, object value)
        {
            throw new NotSupportedException();
        }

        public HaDeviceDetails getDeviceDetails(object providerDeviceId)
        {
            throw new NotSupportedException();
        }

        public ControllerTestResult testController()
        {
            throw new NotSupportedException();
        }

        public void stop()
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Static, so the name can be read without creating a controller.
        /// </summary>
        public static string getControllerName()
        {
            return "HttpController";
        }
    }
}
