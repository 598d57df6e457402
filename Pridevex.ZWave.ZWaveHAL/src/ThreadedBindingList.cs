using System.ComponentModel;
using System.Threading;

namespace Pridevex.ZWave.ZWaveHAL
{
    /// <summary>
    /// BindingList whose change notifications are raised on the thread that created it
    /// (the UI thread), so lists bound to controls can be changed from worker threads.
    /// </summary>
    public class ThreadedBindingList<T> : BindingList<T>
    {
        private readonly SynchronizationContext mContext = SynchronizationContext.Current;

        protected override void OnListChanged(ListChangedEventArgs e)
        {
            if (mContext == null || SynchronizationContext.Current == mContext)
            {
                base.OnListChanged(e);
            }
            else
            {
                mContext.Send(delegate { base.OnListChanged(e); }, null);
            }
        }
    }
}
