using System;

namespace SELNERIO.Common
{
    /// <summary>
    /// Same shape as NotificationResult: success reads false and message null until set.
    /// </summary>
    public class PushResult
    {
        public Boolean success { get; set; }

        public String message { get; set; }


    }
}
