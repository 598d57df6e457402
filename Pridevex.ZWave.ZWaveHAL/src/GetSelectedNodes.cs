/*
 * Delegate that returns a list of devices, taking one flag named excludeConnected.
 */
using System.Collections.Generic;
using Pridevex.ZWave.Devices;

namespace Pridevex.ZWave.ZWaveHAL
{
    public delegate List<IDeviceInfo> GetSelectedNodes(bool excludeConnected);
}
