using System;

namespace Pridevex.ZWave.ZWaveHAL
{
    public class ExceptionManager
    {
        public delegate void NotifyOnEceptionCallback(Exception exception);
        private NotifyOnEceptionCallback mNotifyOnEceptionCallback;

        public ExceptionManager(NotifyOnEceptionCallback notifyOnEceptionCallback)
        {
            // May be null. In that case RegisterException discards every exception it receives.
            mNotifyOnEceptionCallback = notifyOnEceptionCallback;
        }

        public void RegisterException(Exception ex)
        {
            if (mNotifyOnEceptionCallback != null)
            {
                mNotifyOnEceptionCallback(ex);
            }
        }
    }
}
