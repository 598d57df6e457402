/*
 * Identifies which provider manages a device, with several alternative names mapped onto each
 * value.
 */
namespace SELNERIO.HA.DeviceController.Common
{
    public enum DeviceProviderTypes
    {
        ZWave = 1,
        Sonos = 2,
        Custom = 3,
        Infrared = 4,
        Clipsal = 5,
        ZenZWave = 6,
        CustomSensor = 7,
        /// <summary>
        /// PluginDevice is 50, outside the 1–11 run. Because aliases share values, calling ToString
        /// on a shared value may return any of its names.
        /// </summary>
        PluginDevice = 50,
        RecoveryController = 8,
        PresenceController = 9,
        X10PLM = 10,
        localZwave = 11,
        ZWAVE = ZWave,
        ZWaveProvider = ZWave,
        ZenWave = ZWave,
        openzwave = ZWave,
        HASonos = Sonos,
        XiaomiSensor = CustomSensor,
        CustomSensorController = CustomSensor,
        plugin = PluginDevice,
        ControllerInternal = PluginDevice,
        Recovery = RecoveryController,
        Presence = PresenceController,
        PhonePresence = PresenceController
    }
}
