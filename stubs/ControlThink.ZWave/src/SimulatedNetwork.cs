// Stand-in for the Z-Wave USB stick and the nodes of its network, behind the ControlThink SDK
// stand-in. The nodes are read from zwave-nodes.txt beside this assembly (or the file named by
// the CONTROLTHINK_NODES_FILE environment variable) and live in memory for the whole process,
// like the stick's own node table, so every ZWaveController instance sees the same network.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ControlThink.ZWave.Devices;

namespace ControlThink.ZWave
{
    /// <summary>
    /// One node of the simulated network: what the real device would hold.
    /// </summary>
    internal class SimNode
    {
        public byte nodeId;
        public string typeName;
        public string name;
        public byte level;
        public byte lastOnLevel = 99;
        public bool offline;
        public Dictionary<byte, List<byte>> groups = new Dictionary<byte, List<byte>>();

        public Temperature temperature = new Temperature(20, TemperatureScale.Celsius);
        public ThermostatMode mode;
        public ThermostatFanMode fanMode;
        public Dictionary<ThermostatSetpointType, Temperature> setpoints = new Dictionary<ThermostatSetpointType, Temperature>();
        public ThermostatMode[] supportedModes = new ThermostatMode[] { ThermostatMode.Off, ThermostatMode.Heat, ThermostatMode.Cool };
        public ThermostatFanMode[] supportedFanModes = new ThermostatFanMode[] { ThermostatFanMode.Auto, ThermostatFanMode.On };
    }

    internal static class SimulatedNetwork
    {
        public const byte ControllerNodeId = 1;
        public const string NodesFileVariable = "CONTROLTHINK_NODES_FILE";
        public const string NodesFileName = "zwave-nodes.txt";

        public static readonly object sync = new object();
        private static SortedDictionary<byte, SimNode> nodes;
        /// <summary>
        /// Devices in reach that are not in the network yet; inclusion takes the first one.
        /// </summary>
        private static List<SimNode> inReach;

        /// <summary>
        /// Raised outside the lock after a node's level changed.
        /// </summary>
        public static event Action<SimNode, byte> levelChanged;

        public static string nodesFile()
        {
            string path = Environment.GetEnvironmentVariable(NodesFileVariable);
            if (!String.IsNullOrEmpty(path))
            {
                return path;
            }
            path = Path.Combine(Path.GetDirectoryName(typeof(SimulatedNetwork).Assembly.Location), NodesFileName);
            if (!File.Exists(path))
            {
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, NodesFileName);
            }
            return path;
        }

        /// <summary>
        /// Loads the node table the first time the stick is used.
        /// </summary>
        public static void ensureLoaded()
        {
            lock (sync)
            {
                if (nodes == null)
                {
                    load();
                }
            }
        }

