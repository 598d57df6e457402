namespace SELNERIO.HA.DeviceController.Common
{
    /// <summary>
    /// Explicit values; PluginDevice is 50, apart from the sequential ids.
    /// </summary>
    public enum DeviceProviderTypes
    {
        ZWave = 1,
        Sonos = 2,
        Custom = 3,
        Infrared = 4,
        Clipsal = 5,
        ZenZWave = 6,
        CustomSensor = 7,
        PluginDevice = 50,
        RecoveryController = 8,
        PresenceController = 9
    }
}
