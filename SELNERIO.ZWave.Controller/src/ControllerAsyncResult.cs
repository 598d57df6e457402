/*
 * Outcome handed to add and remove callbacks: message is empty on success or holds exception text,
 * and the IAsyncResult members are fixed: always completed, no state, no wait handle.
 */
using System;
using System.Threading;

namespace SELNERIO.ZWave.Controller
{
    public class ControllerAsyncResult : IAsyncResult
    {
        #region IAsyncResult Members

        public bool isSuccess { get; set; }
        public string message { get; set; }
        public object AsyncState { get { return null; } }
        public WaitHandle AsyncWaitHandle { get { return null; } }
        public bool CompletedSynchronously { get { return false; } }
        public bool IsCompleted { get { return true; } }

        #endregion
    }
}
