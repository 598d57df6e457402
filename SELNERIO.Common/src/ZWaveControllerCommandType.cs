/*
 * Controller command kinds are numbered 0 to 4 implicitly, and the last four names alias them; for
 * example, ResetUsbStick equals StartResetController (4).
 */
namespace SELNERIO.Common
{
    public enum ZWaveControllerCommandType
    {
        StartAddDevice,
        StartRemoveDevice,
        StartReceiveNetwork,
        StartSendNetwork,
        StartResetController,
        StartAdd = StartAddDevice,
        StartRemove = StartRemoveDevice,
        StartReceiveNetworkUpdates = StartReceiveNetwork,
        ResetUsbStick = StartResetController
    }
}
