/*
 * Bridges Sonos zone players managed by a ZpController into the home-automation device model. The
 * constructor hooks the native discovery event, which is forwarded as a discovered device, and
 * starts a background thread. Every 30 seconds that thread copies each tracked device's volume,
 * transport URI, metadata and status from its player. Devices join the shared list through
 * trackDevice; both it and the poll loop hold devLock while touching the list. Commands look up
 * the player by the provider id as a string and call it directly, and stop ends the poll loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.Sonos;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.Device.Sonos;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface.Controllers
{
    public class HaSonosController : HaController, IHaController
    {
        /// <summary>
        /// Every command and every poll pass resolves a player from this controller using the
        /// provider device id converted to a string.
        /// </summary>
        ZpController nativeController;
        /// <summary>
        /// Tracked devices; trackDevice adds to this list and the poll loop enumerates it, both
        /// while holding devLock.
        /// </summary>
        public List<HaDevice> devices;

        #region IController Members

        public string controllerName
        {
            get
            {
                // A fixed name, passed as the controller name when discovered devices are raised;
                // the setter discards any value.
                return "HaSonosController";
            }
            set
            {
            }
        }

        public string controllerErrorMessage
        {
            get;
            set;
        }

        public bool hasControllerError
        {
            get;
            set;
        }

        #endregion

        public HaSonosController()
        {
            nativeController = new ZpController();

            // Each player the native controller discovers is reported through
            // raiseDiscoveredDevice as a Sonos device.
            nativeController.onDiscoveredNewDevice += new ZpController.DiscoveredSonosDeviceEventHandler(nativeController_onDiscoveredNewDevice);

            // The list must exist before the poll thread starts, because pollDevices enumerates
            // it.
            devices = new List<HaDevice>();

            // An exception escaping pollDevices ends the thread silently; errors inside a single
            // pass are logged there instead.
            System.Threading.ThreadStart start = delegate()
            {
                try
                {
                    pollDevices();
                }
                catch { }

            };

            this.pollThread = new System.Threading.Thread(start);
            // As a background thread it does not keep the process alive on exit.
            this.pollThread.IsBackground = true;
            pollThread.Start();
        }

        public ControllerTestResult testController()
        {
            // Always reports success, since nothing needs configuring.
            return new ControllerTestResult() { result = true, message = "No setup required." };
        }

        void nativeController_onDiscoveredNewDevice(string uniqueDeviceName, string description)
        {
            raiseDiscoveredDevice(DeviceProviderTypes.HASonos, controllerName, DeviceType.HASonos, uniqueDeviceName, description);
        }

        /// <summary>
        /// Stops trackDevice from adding to devices while the poll loop is enumerating it; changing
        /// a list during foreach throws.
        /// </summary>
        object devLock = new object();

        bool isOnline = true;
        System.Threading.Thread pollThread;

        void pollDevices()
        {
            // Runs until stop clears isOnline.
            while (isOnline)
            {
                if (devices != null)
                {
                    lock (devLock)
                    {
                        try
                        {
                            foreach (HaDevice hadev in devices)
                            {
                                SonosZonePlayer player = nativeController.getDevice(hadev.providerDeviceId.ToString());
                                if (player != null)
                                {
                                    // Level mirrors volume only while playing: a playing player at
                                    // volume 35 gives level 35, and a paused one gives 0.
                                    if (player.currentTransportState == Sonority.UPnP.TransportState.Playing)
                                        hadev.level = (byte)player.volume;
                                    else
                                        hadev.level = 0;

                                    // Only a SonosHaDevice carries a uri and metadata; other
                                    // HaDevice types get only level and status.
                                    SonosHaDevice sonosDevice = hadev as SonosHaDevice;
                                    if (sonosDevice != null)
                                    {
                                        sonosDevice.uri = player.avTransportUri;
                                        sonosDevice.metaData = player.avTransportMetaData;
                                    }

                                    // defaultLevel copies the level just computed, so it is also 0
                                    // when the player is not playing.
                                    hadev.defaultLevel = (byte)hadev.level;
                                    hadev.status = player.status;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            SELNERIO.Common.Logger.writeLog("Error during Sonos poll", ex);
                        }
                    }
                }

                // The sleep happens outside the lock, so trackDevice can add devices between
                // passes.
                System.Threading.Thread.Sleep(30000); //poll every 30 seconds
            }
        }

        #region IController Members

        public List<Device.HaDevice> getHaDevices()
        {
            return devices;
        }

        public Device.HaDevice getHaDevice(object providerId)
        {
            // Matches on string forms, so any id object whose ToString text equals a device's
            // provider id matches; returns null when none does.
            return devices.Where(d => d.providerDeviceId.ToString() == providerId.ToString()).FirstOrDefault();
        }

        public Device.HaDevice getHaDevice(Guid deviceId)
        {
            return devices.Where(d => d.deviceId == deviceId).FirstOrDefault();
        }


        public Device.HaDevice trackDevice(HaDeviceDto haDevice)
        {
            SonosHaDevice sonosItemDevice = new SonosHaDevice(haDevice.uniqueName);
            lock (devLock)
            {
                // The lock keeps this add from running while a poll pass enumerates the list.
                devices.Add(sonosItemDevice);
            }
            return sonosItemDevice;
        }

        public void setLevel(object providerDeviceId, int newLevel)
        {
            // A requested level of 99 is ignored; any other value sets the volume and then powers
            // the player on.
            if (newLevel != 99)
            {
                nativeController.getDevice(providerDeviceId.ToString()).setVolume(newLevel);
                // setPower also refreshes the tracked level from the player's volume.
                setPower(providerDeviceId, true);
            }
        }

        public void setPower(object providerDeviceId, bool powered)
        {
            var nativeDevice = nativeController.getDevice(providerDeviceId.ToString());
            nativeDevice.setPower(powered);
            var device = getHaDevice(providerDeviceId);
            // The level becomes the player's volume when powered on and 0 when off, the same rule
            // the poll loop applies.
            device.level = powered ? (byte)nativeDevice.volume : 0;
        }

        public void setPlayList(object providerDeviceId, string uri, string metaData)
        {
            // Any exception from the lookup or the call is logged and not rethrown.
            try
            {
                nativeController.getDevice(providerDeviceId.ToString()).setAvTransportUri(uri, metaData);
            }
            catch (Exception ex)
            {
                SELNERIO.Common.Logger.writeLog("Error in setPlayList", ex);
            }
        }

        public void executeSpecialCommand(object providerDeviceId, SELNERIO.HA.DeviceController.Common.SpecialCommand command, object value)
        {
            var nativeDevice = nativeController.getDevice(providerDeviceId.ToString());

            // Only next and previous are handled; other commands and the value argument are
            // ignored.
            switch (command)
            {
                case HA.DeviceController.Common.SpecialCommand.next:
                    nativeDevice.nextTrack();
                    break;

                case HA.DeviceController.Common.SpecialCommand.previous:
                    nativeDevice.previousTrack();
                    break;
            }
        }

        public void finishedTracking()
        {
            Console.WriteLine("Finished tracking called!");
        }

        public void stop()
        {
            // Clearing isOnline ends the loop, and Abort interrupts a thread that may be in its
            // 30-second sleep.
            isOnline = false;
            this.pollThread.Abort();
        }

        #endregion
        #region IController Members


        public HaDeviceDetails getDeviceDetails(object providerDeviceId)
        {
            // Returns an empty details object whatever id is given.
            return new HaDeviceDetails();
        }

        #endregion
}
}
