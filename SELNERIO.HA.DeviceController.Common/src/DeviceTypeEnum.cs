/*
 * Declares an empty internal class that has no members.
 */
namespace SELNERIO.HA.DeviceController.Common
{
    class DeviceTypeEnum
    {
    }
}
