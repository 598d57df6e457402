namespace SELNERIO.HA.DeviceController.Common
{
    /// <summary>
    /// Progress of a firmware update.
    /// </summary>
    public enum FirmwareStatus
    {
        Error,
        Complete,
        OnGoing
    }
}
