using Pridevex.ZWave.Devices;
using System;

namespace Pridevex.ZWave.ZWaveHAL.Actions
{
    /// <summary>
    /// Used for returning information back about a Node
    /// </summary>
    public class NodeEventArgs : System.EventArgs
    {
        /// <summary>
        /// The device is stored as given and may be null, since nothing here checks it.
        /// </summary>
        private IDeviceInfo mDevice;

        public NodeEventArgs(IDeviceInfo device)
        {
            mDevice = device;
        }

        /// <summary>
        /// Node info for device
        /// </summary>
        public IDeviceInfo Device
        {
            // The setter lets a handler swap the device before the event returns.
            get { return mDevice; }
            set { mDevice = value; }
        }
    }
}
