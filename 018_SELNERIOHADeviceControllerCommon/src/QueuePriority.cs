namespace SELNERIO.HA.DeviceController.Common
{
    /// <summary>
    /// Command queue priority level.
    /// </summary>
    public enum QueuePriority
    {
        Primary,
        Secondary
    }
}
