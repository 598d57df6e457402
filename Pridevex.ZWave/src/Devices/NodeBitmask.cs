using System;

namespace Pridevex.ZWave.Devices
{
    /// <summary>
    /// A node mask: bit (id-1)%8 of byte (id-1)/8 stands for node id, as in the Serial API.
    /// </summary>
    public class NodeBitmask
    {
        private byte[] mMask;

        public NodeBitmask(byte length)
        {
            mMask = new byte[length];
        }

        public byte[] Get()
        {
            return mMask;
        }

        /// <summary>
        /// The mask byte that holds the node's bit.
        /// </summary>
        public byte Get(byte nodeId)
        {
            return mMask[(nodeId - 1) >> 3];
        }

        /// <summary>
        /// Copies a stored mask in; null or a shorter buffer fills only what it has.
        /// </summary>
        public void Store(byte[] mask)
        {
            if (mask != null)
                Array.Copy(mask, mMask, Math.Min(mask.Length, mMask.Length));
        }

        public void ZWaveNodeMaskClear()
        {
            Array.Clear(mMask, 0, mMask.Length);
        }

        public void ZWaveNodeMaskSetBit(byte nodeId)
        {
            if (nodeId > 0 && nodeId <= mMask.Length * 8)
                mMask[(nodeId - 1) >> 3] |= (byte)(1 << ((nodeId - 1) & 7));
        }

        public void ZWaveNodeMaskClearBit(byte nodeId)
        {
            if (nodeId > 0 && nodeId <= mMask.Length * 8)
                mMask[(nodeId - 1) >> 3] &= (byte)~(1 << ((nodeId - 1) & 7));
        }

        public bool ZWaveNodeMaskNodeIn(byte nodeId)
        {
            return nodeId > 0 && nodeId <= mMask.Length * 8 && (mMask[(nodeId - 1) >> 3] & (1 << ((nodeId - 1) & 7))) != 0;
        }
    }
}
