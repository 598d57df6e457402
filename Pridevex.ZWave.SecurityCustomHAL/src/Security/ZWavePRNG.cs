using System;

namespace Pridevex.ZWave.SecurityCustomHAL
{
    /// <summary>
    /// AES-based pseudo random generator of nonces and network keys. Seed data is
    /// [type][length][seed bytes]; each seed block is mixed into the inner state, and every output
    /// block comes from the state, which then moves on.
    /// </summary>
    public class ZWavePRNG
    {
        private readonly ZWaveAES mAES = new ZWaveAES();
        private readonly byte[] mState = new byte[ZWaveAES.BLOCK_SIZE];

        public ZWavePRNG(byte[] initData)
        {
            int length = Math.Min(initData[1], initData.Length - 2);
            for (int i = 0; i < length; i += ZWaveAES.BLOCK_SIZE)
            {
                byte[] block = new byte[ZWaveAES.BLOCK_SIZE];
                Array.Copy(initData, 2 + i, block, 0, Math.Min(ZWaveAES.BLOCK_SIZE, length - i));
                byte[] mixed = new byte[ZWaveAES.BLOCK_SIZE];
                mAES.AES_ECB(block, mState, mixed);
                for (int j = 0; j < ZWaveAES.BLOCK_SIZE; j++)
                {
                    mState[j] ^= mixed[j];
                }
            }
        }

        /// <summary>
        /// Fills buffer with random bytes and returns it.
        /// </summary>
        public byte[] PRNGOutput(byte[] buffer)
        {
            lock (mState)
            {
                byte[] block = new byte[ZWaveAES.BLOCK_SIZE];
                for (int i = 0; i < buffer.Length; i += ZWaveAES.BLOCK_SIZE)
                {
                    mAES.AES_ECB(mState, ZWaveAES.RepeatByte16(0x36), block);
                    Array.Copy(block, 0, buffer, i, Math.Min(ZWaveAES.BLOCK_SIZE, buffer.Length - i));
                    mAES.AES_ECB(mState, ZWaveAES.RepeatByte16(0x5C), mState);
                }
            }
            return buffer;
        }
    }
}
