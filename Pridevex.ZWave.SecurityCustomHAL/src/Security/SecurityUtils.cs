using System;
using Pridevex.ZWave.ZWaveHAL;

namespace Pridevex.ZWave.SecurityCustomHAL
{
    /// <summary>
    /// S0 operations on keys, payloads and message authentication codes.
    /// </summary>
    public static class SecurityUtils
    {
        public const int NETWORK_KEY_SIZE = 16;
        public const int AUTH_TAG_SIZE = 8;

        /// <summary>
        /// The authentication key is the network key applied to 16 x 0x55, the encryption key
        /// the network key applied to 16 x 0xAA.
        /// </summary>
        public static void LoadKeys(ZWaveAES aes, byte[] networkKey, out byte[] authKey, out byte[] encKey)
        {
            authKey = new byte[ZWaveAES.BLOCK_SIZE];
            encKey = new byte[ZWaveAES.BLOCK_SIZE];
            aes.AES_ECB(networkKey, ZWaveAES.RepeatByte16(0x55), authKey);
            aes.AES_ECB(networkKey, ZWaveAES.RepeatByte16(0xAA), encKey);
        }

        public static byte[] GenerateNetworkKey(ZWavePRNG prng)
        {
            return prng.PRNGOutput(new byte[NETWORK_KEY_SIZE]);
        }

        public static void Encrypt(ZWaveAES aes, byte[] encKey, byte[] iv, ref byte[] payload)
        {
            aes.AES_OFB(encKey, iv, payload, false);
        }

        public static void Decrypt(ZWaveAES aes, byte[] encKey, byte[] iv, ref byte[] payload)
        {
            aes.AES_OFB(encKey, iv, payload, false);
        }

        /// <summary>
        /// header: IV (16), command, sender, receiver, payload length. The MAC runs over the last
        /// four and the encrypted payload, starting from the encrypted IV; the tag is its first 8
        /// bytes.
        /// </summary>
        public static byte[] MakeAuthTag(ZWaveAES aes, byte[] authKey, byte[] header, byte[] payload, LogManager logManager)
        {
            byte[] iv = new byte[ZWaveAES.BLOCK_SIZE];
            Array.Copy(header, 0, iv, 0, ZWaveAES.BLOCK_SIZE);
            byte[] data = new byte[header.Length - ZWaveAES.BLOCK_SIZE + payload.Length];
            Array.Copy(header, ZWaveAES.BLOCK_SIZE, data, 0, header.Length - ZWaveAES.BLOCK_SIZE);
            Array.Copy(payload, 0, data, header.Length - ZWaveAES.BLOCK_SIZE, payload.Length);
            byte[] tag = new byte[AUTH_TAG_SIZE];
            Array.Copy(aes.AES_CBCMAC(authKey, iv, data), tag, AUTH_TAG_SIZE);
            return tag;
        }

        public static bool VerifyAuthTag(ZWaveAES aes, byte[] authKey, byte[] header, byte[] payload, byte[] authTag, LogManager logManager)
        {
            byte[] expected = MakeAuthTag(aes, authKey, header, payload, logManager);
            bool result = authTag != null && authTag.Length == AUTH_TAG_SIZE;
            for (int i = 0; result && i < AUTH_TAG_SIZE; i++)
            {
                result = expected[i] == authTag[i];
            }
            if (!result && logManager != null)
            {
                logManager.LogMessage("Security: authentication tag mismatch");
            }
            return result;
        }
    }
}
