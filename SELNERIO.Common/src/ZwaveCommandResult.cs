using System;

namespace SELNERIO.Common
{
    /// <summary>
    /// State of a Z-Wave controller command; commandId is used to ask for it again until
    /// commandCompleted is set.
    /// </summary>
    public class ZwaveCommandResult
    {
        public Guid commandId { get; set; }
        public bool commandCompleted { get; set; }
        public bool success { get; set; }
        public string message { get; set; }
    }
}
