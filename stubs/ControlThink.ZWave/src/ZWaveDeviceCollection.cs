// Stand-in for the ControlThink Z-Wave SDK's device collection: the controller's Devices and a
// device's association group. Only the members the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ControlThink.ZWave.Devices;

namespace ControlThink.ZWave
{
    public class ZWaveDeviceCollection : IEnumerable<ZWaveDevice>
    {
        private readonly Func<List<ZWaveDevice>> members;
        private readonly Action<ZWaveDevice> adder;
        private readonly Action<ZWaveDevice> remover;

        internal ZWaveDeviceCollection(Func<List<ZWaveDevice>> members, Action<ZWaveDevice> adder, Action<ZWaveDevice> remover = null)
        {
            this.members = members;
            this.adder = adder;
            this.remover = remover;
        }

        public int Count
        {
            get { return members().Count; }
        }

        /// <summary>
        /// Null when no device has this node ID.
        /// </summary>
        public ZWaveDevice GetByNodeID(byte nodeId)
        {
            return members().FirstOrDefault(d => d.NodeID == nodeId);
        }

        /// <summary>
        /// Adds a member to an association group. The controller's own list grows only by
        /// including a device (BeginAddDevice).
        /// </summary>
        public void Add(ZWaveDevice device)
        {
            if (adder == null)
            {
                throw new NotSupportedException("Devices are added to the network with BeginAddDevice.");
            }
            adder(device);
        }

        /// <summary>
        /// Removes a member from an association group.
        /// </summary>
        public void Remove(ZWaveDevice device)
        {
            if (remover == null)
            {
                throw new NotSupportedException("Devices are removed from the network with BeginRemoveDevice.");
            }
            remover(device);
        }

        public IEnumerator<ZWaveDevice> GetEnumerator()
        {
            return members().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
