/*
 * Node subclass for entry control devices, holding entry codes keyed by byte slot, which start
 * empty, plus a maximum code count.
 */
namespace InControlZWaveController
{
    using System.Collections.Generic;

    using Pridevex.ZWave.Devices;

    public class EntryControlZNode : ZNode
    {
        public Dictionary<byte, string> entryCodes { get; set; }

        public EntryControlZNode(IDeviceInfo deviceInfo)
            : base(deviceInfo)
        {
            entryCodes = new Dictionary<byte, string>();
        }

        public int maxEntryCodes { get; set; }
    }
}
