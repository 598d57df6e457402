/*
 * A ZNode that adds a byte-keyed table of entry code strings, created empty by the constructor,
 * and a settable maximum entry code count.
 */
using System.Collections.Generic;
using Pridevex.ZWave.Devices;

namespace SELNERIO.HA.PridevexController
{
    public class EntryControlZNode : ZNode
    {
        public Dictionary<byte, string> entryCodes { get; set; }
        public int maxEntryCodes { get; set; }

        public EntryControlZNode(IDeviceInfo deviceInfo)
            : base(deviceInfo)
        {
            this.entryCodes = new Dictionary<byte, string>();  
        }
    }
}
