namespace SELNERIO.HA.DeviceController.Common
{
    /// <summary>
    /// Values after MotionSensor are implicit, so inserting a member renumbers every later stored
    /// or serialized value.
    /// </summary>
    public enum DeviceType
    {
        StandardSwitch = 0,
        DimmerSwitch = 1,
        PowerOutlet = 2,
        Thermostat = 3,
        Controller = 4,
        Unknown = 5,
        BinarySensor = 6,
        ZonePlayer = 7,
        MotionSensor = 8,
        MultiLevelSensor,
        EntryControl,
        LevelDisplayer,
        NotLicensed,
        IpCamera,
        EnergyMonitor,
        Alarm,
        Fan,
        ColorChangingLight,
        NestProtect,
        NestController,
        GarageDoorOpener,
        WaterSensor,
        BlindShadeController,
        PowerOutletColoredNightLight,
        PresenceDevice,
        IrrigationController
    }
}
