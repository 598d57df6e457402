using System;
using System.ComponentModel;
using Newtonsoft.Json;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.Device.Sonos;

namespace SELNERIO.InControl.Gui.HaProxy
{
    /// <summary>
    /// Binding wrapper over one of the service's devices. updateDevice copies the values a pushed
    /// copy carries (its JSON members) onto the wrapped HaDevice, which keeps its type and the
    /// members JSON leaves out, and raises every property, so the bindings read the new values.
    /// </summary>
    public class HaProxyDevice : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(string prop)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        public HaProxyDevice()
        {
        }

        public HaProxyDevice(HaDevice device)
        {
            this.haDevice = device;
        }

        public HaDevice haDevice { get; set; }

        public void updateDevice(HaDevice device)
        {
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(device), this.haDevice, new JsonSerializerSettings() { ObjectCreationHandling = ObjectCreationHandling.Replace });
            // An empty name raises every property.
            this.onPropertyChanged("");
        }

        public Guid deviceId
        {
            get { return haDevice.deviceId; }
        }

        public string deviceName
        {
            get { return haDevice.deviceName; }
            set
            {
                haDevice.deviceName = value;
                onPropertyChanged("deviceName");
            }
        }

        public DeviceType deviceType
        {
            get { return haDevice.deviceType; }
        }

        public object providerDeviceId
        {
            get { return haDevice.providerDeviceId; }
        }

        public Guid? roomId
        {
            get { return haDevice.roomId; }
            set
            {
                haDevice.roomId = value;
                onPropertyChanged("roomId");
            }
        }

        public string status
        {
            get { return haDevice.getStatus(); }
        }

        public double currentLevel
        {
            get { return haDevice.level; }
        }

        public bool hasError
        {
            get { return haDevice.hasError; }
            set
            {
                haDevice.hasError = value;
                onPropertyChanged("hasError");
            }
        }

        public string errorMessage
        {
            get { return haDevice.errorText; }
            set
            {
                haDevice.errorText = value;
                onPropertyChanged("errorMessage");
            }
        }

        /// <summary>
        /// What a Sonos player is playing, as the service last read it; null for other devices.
        /// </summary>
        public string uri
        {
            get
            {
                var sonos = haDevice as SonosHaDevice;
                return sonos != null ? sonos.uri : null;
            }
        }

        public string metaData
        {
            get
            {
                var sonos = haDevice as SonosHaDevice;
                return sonos != null ? sonos.metaData : null;
            }
        }

        public string sonosPlayTitle
        {
            get { return SonosHelper.parseTitle(uri, metaData); }
        }
    }
}
