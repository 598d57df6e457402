// Stand-in for the ControlThink Z-Wave SDK's ZWaveController and the USB stick it drives: only
// the members the project calls. Commands go to the simulated network (SimulatedNetwork.cs), not
// to a serial port; any port, the automatic search and a gateway end point all reach it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using ControlThink.ZWave.Devices;

namespace ControlThink.ZWave
{
    public class ZWaveController : IDisposable
    {
        #region Events

        public delegate void LevelChangedEventHandler(object sender, LevelChangedEventArgs e);
        public delegate void HailReceivedEventHandler(object sender, HailReceivedEventArgs e);

        public class LevelChangedEventArgs : EventArgs
        {
            public LevelChangedEventArgs(ZWaveDevice originDevice, byte level)
            {
                OriginDevice = originDevice;
                Level = level;
            }

            public ZWaveDevice OriginDevice { get; private set; }
            public byte Level { get; private set; }
        }

        public class HailReceivedEventArgs : EventArgs
        {
            public HailReceivedEventArgs(ZWaveDevice originDevice)
            {
                OriginDevice = originDevice;
            }

            public ZWaveDevice OriginDevice { get; private set; }
        }

        /// <summary>
        /// Raised for every level change of a node in the network.
        /// </summary>
        public event LevelChangedEventHandler LevelChanged;
        /// <summary>
        /// The simulated nodes never hail; nothing raises this.
        /// </summary>
        public event HailReceivedEventHandler HailReceived;

        #endregion

        /// <summary>
        /// Simulated time the user takes to press the device's button during add and remove.
        /// </summary>
        private const int ButtonPressMilliseconds = 200;

        private readonly Dictionary<byte, ZWaveDevice> devices = new Dictionary<byte, ZWaveDevice>();
        private bool lastReceiveResult;

        public bool IsConnected { get; private set; }

        public byte NodeID
        {
            get { return SimulatedNetwork.ControllerNodeId; }
        }

        public ZWaveDeviceCollection Devices
        {
            get { return new ZWaveDeviceCollection(getDevices, null); }
        }

        #region Connect / Disconnect

        public void Connect()
        {
            Connect("auto");
        }

        public void Connect(string portName)
        {
            if (IsConnected)
            {
                return;
            }
            SimulatedNetwork.ensureLoaded();
            SimulatedNetwork.levelChanged += network_levelChanged;
            IsConnected = true;
        }

        public void Connect(IPEndPoint remoteEndPoint)
        {
            Connect(remoteEndPoint.ToString());
        }

        public void Disconnect()
        {
            SimulatedNetwork.levelChanged -= network_levelChanged;
            IsConnected = false;
        }

        public void Dispose()
        {
            Disconnect();
        }

        #endregion

        #region Network Management

        public IAsyncResult BeginAddDevice(AsyncCallback callback, object state)
        {
            return runAsync(callback, state, () => SimulatedNetwork.includeNext());
        }

        public ZWaveDevice EndAddDevice(IAsyncResult asyncResult)
        {
            return toDevice(endAsync(asyncResult));
        }

        public IAsyncResult BeginRemoveDevice(AsyncCallback callback, object state)
        {
            // The removed device's object is made before the node leaves, so it can still be handed back.
            return runAsync(callback, state, () =>
            {
                SimNode node = SimulatedNetwork.excludeLast();
                return node == null ? null : ZWaveDevice.create(this, node);
            });
        }

        public ZWaveDevice EndRemoveDevice(IAsyncResult asyncResult)
        {
            return endAsync(asyncResult) as ZWaveDevice;
        }

        /// <summary>
        /// Learn mode: the network's node table is received again from the primary controller,
        /// here the data file.
        /// </summary>
        public IAsyncResult BeginReceiveConfiguration(AsyncCallback callback, object state)
        {
            return runAsync(callback, state, () =>
            {
                SimulatedNetwork.load();
                return true;
            });
        }

        /// <summary>
        /// Without a result to wait on, gives the outcome of the last receive.
        /// </summary>
        public bool EndReceiveConfiguration(IAsyncResult asyncResult)
        {
            if (asyncResult != null)
            {
                lastReceiveResult = (bool)endAsync(asyncResult);
            }
            return lastReceiveResult;
        }

        public void HardReset()
        {
            checkConnected();
            SimulatedNetwork.reset();
        }

        #endregion

        #region Internals

        internal void checkConnected()
        {
            if (!IsConnected)
            {
                throw new InvalidOperationException("The controller is not connected.");
            }
        }

        /// <summary>
        /// The device objects of this controller, in step with the network's node table.
        /// </summary>
        internal List<ZWaveDevice> getDevices()
        {
            checkConnected();
            List<SimNode> nodes = SimulatedNetwork.getNodes();
            lock (devices)
            {
                foreach (byte gone in devices.Keys.Where(id => !nodes.Any(n => n.nodeId == id && devices[id].node == n)).ToList())
                {
                    devices.Remove(gone);
                }
                foreach (SimNode node in nodes.Where(n => !devices.ContainsKey(n.nodeId)))
                {
                    devices[node.nodeId] = ZWaveDevice.create(this, node);
                }
                return nodes.Select(n => devices[n.nodeId]).ToList();
            }
        }

        private ZWaveDevice toDevice(object node)
        {
            SimNode simNode = node as SimNode;
            return simNode == null ? null : getDevices().FirstOrDefault(d => d.node == simNode);
        }

        private void network_levelChanged(SimNode node, byte level)
        {
            if (!IsConnected)
            {
                return;
            }
            ZWaveDevice device = toDevice(node);
            if (device == null)
            {
                return;
            }
            device.raiseLevelChanged(level);
            LevelChangedEventHandler handler = LevelChanged;
            if (handler != null)
            {
                handler(this, new LevelChangedEventArgs(device, level));
            }
        }

        private IAsyncResult runAsync(AsyncCallback callback, object state, Func<object> work)
        {
            checkConnected();
            SimAsyncResult result = new SimAsyncResult(state);
            ThreadPool.QueueUserWorkItem(o =>
            {
                Thread.Sleep(ButtonPressMilliseconds);
                try
                {
                    result.result = work();
                }
                catch (Exception ex)
                {
                    result.error = ex;
                }
                result.complete();
                if (callback != null)
                {
                    callback(result);
                }
            });
            return result;
        }

        private static object endAsync(IAsyncResult asyncResult)
        {
            SimAsyncResult result = (SimAsyncResult)asyncResult;
            result.AsyncWaitHandle.WaitOne();
            if (result.error != null)
            {
                throw result.error;
            }
            return result.result;
        }

        private class SimAsyncResult : IAsyncResult
        {
            private readonly ManualResetEvent done = new ManualResetEvent(false);
            public object result;
            public Exception error;

            public SimAsyncResult(object state)
            {
                AsyncState = state;
            }

            public void complete()
            {
                IsCompleted = true;
                done.Set();
            }

            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return done; } }
            public bool CompletedSynchronously { get { return false; } }
            public bool IsCompleted { get; private set; }
        }

        #endregion
    }
}
