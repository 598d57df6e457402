using Pridevex.ZWave.Actions;
using Pridevex.ZWave.Application;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.ZWaveHAL.Tasks;
using Pridevex.ZWave.ZWaveXml.Generated;

namespace Pridevex.ZWave.SecurityCustomHAL.Tasks
{
    /// <summary>
    /// The Basic Get toggle test, with the get sent security-encapsulated to nodes that hold
    /// Basic (or Door Lock) as a secure command class.
    /// </summary>
    public class BasicGetToggleTestSecureTask : BasicGetToggleTestTask
    {
        private SecurityManager mSecurityManager;

        public BasicGetToggleTestSecureTask(IController controller, LogManager logManager, XmlDataManager xmlDataManager, SecurityManager securityManager)
            : base(controller, logManager, xmlDataManager)
        {
            mSecurityManager = securityManager;
        }

        protected override bool RequestDataInternal(IDeviceInfo device)
        {
            // A disabled security manager or an unsecured node takes the plain base path instead
            // of encapsulation.
            if (mSecurityManager.IsDisabled || !device.isSecuredDevice)
            {
                return base.RequestDataInternal(device);
            }
            byte[] dataGet = mDataGet;
            byte[] dataReport = mDataReport;
            // Door Lock data replaces Basic only when the node lacks Basic; a node that supports
            // both still gets the Basic pair.
            if (IsSupported(device, COMMAND_CLASS_DOOR_LOCK_V2.ID) && !IsSupported(device, COMMAND_CLASS_BASIC.ID))
            {
                dataGet = mDoorLockDataGet;
                dataReport = mDoorLockDataReport;
            }
            // Waits up to 10000 ms for the matching report; any state other than OK, including a
            // timeout, counts as failure.
            ActionResult result = mSecurityManager.RequestData(mController, device.Id, dataGet, dataReport, TX_OPTIONS, 10000);
            return result.State == ActionStates.OK;
        }
    }
}
