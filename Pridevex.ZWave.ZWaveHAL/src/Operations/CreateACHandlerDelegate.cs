/*
 * Delegate that builds a ByteIndex array from a node id, command class and command.
 */
using Pridevex.ZWave.Actions;

namespace Pridevex.ZWave.ZWaveHAL.Operations
{
    public delegate ByteIndex[] CreateACHandlerDelegate(byte nodeId, byte cmdClass, byte cmd);
}
