/*
 * Delegate that takes one byte array and returns another byte array.
 */
namespace Pridevex.ZWave.ZWaveHAL.Operations
{
    public delegate byte[] GetACHandlerDataDelegate(byte[] data);
}
