// Part of the ZWaveStick stand-in: the S0 security of a node the stick marks secure. The node
// hands out nonces (SECURITY_NONCE_GET/REPORT), takes SECURITY_MESSAGE_ENCAPSULATION frames
// (MAC checked with the authentication key, payload decrypted with AES-OFB), and sends its reports
// back encapsulated after asking the host for a nonce. Keys and cipher are real: AES-128 from
// System.Security.Cryptography, with the keys derived from the network key.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace ZWaveStick
{
    public class S0Channel
    {
        private const byte SECURITY = 0x98, NONCE_GET = 0x40, NONCE_REPORT = 0x80;
        private const byte ENCAPSULATION = 0x81, ENCAPSULATION_NONCE_GET = 0xC1;
        private const byte COMMANDS_SUPPORTED_GET = 0x02, COMMANDS_SUPPORTED_REPORT = 0x03;
        private static readonly TimeSpan NONCE_LIFE = TimeSpan.FromSeconds(10);

        private readonly byte[] mAuthKey = new byte[16], mEncKey = new byte[16];
        private readonly byte[] mSecureClasses;
        private readonly Dictionary<byte, KeyValuePair<byte[], DateTime>> mNonces = new Dictionary<byte, KeyValuePair<byte[], DateTime>>();
        private readonly RandomNumberGenerator mRandom = RandomNumberGenerator.Create();
        private byte[] mPendingReport;

        /// <summary>
        /// Frames the node took apart: the plain commands it got through encapsulation.
        /// </summary>
        public readonly List<byte[]> Decrypted = new List<byte[]>();

        public S0Channel(byte[] networkKey, byte[] secureClasses)
        {
            Ecb(networkKey, Repeat(0x55), mAuthKey);
            Ecb(networkKey, Repeat(0xAA), mEncKey);
            mSecureClasses = secureClasses;
        }

        /// <summary>
        /// Handles a security frame the host sent to node; returns the frames the node sends back
        /// (each a whole command), or null when the frame is not a security one.
        /// </summary>
        public List<byte[]> Receive(SimNode node, byte hostId, byte[] frame)
        {
            if (frame.Length < 2 || frame[0] != SECURITY)
                return null;
            List<byte[]> replies = new List<byte[]>();
            switch (frame[1])
            {
                case NONCE_GET:
                    replies.Add(NewNonceReport());
                    break;
                case NONCE_REPORT:
                    if (mPendingReport != null && frame.Length >= 10)
                    {
                        replies.Add(Encapsulate(mPendingReport, node.Id, hostId, Slice(frame, 2, 8)));
                        mPendingReport = null;
                    }
                    break;
                case ENCAPSULATION:
                case ENCAPSULATION_NONCE_GET:
                    byte[] command = Decapsulate(frame, hostId, node.Id);
                    if (frame[1] == ENCAPSULATION_NONCE_GET)
                        replies.Add(NewNonceReport());
                    if (command == null)
                        break;
                    Decrypted.Add(command);
                    byte[] report = command.Length >= 2 && command[0] == SECURITY && command[1] == COMMANDS_SUPPORTED_GET
                        ? Concat(new byte[] { SECURITY, COMMANDS_SUPPORTED_REPORT, 0x00 }, mSecureClasses)
                        : node.Receive(command);
                    if (report != null)
                    {
                        // The reply goes out once the host has given a nonce for it.
                        mPendingReport = report;
                        replies.Add(new byte[] { SECURITY, NONCE_GET });
                    }
                    break;
            }
            return replies;
        }

        private byte[] NewNonceReport()
        {
            byte[] nonce = new byte[8];
            do
            {
                mRandom.GetBytes(nonce);
            }
            while (mNonces.ContainsKey(nonce[0]) && DateTime.Now - mNonces[nonce[0]].Value < NONCE_LIFE);
            mNonces[nonce[0]] = new KeyValuePair<byte[], DateTime>(nonce, DateTime.Now);
            return Concat(new byte[] { SECURITY, NONCE_REPORT }, nonce);
        }

        /// <summary>
        /// [98][81|C1][sender nonce 8][encrypted: properties, command][receiver nonce id][MAC 8]:
        /// the plain command, or null when the nonce is unknown, used or old, or the MAC is wrong.
        /// </summary>
        private byte[] Decapsulate(byte[] frame, byte sender, byte receiver)
        {
            if (frame.Length < 20)
                return null;
            KeyValuePair<byte[], DateTime> nonce;
            if (!mNonces.TryGetValue(frame[frame.Length - 9], out nonce))
                return null;
            mNonces.Remove(frame[frame.Length - 9]);
            if (DateTime.Now - nonce.Value >= NONCE_LIFE)
                return null;
            byte[] iv = Concat(Slice(frame, 2, 8), nonce.Key);
            byte[] payload = Slice(frame, 10, frame.Length - 19);
            byte[] mac = Mac(iv, frame[1], sender, receiver, payload);
            for (int i = 0; i < 8; i++)
            {
                if (mac[i] != frame[frame.Length - 8 + i])
                    return null;
            }
            Ofb(iv, payload);
            return Slice(payload, 1, payload.Length - 1);
        }

        private byte[] Encapsulate(byte[] command, byte sender, byte receiver, byte[] receiverNonce)
        {
            byte[] senderNonce = new byte[8];
            mRandom.GetBytes(senderNonce);
            byte[] iv = Concat(senderNonce, receiverNonce);
            byte[] payload = Concat(new byte[] { 0x00 }, command);
            Ofb(iv, payload);
            byte[] mac = Mac(iv, ENCAPSULATION, sender, receiver, payload);
            return Concat(Concat(Concat(new byte[] { SECURITY, ENCAPSULATION }, senderNonce), payload),
                Concat(new byte[] { receiverNonce[0] }, Slice(mac, 0, 8)));
        }

        private void Ofb(byte[] iv, byte[] data)
        {
            byte[] stream = (byte[])iv.Clone();
            for (int i = 0; i < data.Length; i++)
            {
                if (i % 16 == 0)
                    Ecb(mEncKey, stream, stream);
                data[i] ^= stream[i % 16];
            }
        }

        /// <summary>
        /// CBC-MAC: the IV encrypted, then [command][sender][receiver][length][payload] in zero
        /// padded blocks.
        /// </summary>
        private byte[] Mac(byte[] iv, byte command, byte sender, byte receiver, byte[] payload)
        {
            byte[] data = Concat(new byte[] { command, sender, receiver, (byte)payload.Length }, payload);
            byte[] mac = new byte[16];
            Ecb(mAuthKey, iv, mac);
            for (int i = 0; i < data.Length; i += 16)
            {
                for (int j = 0; j < 16 && i + j < data.Length; j++)
                    mac[j] ^= data[i + j];
                Ecb(mAuthKey, mac, mac);
            }
            return mac;
        }

        private static void Ecb(byte[] key, byte[] input, byte[] output)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                aes.Key = key;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                    encryptor.TransformBlock(input, 0, 16, output, 0);
            }
        }

        private static byte[] Repeat(byte value)
        {
            byte[] block = new byte[16];
            for (int i = 0; i < block.Length; i++)
                block[i] = value;
            return block;
        }

        private static byte[] Slice(byte[] data, int start, int length)
        {
            byte[] result = new byte[Math.Max(0, length)];
            Array.Copy(data, start, result, 0, result.Length);
            return result;
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            byte[] result = new byte[a.Length + b.Length];
            a.CopyTo(result, 0);
            b.CopyTo(result, a.Length);
            return result;
        }
    }
}
