/*
 * Forwards exceptions to a callback given at construction, and does nothing when that callback is
 * null.
 */
using System;

namespace Pridevex.ZWave.ZWaveHAL
{
    public class ExceptionManager
    {
        public delegate void NotifyOnExceptionCallback(Exception exception);
        /// <summary>
        /// The callback is set only in the constructor; no setter exists.
        /// </summary>
        private NotifyOnExceptionCallback mNotifyOnExceptionCallback;

        public ExceptionManager(NotifyOnExceptionCallback notifyOnExceptionCallback)
        {
            mNotifyOnExceptionCallback = notifyOnExceptionCallback;
        }

        public void RegisterException(Exception ex)
        {
            if (mNotifyOnExceptionCallback != null)
            {
                mNotifyOnExceptionCallback(ex);
            }
        }
    }
}
