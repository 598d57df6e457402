/*
 * Base for command-class view actions that adds only a stored send-mode number and a virtual hook
 * saying whether send-mode controls exist.
 */
using Pridevex.ZWave.ZWaveXml;
using Pridevex.ZWave.ZWaveXml.Generated;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.Events;
using Pridevex.ZWave.ZWaveHAL.Actions;
using Pridevex.ZWave.Actions;

namespace Pridevex.ZWave.ZWaveHAL.Actions
{
    public class CommandClassViewActions : ActionsHAL
    {
        private int mSendMode;

        public CommandClassViewActions(BaseEntryPointHAL entryPoint)
            : base( entryPoint)
        {
        }

        public int SendMode
        {
            get { return this.mSendMode; }
            set { this.mSendMode = value; }
        }

        /// <summary>
        /// Returns false here; derived views can override it.
        /// </summary>
        public virtual bool HasSendModeControls()
        {
            return false;
        }
    }
}
