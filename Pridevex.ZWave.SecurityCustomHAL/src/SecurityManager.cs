/*
 * Handles encrypted Z-Wave command traffic for a controller. It holds the network key, derives the
 * authentication and encryption keys, builds and checks nonce-based encapsulated frames, and
 * tracks the security inclusion exchange through a state value guarded by a one-shot timer.
 * Outgoing commands go through SendCommand or RequestData: each first fetches a nonce from the
 * target, then calls Encrypt and hands the result to CustomLoader. Incoming frames reach
 * SubstituteReceived, which Init installs on the controller; it calls Decrypt and rebuilds a
 * clear-text frame, joining two-part sequenced messages. Inclusion callers pair a Before method,
 * which sets the starting state and resets the wait event, with an After method that blocks until
 * the timer or SetFailed sets the event.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Timers;
using Pridevex.Framework;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.SecurityCustomHAL.Properties;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.ZWaveHAL.Operations;
using Pridevex.ZWave.Events;
using Pridevex.ZWave.Actions;
using Pridevex.ZWave.ZWaveXml.Generated;

namespace Pridevex.ZWave.SecurityCustomHAL
{
    /// <summary>
    /// Keeps per-controller mutable state (CurrentState, CurrentNode, sequenceNo,
    /// firstSequencedFrame, the derived keys) that every method below reads or changes.
    /// </summary>
    public class SecurityManager : IDisposable
    {
        /// <summary>
        /// The constructor makes this timer one-shot; when it elapses, CheckCurrentState turns a
        /// pending inclusion state into the matching Missing state and releases any waiter.
        /// </summary>
        public System.Timers.Timer inclusionTimer = new System.Timers.Timer();

        /// <summary>
        /// Starts at 60 s; the DisableAllTimers setter replaces it with 6 minutes or 30 s, so the
        /// value depends on whether that setter has run.
        /// </summary>
        public int WAIT_EVENT_TIMEOUT = 1000 * 60;
        public int INTERNAL_NONCE_TABLE_SIZE = 128;

        /// <summary>
        /// The largest plain-text command SendCommand puts in one encapsulated frame; longer
        /// commands are split in two.
        /// </summary>
        private const int MAX_FRAME_LEN_DEFAULT = 26;

        protected const TransmitOptions TX_OPTIONS = TransmitOptions.ACK | TransmitOptions.AutoRoute | TransmitOptions.Explore;

        /// <summary>
        /// Both lifetimes, with NONCES_CAPACITY, are passed to the NonceStorage constructor below.
        /// </summary>
        private const int INTERNAL_NONCE_LIFE = 1000 * 20; // 20s
        private const int EXTERNAL_NONCE_LIFE = 1000 * 20; // 20s
        private const int NONCES_CAPACITY = 100;

        public const int NONCE_REQUEST_TIMEOUT = 20000;
        /// <summary>
        /// Default interval of the inclusion timer, and also the nonce-get timeout used by
        /// RequestData.
        /// </summary>
        private const int INCLUSION_TIMEOUT = 10000;

        /// <summary>
        /// A value of 0 means unset; SendCommand replaces 0 or anything above MAX_FRAME_LEN_DEFAULT
        /// with the default before splitting.
        /// </summary>
        private int mMaxFrameLength;

        private States mCurrentState;

        internal byte supportedSchemeReport1 = 1;
        internal byte supportedSchemeReport;
        internal byte supportedSchemeGet;

        /// <summary>
        /// The key used whenever TestNetworkKey is null; InitSecurityEngine and Disable replace it.
        /// </summary>
        private byte[] mNetworkKey = new byte[16];
        private byte[] NetworkKeyTemp = new byte[16];
        
        // Random Number Generator
        private ZWaveAES AESEngine;
        private const int RANDOM_NUMBER_BYTES_NEEDED = 32;
        private ZWavePRNG PRNG;

        // Nonce
        private NonceStorage NonceStorage = new NonceStorage(NONCES_CAPACITY, INTERNAL_NONCE_LIFE, EXTERNAL_NONCE_LIFE);

        // keys for authentication and encryption
        private byte[] AuthKey, EncKey;

        public byte[] TestNetworkKey;
        public byte? TestSecurityScheme;
        /// <summary>
        /// When set, Encrypt appends these bytes in place of the computed MAC.
        /// </summary>
        public byte[] TestMAC;
        public byte[] TestExternalNonce;

        private LogManager mLogManager;

        private XmlDataManager mXmlDataManager;

        public IController CurrentController;
        public IDeviceInfo CurrentNode;

        internal bool NetworkKeyVerifyRequested;

        public bool IsInitialized;

        internal TransmitOptions TxOptionsForSecureSend;
        internal byte[] FrameForSecureSend;
        /// <summary>
        /// Incremented once per nonce received in SendCommand; only its low four bits reach the
        /// frame, so it cycles through 16 values and wraps at 256 as a byte.
        /// </summary>
        private byte sequenceNo;
        /// <summary>
        /// First half of a sequenced incoming message, kept between two SubstituteReceived calls
        /// until the second half arrives or a non-sequenced frame clears it.
        /// </summary>
        private byte[] firstSequencedFrame;

        public States CurrentState
        {
            get { return mCurrentState; }
            set
            {
                // The message is formatted before the assignment, so the logged state is the one
                // being replaced.
                Tools._writeDebugDiagnosticMessage(String.Format("State set to:{0}", mCurrentState), true, true);
                mCurrentState = value;
            }
        }

        public byte[] NetworkKey
        {
            get
            {
                // A non-null TestNetworkKey overrides the stored key for every reader, including
                // IsDisabled and LoadKeys; the setter still writes only mNetworkKey.
                if (TestNetworkKey != null)
                {
                    return TestNetworkKey;
                }

                return mNetworkKey;
            }
            set
            {
                mNetworkKey = value;
            }
        }

        public bool DisableAllTimers { 
            get { return mDisableAllTimers; }
            // Switching on stretches the inclusion timer to 20 minutes and the wait to 6 minutes;
            // switching off restores the 10 s timer and sets a 30 s wait.
            set{
                mDisableAllTimers = value;
                if (mDisableAllTimers)
                {
                    inclusionTimer.Interval = 1000 * 60 * 20;
                    WAIT_EVENT_TIMEOUT = 1000 * 60 * 6;
                }
                else
                {
                    inclusionTimer.Interval = INCLUSION_TIMEOUT;
                    WAIT_EVENT_TIMEOUT = 1000 * 30;
                }
            }
        }
        private bool mDisableAllTimers;

        public LogManager LogManager { get { return mLogManager; } set { mLogManager = value; } }

        public void Dispose()
        {
            // The timer is stopped before disposal so no Elapsed callback runs CheckCurrentState
            // on a disposed instance.
            StopInclusionTimer();
            inclusionTimer.Dispose();
        }

        public int MaxFrameLength
        {
            get
            {
                return mMaxFrameLength;
            }
            set
            {
                mMaxFrameLength = value;
            }
        }

        public SecurityManager()
        {
            // One-shot: the timer fires at most once per StartInclusionTimer call.
            inclusionTimer.AutoReset = false;
            inclusionTimer.Interval = INCLUSION_TIMEOUT;
            inclusionTimer.Elapsed += new ElapsedEventHandler(inclusionTimer_Elapsed);
        }

        /// <summary>
        /// Must run before any send or receive: it installs SubstituteReceived as the controller's
        /// receive hook and, unless IsDisabled, builds the AES engine, PRNG and keys.
        /// storedNetworkKey may be replaced with a newly generated key for the caller to persist.
        /// </summary>
        public void Init(IController controller, ref byte[] storedNetworkKey, LogManager logManager, XmlDataManager xmlDataManager)
        {
            mXmlDataManager = xmlDataManager;
            mLogManager = logManager;
            CurrentController = controller;
            CurrentController.SubstituteReceived = SubstituteReceived;
            IsInitialized = true;
            CurrentState = States.None;
            // IsDisabled here reads whatever NetworkKey holds before InitSecurityEngine applies
            // the stored key.
            if (!IsDisabled) // No encryption if Security network key has never been registered
            {
                InitSecurityEngine(ref storedNetworkKey);
            }
        }

        public void Disable()
        {
            // Every byte set to 255 is the marker IsDisabled tests for.
            NetworkKey = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255 };

            // The marker key is stored per serial port in the application settings and saved at
            // once, so later Init calls on that port skip the security engine.
            Settings.Default.NetworkKey = StoragePerPort.StoreData(Settings.Default.NetworkKey, CurrentController.SerialPort, NetworkKey);
            Settings.Default.Save();
        }

        public bool IsDisabled
        {
            get
            {
                // True only for a 16-byte key whose bytes are all 255; any other length or value
                // counts as enabled.
                return NetworkKey.Length == 16 && 
                       NetworkKey[0] == 255 && NetworkKey[1] == 255 && NetworkKey[2] == 255 && NetworkKey[3] == 255 && 
                       NetworkKey[4] == 255 && NetworkKey[5] == 255 && NetworkKey[6] == 255 && NetworkKey[7] == 255 &&
                       NetworkKey[8] == 255 && NetworkKey[9] == 255 && NetworkKey[10] == 255 && NetworkKey[11] == 255 &&
                       NetworkKey[12] == 255 && NetworkKey[13] == 255 && NetworkKey[14] == 255 && NetworkKey[15] == 255;
            }
        }

        public bool IsFailed
        {
            get
            {
                // True for the generic Failed state and the six Missing states that
                // CheckCurrentState produces on timeout.
                return CurrentState == States.Failed || 
                       CurrentState == States.KeySetMissing || 
                       CurrentState == States.KeyVerifyMissing || 
                       CurrentState == States.SchemeGetMissing || 
                       CurrentState == States.SchemeInheritMissing ||
                       CurrentState == States.SchemeReportMissing ||
                       CurrentState == States.SchemeReportSecureMissing;
            }
        }

        public bool IsInclusion
        {
            get
            {
                // Any state other than None, Failed or SendDataSecure counts as an inclusion in
                // progress.
                return CurrentState != States.None && CurrentState != States.Failed && CurrentState != States.SendDataSecure;
            }
        }

        /// <summary>
        /// Draws 8 fresh bytes from the PRNG and asks NonceStorage to register them for nodeId,
        /// retrying with new bytes until it returns a non-null nonce, which is then sent or used as
        /// the internal nonce.
        /// </summary>
        public byte[] GenerateNonceReport(byte nodeId)
        {
            byte[] nonce = null;
            while (nonce == null)
            {
                nonce = NonceStorage.RegisterInternal(nodeId, PRNG.PRNGOutput(new byte[8]));
            }
            return nonce;
        }

        /// <summary>
        /// Builds an encapsulated frame: class id, command, the 8-byte internal nonce, the
        /// encrypted payload (properties byte then data), the first byte of the external nonce,
        /// then an 8-byte MAC. For 3 data bytes the payload is 4 bytes and the frame 2+8+4+1+8 = 23
        /// bytes.
        /// </summary>
        public byte[] Encrypt(byte[] data, byte senderNodeId, byte receiverNodeId, byte[] internalNonce, byte[] externalNonce, byte properties)
        {
            List<byte> message = new List<byte>();
            message.Add(COMMAND_CLASS_SECURITY.ID);


            byte command = COMMAND_CLASS_SECURITY.SECURITY_MESSAGE_ENCAPSULATION.ID;
            // Bits 4 and 5 of properties equal to 01 select the NONCE_GET variant; SendCommand
            // uses this for the first half of a split message so the reply carries the next nonce.
            // For example 0x15 selects NONCE_GET while 0x35 keeps the plain command.
            if ((properties & 0x30) == 0x10)
            {
                command = COMMAND_CLASS_SECURITY.SECURITY_MESSAGE_ENCAPSULATION_NONCE_GET.ID;
            }
            message.Add(command);

            // Any exception in these steps, such as a nonce shorter than 8 bytes, is caught and
            // the frame built so far is returned.
            try
            {
                message.AddRange(internalNonce);

                byte[] payload = new byte[data.Length + 1];
                payload[0] = properties;
                Array.Copy(data, 0, payload, 1, data.Length);

                // encrypt payload
                byte[] iv = new byte[16];
                // IV is the first 8 bytes of the internal nonce followed by the first 8 of the
                // external nonce; Decrypt rebuilds it in the same order from the receiver's side.
                Array.Copy(internalNonce, 0, iv, 0, 8);
                Array.Copy(externalNonce, 0, iv, 8, 8);
                SecurityUtils.Encrypt(AESEngine, EncKey, iv, ref payload);

                message.AddRange(payload);
                // The receiver uses this byte as the id to find its own nonce, as Decrypt does
                // with msg[msg.Length - 9].
                message.Add(externalNonce[0]);

                // The authenticated header is the 16-byte IV, command, sender id, receiver id and
                // encrypted payload length; Decrypt builds the same 20 bytes, so any change must
                // match on both sides.
                byte[] localAuth = new byte[20];
                Array.Copy(iv, 0, localAuth, 0, iv.Length);
                localAuth[16] = command;
                localAuth[17] = senderNodeId;
                localAuth[18] = receiverNodeId;
                localAuth[19] = (byte)payload.Length;

                if (TestMAC != null)
                {
                    message.AddRange(TestMAC);
                }
                else
                {
                    // compute MAC
                    message.AddRange(SecurityUtils.MakeAuthTag(AESEngine, AuthKey, localAuth, payload, mLogManager));
                }
            }
            catch (Exception)
            {

            }

            return message.ToArray();
        }

        /// <summary>
        /// Expects a frame in Encrypt's layout and returns the plain payload (properties byte
        /// first) or null when no nonce is found, the MAC check fails, or an exception is thrown,
        /// for example on a frame shorter than 19 bytes.
        /// </summary>
        public byte[] Decrypt(byte[] msg, byte senderNodeId, byte receivedNodeId)
        {
            byte[] data = null;

            try
            {
                // The nonce id sits just before the 8-byte MAC; it names the nonce this side
                // issued to senderNodeId.
                byte[] internalNonce = NonceStorage.FindInternal(senderNodeId, msg[msg.Length - 9]); // find internal nonce 

                if (internalNonce != null)
                {
                    byte[] iv = new byte[16];
                    // Sender's nonce from bytes 2 to 9 first, then our stored nonce, mirroring the
                    // IV order in Encrypt.
                    Array.Copy(msg, 2, iv, 0, 8);
                    Array.Copy(internalNonce, 0, iv, 8, 8);

                    // copy payload
                    int payloadLen = msg.Length - 19;
                    // 19 bytes are not payload: 2 header, 8 sender nonce, 1 nonce id and 8 MAC; a
                    // 30-byte frame has an 11-byte payload starting at offset 10.
                    byte[] payload = new byte[payloadLen];
                    Array.Copy(msg, 10, payload, 0, payloadLen);

                    // copy authtag
                    byte[] localAuth = new byte[20];
                    Array.Copy(iv, 0, localAuth, 0, iv.Length);
                    localAuth[16] = msg[1];
                    localAuth[17] = senderNodeId;
                    localAuth[18] = receivedNodeId;
                    localAuth[19] = (byte)payload.Length;

                    byte[] authTag = new byte[8];
                    Array.Copy(msg, msg.Length - 8, authTag, 0, 8);

                    // The MAC is checked over the still-encrypted payload, so decryption only runs
                    // on frames that pass.
                    if (SecurityUtils.VerifyAuthTag(AESEngine, AuthKey, localAuth, payload, authTag, mLogManager)) // decrypt payload
                    {
                        SecurityUtils.Decrypt(AESEngine, EncKey, iv, ref payload);
                        data = payload;
                    }
                    else
                    {
                        Tools._writeDebugDiagnosticMessage(string.Format("^{0} <<|<< {1} {2}", 0, "N/D", Tools.GetHex(internalNonce)), true, false);
                    }
                }
                else
                {
                    Tools._writeDebugDiagnosticMessage(string.Format("^{0} <<|<< {1} {2}", 0, "N/D", "N/Nonce"), true, false);
                }
            }
            catch (Exception)
            {

            }

            return data;
        }

        private void inclusionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            CheckCurrentState();
        }

        /// <summary>
        /// Maps each waiting, sent or received state to the Missing state of the step that did not
        /// arrive, logs the failed node, then always sets the wait event so a blocked After method
        /// returns.
        /// </summary>
        private void CheckCurrentState()
        {
            bool failed = true;
            switch (CurrentState)
            {
                case States.SchemeGetWaiting:
                    CurrentState = States.SchemeGetMissing;
                    break;
                case States.SchemeGetSent:
                case States.SchemeGetReceived:
                    CurrentState = States.SchemeReportMissing;
                    break;
                case States.SchemeInheritSent:
                case States.SchemeInheritReceived:
                    CurrentState = States.SchemeReportSecureMissing;
                    break;
                case States.SchemeReportSent:
                case States.SchemeReportReceived:
                    CurrentState = States.KeySetMissing;
                    break;
                case States.KeySetSent:
                case States.KeySetReceived:
                    CurrentState = States.KeyVerifyMissing;
                    break;
                case States.KeyVerifySent:
                case States.KeyVerifyRecived:
                    // In the key-verify states the state changes only for a known node that is not
                    // a slave API; otherwise it stays, though the failure is still logged.
                    if (CurrentNode != null && !CurrentNode.IsSlaveApi)
                        CurrentState = States.SchemeInheritMissing;
                    break;
                default:
                    failed = false;
                    break;
            }

            if (failed)
            {
                // 255 marks that no node was current and is logged as "Controller".
                inclusionFailedNodeId = CurrentNode != null ? CurrentNode.Id : (byte)255;
                string message = String.Format("Inclusion timer elapsed. Node:{0}, State:{1}", inclusionFailedNodeId != 255 ? inclusionFailedNodeId.ToString() : "Controller", CurrentState);
                mLogManager.LogMessage(message);
                Tools._writeDebugDiagnosticMessage(message, true, true);
            }

            WaitEventSet();
        }

        public void WaitEventReset()
        {
            Tools._writeDebugDiagnosticMessage("", true, true);
            waitEvent.Reset();
        }

        // Waits till timeout or WaitEventSet is called
        public bool WaitEventStart(int milisecondsTimeout, bool exitContext)
        {
            // Returns false if the timeout passes without a signal; because the event resets
            // itself, a successful wait consumes the signal.
            Tools._writeDebugDiagnosticMessage("Start", true, true);
            bool result = waitEvent.WaitOne(milisecondsTimeout, exitContext);
            Tools._writeDebugDiagnosticMessage(String.Format("End:{0}", result), true, true);
            return result;
        }

        /// <summary>
        /// Starts signalled, so a WaitEventStart with no prior WaitEventReset returns immediately.
        /// </summary>
        private AutoResetEvent waitEvent = new AutoResetEvent(true);

        /// <summary>
        /// Loads AuthKey and EncKey from NetworkKeyTemp, which ProcessSecurityAfterAddNode does
        /// before the exchange; LoadKeys switches them back to NetworkKey.
        /// </summary>
        public void LoadTemporaryKeys()
        {
            mLogManager.LogMessage("SecurityManager.LoadTemporaryKeys");
            SecurityUtils.LoadKeys(AESEngine, NetworkKeyTemp, out AuthKey, out EncKey);
        }

        public void LoadKeys()
        {
            mLogManager.LogMessage("SecurityManager.LoadKeys");
            SecurityUtils.LoadKeys(AESEngine, NetworkKey, out AuthKey, out EncKey);
        }

        // Init encryption
        private void InitSecurityEngine(ref byte[] storedNetworkKey)
        {
            // Seeds the PRNG from 32 cryptographic random bytes behind a 2-byte header, then picks
            // the network key and loads the derived keys.
            AESEngine = new ZWaveAES();
            byte[] initData = new byte[2 + RANDOM_NUMBER_BYTES_NEEDED];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(initData);
            }
            // The first two random bytes are overwritten by the header: seed type, then seed
            // length 32.
            initData[0] = 1; // seed type = random
            initData[1] = RANDOM_NUMBER_BYTES_NEEDED; // seed length
            PRNG = new ZWavePRNG(initData);

            // Generate network key?
            if ((storedNetworkKey != null) && !IsEmptyArray(storedNetworkKey))
            {
                // A stored key that is non-null and has a non-zero byte is used as is.
                mNetworkKey = storedNetworkKey;
            }
            else if (PRNG != null)
            {
                // Otherwise a new key comes from the PRNG and is written back through the ref
                // parameter so the caller can save it.
                mNetworkKey = SecurityUtils.GenerateNetworkKey(PRNG);
                storedNetworkKey = mNetworkKey; // Set in settings
            }

            // Keys are derived only when the chosen key is not the all-255 marker.
            if (!IsDisabled)
                LoadKeys();
        }

        /// <summary>
        /// Returns true when every byte is zero, including for a zero-length array.
        /// </summary>
        private bool IsEmptyArray(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] != 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Two nulls are equal, one null is not, otherwise lengths and then each byte are compared.
        /// </summary>
        private bool ByteArrayEquals(byte[] array1, byte[] array2)
        {
            if ((array1 == null) && (array2 == null))
                return true;
            if ((array1 == null) || (array2 == null))
                return false;
            if (array1.Length != array2.Length)
                return false;
            for (int i = 0; i < array1.Length; i++)
                if (array1[i] != array2[i])
                    return false;
            return true;
        }

        public void WaitEventSet()
        {
            waitEvent.Set();
        }

        private byte _inclusionFailedNodeId;
        public byte inclusionFailedNodeId 
        {
            get { return _inclusionFailedNodeId; }
            set { _inclusionFailedNodeId = value; }
        }

        /// <summary>
        /// Each start gives the state machine one full interval to advance before CheckCurrentState
        /// marks the step missing.
        /// </summary>
        internal void StartInclusionTimer()
        {
            string message = String.Format("Inclusion timer started. State:{0}", CurrentState);
            Tools._writeDebugDiagnosticMessage(message, true, true);
            inclusionTimer.Start();
        }

        internal void StopInclusionTimer()
        {
            string message = String.Format("Inclusion timer stopped. State:{0}", CurrentState);
            Tools._writeDebugDiagnosticMessage(message, true, true);
            inclusionTimer.Stop();
        }

        /// <summary>
        /// Uses a local AES engine: passes securityKey, a repeated-byte block and the shared EncKey
        /// field to AES_ECB, then runs AES_OFB over message with EncKey and an IV of internal nonce
        /// then external nonce. An external nonce longer than 8 bytes does not fit the 16-byte IV
        /// and throws.
        /// </summary>
        internal byte[] EncryptPayload(byte[] externalNonce, byte[] internalNonce, byte[] securityKey, byte[] message)
        {
            ZWaveAES AESEngine = new ZWaveAES();
            byte[] authKey = ZWaveAES.RepeatByte16(0x55);
            authKey = ZWaveAES.RepeatByte16(0xAA);
            AESEngine.AES_ECB(securityKey, authKey, EncKey);

            byte[] iv = new byte[16];
            Array.Copy(internalNonce, 0, iv, 0, internalNonce.Length);
            Array.Copy(externalNonce, 0, iv, 8, externalNonce.Length);
            AESEngine.AES_OFB(EncKey, iv, message, false);

            return message;
        }

        /// <summary>
        /// Same steps as EncryptPayload, since OFB uses one operation for both directions; it
        /// returns the array passed to AES_OFB.
        /// </summary>
        internal byte[] DecryptPayload(byte[] externalNonce, byte[] internalNonce, byte[] securityKey, byte[] message)
        {
            ZWaveAES AESEngine = new ZWaveAES();
            byte[] authKey = ZWaveAES.RepeatByte16(0x55);
            authKey = ZWaveAES.RepeatByte16(0xAA);
            AESEngine.AES_ECB(securityKey, authKey, EncKey);

            byte[] iv = new byte[16];
            Array.Copy(internalNonce, 0, iv, 0, internalNonce.Length);
            Array.Copy(externalNonce, 0, iv, 8, externalNonce.Length);
            AESEngine.AES_OFB(EncKey, iv, message, false);

            return message;
        }

        /// <summary>
        /// Called before learn mode: clears the failed node id, expects the scheme get first, and
        /// resets the wait event so the later wait blocks until the exchange ends.
        /// </summary>
        internal void ProcessSecurityBeforeLearnMode()
        {
            inclusionFailedNodeId = 0;
            CurrentState = States.SchemeGetWaiting;
            WaitEventReset(); // Wait until Security is finished
        }

        /// <summary>
        /// Does nothing unless learn mode gave the controller a new id; then it waits for the
        /// exchange, disables and persists the disabled key on failure, and always returns the
        /// state to None.
        /// </summary>
        internal void ProcessSecurityAfterLearnMode(byte newNodeId)
        {
            if (CurrentController.Id != newNodeId) // Changed?
            {
                // Update controller id since library doesn't know it
                CurrentController.Id = newNodeId;
                StartInclusionTimer();
                WaitEventStart(WAIT_EVENT_TIMEOUT, true);

                if (IsFailed) // Wait until security inclusion is finished or timeout
                {
                    mLogManager.LogMessage(String.Format("Add Node to the secured network failed... State:{0}", CurrentState));
                    Disable();
                }
                else
                {
                    mLogManager.LogMessage(String.Format("Add Node to the secured network completed... State:{0}", CurrentState));
                }
                CurrentState = States.None;
            }
        }

        /// <summary>
        /// Called before adding a node: records it as CurrentNode for timeout logging, starts at
        /// SchemeGetSent, and resets the wait event.
        /// </summary>
        internal void ProcessSecurityBeforeAddNode(IDeviceInfo node)
        {
            inclusionFailedNodeId = 0;
            CurrentState = States.SchemeGetSent;
            CurrentNode = node;
            WaitEventReset(); // Wait until Security is finished
        }

        /// <summary>
        /// Blocks for up to WAIT_EVENT_TIMEOUT while the exchange runs under the temporary keys;
        /// success or failure is only logged, and the state returns to None either way.
        /// </summary>
        internal void ProcessSecurityAfterAddNode()
        {
            LoadTemporaryKeys();
            StartInclusionTimer();
            WaitEventStart(WAIT_EVENT_TIMEOUT, true);

            if (IsFailed) // Wait until security inclusion is finished or timeout
            {
                mLogManager.LogMessage(String.Format("Add Node to the secured network failed... State:{0}", CurrentState));
            }
            else
            {
                mLogManager.LogMessage(String.Format("Add Node to the secured network completed... State:{0}", CurrentState));
            }

            CurrentState = States.None;
        }

        /// <summary>
        /// Stops the timer first so a late Elapsed cannot overwrite Failed with a Missing state,
        /// then releases the waiter.
        /// </summary>
        internal void SetFailed(string message)
        {
            StopInclusionTimer();
            mLogManager.LogMessage(message);
            CurrentState = States.Failed;
            WaitEventSet();
        }

        /// <summary>
        /// Treats an abort like a timeout: the current step becomes Missing and the waiter is
        /// released.
        /// </summary>
        internal void AbortAction()
        {
            CheckCurrentState();
        }

        /// <summary>
        /// Sends data encrypted to deviceId and maps the outcome to CompleteOk or NoAck; ERROR also
        /// raises the controller's comFailed event. If the nonce request fails, its result is the
        /// one reported and nothing is sent.
        /// </summary>
        internal TransmitStatuses SendCommand(IController controller, byte deviceId, byte[] data)
        {
            // Test-only delays read from settings in seconds, applied before the nonce request
            // when this side is the including controller or the included node.
            if (Settings.Default.SecurityTestEnabled)
            {
                if (Settings.Default.IncludingController && Settings.Default.DelayNonceGetIC)
                {
                    mLogManager.LogMessage(String.Format("Security Test enabled{0}. Delay Nonce Get - {1} ms", DisableAllTimers ? "(All Timers Disabled)" : "", (Settings.Default.DelayNonceGetICValue * 1000)));
                    Thread.Sleep(Settings.Default.DelayNonceGetICValue * 1000);
                }

                if (Settings.Default.IncludedNode && Settings.Default.DelayNonceGetIN)
                {
                    mLogManager.LogMessage(String.Format("Security Test enabled{0}. Delay Nonce Get - {1} ms", DisableAllTimers ? "(All Timers Disabled)" : "", (Settings.Default.DelayNonceGetINValue * 1000)));
                    Thread.Sleep(Settings.Default.DelayNonceGetINValue * 1000);
                }
            }

            // Every encrypted send first needs a fresh nonce from the target; the reply supplies
            // the external nonce.
            RequestDataOperation getNonce = new RequestDataOperation(mLogManager, deviceId, new COMMAND_CLASS_SECURITY.SECURITY_NONCE_GET(),
                                                                                     TransmitOptions.ACK | TransmitOptions.AutoRoute | TransmitOptions.Explore,
                                                                                     new COMMAND_CLASS_SECURITY.SECURITY_NONCE_REPORT());
            getNonce.TimeoutMs = 20000;
            ActionResult result = CustomLoader.Instance.Execute(getNonce);


            if (result.State == ActionStates.OK)
            {
                COMMAND_CLASS_SECURITY.SECURITY_NONCE_REPORT report = (COMMAND_CLASS_SECURITY.SECURITY_NONCE_REPORT)result.ResponseData;
                byte[] dataToSend;
                byte[] dataToSendSecond = null;

                // Incremented even for unsplit commands, so split messages do not get consecutive
                // numbers.
                sequenceNo += 1;
                // Clamps the frame length to 1 through 26; 0 or anything larger becomes 26.
                if (MaxFrameLength == 0 || MaxFrameLength > MAX_FRAME_LEN_DEFAULT)
                    MaxFrameLength = MAX_FRAME_LEN_DEFAULT;

                // With a limit of 26, a 40-byte command is sent as 26 bytes and then 14; only two
                // parts are made, so the second may exceed the limit.
                if (data.Length > MaxFrameLength)
                {
                    dataToSend = new byte[MaxFrameLength];
                    Array.Copy(data, 0, dataToSend, 0, dataToSend.Length);
                    dataToSendSecond = new byte[data.Length - MaxFrameLength];
                    Array.Copy(data, MaxFrameLength, dataToSendSecond, 0, dataToSendSecond.Length);
                }
                else
                {
                    dataToSend = data;
                }

                // Each frame gets its own newly registered internal nonce.
                byte[] iNonce = GenerateNonceReport(deviceId);
                byte[] eNonce = report.nonceByte.ToArray();
                byte properties = 0x00;

                if (dataToSendSecond != null)
                {
                    // Low bits carry the sequence number, plus 16 marks a sequenced first frame
                    // that also asks for a nonce; sequenceNo 5 gives 0x15.
                    properties = (byte)((sequenceNo & 0x0F) + 16);

                    byte[] internalMessage = Encrypt(dataToSend, controller.Id, deviceId, iNonce, eNonce, properties);
                    RequestDataOperation request = new RequestDataOperation(mLogManager, deviceId, internalMessage,
                                                                                     TransmitOptions.ACK | TransmitOptions.AutoRoute | TransmitOptions.Explore,
                                                                                     new COMMAND_CLASS_SECURITY.SECURITY_NONCE_REPORT());
                    request.TimeoutMs = 20000;
                    // The first half is sent as a request whose expected reply is a nonce report,
                    // supplying the nonce for the second half.
                    result = CustomLoader.Instance.Execute(request);

                    if (result.State == ActionStates.OK)
                    {
                        COMMAND_CLASS_SECURITY.SECURITY_NONCE_REPORT secondReport = (COMMAND_CLASS_SECURITY.SECURITY_NONCE_REPORT)result.ResponseData;
                        iNonce = GenerateNonceReport(deviceId);
                        eNonce = secondReport.nonceByte.ToArray();
                        // Plus 48 marks the second frame of the sequence without a nonce request;
                        // sequenceNo 5 gives 0x35.
                        properties = (byte)((sequenceNo & 0x0F) + 48);

                        internalMessage = Encrypt(dataToSendSecond, controller.Id, deviceId, iNonce, eNonce, properties);
                        SendDataOperation secondRequest = new SendDataOperation(mLogManager, deviceId, internalMessage,
                                                                                        TransmitOptions.ACK | TransmitOptions.AutoRoute | TransmitOptions.Explore);

                        secondRequest.TimeoutMs = 20000;
                        result = CustomLoader.Instance.Execute(secondRequest);
                    }
                }
                else
                {
                    // Short commands go out with properties 0, meaning not sequenced and no nonce
                    // request.
                    byte[] internalMessage = Encrypt(dataToSend, controller.Id, deviceId, iNonce, eNonce, properties);
                    SendDataOperation request = new SendDataOperation(mLogManager, deviceId, internalMessage,
                                                                                     TransmitOptions.ACK | TransmitOptions.AutoRoute | TransmitOptions.Explore);

                    request.TimeoutMs = 20000;
                    result = CustomLoader.Instance.Execute(request);
                }
            }

            if (result.State == ActionStates.ERROR)
            {
                controller.raiseComFailed(deviceId, GetCmdName(data));
            }

            mLogManager.LogMessage(string.Format("[S]{0}: {1:000} - {2}", result.State, deviceId, GetCmdName(data)));

            // Every state other than OK, including timeouts, is reported as NoAck.
            return result.State == ActionStates.OK ? TransmitStatuses.CompleteOk : TransmitStatuses.NoAck;
        }

        /// <summary>
        /// Single-frame encrypted request that returns the reply matching expectData. There is no
        /// splitting, so data must fit one frame, and a failed nonce request returns that failed
        /// result.
        /// </summary>
        internal ActionResult RequestData(IController controller, byte deviceId, byte[] data, byte[] expectData, TransmitOptions txOptions, int timeout)
        {
            RequestDataOperation getNonce = new RequestDataOperation(mLogManager, deviceId, new COMMAND_CLASS_SECURITY.SECURITY_NONCE_GET(),
                                                                                     TransmitOptions.ACK | TransmitOptions.AutoRoute | TransmitOptions.Explore,
                                                                                     new COMMAND_CLASS_SECURITY.SECURITY_NONCE_REPORT());
            // The nonce request waits for INCLUSION_TIMEOUT; the later request uses the caller's
            // timeout.
            getNonce.TimeoutMs = SecurityManager.INCLUSION_TIMEOUT;
            ActionResult result = CustomLoader.Instance.Execute(getNonce);

            if (result.State == ActionStates.OK)
            {
                COMMAND_CLASS_SECURITY.SECURITY_NONCE_REPORT report = (COMMAND_CLASS_SECURITY.SECURITY_NONCE_REPORT)result.ResponseData;

                byte[] iNonce = GenerateNonceReport(deviceId);
                byte[] eNonce = report.nonceByte.ToArray();
                byte properties = 0x00;

                byte[] internalMessage = Encrypt(data, controller.Id, deviceId, iNonce, eNonce, properties);

                RequestDataOperation request = new RequestDataOperation(mLogManager, deviceId, internalMessage,
                                                                                 TransmitOptions.ACK | TransmitOptions.AutoRoute | TransmitOptions.Explore, expectData);

                request.TimeoutMs = timeout;
                result = CustomLoader.Instance.Execute(request);
            }
            else
            {
                mLogManager.LogMessage(string.Format("Nonce report is missing: {0}", Tools.GetHex(result.ResponseData)));
            }

            return result;
        }

        /// <summary>
        /// Receive hook installed by Init: returns a replacement event holding the decrypted
        /// command, or null to leave the frame as received, including while the first half of a
        /// sequenced message is held.
        /// </summary>
        internal FrameReceivedEventArgs SubstituteReceived(FrameReceivedEventArgs args)
        {
            FrameReceivedEventArgs frameReceived = null;

            try
            {
                // Data[3] and Data[4] are the command class and command of the received
                // application command.
                if (args.CommandType == (byte)CommandTypes.CmdApplicationCommandHandler && args.Data[3] == COMMAND_CLASS_SECURITY.ID)
                {
                    if (args.Data[4] == COMMAND_CLASS_SECURITY.SECURITY_MESSAGE_ENCAPSULATION.ID ||
                        args.Data[4] == COMMAND_CLASS_SECURITY.SECURITY_MESSAGE_ENCAPSULATION_NONCE_GET.ID)
                    {
                        // The encapsulated frame starts at FrameBuffer offset 7 and excludes the
                        // final byte; FrameBuffer[5] is the sender's node id.
                        byte[] message = new byte[args.FrameBuffer.Length - 8];
                        Array.Copy(args.FrameBuffer, 7, message, 0, message.Length);
                        byte nodeSender = args.FrameBuffer[5];

                        byte[] data = Decrypt(message, nodeSender, CurrentController.Id);

                        // CC + CMD + Data
                        if (data != null && data.Length > 2)
                        {
                            byte[] cmd = null;
                            // The first decrypted byte is the properties byte written by Encrypt;
                            // its sequence flags decide below whether to deliver, hold or join.
                            COMMAND_CLASS_SECURITY.SECURITY_MESSAGE_ENCAPSULATION.Tproperties1 sequenced = (COMMAND_CLASS_SECURITY.SECURITY_MESSAGE_ENCAPSULATION.Tproperties1)data[0];

                            // A non-sequenced frame drops any held first half so it cannot join a
                            // later, unrelated second frame.
                            if (sequenced.sequenced == 0) // Not sequenced
                            {
                                firstSequencedFrame = null;

                                if (data.Length >= 1)
                                {
                                    cmd = new byte[data.Length - 1];
                                    Array.Copy(data, 1, cmd, 0, cmd.Length);
                                }
                            }
                            else if (sequenced.secondFrame == 0) // First frame
                            {
                                // The first half is only stored; nothing is delivered until its
                                // second frame arrives.
                                firstSequencedFrame = new byte[data.Length - 1];
                                Array.Copy(data, 1, firstSequencedFrame, 0, firstSequencedFrame.Length);
                            }
                            else if (firstSequencedFrame != null)
                            {
                                // Joins held first half and this frame's command bytes in order; a
                                // second frame with nothing held is dropped.
                                cmd = new byte[data.Length - 1 + firstSequencedFrame.Length];
                                Array.Copy(firstSequencedFrame, 0, cmd, 0, firstSequencedFrame.Length);
                                Array.Copy(data, 1, cmd, firstSequencedFrame.Length, data.Length - 1);
                                firstSequencedFrame = null;
                            }

                            if (cmd != null)
                            {
                                int clearLen = cmd.Length;
                                // Rebuilds the serial frame around the clear command, copying the
                                // header bytes and the final byte of the original.
                                byte[] clearTextFrame = new byte[clearLen + 8]; // 4 - headers, 4 - tail
                                clearTextFrame[0] = args.FrameBuffer[0];
                                // The length byte is the command length plus 6; a 5-byte command
                                // gives 11.
                                clearTextFrame[1] = (byte)(clearLen + 6); // data+6 (adding header+srcId+len+reserved+dropped+rssi_value)
                                clearTextFrame[2] = args.FrameBuffer[2];
                                clearTextFrame[3] = args.FrameBuffer[3];
                                clearTextFrame[4] = args.FrameBuffer[4];
                                clearTextFrame[5] = args.FrameBuffer[5];
                                clearTextFrame[6] = (byte)clearLen;
                                Array.Copy(cmd, 0, clearTextFrame, 7, clearLen);
                                clearTextFrame[clearTextFrame.Length-1] = args.FrameBuffer[args.FrameBuffer.Length - 1];

                                // The new Data keeps the first two original bytes and places the
                                // command length before the command.
                                byte[] clearTextData = new byte[clearLen + 3]; // 3 - header
                                clearTextData[0] = args.Data[0];
                                clearTextData[1] = args.Data[1];
                                clearTextData[2] = (byte)clearLen;
                                Array.Copy(cmd, 0, clearTextData, 3, clearLen);

                                frameReceived = new FrameReceivedEventArgs(clearTextData, false, args.CommandType, clearTextFrame); // create new FrameReceivedEventArgs with Decrepted data

                                frameReceived.IsSubstituted = true;
                            }
                        }

                        // A held first half is a normal outcome, so only frames that produced
                        // nothing and left nothing held are logged.
                        if ((frameReceived == null) && (firstSequencedFrame == null))
                        {
                            mLogManager.LogMessage(String.Format("Can't decrypt: {0}", Tools.GetHex(args.Data)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tools._writeDebugDiagnosticExceptionMessage(ex);
            }

            return frameReceived;
        }

        /// <summary>
        /// Returns the XML manager's name for commands of two or more bytes, "NOP" for a single
        /// zero byte, and an empty string otherwise, including for null.
        /// </summary>
        protected string GetCmdName(byte[] data)
        {
            string result = "";
            if ((data != null) && (data.Length >= 2))
            {
                result = mXmlDataManager.ToString(data);
            }
            else if ((data != null) && (data.Length == 1) && (data[0] == 0))
            {
                result = "NOP";
            }

            return result;
        }
    }
}
