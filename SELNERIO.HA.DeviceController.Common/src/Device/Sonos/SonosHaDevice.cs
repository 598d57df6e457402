/*
 * A media-player device subtype that stores a uri and its own metaData string; both constructors
 * set the matching provider type, and the named constructor also stores the unique name as
 * providerDeviceId.
 */
using System.Runtime.Serialization;

namespace SELNERIO.HA.DeviceController.Common.Device.Sonos
{
    [DataContract]
    public class SonosHaDevice : HaDevice
    {
        [DataMember]
        public string uri { get; set; }

        /// <summary>
        /// Hides the base metaData dictionary; code that holds the object as HaDevice sees the
        /// dictionary, not this string.
        /// </summary>
        [DataMember]
        public string metaData { get; set; }

        public SonosHaDevice() 
            : base()
        {
            this.providerType = DeviceProviderTypes.Sonos;
        }
        public SonosHaDevice(string uniqueDeviceName) 
            : base()
        {
            this.providerType = DeviceProviderTypes.Sonos;
            this.providerDeviceId = uniqueDeviceName;
        }


    }
}
