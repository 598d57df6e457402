// Stand-in for the ControlThink Z-Wave SDK's device base class: only the members the project
// calls. Each object belongs to one ZWaveController and reads and writes one node of the
// simulated network; a node marked offline answers nothing (DeviceNotRespondingException).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ControlThink.ZWave.Devices
{
    public class LevelChangedEventArgs : EventArgs
    {
        public LevelChangedEventArgs(byte level)
        {
            Level = level;
        }

        public byte Level { get; private set; }
    }

    public class ZWaveDevice : IDisposable
    {
        public delegate void LevelChangedEventHandler(object sender, LevelChangedEventArgs e);

        public event LevelChangedEventHandler LevelChanged;

        internal ZWaveController controller;
        internal SimNode node;

        public ZWaveDevice()
        {
            PollEnabled = true;
        }

        /// <summary>
        /// Makes the object of the node's class, named in the data file below
        /// ControlThink.ZWave.Devices (e.g. Specific.BinaryPowerSwitch).
        /// </summary>
        internal static ZWaveDevice create(ZWaveController controller, SimNode node)
        {
            Type type = typeof(ZWaveDevice).Assembly.GetType("ControlThink.ZWave.Devices." + node.typeName)
                ?? typeof(ZWaveDevice).Assembly.GetType(node.typeName) ?? typeof(ZWaveDevice);
            ZWaveDevice device = (ZWaveDevice)Activator.CreateInstance(type);
            device.controller = controller;
            device.node = node;
            device.Groups = new ZWaveDeviceGroupCollection(device);
            return device;
        }

        public byte NodeID
        {
            get { return node.nodeId; }
        }

        public string Name
        {
            get { return send(n => n.name); }
        }

        public bool PollEnabled { get; set; }

        public byte Level
        {
            get { return send(n => n.level); }
            set
            {
                byte level = send(n => toStoredLevel(n, value));
                SimulatedNetwork.setLevel(node, level);
            }
        }

        public ZWaveDeviceGroupCollection Groups { get; private set; }

        public void PowerOn()
        {
            Level = 0xFF;
        }

        public void PowerOff()
        {
            Level = 0;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The level the node keeps for a requested one; a plain device keeps it as it is.
        /// </summary>
        internal virtual byte toStoredLevel(SimNode n, byte requested)
        {
            return requested;
        }

        /// <summary>
        /// One exchange with the node: the stick must be connected and the node in the network
        /// and awake.
        /// </summary>
        internal T send<T>(Func<SimNode, T> exchange)
        {
            controller.checkConnected();
            lock (SimulatedNetwork.sync)
            {
                if (node.offline || SimulatedNetwork.getNode(node.nodeId) != node)
                {
                    throw new DeviceNotRespondingException(String.Format("Node {0} is not responding.", node.nodeId));
                }
                return exchange(node);
            }
        }

        internal void raiseLevelChanged(byte level)
        {
            LevelChangedEventHandler handler = LevelChanged;
            if (handler != null)
            {
                handler(this, new LevelChangedEventArgs(level));
            }
        }
    }

    /// <summary>
    /// The association groups of one device, numbered from 1.
    /// </summary>
    public class ZWaveDeviceGroupCollection : IEnumerable<ZWaveDeviceCollection>
    {
        private readonly ZWaveDevice device;

        internal ZWaveDeviceGroupCollection(ZWaveDevice device)
        {
            this.device = device;
        }

        public ZWaveDeviceCollection this[byte groupId]
        {
            get
            {
                device.send(n =>
                {
                    if (!n.groups.ContainsKey(groupId))
                    {
                        throw new ArgumentOutOfRangeException("groupId", String.Format("Node {0} has no association group {1}.", n.nodeId, groupId));
                    }
                    return true;
                });
                return new ZWaveDeviceCollection(
                    () => device.send(n => n.groups[groupId].ToList()).Select(id => device.controller.getDevices().FirstOrDefault(d => d.NodeID == id)).Where(d => d != null).ToList(),
                    member => device.send(n =>
                    {
                        if (!n.groups[groupId].Contains(member.NodeID))
                        {
                            n.groups[groupId].Add(member.NodeID);
                        }
                        return true;
                    }),
                    member => device.send(n => n.groups[groupId].Remove(member.NodeID)));
            }
        }

        public IEnumerator<ZWaveDeviceCollection> GetEnumerator()
        {
            List<byte> groupIds = device.send(n => n.groups.Keys.ToList());
            return groupIds.Select(g => this[g]).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
