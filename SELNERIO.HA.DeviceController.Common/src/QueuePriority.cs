namespace SELNERIO.HA.DeviceController.Common
{
    /// <summary>
    /// Command queue priority level.
    /// </summary>
    public enum QueuePriority
    {
        Primary,
        Secondary,
        // Names the controllers use; the queue has two levels.
        High = Primary,
        Critical = Primary,
        Normal = Secondary,
        Low = Secondary
    }
}
