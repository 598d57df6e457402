/*
 * Carries data for one queued command: a trigger command name, an EventWaitHandle and a send-only
 * flag, with no behaviour of its own.
 */
using Pridevex.ZWave;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.CommandClasses;
using System.Threading;

namespace SELNERIO.HA.PridevexController
{
    /// <summary>
    /// This represents a queued item.
    /// </summary>
    public class CommandQueueItem
    {
        public string waitTriggerCommandName { get; set; }
        public EventWaitHandle eventWaitHandle { get; set; }
        public bool waitForSendOnly { get; set; }
        public CommandQueueItem() { }
    }
}
