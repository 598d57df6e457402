/*
 * Declares the state, mode and setpoint codes used for thermostat and security handling. In
 * ThermostatZNodeSystemMode, blah and ThermostatZNodeSetPointTypes, explicit numbers fix each
 * member's integer value. The other enums number their members from 0 in declaration order.
 */
using System;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;

namespace SELNERIO.HA.PridevexController
{
    public enum SecurityState
    {
        Idle,
        Busy,
    }
    public enum ThermostatZNodeSystemMode
    {
        Off = 0,
        Heat = 1,
        Cool = 2,
        Auto = 3,
        Aux = 4,
        Resume = 5,
        FanOnly = 6,
        Furnace = 7,
        DryAir = 8,
        MoistAir = 9,
        AutoChangover = 10,
        EnergyHeat = 11,
        EnergyCool = 12,
        Away = 13,
    }
    /// <summary>
    /// Each member is a distinct single bit, so several can be combined with bitwise OR and tested
    /// with AND.
    /// </summary>
    [Flags]
    internal enum blah
    {
        Heating1 = 0x0001,
        Cooling1 = 0x0002,
        Furnace = 0x0004,
        DryAir = 0x0008,
        MoistAir = 0x0010,
        Auto = 0x0020,
        EnergyHeat = 0x0040,
        EnergyCool = 0x0080,
        Away = 0x0100,
    }

    public enum ThermostatZNodeOperatingStates
    {
        Idle,
        Heating,
        Cooling,
        FanOnly,
        PendingHeat,
        PendingCool,
        Vent,
    }
    public enum TheremostatZNodeFanState
    {
        Idle,
        RunningLow,
        RunningHigh,
    }
    public enum ThermostatZNodeFanMode
    {
        AutoLow,
        OnLow,
        AutoHigh,
        OnHigh,
        AutoMedium,
        OnMedium
    }
    /// <summary>
    /// Values are not contiguous: 0x03 to 0x06 have no member, so casting those integers yields an
    /// unnamed value.
    /// </summary>
    public enum ThermostatZNodeSetPointTypes
    {
        Heating1 = 0x01,
        Cooling1 = 0x02,
        Furnace = 0x07,
        DryAir = 0x08,
        MoistAir = 0x09,
        AutoChangeOver = 0x0A,
        EnergyHeat = 0x0B,
        EnergyCool = 0x0C,
        AwayHeating = 0x0D,
    }
}
