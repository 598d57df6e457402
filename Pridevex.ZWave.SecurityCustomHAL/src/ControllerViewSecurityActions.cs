/*
 * Adds security handling to the controller view's traffic and firmware transfer. Sends and data
 * requests are redirected to the shared SecurityManager when the secure command class store,
 * reached by casting the entry point to EntryPointHAL, lists the command's class for the target
 * node. Otherwise they go through the inherited implementation. The firmware fragment size is also
 * chosen from that store.
 */
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.ZWaveHAL.Actions;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.ZWaveXml.Generated;
using Pridevex.Framework;
using Pridevex.ZWave.Actions;
using Pridevex.ZWave.Enums;

namespace Pridevex.ZWave.SecurityCustomHAL
{
    public class ControllerViewSecurityActions : ControllerViewActions 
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

        #region Constructor
        public ControllerViewSecurityActions(BaseEntryPointHAL entryPoint)
            : base(entryPoint)
        {
        }
        #endregion

        #region Override actions

        private bool IsSecurityCommandSupported(byte deviceId, byte cmdClassId)
        {
            return CustomCommandClassesStore.IsSupported(deviceId, cmdClassId);
        }

        /// <summary>
        /// Picks a fragment size of 20 when the store lists the version 2 firmware update class for
        /// the node, and 40 otherwise. The value is written to the inherited FIRMWARE_FRAGMENT_SIZE
        /// field, so it is reset on every call for the node being updated.
        /// </summary>
        protected override void SetFirmwareFragmentSize(byte nodeId)
        {
            if (CustomCommandClassesStore.IsSupported(nodeId, COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2 .ID))
            {
                FIRMWARE_FRAGMENT_SIZE = 20;
            }
            else
            {
                FIRMWARE_FRAGMENT_SIZE = 40;
            }
        }

        /// <summary>
        /// Uses the secure request path when the manager is enabled and the store lists data[0] for
        /// nodeId. Unlike SendCommand, there is no 1..254 node id range check here. The request
        /// parameters are passed through unchanged.
        /// </summary>
        public override ActionResult RequestData(IController controller, byte nodeId, byte[] data, byte[] expectData, Pridevex.ZWave.Enums.TransmitOptions txOptions, int timeout)
        {
            if (!SecurityManager.IsDisabled && IsSecurityCommandSupported(nodeId, data[0]))
            {
                return SecurityManager.RequestData(controller, nodeId, data, expectData, txOptions, timeout);
            }

            return base.RequestData(controller, nodeId, data, expectData, txOptions, timeout);
        }

        /// <summary>
        /// Plain if security is disabled or the mode is Plain. Otherwise the frame is encrypted
        /// when the mode is Encapsulate, or when the node id is 1..254 and the store lists data[0].
        /// For example, a Default-style mode to node 5 whose class is not listed goes to the base
        /// path.
        /// </summary>
        public override TransmitStatuses SendCommand(IController controller, byte deviceId, byte[] data, SubstituteModes substituteMode)
        {
            if (SecurityManager.IsDisabled || substituteMode == SubstituteModes.Plain ||
                !(substituteMode == SubstituteModes.Encapsulate ||
                (deviceId > 0 && deviceId < 255 && CustomCommandClassesStore.IsSupported(deviceId, data[0]))))
            {
                return base.SendCommand(controller, deviceId, data, substituteMode);
            }

            return SecurityManager.SendCommand(controller, deviceId, data);
        }
        #endregion
    }
}
