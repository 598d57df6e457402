/*
 * Delegate signature for void handlers that take one UnsolititedFrameReceivedArgs argument.
 */
namespace Pridevex.ZWave.Events
{
    public delegate void UnsolititedFrameReceivedEventHandler(UnsolititedFrameReceivedArgs args);
}
