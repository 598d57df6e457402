/*
 * Sends poll requests securely when the target node's entry in the secure command class store,
 * reached through EntryPointHAL, lists the Basic command class. Otherwise it uses the inherited
 * request path.
 */
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.ZWaveHAL.Actions;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.ZWaveXml.Generated;
using System.Windows.Forms;
using Pridevex.Framework;
using Pridevex.ZWave.Actions;
using Pridevex.ZWave.Enums;

namespace Pridevex.ZWave.SecurityCustomHAL
{
    public class PollViewSecurityActions : PollViewActions
    {
        #region Members

        private SecurityManager SecurityManager
        {
            get
            {
                return ((EntryPointHAL)this.mEntryPointHAL).SecurityManager;
            }
        }

        private Pridevex.ZWave.Devices.CommandClassesStore CustomCommandClassesStore
        {
            get
            {
                return ((EntryPointHAL)this.mEntryPointHAL).CustomCommandClassesStore;
            }
        }
        #endregion

        #region Contructor
        public PollViewSecurityActions(BaseEntryPointHAL entryPoint)
            : base(entryPoint)
        {
        }
        #endregion

        #region Implement Actions

        /// <summary>
        /// Secure when the manager is enabled and the node supports Basic securely. The choice
        /// depends on the Basic class alone, not on the class in data[0], so every poll to such a
        /// node is encrypted.
        /// </summary>
        public override ActionResult RequestData(IController controller, byte nodeId, byte[] data, byte[] expectData, Pridevex.ZWave.Enums.TransmitOptions txOptions, int timeout)
        {
            if (!SecurityManager.IsDisabled && IsSecurityCommandSupported(nodeId))
            {
                return SecurityManager.RequestData(controller, nodeId, data, expectData, txOptions, timeout);
            }

            return base.RequestData(controller, nodeId, data, expectData, txOptions, timeout);
        }

        private bool IsSecurityCommandSupported(byte deviceId)
        {
            return CustomCommandClassesStore.IsSupported(deviceId, COMMAND_CLASS_BASIC.ID);
        }
        #endregion
    }
}
