/*
 * Implements IHaController for a Sonos controller on top of HaController. It reports a fixed
 * controller name and hands out its device list.
 */
using SELNERIO.HA.DeviceController.Common.Device;
using System;
using System.Collections.Generic;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface.Controllers
{
    public class SonosController : HaController , IHaController
    {
        /// <summary>
        /// Starts as null and is not assigned anywhere in this class, so getHaDevices returns null
        /// unless it is set elsewhere.
        /// </summary>
        private List<HaDevice> localDevices = null;
        #region Constructor

        #endregion


        #region IHaController Interface
        /// <summary>
        /// The setter discards any value, so the name always reads "SonosController".
        /// </summary>
        public string controllerName { get { return "SonosController"; } set { } }

        /// <summary>
        /// Returns the field itself rather than a copy, so callers share the same list instance.
        /// </summary>
        public List<HaDevice> getHaDevices() { return localDevices; }

        public HaDevice getHaDevice(object providerId)
        {
            throw new NotImplementedException();
        }

        public HaDevice getHaDevice(Guid deviceId)
        {
            throw new NotImplementedException();
        }

        public HaDevice trackDevice(HaDeviceDto haDevice)
        {
            throw new NotImplementedException();
        }

        public void finishedTracking()
        {
            throw new NotImplementedException();
        }

        public void setLevel(object providerDeviceId, int newLevel)
        {
            throw new NotImplementedException();
        }

        public void setPower(object providerDeviceId, bool powered)
        {
            throw new NotImplementedException();
        }

        public void executeSpecialCommand(object providerDeviceId, SpecialCommand command, object value)
        {
            throw new NotImplementedException();
        }

        public HaDeviceDetails getDeviceDetails(object providerDeviceId)
        {
            throw new NotImplementedException();
        }

        public ControllerTestResult testController()
        {
            throw new NotImplementedException();
        }

        public void stop()
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
