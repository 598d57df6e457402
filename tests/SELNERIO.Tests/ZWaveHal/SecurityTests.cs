using System;
using System.Linq;
using System.Threading;
using Pridevex.Framework;
using Pridevex.ZWave;
using Pridevex.ZWave.SecurityCustomHAL;
using Pridevex.ZWave.ZWaveHAL;
using Xunit;

namespace SELNERIO.Tests.ZWaveHal
{
    /// <summary>
    /// 011's S0 frames: a known frame both ways (the frame worked out apart from this code, with
    /// AES-128 OFB and CBC-MAC as S0 specifies them), a tampered one, and nonces that expire.
    /// </summary>
    public class SecurityTests
    {
        private static readonly byte[] DOOR_LOCK_SET = { 0x62, 0x01, 0xFF };
        private const string KNOWN_FRAME = "988111223344556677888924F83EA1298E25326A1C1EFC";

        private static SecurityManager newManager()
        {
            byte[] key = Tools.FromHexString(HalJobsTests.NETWORK_KEY);
            SecurityManager manager = new SecurityManager();
            manager.Init(new ZWaveManager().ApplicationLayer.CreateController(), ref key, new LogManager(), new XmlDataManager());
            return manager;
        }

        [Fact]
        public void encryptsKnownFrameAndDecryptsItBothWays()
        {
            SecurityManager controller = newManager(), node = newManager();
            byte[] senderNonce = Tools.FromHexString("1122334455667788");
            byte[] receiverNonce = Tools.FromHexString("A1A2A3A4A5A6A7A8");
            Assert.Equal(KNOWN_FRAME, Tools.ToHexString(controller.Encrypt(DOOR_LOCK_SET, 1, 5, senderNonce, receiverNonce, 0x00)));

            // The node's nonce, handed out to sender 1, opens the frame once; a changed byte fails
            // the MAC.
            byte[] frame = controller.Encrypt(DOOR_LOCK_SET, 1, 5, senderNonce, node.GenerateNonceReport(1), 0x00);
            byte[] tampered = (byte[])frame.Clone();
            tampered[11] ^= 0x01;
            Assert.Null(node.Decrypt(tampered, 1, 5));
            Assert.Equal(new byte[] { 0x00 }.Concat(DOOR_LOCK_SET), node.Decrypt(frame, 1, 5));

            // The test window's payload form: the same key and nonces give back the plain bytes.
            byte[] key = Tools.FromHexString(HalJobsTests.NETWORK_KEY);
            byte[] encrypted = controller.EncryptPayload(receiverNonce, senderNonce, key, (byte[])DOOR_LOCK_SET.Clone());
            Assert.Equal(DOOR_LOCK_SET, controller.DecryptPayload(receiverNonce, senderNonce, key, encrypted));
        }

        [Fact]
        public void expiredNonceIsNoLongerFoundAndCanBeReplaced()
        {
            NonceStorage storage = new NonceStorage(10, 100, 100);
            byte[] nonce = Tools.FromHexString("0102030405060708");
            Assert.Equal(nonce, storage.RegisterInternal(5, nonce));
            Assert.Null(storage.RegisterInternal(5, Tools.FromHexString("01FFFFFFFFFFFFFF")));
            Assert.Equal(nonce, storage.FindInternal(5, 0x01));
            Thread.Sleep(200);
            Assert.Null(storage.FindInternal(5, 0x01));
            Assert.NotNull(storage.RegisterInternal(5, Tools.FromHexString("01FFFFFFFFFFFFFF")));
        }
    }
}
