/*
 * Sends and receives serial frames. Callers queue outgoing frames, and a background worker writes
 * them one at a time, waiting for an ACK or CAN byte and resending when none arrives. Incoming
 * bytes from the transport go one by one through a state machine that rebuilds frames, checks the
 * checksum, answers ACK or NAK and raises events. The receive side and the worker share ackSignal
 * and isCANreceived: the parser sets them and the writer waits on them. Init starts the worker and
 * Open subscribes to the port. In remote serial API mode there is no start byte, no checksum and
 * no acknowledge wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Pridevex.ZWave.Enums;
using Pridevex.Framework;
using Pridevex.ZWave.Logging;
using Pridevex.ZWave.PortLayer;
using Pridevex.ZWave.Events;
using Pridevex.ZWave.RfPacket;

namespace Pridevex.ZWave.SerialPortFrame
{
    /// <summary>
    /// Enumeration defining the possible states of the frame layer parser
    /// including transitions like FRS_SOF_HUNT
    /// </summary>
    public enum FrameReceiveState : byte
    {
        /// <summary>
        /// Start state in classic mode. Here any byte other than the start byte is read as a
        /// single-byte ACK, NAK or CAN reply.
        /// </summary>
        FRS_SOF_HUNT,
        FRS_LENGTH,
        FRS_TYPE,
        FRS_COMMAND,
        FRS_DATA,
        FRS_CHECKSUM,
        /// <summary>
        /// When reached, this state only returns the parser to start-byte hunting.
        /// </summary>
        FRS_RX_TIMEOUT
    }

    internal class FrameLayer : IFrameLayer
    {
        /// <summary>
        /// Valid length bytes are 3 to 88, and the payload size is the length minus 3. A length of
        /// 3 gives an empty payload, and 88 gives 85 payload bytes.
        /// </summary>
        private const byte MAX_FRAME_SIZE = 88;
        private const byte MIN_FRAME_SIZE = 3;

        /// <summary>
        /// The CAN times are pauses before resending after a CAN. ACK_TIME1 and ACK_TIME2 are the
        /// waits for an acknowledge after the first and second sends.
        /// </summary>
        private const int ACK_TIME_CAN1 = 500;
        private const int ACK_TIME_CAN2 = 500;
        private const int ACK_TIME1 = 1000;
        private const int ACK_TIME2 = 2000;
        

        /// <summary>
        /// Created set, and reset by WriteInner before each send. The parser sets it on ACK or CAN,
        /// which ends the writer's current wait early.
        /// </summary>
        private ManualResetEvent ackSignal = new ManualResetEvent(true);
        /// <summary>
        /// Auto-reset, so several Set calls made before the worker waits wake it only once. No
        /// frame is lost, because the worker drains the whole swapped queue on each wake.
        /// </summary>
        private AutoResetEvent workerSignal = new AutoResetEvent(false);

        /// <summary>
        /// Double buffer. Callers enqueue into queueAdd under locker. The worker swaps the two
        /// queues and drains queueWrk outside the lock, so callers are not blocked during slow
        /// sends and acknowledge waits.
        /// </summary>
        private Queue<IDataFrame> queueAdd = new Queue<IDataFrame>();
        private Queue<IDataFrame> queueWrk = new Queue<IDataFrame>();

        private object locker = new object();

        /// <summary>
        /// Written on the receive thread and read by the worker after its wait ends. It tells a CAN
        /// apart from an ACK, because both set ackSignal.
        /// </summary>
        private bool isCANreceived = false;

        private FrameReceiveState mParserState;
        /// <summary>
        /// The frame being assembled. It is replaced each time an accepted length byte arrives.
        /// </summary>
        private DataFrame mCurrentDataFrame = null;

        /// <summary>
        /// The port layer interface
        /// </summary>
        private ITransportLayer mTransportLayer;
        private LogPacketDelegate mLogDataSource;

        private Thread workerThread;

        /// <summary>
        /// Only scratch space for the swap in DoWork.
        /// </summary>
        private Queue<IDataFrame> queueTmp;

        public event FrameReceivedEventHandler FrameReceived;
        public event FrameReceivedEventHandler AcknowledgeReceived;
        public event ExceptionReceivedEventHandler ExceptionReceived;

        /// <summary>
        /// Must run before queued frames can be sent, since it starts the worker that drains the
        /// queues. It does not subscribe to incoming data; Open does that.
        /// </summary>
        public void Init(ITransportLayer transportLayer, LogPacketDelegate logDataSource)
        {
            running = true;
            this.mTransportLayer = transportLayer;
            this.mLogDataSource = logDataSource;

            workerThread = new Thread(new ThreadStart(DoWork));
            workerThread.IsBackground = true;
            workerThread.Start();
        }

        /// <summary>
        /// Clearing running alone would leave the worker blocked in WaitOne, so the thread is also
        /// aborted. Any exception from this is swallowed.
        /// </summary>
        public void stop()
        {
            try
            {
                running = false;
                workerThread.Abort();
            }
            catch { }
        }

        private void DoWork()
        {
            while (running)
            {
                // Sleeps until a Write or WriteAsync call signals that frames are queued.
                workerSignal.WaitOne();
                lock (locker)
                {
                    queueTmp = queueWrk;
                    queueWrk = queueAdd;
                    queueAdd = queueTmp;
                }
                while (queueWrk.Count > 0)
                {
                    // The CAN counter restarts for each frame, so the CAN_MAX_ATTEMPTS limit
                    // applies per frame and not over the worker's life.
                    attemptsCAN = 0;
                    WriteInner(queueWrk.Dequeue());
                }
            }
        }

        public void Close()
        {
            // Removing a new delegate with the same target and method detaches the handler that
            // Open attached, so bytes stop reaching the parser before the port closes.
            mTransportLayer.DataReceived -= new DataReceivedEventHandler(mTransportLayer_DataReceived);
            mTransportLayer.Close();
        }

        private bool running = false;

        /// <summary>
        /// Counts the CAN-triggered resends of the current frame. WriteInner increments it, and
        /// DoWork zeroes it before each frame.
        /// </summary>
        private int attemptsCAN = 0;



        /// <summary>
        /// Write a byte array directly to serial port
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int Write(byte[] data)
        {
            // Returns -1 when the transport throws. The exception goes to ExceptionReceived
            // instead of propagating, so the worker thread keeps running after a failed port
            // write.
            int retVal = -1;
            try
            {
                retVal = mTransportLayer.Write(data);
            }
            catch (Exception e)
            {
                if (ExceptionReceived != null)
                    ExceptionReceived(new ExceptionReceivedEventArgs(data, e));
            }

            return retVal;
        }

        /// <summary>
        /// Create an IDataFrame
        /// Used when sending a frame
        /// </summary>
        /// <param name="frameType">Frame type, i.e. FR_RQ or FR_RS</param>
        /// <param name="commandType">Command type, i.e. FUNC_ID_SERIAL_API_GET_INITINIT</param>
        /// <param name="parameters">Array of parameters, or null if no parameters</param>
        /// <returns>An IDataFrame</returns>
        public IDataFrame CreateDataFrame(FrameTypes frameType, byte commandType, params byte[] parameters)
        {
            // The receive constructor gives a 200-byte buffer. GetFrameBuffer copies only the
            // bytes actually added, so the spare space never reaches the wire.
            DataFrame dataFrame = new DataFrame(IsRemoteSerialApi);
            dataFrame.Command = commandType;
            dataFrame.Type = frameType;
            if (parameters != null)
                dataFrame.AddPayload(parameters);
            return dataFrame;
        }
        /// <summary>
        /// Add a frame to the outgoing queue and signal the worker thread
        /// </summary>
        /// <param name="frame">The frame to add to queue</param>
        public void WriteAsync(IDataFrame frame)
        {
            // Enqueues under the same lock the worker uses for its swap, so a frame is never added
            // to a queue while it is being swapped.
            lock (locker)
            {
                queueAdd.Enqueue(frame);
            }
            workerSignal.Set();
        }

        /// <summary>
        /// Add a frame to the outgoing queue and signal the worker thread
        /// </summary>
        /// <param name="frame">The frame to add to queue</param>
        /// <returns>Always the same status code, the frame is not written directly</returns>
        public int Write(IDataFrame frame)
        {
            lock (locker)
            {
                queueAdd.Enqueue(frame);
            }
            workerSignal.Set();

            // The frame is only queued at this point. The worker sends it later, and the result of
            // that send is not passed back through this return value.
            return (int)Z_WaveStatusCodes.WAVE_FAIL;
        }

        /// <summary>
        /// Runs on the worker thread. It resets ackSignal, writes the frame and, in classic mode,
        /// waits for the parser to set the signal. After a CAN it sleeps and calls itself to
        /// resend. Each call raises attemptsCAN, and once it reaches CAN_MAX_ATTEMPTS the guard
        /// below stops the recursion.
        /// </summary>
        private int WriteInner(IDataFrame frame)
        {
            byte statusFlags = (byte)Z_WaveStatusCodes.WAVE_SUCCESS;
            int writeResult = 0;

            if (attemptsCAN < (int)MiscellaneousTypes.CAN_MAX_ATTEMPTS)
            {
                statusFlags |= (byte)Z_WaveStatusCodes.WAVE_LOCK;

                // Clears any earlier ACK or CAN, so only a reply that arrives after this send can
                // end the wait below.
                ackSignal.Reset();
                AddLogPacket(frame, true, null);
                statusFlags |= (byte)Z_WaveStatusCodes.WAVE_PUT;
                writeResult = Write(((DataFrame)frame).GetFrameBuffer());
                statusFlags |= (byte)Z_WaveStatusCodes.WAVE_WRITE;

                // Without an ack the frame is sent up to 3 times: once at the start, again after
                // 1000 ms, and again after a further 2000 ms. No wait follows the third send. The
                // remote serial API has no acknowledge, so its frames are sent once.
                if (!IsRemoteSerialApi && !ackSignal.WaitOne(ACK_TIME1))
                {
                    statusFlags |= (byte)Z_WaveStatusCodes.WAVE_RETRIES;
                    AddLogPacket(frame, true, null);
                    writeResult = Write(((DataFrame)frame).GetFrameBuffer());

                    // Second wait after the resend. A CAN here leads to the retry below; an ACK
                    // ends the method.
                    if (!ackSignal.WaitOne(ACK_TIME2))
                    {
                        statusFlags |= (byte)Z_WaveStatusCodes.WAVE_REPLY_TIMEOUT;
                        AddLogPacket(frame, true, null);
                        writeResult = Write(((DataFrame)frame).GetFrameBuffer());
                    }
                    else if (isCANreceived)
                    {
                        // A CAN arrived during the second wait. After a 500 ms pause the full
                        // send-and-wait sequence runs again in a nested call, and that call's
                        // result is discarded.
                        statusFlags |= (byte)Z_WaveStatusCodes.WAVE_CAN;
                        attemptsCAN++;
                        isCANreceived = false;
                        Thread.Sleep(ACK_TIME_CAN1);
                        WriteInner(frame);
                    }
                }
                else if (isCANreceived)
                {
                    // The first wait ended because of a CAN and not an ACK. Clearing the flag
                    // before resending lets the nested call detect a fresh CAN.
                    statusFlags |= (byte)Z_WaveStatusCodes.WAVE_CAN_WAIT;
                    attemptsCAN++;
                    isCANreceived = false;
                    Thread.Sleep(ACK_TIME_CAN2);
                    WriteInner(frame);
                }
            }
            else
            {
                statusFlags |= (byte)Z_WaveStatusCodes.WAVE_NOACK;
            }

            // This returns only the last port write result. The flags in statusFlags are never
            // returned.
            return writeResult;
        }

        private void AddLogPacket(LogPacket packet)
        {
            mLogDataSource.Invoke(packet);
        }        

        /// <summary>
        /// Logs only the payload, which is null when the frame has none. isPut marks the direction,
        /// and the frame type marks request or response. The comment argument is not used.
        /// </summary>
        private void AddLogPacket(IDataFrame frame, bool isPut, string comment)
        {
            mLogDataSource.Invoke(new LogPacket(frame.GetPayload(), isPut, frame.Type == FrameTypes.Request, Tools.CurrentDateTime, frame.Command, typeof(CommandTypes)));
        }
        

        /// <summary>
        /// The port is opened before the handler is attached.
        /// </summary>
        public void Open(string portName)
        {
            mTransportLayer.Open(portName);
            mTransportLayer.DataReceived += new DataReceivedEventHandler(mTransportLayer_DataReceived);
        }

        private void mTransportLayer_DataReceived(DataReceivedEventArgs e)
        {
            try
            {
                // An exception from any byte abandons the rest of this chunk. The parser keeps
                // whatever state it had reached.
                foreach (byte b in e.Data)
                {
                    ParseRawData(b);
                }
            }
            catch (Exception)
            {
            }
        }

        private bool mRetransmissionQueueLocked;
        public bool RetransmissionQueueLocked
        {
            get
            {
                return mRetransmissionQueueLocked;
            }
            set
            {
                mRetransmissionQueueLocked = value;
            }
        }
        private bool mIsRemoteSerialApi = false;

        public bool IsRemoteSerialApi
        {
            get { return mIsRemoteSerialApi; }
            set
            {
                mIsRemoteSerialApi = value;
                // Switching mode resets the parser. Remote framing starts with the length byte,
                // classic framing with a start byte.
                mParserState = value ? FrameReceiveState.FRS_LENGTH : FrameReceiveState.FRS_SOF_HUNT;
            }
        }

        /// <summary>
        /// Parser for Z-Wave frames according to the PC Controller specification
        /// </summary>
        /// <param name="rawByte">Raw data receiev from the serial port</param>
        /// <returns>True if successful parsing</returns>
        private bool ParseRawData(byte rawByte)
        {
            // Classic frames arrive as start byte, length, type, command, payload and checksum.
            // Remote frames start at the length byte and have no checksum. A frame that ends early
            // or is rejected sends the parser back to its start state, and the method always
            // returns true.
            switch (mParserState)
            {
                case FrameReceiveState.FRS_SOF_HUNT:
                    if (rawByte == (byte)MiscellaneousTypes.HEADER_START)
                    {
                        mParserState = FrameReceiveState.FRS_LENGTH;
                    }
                    else if (rawByte == (byte)HeaderTypes.ACK)
                    {
                        isCANreceived = false;
                        ackSignal.Set();
                        AddLogPacket(new LogPacket(new byte[] { rawByte }, false, false, Tools.CurrentDateTime, rawByte, typeof(HeaderTypes)));
                        if (AcknowledgeReceived != null)
                            AcknowledgeReceived(new FrameReceivedEventArgs(new byte[] { (byte)HeaderTypes.ACK }, false, (byte)0, new byte[] {0}));
                    }
                    else if (rawByte == (byte)HeaderTypes.NAK)
                    {
                        isCANreceived = false;
                        AddLogPacket(new LogPacket(new byte[] { rawByte }, false, false, Tools.CurrentDateTime, rawByte, typeof(HeaderTypes)));
                    }
                    else if (rawByte == (byte)HeaderTypes.CAN)
                    {
                        // CAN also sets ackSignal so the writer wakes at once. The flag then makes
                        // the writer pause and resend instead of treating the reply as a success.
                        isCANreceived = true;
                        ackSignal.Set();
                        AddLogPacket(new LogPacket(new byte[] { rawByte }, false, false, Tools.CurrentDateTime, rawByte, typeof(HeaderTypes)));
                    }
                    break;
                case FrameReceiveState.FRS_LENGTH:
                    // Example: a length byte of 0x02 is rejected and hunting restarts. A length of
                    // 0x05 creates a frame with a 2-byte payload buffer.
                    if ((rawByte < MIN_FRAME_SIZE) || (rawByte > MAX_FRAME_SIZE))
                    {
                        if (IsRemoteSerialApi)
                        {
                            mParserState = FrameReceiveState.FRS_LENGTH;
                        }
                        else
                        {
                            mParserState = FrameReceiveState.FRS_SOF_HUNT;
                        }
                    }
                    else
                    {
                        // The buffer is sized exactly to the payload, so IsPayloadFull marks the
                        // last payload byte without a separate counter.
                        mCurrentDataFrame = new DataFrame((byte)(rawByte - 3), IsRemoteSerialApi);
                        mParserState = FrameReceiveState.FRS_TYPE;
                    }
                    break;
                case FrameReceiveState.FRS_TYPE:
                    mCurrentDataFrame.Type = (FrameTypes)rawByte;
                    // Any type byte other than Request or Response drops the frame.
                    if ((mCurrentDataFrame.Type == FrameTypes.Request) || (mCurrentDataFrame.Type == FrameTypes.Response))
                    {
                        mParserState = FrameReceiveState.FRS_COMMAND;
                    }
                    else
                    {
                        if (IsRemoteSerialApi)
                        {
                            mParserState = FrameReceiveState.FRS_LENGTH;
                        }
                        else
                        {
                            mParserState = FrameReceiveState.FRS_SOF_HUNT;
                        }
                    }
                    break;
                case FrameReceiveState.FRS_COMMAND:
                    mCurrentDataFrame.Command = rawByte;
                    // With no payload, the command byte ends the frame. In remote mode such a
                    // frame is reported at once.
                    if (mCurrentDataFrame.IsPayloadFull())
                    {
                        if (IsRemoteSerialApi)
                        {
                            mParserState = FrameReceiveState.FRS_LENGTH;

                            AddLogPacket(mCurrentDataFrame, false, null);
                            if (FrameReceived != null)
                                FrameReceived(new FrameReceivedEventArgs(mCurrentDataFrame.GetPayloadBuffer(), false, mCurrentDataFrame.Command, mCurrentDataFrame.GetFrameBuffer()));
                        }
                        else
                        {
                            mParserState = FrameReceiveState.FRS_CHECKSUM;
                        }
                    }
                    else
                    {
                        mParserState = FrameReceiveState.FRS_DATA;
                    }
                    break;
                case FrameReceiveState.FRS_DATA:
                    // AddPayload fails only when the buffer is already full.
                    if (!mCurrentDataFrame.AddPayload(rawByte))
                    {
                        //trying to add more data to buffer than it can handle
                        if (IsRemoteSerialApi)
                        {
                            mParserState = FrameReceiveState.FRS_LENGTH;
                        }
                        else
                        {
                            mParserState = FrameReceiveState.FRS_SOF_HUNT;
                        }
                    }
                    else
                    {
                        if (mCurrentDataFrame.IsPayloadFull())
                        {
                            if (IsRemoteSerialApi)
                            {
                                mParserState = FrameReceiveState.FRS_LENGTH;

                                AddLogPacket(mCurrentDataFrame, false, null);
                                if (FrameReceived != null)
                                    FrameReceived(new FrameReceivedEventArgs(mCurrentDataFrame.GetPayloadBuffer(), false, mCurrentDataFrame.Command, mCurrentDataFrame.GetFrameBuffer()));
                            }
                            else
                            {
                                mParserState = FrameReceiveState.FRS_CHECKSUM;
                            }
                        }
                    }
                    break;
                case FrameReceiveState.FRS_CHECKSUM:
                    // The checksum is 0xFF XORed with the length, type, command and payload bytes.
                    // Example: a length of 3, a type byte of 0x00 and a command of 0x02 give
                    // 0xFF^0x03^0x00^0x02 = 0xFE. A match is logged, acknowledged and raised. A
                    // mismatch gets a NAK so the sender retransmits.
                    if (mCurrentDataFrame.IsChecksumValid(rawByte))
                    {
                        AddLogPacket(mCurrentDataFrame, false, null);
                        // The ACK goes out before FrameReceived runs, so the sender is not kept
                        // waiting while event handlers work.
                        TransmitACK();
                        if (FrameReceived != null)
                            FrameReceived(new FrameReceivedEventArgs(mCurrentDataFrame.GetPayloadBuffer(), false, mCurrentDataFrame.Command, mCurrentDataFrame.GetFrameBuffer()));
                    }
                    else
                    {
                        TransmitNAK();
                    }
                    mParserState = FrameReceiveState.FRS_SOF_HUNT;
                    break;
                case FrameReceiveState.FRS_RX_TIMEOUT:
                    mParserState = FrameReceiveState.FRS_SOF_HUNT;
                    break;
                default:
                    mParserState = FrameReceiveState.FRS_SOF_HUNT;
                    break;
            }
            return true;
        }

        private void TransmitACK()
        {
            AddLogPacket(new LogPacket(new byte[] { (byte)HeaderTypes.ACK }, true, false, Tools.CurrentDateTime, (byte)HeaderTypes.ACK, typeof(HeaderTypes)));
            // Written straight to the transport and not queued, so it can be sent from the receive
            // thread while the worker is blocked waiting for its own acknowledge.
            mTransportLayer.Write(new byte[] { (byte)HeaderTypes.ACK });
        }
        private void TransmitNAK()
        {
            AddLogPacket(new LogPacket(new byte[] { (byte)HeaderTypes.NAK }, true, false, Tools.CurrentDateTime, (byte)HeaderTypes.NAK, typeof(HeaderTypes)));
            mTransportLayer.Write(new byte[] { (byte)HeaderTypes.NAK });
        }

    }

    /// <summary>
    /// Pairs a frame with a retry counter. The constructor sets only the frame, so retries starts
    /// at zero.
    /// </summary>
    internal class TransmittedDataFrame
    {
        public int retries;
        public DataFrame frame;

        public TransmittedDataFrame(DataFrame frame)
        {
            this.frame = frame;
        }
    }

}
