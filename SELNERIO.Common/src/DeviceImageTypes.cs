/*
 * Lists on and off image states for each device kind. The on/off order differs between pairs, so
 * On is not always Off plus one.
 */
namespace SELNERIO.Common
{
    public enum DeviceImageTypes
    {
        LightStateOn,
        LightStateOff,
        SensorOff,
        SensorOn,
        ControllerOff,
        ControllerOn,
        OutletOn,
        OutletOff,
        ThermostatOff,
        ThermostatOn,
        ZonePlayerOff,
        ZonePlayerOn
    }
}
