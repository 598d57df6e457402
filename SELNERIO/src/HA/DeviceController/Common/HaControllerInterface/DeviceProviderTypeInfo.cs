/*
 * Pairs a device provider type with a controller name as data.
 */
using System;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    public class DeviceProviderTypeInfo
    {
        public DeviceProviderTypes providerType { get; set; }
        public String controllerName { get; set; }
    }
}
