using System;

namespace SELNERIO.Common
{
    /// <summary>
    /// One rule log entry; eventDate reads DateTime.MinValue until it is set.
    /// </summary>
    public class RuleEventLogDto
    {
        public DateTime eventDate { get; set; }
        public String logMessage { get; set; }
        
    }
}
