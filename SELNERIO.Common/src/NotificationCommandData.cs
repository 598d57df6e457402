/*
 * Names the fields of a notification command, numbered 0 (Title) to 2 (DeviceId).
 */
namespace SELNERIO.Common
{
    public enum NotificationCommandData
    {
        Title,
        SubText,
        DeviceId
    }
}
