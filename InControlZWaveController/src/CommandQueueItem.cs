using System.Linq;
using Pridevex.ZWave;

namespace InControlZWaveController
{
    /// <summary>
    /// Describes how the sender waits after queuing a command: either for a named report or only
    /// for the send to complete.
    /// </summary>
    public class CommandQueueItem
    {
        /// <summary>
        /// the command name of the report expected from the send - for example "CentralSceneNotification" will be waiting for a report
        /// </summary>
        public string waitTriggerCommandName { get; set; }

        /// <summary>
        /// the waithandle in case there is blocking and is to be notified of the outcome
        /// </summary>
        public System.Threading.EventWaitHandle eventWaitHandle { get; set; }

        /// <summary>
        /// set to true if this is so fast the acknowledgement comes with transport
        /// </summary>
        public bool waitForSendOnly { get; set; }
    }
}
