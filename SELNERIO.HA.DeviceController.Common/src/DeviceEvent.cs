/*
 * Lists the kinds of device events and the handler signature that receives them.
 */
using SELNERIO.HA.DeviceController.Common.Device;

namespace SELNERIO.HA.DeviceController.Common
{
    public enum DeviceEventTypes
    {
        Motion,
        OpenedClosed,
        Powered,
        LevelChanged,
        SceneActivated,
        WokeUp,
        LockedUnlocked,
        ButtonPress,
        StatusChanged,
        /// <summary>
        /// Each alias has the same value as the member it names, so BinarySensor and OpenedClosed
        /// compare equal and are the same event.
        /// </summary>
        BinarySensor = OpenedClosed,
        CentralSceneActivated = SceneActivated,
        DoorLockChanged = LockedUnlocked,
        WakeUpNotification = WokeUp
    }
    public delegate void DeviceEventHandler(DeviceEventArgs eventArgs);
}
