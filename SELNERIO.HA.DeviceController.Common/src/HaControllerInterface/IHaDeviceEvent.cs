/*
 * Empty class with only a parameterless constructor; it carries no data or behaviour.
 */
using SELNERIO.HA.DeviceController.Common.Device;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    public class IHaDeviceEvent
    {
        public IHaDeviceEvent()
        {
        }
    }
}
