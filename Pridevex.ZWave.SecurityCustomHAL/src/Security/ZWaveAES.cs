using System;
using System.Security.Cryptography;

namespace Pridevex.ZWave.SecurityCustomHAL
{
    /// <summary>
    /// AES-128 as Z-Wave S0 uses it: single blocks (ECB) for key derivation and the MAC, and OFB
    /// for the payload. The block cipher is System.Security.Cryptography's AES.
    /// </summary>
    public class ZWaveAES
    {
        public const int BLOCK_SIZE = 16;

        public static byte[] RepeatByte16(byte value)
        {
            byte[] result = new byte[BLOCK_SIZE];
            for (int i = 0; i < BLOCK_SIZE; i++)
            {
                result[i] = value;
            }
            return result;
        }

        /// <summary>
        /// Encrypts the 16-byte input block with key into output.
        /// </summary>
        public void AES_ECB(byte[] key, byte[] input, byte[] output)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                aes.Key = key;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    encryptor.TransformBlock(input, 0, BLOCK_SIZE, output, 0);
                }
            }
        }

        /// <summary>
        /// OFB over data in place (encryption and decryption are the same): the key stream is the
        /// IV encrypted again and again. With updateIV the iv array ends as the last stream block,
        /// else it is left as it was.
        /// </summary>
        public void AES_OFB(byte[] key, byte[] iv, byte[] data, bool updateIV)
        {
            byte[] stream = (byte[])iv.Clone();
            for (int i = 0; i < data.Length; i++)
            {
                if (i % BLOCK_SIZE == 0)
                {
                    AES_ECB(key, stream, stream);
                }
                data[i] ^= stream[i % BLOCK_SIZE];
            }
            if (updateIV)
            {
                Array.Copy(stream, iv, BLOCK_SIZE);
            }
        }

        /// <summary>
        /// CBC-MAC over data (zero padded to whole blocks), starting from the IV encrypted once.
        /// </summary>
        public byte[] AES_CBCMAC(byte[] key, byte[] iv, byte[] data)
        {
            byte[] mac = new byte[BLOCK_SIZE];
            AES_ECB(key, iv, mac);
            for (int i = 0; i < data.Length; i += BLOCK_SIZE)
            {
                for (int j = 0; j < BLOCK_SIZE && i + j < data.Length; j++)
                {
                    mac[j] ^= data[i + j];
                }
                AES_ECB(key, mac, mac);
            }
            return mac;
        }
    }
}
