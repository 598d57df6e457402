/*
 * Fan mode with two values; Off is the same value as Auto.
 */
namespace SELNERIO.HA.DeviceController.Common
{
    public enum ThermoFanMode
    {
        Auto = 0,
        On = 1,
        Off = Auto
    }
}
