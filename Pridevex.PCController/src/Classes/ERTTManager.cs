/*
 * Runs a repeated transmission test against a chosen set of Z-Wave nodes and keeps a per-node
 * record of attempts, errors and last outcome. Start resets the counters, builds one TestRes per
 * node and launches a background worker (DoWork). The worker takes one of two paths. If the module
 * controls transmission, it issues a single SendZWaveTest and then blocks until Stop, while the
 * AddTestResult handlers record outcomes. Otherwise it sends BASIC_SET frames to the nodes in
 * round-robin order. The result list is shared between threads and guarded by locker; Pause,
 * Resume, RemoveNode and Stop act on the running test.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Pridevex.ZWave.Actions;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.ZWaveHAL.Operations;

namespace Pridevex.PCController.Classes
{
	/// <summary>
	/// Holds the test state for one test run at a time; IsRunning is true only while the worker
	/// thread is inside DoWork.
	/// </summary>
	public class ErttManager
	{
        /// <summary>
        /// Sets the node bit mask size to 232 / 8 = 29 bytes, one bit per node ID from 1 to 232.
        /// </summary>
        const byte MAX_NODES_COUNT = 232;

        // threading
        private Thread workerThread;
        /// <summary>
        /// Gates each send in the host-driven loop: Pause resets it, and Start, Resume and Stop set
        /// it.
        /// </summary>
        private ManualResetEvent signal = new ManualResetEvent(false);
        /// <summary>
        /// The module-controlled branch blocks on this after starting the test; in this class only
        /// Stop sets it.
        /// </summary>
        private ManualResetEvent signalTest = new ManualResetEvent(false);
        /// <summary>
        /// Set by Stop, or by the loop itself when the rounds are used up, the node list is empty,
        /// or a send fails with stop-on-error enabled.
        /// </summary>
        private bool isCancelled;
        private bool mIsRunning;
        private object locker = new object();

        /// <summary>
        /// Holds one entry per node ID given to Start, in the same order; read and changed under
        /// locker.
        /// </summary>
        private List<TestRes> mTestResults;

        private IController mController;

        // test parameters
        private volatile int mIMode;
        private volatile TransmitOptions mTxOptions;
        private volatile int mTestIterationsCount;
        private volatile int mTxDelay;
        private volatile byte mTestCmd;
        private volatile int mTxPayloadLen;
        private volatile bool mIsTxControlledByModule;
        private volatile bool mIsStopOnError;
        private volatile int mPacketsSend;
        private volatile int mPacketSendSuccess;
        private volatile int mPacketUARTErrors;
        private LogManager mLogManager;
        private ExceptionManager mExceptionManager;

		public int IMode
		{
			get { return mIMode; }
			set { mIMode = value; }
		}

		public TransmitOptions TxOptions
		{
            get { return mTxOptions; }
            set { mTxOptions = value; }
		}

		public int TestIterationsCount
		{
            get { return mTestIterationsCount; }
            set { mTestIterationsCount = value; }
		}

		public int TxDelay
		{
            get { return mTxDelay; }
            set { mTxDelay = value; }
		}

        public byte TestCmd
        {
            get { return mTestCmd; }
            set { mTestCmd = value; }
        }

        public int TxPayloadLen
        {
            get { return mTxPayloadLen; }
            set { mTxPayloadLen = value; }
        }

		public bool IsTxControlledByModule
		{
            get { return mIsTxControlledByModule; }
            set { mIsTxControlledByModule = value; }
		}

		public bool IsStopOnError
		{
            get { return mIsStopOnError; }
            set { mIsStopOnError = value; }
		}

		public int PacketsSend
		{
			get { return mPacketsSend; }
		}

		public int PacketSendSuccess
		{
			get { return mPacketSendSuccess; }
		}

		public int PacketUARTErrors
		{
			get { return mPacketUARTErrors; }
		}

		public bool IsRunning
		{
			get { return mIsRunning; }
			set { mIsRunning = value; }
		}

		public LogManager LogManager
		{
			get { return mLogManager; }
			set { mLogManager = value; }
		}

		public ExceptionManager ExceptionManager
		{
			get { return mExceptionManager; }
			set { mExceptionManager = value; }
		}

        public ErttManager(LogManager logManager, ExceptionManager exceptionManager)
        {
            LogManager = logManager;
            ExceptionManager = exceptionManager;
        }

		/// <summary>
		/// Start ERTT test
		/// </summary>
        /// <param name="nodeIds">IDs of tested nodes</param>
        /// <param name="imode">Imode (NW-SW, WP-UB, alternate)</param>
        /// <param name="txOptions">Tx option</param>
        /// <param name="testIterationsCount">Number of iterations</param>
        /// <param name="isStopOnError"> true to stop test on error</param>
		/// <param name="isTxControlledByModule">true - Send Test, false - Send Data</param>
        public void Start(IController controller, byte[] nodeIds, int imode, TransmitOptions txOptions, int testIterationsCount, bool isStopOnError, bool isTxControlledByModule, byte testCmd, int txDelay, int txPayloadLen)
        {
            // Counters are zeroed for every Start call, even when a worker is already running.
            mPacketsSend = 0;
            mPacketSendSuccess = 0;
            mPacketUARTErrors = 0;
            mController = controller;

            mTestResults = new List<TestRes>();
            lock (locker)
            {
                foreach (byte id in nodeIds)
                {
                    mTestResults.Add(new TestRes(id));
                }
            }

            // set test parameters
            mIMode = imode;
            mTxOptions = txOptions;
            mTestIterationsCount = testIterationsCount;
            mIsStopOnError = isStopOnError;
            mIsTxControlledByModule = isTxControlledByModule;
            mTxDelay = txDelay;
            mTestCmd = testCmd;
            TxPayloadLen = txPayloadLen;

            // If a worker is already running, no second thread is created; it picks up the new
            // list and parameters the next time it reads them.
            if (IsRunning == false)
            {
                isCancelled = false;

                // Start the worker thread.
                workerThread = new Thread(DoWork);
                workerThread.IsBackground = true;
                workerThread.Start();

                // Reopens the gate in case an earlier Pause left it closed.
                signal.Set();
            }
        }
		/// <summary>
		/// Stop ERTT test
		/// </summary>
		public void Stop()
        {
            // IsRunning is set by the worker itself, so a Stop that arrives before the new thread
            // has entered DoWork does nothing.
            if (IsRunning == true)
            {
                isCancelled = true;

                // Both events are set so that the worker wakes up whichever branch it is blocked
                // in; Join then holds the caller until DoWork returns.
                signal.Set();
                signalTest.Set();

                // Wait until thread has finished.
                workerThread.Join();
            }
        }

		/// <summary>
		/// Pause test
		/// </summary>
        public void Pause()
        {
            // Takes effect before the next send in the host-driven loop only; the
            // module-controlled branch never waits on signal.
            signal.Reset();
        }
		/// <summary>
		/// Resume test
		/// </summary>
        public void Resume()
        {
            signal.Set();
        }

		/// <summary>
		/// Remove node from test
		/// </summary>
		/// <param name="nodeId">Node Id</param>
		public void RemoveNode(byte nodeId)
		{
			lock (locker)
			{
				// Walks backwards so that RemoveAt does not shift entries still to be checked;
				// every entry with this ID is removed.
				for (int i = mTestResults.Count - 1; i >= 0; i--)
				{
					if (mTestResults[i].Id == nodeId)
					{
						mTestResults.RemoveAt(i);
                    }
                }
            }
		}

        private void DoWork()
        {
            // Used as an index into mTestResults, not as a node ID; starting at int.MaxValue
            // forces a wrap on the first pass, which sets iterationsDone to 1 and the index to 0.
            int nodeId = int.MaxValue;
            TestRes testRes = null;

            IsRunning = true;

            int iterationsDone = 0;

            byte[] nodeMask = new byte[MAX_NODES_COUNT / 8];

            if (IsTxControlledByModule && mTestResults.Count > 0)
            {

                lock (locker)
                {
                    foreach (TestRes tr in mTestResults)
                    {
                        // Maps node ID n to bit (n-1)&7 of byte (n-1)>>3; for example, ID 10 sets
                        // bit 1 of nodeMask[1] (0x02).
                        nodeMask[(tr.Id - 1) >> 3] |= (byte)(1 << ((tr.Id - 1) & 7));
                    }
                }

                signalTest.Reset();

                // Start Send Test
                try
                {
                    // The int parameters are narrowed by casting. A thrown exception is registered
                    // and the thread still waits on signalTest below.
                    mController.SendZWaveTest(TestCmd, (ushort)TxDelay, (byte)TxPayloadLen, (ushort)TestIterationsCount, TxOptions, (byte)nodeMask.Length, nodeMask);
                }
                catch (Exception exc)
                {
                    ExceptionManager.RegisterException(exc);
                }

                // Results in this mode come only through the AddTestResult handlers; the thread
                // stays here until Stop.
                signalTest.WaitOne();
            }
            else
            {
                // One frame object is reused for every send; only its value changes between sends.
                Pridevex.ZWave.ZWaveXml.Generated.COMMAND_CLASS_BASIC.BASIC_SET basicSet = new Pridevex.ZWave.ZWaveXml.Generated.COMMAND_CLASS_BASIC.BASIC_SET();

                while (!isCancelled)
                {
                    signal.WaitOne();
                    
                    lock (locker)
                    {
                        if (mTestResults.Count == 0)
                        {
                            nodeId = 0;
                            testRes = null;
                        }
                        else
                        {
                            // Reaching the end of the list completes a round. For example, with 3
                            // nodes and TestIterationsCount 2, rounds 1 and 2 send 3 frames each.
                            // At the next wrap iterationsDone becomes 3, which is greater than 2,
                            // so the loop ends after 6 sends.
                            if (nodeId >= mTestResults.Count)
                            {
                                iterationsDone++;
                                nodeId = 0;
                            }
                            if (nodeId < mTestResults.Count)
                            {
                                testRes = mTestResults[nodeId];

                                nodeId++;
                            }
                        }
                    }

                    // A null testRes means the list was empty when checked, for example after
                    // RemoveNode removed every node.
                    if (testRes == null || (iterationsDone > mTestIterationsCount))
                    {
                        // stop the test, go to the end
                        isCancelled = true;
						break;
                    }

                    // Mode 0 always sends 0 and mode 1 always sends 0xFF. Mode 2 alternates by
                    // round: odd rounds send 0xFF and even rounds send 0. Any other value leaves
                    // the frame's value as it was.
                    if (IMode == 0)
                    {
                        basicSet.value = 0;
                    }
                    else if (IMode == 1)
                    {
                        basicSet.value = 0xFF;
                    }
                    else if (IMode == 2)
                    {
                        basicSet.value = (byte)(0xFF * (iterationsDone % 2));
                    }

                    // basicSet is converted to its byte[] payload by an explicit conversion, and
                    // the frame is addressed to the node ID held in testRes.
                    SendDataOperation sendDataOperation = new SendDataOperation(LogManager, testRes.Id, (byte[])basicSet, TxOptions);
                    sendDataOperation.TimeoutMs = 3000;

                    // The send runs synchronously on this thread, waiting up to the 3000 ms
                    // timeout.
                    ActionResult res = CustomLoader.Instance.Execute(sendDataOperation);

                    mPacketsSend++;
                    testRes.Counter++;
                    testRes.LastState = res.State;

                    // A UART error counts in both the UART tally and the node's Errors but never
                    // triggers stop-on-error. Any other non-OK status does. Cancellation ends the
                    // loop at the next while check.
                    if (sendDataOperation.TxStatus == TransmitStatuses.TransmitComplete_Ok)
                    {
                        mPacketSendSuccess++;
                    }
                    else if (sendDataOperation.TxStatus == TransmitStatuses.UartError)
                    {
                        mPacketUARTErrors++;
                        testRes.Errors++;
                    }
                    else
                    {
                        testRes.Errors++;
                        if (mIsStopOnError) isCancelled = true;
                    }
                }
            }

            IsRunning = false;
        }

        /// <summary>
        /// Add Test Result (Async Event HandlR)
        /// </summary>
        /// <param name="failedNodeIds">IDs of Failed Nodes</param>
        internal void AddTestResult(byte[] failedNodeIds)
        {
            // Every listed node counts as one successful send, and each matching failed ID takes
            // that success back. For example, with nodes 2 and 5 and failedNodeIds {5},
            // PacketsSend rises by 2, PacketSendSuccess rises by 1, and node 5 gets one error and
            // a Failed state. A null array marks all nodes successful.
            lock (locker)
            {
                foreach (TestRes tr in mTestResults)
                {
                    mPacketsSend++;
                    mPacketSendSuccess++;
                    tr.Counter++;
                    tr.LastState = ActionStates.Complet_Success;

                    if(failedNodeIds != null)
                    foreach (byte failedNodeId in failedNodeIds)
                    {
                        if (failedNodeId == tr.Id)
                        {
                            tr.Errors++;
                            tr.LastState = ActionStates.Complet_Failed;
                            mPacketSendSuccess--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Add Test Result (Async Event HandlR)
        /// </summary>
        /// <param name="nodeId">Node Id</param>
        /// <param name="txState">Transmit status</param>
        internal void AddTestResult(byte nodeId, TransmitStatuses txState)
        {
            // If nodeId is not in the list, a detached TestRes is returned. The global counter
            // still rises, but the per-node update is lost.
            TestRes testRes = GetTestRes(nodeId);

            mPacketsSend++;
            testRes.Counter++;

            if (txState == TransmitStatuses.TransmitComplete_Ok)
            {
                testRes.LastState = ActionStates.Complet_Success;
                mPacketSendSuccess++;
            }
            else if (txState == TransmitStatuses.UartError)
            {
                testRes.Errors++;
            }
            else
            {
                testRes.LastState = ActionStates.Complet_Failed;
                testRes.Errors++;
            }

        }

        /// <summary>
        /// Returns the first entry matching nodeId, or a new TestRes that is not added to the list.
        /// </summary>
        internal TestRes GetTestRes(byte nodeId)
        {
            TestRes testRes = new TestRes(nodeId);

            lock (locker)
            {
                foreach (TestRes tr in mTestResults)
                {
                    if (tr.Id == nodeId)
                    {
                        testRes = tr;
                        break;
                    }
                }
            }
            return testRes;
        }

    }

    /// <summary>
    /// Per-node tally: Counter counts attempts, Errors counts failed ones, and LastState holds the
    /// most recent outcome (NA until the first result).
    /// </summary>
    public class TestRes
    {
        public byte Id;
        public ActionStates LastState;
        public int Errors;
        public int Counter;

        public TestRes(byte id)
        {
            Id = id;
            LastState = ActionStates.NA;
            Errors = 0;
            Counter = 0;
        }
    }

}
