using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
using SELNERIO.ZWave.Data;
using SELNERIO.HA.DeviceController.Common.Device;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface.Controllers
{
    /// <summary>
    /// Fallback source that keeps devices listed and answering when their real source is lost:
    /// every command reports success and changes nothing.
    /// </summary>
    public class RecoveryController : HaController, IHAControllerV2, IHaController
    {
        public List<HaDevice> devices { get; set; }

        public RecoveryController()
        {
            devices = new List<HaDevice>();
        }

        /// <summary>
        /// The V2 members return true so callers treat commands as done even though nothing is
        /// sent.
        /// </summary>
        public bool setLevel(object providerDeviceId, int newLevel)
        {
            return true;
        }

        public bool setPower(object providerDeviceId, bool powered)
        {
            return true;
        }

        public bool executeSpecialCommand(object providerDeviceId, SpecialCommand command, object value)
        {
            return true;
        }

        /// <summary>
        /// Name assigned to the controller by the ZWController
        /// </summary>
        public string controllerName
        {
            get { return "Recovery Controller"; }
            set {}
        }

        public List<HaDevice> getHaDevices()
        {
            return this.devices;
        }

        public HaDevice getHaDevice(object providerId)
        {
            lock (this.devices)
            {
                // Matches on the string form of the provider id; a null providerId throws, and an
                // unknown id gives null.
                return this.devices.Where(d => d.providerDeviceId.ToString() == providerId.ToString()).FirstOrDefault();
            }
        }

        public HaDevice getHaDevice(Guid deviceId)
        {
            lock (this.devices)
            {
                return this.devices.Where(d => d.deviceId == deviceId).FirstOrDefault();
            }
        }

        public HaDevice trackDevice(HaDeviceDto haDevice)
        {
            // all devices via this controllers will be adorned with "(R)" as a prefix
            haDevice.deviceName = "(R)" + haDevice.deviceName;

            // The prefix is written back into the passed DTO as well as the new device, so
            // tracking the same DTO twice prefixes it twice.
            HaDevice device = new HaDevice() 
                { 
                    deviceId = haDevice.deviceId, 
                    providerDeviceId = haDevice.uniqueName, 
                    deviceType = haDevice.inControlDeviceType, 
                    name = haDevice.deviceName
                };

            // Adds and lookups lock the same list; getHaDevices returns it without a lock, so
            // callers enumerating it can race with trackDevice.
            lock (this.devices)
            {
                this.devices.Add(device);
            }
            return device;
        }

        public void finishedTracking()
        {
        }

        /// <summary>
        /// The V1 members are implemented explicitly as no-ops so they do not clash with the V2
        /// methods of the same name that return bool.
        /// </summary>
        void IHaController.setLevel(object providerDeviceId, Int32 newLevel)
        {
            
        }

        void IHaController.setPower(object providerDeviceId, Boolean powered)
        {
        }

        void IHaController.executeSpecialCommand(object providerDeviceId, SpecialCommand command, object value)
        {
        }

        /// <summary>
        /// Retrieves details about the given device by the provider specific device id
        /// </summary>
        public HaDeviceDetails getDeviceDetails(object providerDeviceId)
        {
            // Returns default details, since no stored state exists for these devices.
            return new HaDeviceDetails();
        }

        /// <summary>
        /// Ask the controller to test communications with the 3rd party vendor.
        /// </summary>
        public ControllerTestResult testController()
        {
            // Always reports success so the fallback never looks faulty.
            return new ControllerTestResult() { result = true };
        }

        /// <summary>
        /// Called when the ha controller needs to stop all listeners and turn the controller off.
        /// </summary>
        public void stop()
        {
        }
    }
}
