/*
 * Decides, for each command sent from the command class view, whether it is sent plain through the
 * base class or encapsulated through the shared SecurityManager. The decision combines the
 * caller's substitute mode, the target node's secured flag from the controller's included nodes,
 * the view's SendMode setting and the secure command class store held by EntryPointHAL. Both
 * properties cast the entry point to EntryPointHAL.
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
    public class CommandClassSecurityViewActions : CommandClassViewActions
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
        public CommandClassSecurityViewActions (BaseEntryPointHAL entryPoint) : base (entryPoint)
        {
        }
        #endregion

        #region Override actions
        
        public override Pridevex.ZWave.Enums.TransmitStatuses SendCommand(Pridevex.ZWave.Devices.IController controller, byte deviceId, byte[] data, SubstituteModes substituteMode)
        {
            // Finds the included node with this id. If that node is flagged as secured, the mode
            // is promoted to Encapsulate, overriding a Plain request. Any exception during the
            // lookup is swallowed, and the caller's mode is then kept.
            try
            {
                IDeviceInfo dest = null;
                foreach (IDeviceInfo node in controller.IncludedNodes)
                    if (node.Id == deviceId)
                    {
                        dest = node;
                        break;
                    }

                if (dest != null && dest.isSecuredDevice)
                {
                    dest.isSecuredDevice = true;
                    substituteMode = SubstituteModes.Encapsulate;
                }
            }
            catch
            {
            }

            // These checks run first, so a SendMode of 2, a disabled manager or a Plain mode
            // always sends unencapsulated. A SendMode of 2 wins even over a secured node.
            if (SecurityManager.IsDisabled || substituteMode == SubstituteModes.Plain
                || this.SendMode == 2)
            {
                return base.SendCommand(controller, deviceId, data, substituteMode);
            }

            // A SendMode of 1 forces encryption. Otherwise the command is encrypted when the mode
            // is Encapsulate, or when the node id is 1..254 and the store lists data[0] for that
            // node. Anything else falls through to the plain send.
            if ((this.SendMode == 1)
                || (substituteMode == SubstituteModes.Encapsulate)
                || (deviceId > 0 && deviceId < 255 && CustomCommandClassesStore.IsSupported(deviceId, data[0])))
            {
                return SecurityManager.SendCommand(controller, deviceId, data);
            }

            return base.SendCommand(controller, deviceId, data, substituteMode);
        }

        /// <summary>
        /// Always reports true. SendCommand above interprets the SendMode values 1 and 2.
        /// </summary>
        public override bool HasSendModeControls()
        {
            return true;
        }
        #endregion
    }
}
