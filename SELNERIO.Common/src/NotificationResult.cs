using System;

namespace SELNERIO.Common
{
    /// <summary>
    /// Result pair; success reads false until it is set, and message reads null.
    /// </summary>
    public class NotificationResult
    {
        public Boolean success { get; set; }
        public String message { get; set; }
    }
}
