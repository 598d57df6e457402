/*
 * Routes commands sent from the associations view either through the process-wide SecurityManager
 * or through the inherited plain send path. Two private properties cast the shared entry point to
 * EntryPointHAL to reach its SecurityManager and its secure command class store, so this class
 * only works when it is constructed with an EntryPointHAL.
 */
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.ZWaveHAL.Actions;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.ZWaveXml.Generated;
using Pridevex.Framework;
using System.Windows.Forms;
using Pridevex.ZWave.Enums;

namespace Pridevex.ZWave.SecurityCustomHAL
{
    public class AssociationsViewSecurityActions : AssociationsViewActions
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
        public AssociationsViewSecurityActions (BaseEntryPointHAL entryPoint) : base (entryPoint)
        {
        }
        #endregion

        #region Override actions

        /// <summary>
        /// Falls back to the base send if security is disabled, if the mode is Plain, or if neither
        /// of these holds: the mode is Encapsulate, or the node id is 1..254 and the secure store
        /// lists the command class in data[0] for that node. For example, deviceId 0 with a mode
        /// other than Encapsulate goes to the base path. In every other case the frame goes out
        /// through SecurityManager.SendCommand. data[0] is only read when the first two tests pass
        /// and the mode is not Encapsulate.
        /// </summary>
        public override Pridevex.ZWave.Enums.TransmitStatuses SendCommand(Pridevex.ZWave.Devices.IController controller, byte deviceId, byte[] data, SubstituteModes substituteMode)
        {
            if (SecurityManager.IsDisabled || substituteMode == SubstituteModes.Plain ||
                !(substituteMode == SubstituteModes.Encapsulate ||
                (deviceId > 0 && deviceId < 255 && CustomCommandClassesStore.IsSupported(deviceId, data[0]))))
            {
                return base.SendCommand(controller, deviceId, data, substituteMode);
            }

            return SecurityManager.SendCommand(controller, deviceId, data);
        }

        private bool IsSecurityCommandSupported(IDeviceInfo device)
        {
            return CustomCommandClassesStore.IsSupported(device.Id, COMMAND_CLASS_ASSOCIATION.ID);
        }
        #endregion
    }
}