        /// <summary>
        /// (Re)reads the node table from the data file. A missing file gives a network with only
        /// the stick.
        /// </summary>
        public static void load()
        {
            lock (sync)
            {
                nodes = new SortedDictionary<byte, SimNode>();
                inReach = new List<SimNode>();
                string path = nodesFile();
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        string text = line.Trim();
                        if (text.Length == 0 || text.StartsWith("#"))
                        {
                            continue;
                        }
                        Dictionary<string, string> values = text.Split(';').Select(p => p.Split(new char[] { '=' }, 2))
                            .Where(p => p.Length == 2).ToDictionary(p => p[0].Trim(), p => p[1].Trim(), StringComparer.OrdinalIgnoreCase);
                        SimNode node = parseNode(values);
                        if (values["node"].Equals("later", StringComparison.OrdinalIgnoreCase))
                        {
                            inReach.Add(node);
                        }
                        else
                        {
                            node.nodeId = Byte.Parse(values["node"]);
                            nodes[node.nodeId] = node;
                        }
                    }
                }
                if (!nodes.ContainsKey(ControllerNodeId))
                {
                    nodes[ControllerNodeId] = new SimNode() { nodeId = ControllerNodeId, typeName = "Specific.PcController", name = "Z-Wave stick" };
                }
            }
        }

        private static SimNode parseNode(Dictionary<string, string> values)
        {
            string value;
            SimNode node = new SimNode();
            node.typeName = values["type"];
            node.name = values.TryGetValue("name", out value) ? value : "";
            node.level = values.TryGetValue("level", out value) ? Byte.Parse(value) : (byte)0;
            node.offline = values.TryGetValue("state", out value) && value.Equals("offline", StringComparison.OrdinalIgnoreCase);
            int groupCount = values.TryGetValue("groups", out value) ? Int32.Parse(value) : 1;
            for (byte g = 1; g <= groupCount; g++)
            {
                node.groups[g] = new List<byte>();
                if (values.TryGetValue("group" + g, out value))
                {
                    node.groups[g].AddRange(value.Split(',').Select(id => Byte.Parse(id.Trim())));
                }
            }

            if (values.TryGetValue("temperature", out value))
            {
                string[] parts = value.Split(' ');
                TemperatureScale scale = parts.Length > 1 && parts[1].StartsWith("F", StringComparison.OrdinalIgnoreCase) ? TemperatureScale.Fahrenheit : TemperatureScale.Celsius;
                node.temperature = new Temperature(Decimal.Parse(parts[0], CultureInfo.InvariantCulture), scale);
            }
            foreach (KeyValuePair<string, string> pair in values)
            {
                ThermostatSetpointType type;
                if (Enum.TryParse<ThermostatSetpointType>(pair.Key, true, out type))
                {
                    node.setpoints[type] = new Temperature(Decimal.Parse(pair.Value, CultureInfo.InvariantCulture), node.temperature.Scale);
                }
            }
            if (values.TryGetValue("mode", out value))
            {
                node.mode = (ThermostatMode)Enum.Parse(typeof(ThermostatMode), value, true);
            }
            if (values.TryGetValue("fan", out value))
            {
                node.fanMode = (ThermostatFanMode)Enum.Parse(typeof(ThermostatFanMode), value, true);
            }
            if (values.TryGetValue("modes", out value))
            {
                node.supportedModes = value.Split(',').Select(m => (ThermostatMode)Enum.Parse(typeof(ThermostatMode), m.Trim(), true)).ToArray();
            }
            if (values.TryGetValue("fans", out value))
            {
                node.supportedFanModes = value.Split(',').Select(m => (ThermostatFanMode)Enum.Parse(typeof(ThermostatFanMode), m.Trim(), true)).ToArray();
            }
            return node;
        }

        public static List<SimNode> getNodes()
        {
            lock (sync)
            {
                ensureLoaded();
                return nodes.Values.ToList();
            }
        }

        public static SimNode getNode(byte nodeId)
        {
            lock (sync)
            {
                ensureLoaded();
                SimNode node;
                return nodes.TryGetValue(nodeId, out node) ? node : null;
            }
        }

        /// <summary>
        /// Inclusion: the first device in reach joins under the lowest free node ID. Null when no
        /// device is in reach, as when inclusion times out.
        /// </summary>
        public static SimNode includeNext()
        {
            lock (sync)
            {
                ensureLoaded();
                if (inReach.Count == 0)
                {
                    return null;
                }
                SimNode node = inReach[0];
                inReach.RemoveAt(0);
                byte id = 2;
                while (nodes.ContainsKey(id))
                {
                    id++;
                }
                node.nodeId = id;
                nodes[id] = node;
                return node;
            }
        }

        /// <summary>
        /// Exclusion: the device whose button is pressed is taken to be the highest node other
        /// than the stick. It goes back to the devices in reach. Null when only the stick is left.
        /// </summary>
        public static SimNode excludeLast()
        {
            lock (sync)
            {
                ensureLoaded();
                SimNode node = nodes.Values.Where(n => n.nodeId != ControllerNodeId).LastOrDefault();
                if (node != null)
                {
                    nodes.Remove(node.nodeId);
                    inReach.Add(node);
                    foreach (SimNode other in nodes.Values)
                    {
                        foreach (List<byte> members in other.groups.Values)
                        {
                            members.Remove(node.nodeId);
                        }
                    }
                }
                return node;
            }
        }

        /// <summary>
        /// Factory reset of the stick: a new network holding only the stick. The former nodes stay
        /// in reach and can be included again.
        /// </summary>
        public static void reset()
        {
            lock (sync)
            {
                ensureLoaded();
                SimNode stick = nodes[ControllerNodeId];
                inReach.AddRange(nodes.Values.Where(n => n.nodeId != ControllerNodeId));
                nodes.Clear();
                nodes[ControllerNodeId] = stick;
                foreach (List<byte> members in stick.groups.Values)
                {
                    members.Clear();
                }
            }
        }

        /// <summary>
        /// Stores a level on a node and raises levelChanged when it differs from the old one.
        /// </summary>
        public static void setLevel(SimNode node, byte newLevel)
        {
            bool changed;
            lock (sync)
            {
                changed = node.level != newLevel;
                node.level = newLevel;
                if (newLevel > 0 && newLevel <= 99)
                {
                    node.lastOnLevel = newLevel;
                }
            }
            Action<SimNode, byte> handler = levelChanged;
            if (changed && handler != null)
            {
                handler(node, newLevel);
            }
        }
    }
}
