/*
 * Fan state: Off equals Idle (0) and Running equals On (1).
 */
namespace SELNERIO.HA.DeviceController.Common
{
    public enum ThermoFanState
    {
        Idle = 0,
        On = 1,
        Off = Idle,
        Running = On
    }
}
