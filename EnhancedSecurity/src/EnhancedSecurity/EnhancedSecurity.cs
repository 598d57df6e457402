/*
 * Declares an empty EnhancedSecurity class with no members.
 */
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;

namespace EnhancedSecurity
{
    public class EnhancedSecurity
    {
    }
}
