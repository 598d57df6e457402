/*
 * Keys for per-device metadata entries, numbered implicitly from zero in the order they are
 * declared.
 */
namespace SELNERIO.Common
{
    public enum DeviceMetaDataKeys
    {
        DisallowRoomManagerUse,
        QueueCommandsUntilWake,
        UseSecureComms,
        ManufacturerId,
        ProductId, 
        ProductType,
        SupportedSecureCommandClasses,
        MarkAsOfflineWhenFailPoll,
        DeviceNeverUseSecureComms,
        DeviceQueueCommandsUntilWake,
        DeviceShouldOfflineOnFailedPoll,
        /// <summary>
        /// This is a separate member from DisallowRoomManagerUse with its own value (11 against 0),
        /// so the two never compare equal.
        /// </summary>
        DisableRoomManagerUse,
        isSecuredDevice
    }
}
