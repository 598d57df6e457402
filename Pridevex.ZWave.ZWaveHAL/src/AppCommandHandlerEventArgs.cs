/*
 * Delegate for handlers given a controller, source node id, broadcast flag and command class
 * values.
 */
using Pridevex.ZWave.Application;
using Pridevex.ZWave.Devices;

namespace Pridevex.ZWave.ZWaveHAL
{
    public delegate void AppCommandHandlerEventHandler(IController controller, byte sourceNodeId, bool isBroadcast, CommandClassValue[] values);
}
