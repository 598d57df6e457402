/*
 * Keeps an in-memory list of phone presence devices and records each phone's location as a level
 * and a status. Devices enter the list through trackDevice, while startTrackingNewDevice only
 * announces a new phone through raiseDiscoveredDevice. Both lookups scan the list under a lock on
 * that list. setLevel and getDeviceDetails use the provider-id lookup to find the device they
 * update or read. Power, special-command, test and stop calls do nothing beyond returning.
 */
#region

using System;
using System.Collections.Generic;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.ZWave.Data;

#endregion

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface.Controllers
{
    public class HaPhonePresenceController : HaController, IHaController
    {
        /// <summary>
        /// Devices added by trackDevice; the lookups also use this list as their lock object.
        /// </summary>
        private List<HaDevice> trackedDevices { get; set; }

        public string controllerName
        {
            // The name is the enum member's text, and the empty setter means assigned names are
            // ignored.
            get { return DeviceProviderTypes.PhonePresence.ToString(); }
            set { }
        }

        public HaPhonePresenceController()
        {
            trackedDevices = new List<HaDevice>();
        }

        public List<HaDevice> getHaDevices()
        {
            return trackedDevices;
        }

        public HaDevice getHaDevice(object providerId)
        {
            lock (trackedDevices)
            {
                foreach (var dev in trackedDevices)
                {
                    // Ids are compared as strings, so an int 5 matches a stored "5"; the first
                    // match wins and null is returned when none match.
                    if (dev.providerDeviceId.ToString() == providerId.ToString())
                        return dev;
                }
            }
             return null;
        }

        public HaDevice getHaDevice(Guid deviceId)
        {
            lock (trackedDevices)
            {
                foreach (var dev in trackedDevices)
                {
                    if (dev.deviceId == deviceId)
                        return dev;
                }
            }
            return null;
        }

        public HaDevice trackDevice(HaDeviceDto haDbDevice)
        {
            // Only the unique name is copied from the DTO, so deviceId keeps its default and the
            // Guid lookup finds this device only if deviceId is set elsewhere.
            var device = new HaDevice {providerDeviceId = haDbDevice.uniqueName};
            trackedDevices.Add(device);
            return device;
        }

        public void startTrackingNewDevice(string phoneDeviceId)
        {
            // Announces the phone as a Multilevel device named "Presence Device", using
            // phoneDeviceId as its provider id; nothing is added to the list here.
            raiseDiscoveredDevice(DeviceProviderTypes.PhonePresence, controllerName, DeviceType.Multilevel,
                phoneDeviceId, "Presence Device");
        }

        public void finishedTracking()
        {
        }

        public void setLevel(object providerDeviceId, int newLevel)
        {
            try
            {
                var device = getHaDevice(providerDeviceId);

                // newLevel is the key for the geofence lookup. It runs before any field is set, so
                // if it throws, the device is left unchanged.
                var fence = DbGeoFence.getFence(newLevel);
                device.lastCommunication = DateTime.Now;
                device.level = newLevel;
                // The matching fence's locationName becomes the status, or an empty string when no
                // fence matches.
                device.status = fence != null ? fence.locationName : "";
            }
            catch
            {
            }
        }

        public void setPower(object providerDeviceId, bool powered)
        {
            //noop
        }

        public void executeSpecialCommand(object providerDeviceId, SpecialCommand command, object value)
        {
            //noop
        }

        /// <summary>
        ///     Retrieves details about the given device by the provider specific device id
        /// </summary>
        public HaDeviceDetails getDeviceDetails(object providerDeviceId)
        {
            // The id must belong to a tracked device; the level and status are not included, and
            // the other flags are fixed values.
            var device = getHaDevice(providerDeviceId);
            return new HaDeviceDetails
            {
                allowRoomManagerUse = false,
                isSleeping = false,
                neverUseSecureComms = false,
                auditNode = false,
                enableReporting = true,
                lastCommunication = device.lastCommunication,
                markOfflineNoComms = false,
                mobileHidden = false,
                pollDevice = device.pollDevice,
                pollTimeSeconds = device.pollDeviceSeconds,
                queueCommandsUntilWake = false,
                shortId = device.shortId,
                queuedCommandCount = 0,
                smartRoutePolling = false,
                pushUpdates = false
            };
        }

        public ControllerTestResult testController()
        {
            return new ControllerTestResult();
        }

        /// <summary>
        ///     Called when the ha controller needs to stop all listeners and turn the controller off.
        /// </summary>
        public void stop()
        {
            //no-op
        }
    }
}
