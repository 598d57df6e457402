using System;

namespace SELNERIO.Common
{
    /// <summary>
    /// Data-only carrier. Unset ints read as 0, bools as false and nodeActionId as Guid.Empty.
    /// </summary>
    public class NodeActionDTO
    {
        public String propertyName { get; set; }
        public int milliSecondTimeSpan { get; set; }
        public int endValue { get; set; }
        public int startValue { get; set; }
        public bool setStartValue { get; set; }
        public int startDelay { get; set; }
        public Guid nodeActionId { get; set; }
        public bool abortIfDifferent { get; set; }
    }
}
