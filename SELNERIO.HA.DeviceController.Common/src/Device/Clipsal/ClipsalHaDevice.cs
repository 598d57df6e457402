/*
 * A device subtype that adds no members of its own; HaDevice lists it as a known type so data
 * contract serialization can handle it.
 */
namespace SELNERIO.HA.DeviceController.Common.Device.Clipsal
{
    public class ClipsalHaDevice : HaDevice
    {
    }
}
