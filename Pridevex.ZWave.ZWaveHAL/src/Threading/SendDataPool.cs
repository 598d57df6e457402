/*
 * Runs SendData operations one at a time on a background worker and aborts any whose callback does
 * not arrive in time. Add and the worker hand off through two AutoResetEvents: when idle, the
 * worker sets mReadySignal and blocks on mSignal, while Add waits for mReadySignal, stores
 * mOperation and sets mSignal. After starting an operation asynchronously, the worker waits for
 * its callback in ten slices of the pre-abort timeout. If no callback comes, it sends a
 * SendDataAbortOperation, raises onCommandAborted and waits up to the post-abort timeout. Start
 * must run before Add, since Add blocks until the worker signals ready.
 */
using System;
using System.Linq;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.ZWaveHAL.Operations;
using Pridevex.ZWave.Enums;
using System.Threading;

namespace Pridevex.ZWave.ZWaveHAL.Threading
{
    public class SendDataPool
    {
        private const TransmitOptions TX_OPTIONS = TransmitOptions.ACK | TransmitOptions.AutoRoute | TransmitOptions.Explore; // 37 decimal
        /// <summary>
        /// Total milliseconds to wait for the callback before aborting, split into ten waits; 5000
        /// gives ten waits of 500 ms.
        /// </summary>
        private int mTimeoutBeforeAbort = 5000;
        /// <summary>
        /// Milliseconds to wait for a late callback after the abort has been sent.
        /// </summary>
        private int mTimeoutAfterAbort = 5000;

        /// <summary>
        /// Slot for the next operation, written by Add and cleared by Start and Stop; the worker
        /// reads it once after each mSignal wake-up.
        /// </summary>
        private SendDataOperation mOperation = null;

        protected IController mController;
        protected LogManager mLogManager;
        protected XmlDataManager mXmlDataManager;

        private bool mIsOpen = false;
        public bool IsOpen { get { return this.mIsOpen; } }

        private Thread mWorkerThread;
        private int mDelay = 0;

        public delegate void CommandAbortedEventHandler(byte nodeId);
        public event CommandAbortedEventHandler onCommandAborted;

        private bool mIsCancelled;

        public SendDataPool()
        {
        }

        /// <summary>
        /// Clearing the operation and setting mSignal wakes a worker blocked on mSignal with
        /// nothing to send, so it reaches the cancel check and exits before Join.
        /// </summary>
        public void Stop()
        {
            this.mIsCancelled = true;

            this.mOperation = null;
            this.mSignal.Set();

            if (this.IsOpen) this.mWorkerThread.Join();
        }

        /// <summary>
        /// Dependencies and timeouts are replaced even when the worker is already running, and a
        /// running worker uses the new values from its next operation on. The null operation plus
        /// signal lets a freshly started worker pass its first wait idle and loop back to signal
        /// ready.
        /// </summary>
        public void Start(IController controller, LogManager logManager, XmlDataManager xmlDataManager, int delay, int timeoutBeforeAbort, int timeoutAfterAbort)
        {
            this.mController = controller;
            this.mLogManager = logManager;
            this.mXmlDataManager = xmlDataManager;
            this.mDelay = delay;
            this.mTimeoutAfterAbort = timeoutAfterAbort;
            this.mTimeoutBeforeAbort = timeoutBeforeAbort;

            if (this.mIsOpen == false)
            {
                this.mIsCancelled = false;

                this.mWorkerThread = new Thread(DoWork);
                this.mWorkerThread.IsBackground = true;
                this.mWorkerThread.Start();

                this.mOperation = null;
                this.mSignal.Set();
            }
        }

        private AutoResetEvent mSignal = new AutoResetEvent(false);
        private AutoResetEvent mReadySignal = new AutoResetEvent(false);


        private Object locker = new Object();

        /// <summary>
        /// True while an Add caller is blocked waiting for the worker; the worker reads it to cut
        /// the current callback wait short.
        /// </summary>
        private bool isNextAwaiting = false;

        /// <summary>
        /// The lock lets only one caller at a time wait on mReadySignal, so each ready signal is
        /// matched with exactly one stored operation. The call blocks until the worker has finished
        /// the previous operation, including any abort and post-abort wait.
        /// </summary>
        public void Add(SendDataOperation operation)
        {
            lock (locker)
            {
                // Warning: mReadySignal can lead to dead-lock detection
                this.isNextAwaiting = true;                
                this.mReadySignal.WaitOne();
                this.isNextAwaiting = false;                

                this.mOperation = operation;
                this.mSignal.Set();
            }
        }

        private void DoWork()
        {
            try
            {
                this.mIsOpen = true;

                while (this.mIsCancelled == false)
                {
                    this.mReadySignal.Set();
                    this.mSignal.WaitOne();

                    SendDataOperation operation = this.mOperation;
                    if (operation != null)
                    {
                        this.mController.ExecuteActionAsync(operation);

                        // Stays true unless a callback arrives within the slices; true sends the
                        // operation down the abort path.
                        bool isDone = true;

                        // A callback ends the wait with no abort, while a waiting Add ends it
                        // early and the operation is then aborted.
                        for (int i = 0; i < 10; i++ )
                        {
                            if (operation.WaitForCallbackSignal(this.mTimeoutBeforeAbort / 10))
                            {
                                isDone = false;
                                break;
                            }
                            else if (this.isNextAwaiting)
                            {
                                break;
                            }
                        }

                        // With no callback, the worker logs the node and command, sends the abort
                        // without waiting, notifies listeners, then gives the callback one more
                        // chance. The log format prints argument 1, the node id padded to three
                        // digits, so node 5 shows as 005, and argument 0, the state, is not
                        // printed.
                        if (isDone)
                        {
                            // Abort...
                            this.mLogManager.LogMessage(String.Format("Abort: {1:000} - {2}", operation.Result.State, operation.NodeId, this.GetCmdName(operation.Data)));
                            SendDataAbortOperation abortOp = new SendDataAbortOperation(this.mLogManager);
                            this.mController.ExecuteActionAsync(abortOp);

                            if (this.onCommandAborted != null)
                            {
                                this.onCommandAborted(operation.NodeId);
                            }

                            // Post-abort...
                            if (!operation.WaitForCallbackSignal(this.mTimeoutAfterAbort))
                            {
                                this.mLogManager.LogMessage(String.Format("Callback is missing: {1:000} - {2}", operation.Result.State, operation.NodeId, this.GetCmdName(operation.Data)));
                            }
                        }
                    }
                }

                this.mIsOpen = false;
            }
            catch
            {
                // Any exception ends the worker without being rethrown; clearing the flag lets a
                // later Start launch a new thread.
                this.mIsOpen = false;
            }
        }

        /// <summary>
        /// Data of two or more bytes is named by XmlDataManager and a single 0x00 byte becomes NOP;
        /// anything else, including null, yields an empty string.
        /// </summary>
        protected string GetCmdName(byte[] data)
        {
            string result = "";

            // SendData - Add cmdClass and cmd to log
            if (data != null && data.Length >= 2)
            {
                result = this.mXmlDataManager.ToString(data);
            }
            // SwitchAll - Signals/Commands does not have cmdClass and cmd
            else if (data != null && data.Length == 1 && data[0] == 0x00)
            {
                result = "NOP"; // No Operation
            }
            return result;
        }
    }
}
