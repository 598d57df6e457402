/*
 * Firmware update outcome; each alias equals one of the three base values, for example InProgress
 * is OnGoing.
 */
namespace SELNERIO.HA.DeviceController.Common
{
    public enum FirmwareStatus
    {
        Error,
        Complete,
        OnGoing,
        Firmware_Error = Error,
        Firmware_Success = Complete,
        FirmwareStatus_Updating = OnGoing,
        InProgress = OnGoing
    }
}
