/*
 * Base for ZWave devices: both constructors set the provider type, and the byte overload stores
 * the node id, which HaDevice.nodeId reads back by parsing it.
 */
using System.Runtime.Serialization;

namespace SELNERIO.HA.DeviceController.Common.Device.ZWave
{
    [DataContract]
    public class ZWaveHaDevice : HaDevice
    {
        public ZWaveHaDevice()
            : base()
        {
            this.providerType = DeviceProviderTypes.ZWave;
        }
        public ZWaveHaDevice(byte nodeId)
            : base()
        {
            this.providerType = DeviceProviderTypes.ZWave;
            this.providerDeviceId = nodeId;
        }
    }
}
