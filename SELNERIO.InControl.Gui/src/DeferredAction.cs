/*
 * Runs an action once on the application's UI dispatcher after a delay. Calling Defer again before
 * it fires restarts the wait.
 */
using System;
using System.Threading;

namespace SELNERIO.InControl.Gui
{
    public class DeferredAction
    {
        public static DeferredAction Create(Action action)
        {
            if (action == null) throw new ArgumentNullException("action");
            return new DeferredAction(action);
        }

        private DeferredAction(Action action)
        {
            timer = new System.Threading.Timer((a) => System.Windows.Application.Current.Dispatcher.Invoke(action));

        }

        public void Defer(TimeSpan delay)
        {
            // A period of -1 ms turns off repeating, so each Defer call fires the action at most
            // once.
            timer.Change(delay, TimeSpan.FromMilliseconds(-1));
        }

        public Timer timer { get; set; }
    }
}
