// Stand-in for the Z-Wave USB stick (the controller chip behind the Serial API) and the network of
// nodes it reaches. It listens on a localhost TCP port and answers the Serial API frames that
// Pridevex.ZWave sends, either in serial framing (SOF, length, type, command, payload, checksum,
// with ACK/NAK) or in the remote framing of "socket:///host:port" (length, type, command,
// payload), told apart by the first byte a client sends. The simulated nodes keep their state and
// answer gets with reports; node 8 is included but unplugged, so nothing it is sent gets through.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ZWaveStick
{
    public class ZWaveStick
    {
        private const byte SOF = 0x01, ACK = 0x06, NAK = 0x15, CAN = 0x18;
        private const byte REQUEST = 0x00, RESPONSE = 0x01;
        private const byte CONTROLLER_ID = 1;

        /// <summary>
        /// Function ids of the Serial API the stick answers.
        /// </summary>
        private static readonly byte[] SUPPORTED = {
            0x02, 0x03, 0x05, 0x07, 0x13, 0x14, 0x15, 0x16, 0x18, 0x20, 0x21, 0x22, 0x23, 0x24,
            0x41, 0x42, 0x44, 0x46, 0x47, 0x48, 0x4A, 0x4B, 0x52, 0x53, 0x56, 0x60, 0x61, 0x62, 0x80 };

        private readonly object mLocker = new object();
        private readonly SortedDictionary<byte, SimNode> mNodes = new SortedDictionary<byte, SimNode>();
        private readonly byte[] mHomeId = { 0xC0, 0xFF, 0xEE, 0x01 };
        private readonly byte[] mEeprom = new byte[0x800];
        private TcpListener mListener;
        private readonly List<TcpClient> mClients = new List<TcpClient>();
        private readonly List<Link> mLinks = new List<Link>();
        private readonly Dictionary<byte, S0Channel> mSecure = new Dictionary<byte, S0Channel>();

        public ZWaveStick()
        {
            Add(new SimNode(CONTROLLER_ID, 0xD3, 0x9C, 0x02, 0x02, 0x01, new byte[] { 0x20, 0x21, 0x86 }));
            Add(new SimNode(2, 0xD3, 0x9C, 0x04, 0x10, 0x01, new byte[] { 0x25, 0x20, 0x86, 0x72, 0x85 }));
            Add(new SimNode(3, 0xD3, 0x9C, 0x04, 0x11, 0x01, new byte[] { 0x26, 0x20, 0x86, 0x72, 0x85 }));
            Add(new SimNode(4, 0xD3, 0x9C, 0x04, 0x08, 0x06, new byte[] { 0x40, 0x43, 0x31, 0x86, 0x72 }));
            Add(new SimNode(5, 0x53, 0xDC, 0x04, 0x40, 0x03, new byte[] { 0x62, 0x63, 0x80, 0x86, 0x72 }));
            Add(new SimNode(6, 0xD3, 0x9C, 0x04, 0x21, 0x01, new byte[] { 0x31, 0x30, 0x86, 0x72 }));
            Add(new SimNode(7, 0xD3, 0x9C, 0x04, 0x31, 0x01, new byte[] { 0x32, 0x25, 0x86, 0x72 }));
            SimNode unplugged = new SimNode(8, 0xD3, 0x9C, 0x04, 0x10, 0x01, new byte[] { 0x25, 0x20, 0x86 });
            unplugged.Unplugged = true;
            Add(unplugged);
        }

        private void Add(SimNode node)
        {
            mNodes[node.Id] = node;
        }

        /// <summary>
        /// The port it listens on (chosen free when started with 0).
        /// </summary>
        public int Port { get; private set; }

        public SimNode Node(byte id)
        {
            lock (mLocker)
            {
                SimNode node;
                return mNodes.TryGetValue(id, out node) ? node : null;
            }
        }

        /// <summary>
        /// Puts one more node in the network, e.g. a sleeping sensor (listening bit clear).
        /// </summary>
        public void Include(SimNode node)
        {
            lock (mLocker)
                Add(node);
        }

        /// <summary>
        /// The node wakes up: its WAKE_UP_NOTIFICATION reaches every connected host.
        /// </summary>
        public void WakeUp(byte nodeId)
        {
            List<Link> links;
            lock (mLinks)
                links = new List<Link>(mLinks);
            foreach (Link link in links)
                Send(link, REQUEST, 0x04, 0x00, nodeId, 0x02, 0x84, 0x07);
        }

        /// <summary>
        /// Marks a node secure (S0) under the network key: security frames to it are answered,
        /// encapsulated commands decrypted, and its reports to them sent back encapsulated.
        /// </summary>
        public S0Channel Secure(byte nodeId, byte[] networkKey)
        {
            lock (mLocker)
            {
                S0Channel channel = new S0Channel(networkKey, Slice(Node(nodeId).NodeInfo(), 5, Node(nodeId).NodeInfo().Length - 5));
                mSecure[nodeId] = channel;
                return channel;
            }
        }

        public void Start(int port)
        {
            mListener = new TcpListener(IPAddress.Loopback, port);
            mListener.Start();
            Port = ((IPEndPoint)mListener.LocalEndpoint).Port;
            Thread accept = new Thread(AcceptLoop);
            accept.IsBackground = true;
            accept.Start();
        }

        public void Stop()
        {
            mListener.Stop();
            lock (mClients)
            {
                foreach (TcpClient client in mClients)
                    client.Close();
                mClients.Clear();
            }
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = mListener.AcceptTcpClient();
                    client.NoDelay = true;
                    lock (mClients)
                        mClients.Add(client);
                    Thread reader = new Thread(() => Serve(client));
                    reader.IsBackground = true;
                    reader.Start();
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        #region Framing
        /// <summary>
        /// One host connection: reads frames, answers each one.
        /// </summary>
        private class Link
        {
            public NetworkStream Stream;
            public bool IsRemote;
            public readonly object WriteLocker = new object();
        }

        private void Serve(TcpClient client)
        {
            Link link = new Link();
            link.Stream = client.GetStream();
            try
            {
                int first = link.Stream.ReadByte();
                // The serial framing starts with SOF (the stick has sent nothing the host could
                // acknowledge yet); a remote frame with its length, which is never below 3 and
                // may equal an ACK, NAK or CAN byte.
                link.IsRemote = first >= 3;
                lock (mLinks)
                    mLinks.Add(link);
                int b = first;
                while (b >= 0)
                {
                    if (link.IsRemote)
                    {
                        byte[] frame = ReadExactly(link.Stream, b - 1);
                        Handle(link, frame[0], frame[1], Slice(frame, 2, frame.Length - 2));
                    }
                    else if (b == SOF)
                    {
                        int length = link.Stream.ReadByte();
                        byte[] frame = ReadExactly(link.Stream, length);
                        byte checksum = 0xFF;
                        checksum ^= (byte)length;
                        for (int i = 0; i < length - 1; i++)
                            checksum ^= frame[i];
                        if (checksum != frame[length - 1])
                        {
                            Write(link, new byte[] { NAK });
                        }
                        else
                        {
                            Write(link, new byte[] { ACK });
                            Handle(link, frame[0], frame[1], Slice(frame, 2, length - 3));
                        }
                    }
                    b = link.Stream.ReadByte();
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                lock (mLinks)
                    mLinks.Remove(link);
                client.Close();
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] data = new byte[Math.Max(0, count)];
            int read = 0;
            while (read < data.Length)
            {
                int n = stream.Read(data, read, data.Length - read);
                if (n <= 0)
                    throw new IOException("Connection closed");
                read += n;
            }
            return data;
        }

        private static byte[] Slice(byte[] data, int start, int length)
        {
            byte[] result = new byte[Math.Max(0, length)];
            Array.Copy(data, start, result, 0, result.Length);
            return result;
        }

        private static void Write(Link link, byte[] data)
        {
            lock (link.WriteLocker)
                link.Stream.Write(data, 0, data.Length);
        }

        private static void Send(Link link, byte type, byte function, params byte[] payload)
        {
            List<byte> frame = new List<byte>();
            if (link.IsRemote)
            {
                frame.Add((byte)(payload.Length + 3));
                frame.Add(type);
                frame.Add(function);
                frame.AddRange(payload);
            }
            else
            {
                frame.Add(SOF);
                frame.Add((byte)(payload.Length + 3));
                frame.Add(type);
                frame.Add(function);
                frame.AddRange(payload);
                byte checksum = 0xFF;
                for (int i = 1; i < frame.Count; i++)
                    checksum ^= frame[i];
                frame.Add(checksum);
            }
            Write(link, frame.ToArray());
        }
        #endregion

        #region Serial API
        private void Handle(Link link, byte type, byte function, byte[] p)
        {
            if (type != REQUEST)
                return;
            lock (mLocker)
            {
                switch (function)
                {
                    case 0x02: // SerialApiGetInitData: version, capabilities, node mask, chip
                        {
                            List<byte> data = new List<byte> { 0x05, 0x08, 29 };
                            data.AddRange(NodeMask(0));
                            data.Add(0x05);
                            data.Add(0x00);
                            Send(link, RESPONSE, function, data.ToArray());
                        }
                        break;
                    case 0x05: // GetControllerCapabilities: SUC, real primary, SIS present
                        Send(link, RESPONSE, function, 0x1C);
                        break;
                    case 0x07: // SerialApiGetCapabilities
                        {
                            List<byte> data = new List<byte> { 0x01, 0x02, 0x00, 0x00, 0x00, 0x01, 0x00, 0x01 };
                            byte[] mask = new byte[32];
                            foreach (byte f in SUPPORTED)
                                mask[(f - 1) >> 3] |= (byte)(1 << ((f - 1) & 7));
                            data.AddRange(mask);
                            Send(link, RESPONSE, function, data.ToArray());
                        }
                        break;
                    case 0x15: // GetVersion: 12 characters, library type (static controller)
                        {
                            List<byte> data = new List<byte>(Encoding.ASCII.GetBytes("Z-Wave 4.05\0"));
                            data.Add(0x01);
                            Send(link, RESPONSE, function, data.ToArray());
                        }
                        break;
                    case 0x20: // MemoryGetId
                        Send(link, RESPONSE, function, mHomeId[0], mHomeId[1], mHomeId[2], mHomeId[3], CONTROLLER_ID);
                        break;
                    case 0x21: // MemoryGetByte
                        Send(link, RESPONSE, function, mEeprom[Offset(p)]);
                        break;
                    case 0x22: // MemoryPutByte
                        mEeprom[Offset(p)] = p[2];
                        Send(link, RESPONSE, function, 0x01);
                        break;
                    case 0x23: // MemoryGetBuffer
                        Send(link, RESPONSE, function, Slice(mEeprom, Offset(p), p[2]));
                        break;
                    case 0x24: // MemoryPutBuffer: offset, length, data, funcID
                        Array.Copy(p, 4, mEeprom, Offset(p), (p[2] << 8) | p[3]);
                        Send(link, RESPONSE, function, 0x01);
                        Send(link, REQUEST, function, p[p.Length - 1]);
                        break;
                    case 0x41: // GetNodeProtocolInfo
                        {
                            SimNode node = Node(p[0]);
                            Send(link, RESPONSE, function, node == null ? new byte[6] : node.ProtocolInfo());
                        }
                        break;
                    case 0x56: // GetSucNodeId
                        Send(link, RESPONSE, function, CONTROLLER_ID);
                        break;
                    case 0x60: // RequestNodeInfo: the node answers through ApplicationControllerUpdate
                        {
                            Send(link, RESPONSE, function, 0x01);
                            SimNode node = Node(p[0]);
                            if (node == null || node.Unplugged)
                                Send(link, REQUEST, 0x49, 0x81, 0x00, 0x00);
                            else
                                Send(link, REQUEST, 0x49, Concat(new byte[] { 0x84 }, node.NodeInfo()));
                        }
                        break;
                    case 0x13: // SendData: node, length, data, txOptions, funcID
                    case 0x18: // SendDataMeta
                        {
                            Send(link, RESPONSE, function, 0x01);
                            SendToNode(link, function, p[0], Slice(p, 2, p[1]), p[p.Length - 1]);
                        }
                        break;
                    case 0x14: // SendDataMulti: count, nodes, length, data, txOptions, funcID
                        {
                            Send(link, RESPONSE, function, 0x01);
                            byte[] data = Slice(p, 2 + p[0], p[1 + p[0]]);
                            bool allAcked = true;
                            for (int i = 0; i < p[0]; i++)
                            {
                                SimNode node = Node(p[1 + i]);
                                allAcked &= node != null && !node.Unplugged;
                                if (node != null && !node.Unplugged)
                                    node.Receive(data);
                            }
                            Send(link, REQUEST, function, p[p.Length - 1], (byte)(allAcked ? 0x00 : 0x01));
                        }
                        break;
                    case 0x4A: // AddNodeToNetwork: mode, funcID
                        AddNode(link, p);
                        break;
                    case 0x4B: // RemoveNodeFromNetwork: mode, funcID
                        RemoveNode(link, p);
                        break;
                    case 0x42: // SetDefault: a new network with only the stick in it
                        {
                            SimNode self = mNodes[CONTROLLER_ID];
                            mNodes.Clear();
                            Add(self);
                            Array.Clear(mEeprom, 0, mEeprom.Length);
                            Send(link, REQUEST, function, p[0]);
                        }
                        break;
                    case 0x46: // AssignReturnRoute: node, destination, funcID
                    case 0x47: // DeleteReturnRoute: node, funcID
                        {
                            SimNode node = Node(p[0]);
                            Send(link, RESPONSE, function, 0x01);
                            Send(link, REQUEST, function, p[p.Length - 1], (byte)(node == null || node.Unplugged ? 0x01 : 0x00));
                        }
                        break;
                    case 0x52: // EnableSuc: enable, capabilities
                        Send(link, RESPONSE, function, 0x01);
                        break;
                    case 0x53: // RequestNetworkUpdate: the stick is the SUC, so it is up to date
                        Send(link, RESPONSE, function, 0x01);
                        Send(link, REQUEST, function, p[0], 0x00);
                        break;
                    case 0x61: // RemoveFailedNodeId: node, funcID; only a node that does not answer goes
                        {
                            SimNode node = Node(p[0]);
                            if (node == null)
                            {
                                Send(link, RESPONSE, function, 0x04); // not found
                                break;
                            }
                            Send(link, RESPONSE, function, 0x00);
                            if (node.Unplugged)
                                mNodes.Remove(node.Id);
                            Send(link, REQUEST, function, p[1], (byte)(node.Unplugged ? 0x01 : 0x00));
                        }
                        break;
                    case 0x62: // IsFailedNode
                        {
                            SimNode node = Node(p[0]);
                            Send(link, RESPONSE, function, (byte)(node != null && node.Unplugged ? 0x01 : 0x00));
                        }
                        break;
                    case 0x48: // RequestNodeNeighborUpdate: node, funcID; started, then done (failed for a node that does not answer)
                        {
                            SimNode node = Node(p[0]);
                            Send(link, REQUEST, function, p[1], 0x21);
                            Send(link, REQUEST, function, p[1], (byte)(node == null || node.Unplugged ? 0x23 : 0x22));
                        }
                        break;
                    case 0x80: // GetRoutingTableLine: the node's neighbours are the other listening nodes
                        {
                            byte[] mask = new byte[29];
                            foreach (SimNode node in mNodes.Values)
                            {
                                if (node.Id != p[0] && node.IsListening && !node.Unplugged)
                                    mask[(node.Id - 1) >> 3] |= (byte)(1 << ((node.Id - 1) & 7));
                            }
                            Send(link, RESPONSE, function, mask);
                        }
                        break;
                    // 0x03 ApplNodeInformation, 0x16 SendDataAbort and 0x44 ReplicationCommandComplete
                    // have no response; other functions are not supported and get none either.
                }
            }
        }

        private static int Offset(byte[] p)
        {
            return (p[0] << 8) | p[1];
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            byte[] result = new byte[a.Length + b.Length];
            a.CopyTo(result, 0);
            b.CopyTo(result, a.Length);
            return result;
        }

        private byte[] NodeMask(byte except)
        {
            byte[] mask = new byte[29];
            foreach (SimNode node in mNodes.Values)
            {
                if (node.Id != except)
                    mask[(node.Id - 1) >> 3] |= (byte)(1 << ((node.Id - 1) & 7));
            }
            return mask;
        }

        /// <summary>
        /// Delivers a command: the transmit callback, then the node's report if it answers one.
        /// </summary>
        private void SendToNode(Link link, byte function, byte nodeId, byte[] data, byte funcId)
        {
            SimNode node = Node(nodeId);
            if (node == null || node.Unplugged)
            {
                Send(link, REQUEST, function, funcId, 0x01); // no acknowledge from the node
                return;
            }
            S0Channel channel;
            List<byte[]> replies = mSecure.TryGetValue(nodeId, out channel) ? channel.Receive(node, CONTROLLER_ID, data) : null;
            byte[] report = replies == null ? node.Receive(data) : null;
            Send(link, REQUEST, function, funcId, 0x00);
            if (report != null)
                Send(link, REQUEST, 0x04, Concat(new byte[] { 0x00, nodeId, (byte)report.Length }, report));
            foreach (byte[] reply in replies ?? new List<byte[]>())
                Send(link, REQUEST, 0x04, Concat(new byte[] { 0x00, nodeId, (byte)reply.Length }, reply));
        }

        /// <summary>
        /// Add mode finds a new binary switch at once (the button press of the user, simulated);
        /// stop mode ends it.
        /// </summary>
        private void AddNode(Link link, byte[] p)
        {
            byte funcId = p[1];
            if ((p[0] & 0x0F) == 0x05)
            {
                if (funcId != 0)
                    Send(link, REQUEST, 0x4A, funcId, 0x06, 0x00, 0x00);
                return;
            }
            byte id = 2;
            while (mNodes.ContainsKey(id))
                id++;
            SimNode node = new SimNode(id, 0xD3, 0x9C, 0x04, 0x10, 0x01, new byte[] { 0x25, 0x20, 0x86, 0x72 });
            Send(link, REQUEST, 0x4A, funcId, 0x01, 0x00, 0x00);
            Send(link, REQUEST, 0x4A, funcId, 0x02, 0x00, 0x00);
            Add(node);
            Send(link, REQUEST, 0x4A, Concat(new byte[] { funcId, 0x03 }, node.NodeInfo()));
            Send(link, REQUEST, 0x4A, funcId, 0x05, id, 0x00);
        }

        /// <summary>
        /// Remove mode takes out the last node added (the one whose button is pressed, simulated).
        /// </summary>
        private void RemoveNode(Link link, byte[] p)
        {
            byte funcId = p[1];
            if ((p[0] & 0x0F) == 0x05)
            {
                if (funcId != 0)
                    Send(link, REQUEST, 0x4B, funcId, 0x06, 0x00, 0x00);
                return;
            }
            Send(link, REQUEST, 0x4B, funcId, 0x01, 0x00, 0x00);
            SimNode last = null;
            foreach (SimNode node in mNodes.Values)
                last = node;
            if (last == null || last.Id == CONTROLLER_ID)
                return;
            Send(link, REQUEST, 0x4B, funcId, 0x02, 0x00, 0x00);
            Send(link, REQUEST, 0x4B, Concat(new byte[] { funcId, 0x03 }, last.NodeInfo()));
            mNodes.Remove(last.Id);
            Send(link, REQUEST, 0x4B, funcId, 0x06, last.Id, 0x00);
        }
        #endregion

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 4901;
            ZWaveStick stick = new ZWaveStick();
            if (args.Length > 2)
            {
                // <port> <secure node id> <network key, 32 hex digits>
                byte[] key = new byte[16];
                for (int i = 0; i < key.Length; i++)
                    key[i] = Convert.ToByte(args[2].Substring(i * 2, 2), 16);
                stick.Secure(byte.Parse(args[1]), key);
            }
            stick.Start(port);
            Console.WriteLine("Z-Wave stick stand-in listening on 127.0.0.1:{0} (open it as socket:///127.0.0.1:{0}); Ctrl+C stops it.", stick.Port);
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            stick.Stop();
        }
    }
}
