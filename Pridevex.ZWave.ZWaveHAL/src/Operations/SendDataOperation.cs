/*
 * Sends application data to one node and tracks the outcome through response handlers. Start
 * builds the request frame, stamped with the current session sequence number. It then registers
 * two handlers. The first matches a reply whose second byte is 0x00 and fails the operation as
 * node busy. The second matches the sequence number, completes the operation and records the
 * transmit status. Both handlers set an AutoResetEvent so that a caller blocked in
 * WaitForCallbackSignal wakes. A shared lock lets CloseCallbackSignal close that event while any
 * later Set calls are skipped.
 */
using System;
using System.Runtime;
using System.Threading;

using Pridevex.ZWave.Actions;
using Pridevex.ZWave.Enums;

namespace Pridevex.ZWave.ZWaveHAL.Operations {
	public class SendDataOperation : ActionBase {
		private TransmitStatuses mTxStatus;
		private byte mNodeId;
		private byte[] mData;
		private TransmitOptions mTxOptions;
		private LogManager mLogManager;
		
		private AutoResetEvent mCallbackSignal = new AutoResetEvent(false);
		private Object callbackSignalLocker = new Object();
		private bool isCallbackSignalClosed;
		
		protected AutoResetEvent CallbackSignal
		{
			get { return mCallbackSignal; }
			set { mCallbackSignal = value; }
		}

		public TransmitStatuses TxStatus
		{
			get { return mTxStatus; }
			set { mTxStatus = value; }
		}

		public byte NodeId
		{
			get { return mNodeId; }
			set { mNodeId = value; }
		}
		
		public byte[] Data
		{
			get { return mData; }
			set { mData=value; }
		}

		public TransmitOptions TxOptions
		{
			get { return mTxOptions; }
			set { mTxOptions=value; }
		}

		public LogManager LogManager {
			get { return mLogManager; }
			set { mLogManager = value; }
		}
		
		public SendDataOperation(LogManager logManager, byte nodeId, byte[] data, TransmitOptions txOptions)
		{
			this.LogManager = logManager;

			this.NodeId = nodeId;
			this.Data = data;
			this.TxOptions = txOptions;
		}
		
		/// <summary>
		/// Holding the same lock as CloseCallbackSignal means Set is never called on an event that
		/// has already been closed.
		/// </summary>
		public void SetCallbackSignal()
		{
			lock (callbackSignalLocker)
			{
				if(!isCallbackSignalClosed)
					CallbackSignal.Set();
			}
		}
		
		public void CloseCallbackSignal()
		{
			lock (callbackSignalLocker)
			{
				CallbackSignal.Close();
				isCallbackSignalClosed = true;
			}
		}

		/// <summary>
		/// Returns false on timeout. Because the event is auto-reset, one Set releases exactly one
		/// wait.
		/// </summary>
		public bool WaitForCallbackSignal(int timeoutMs)
		{
			return CallbackSignal.WaitOne(timeoutMs);
		}
		
		public bool WaitForCallbackSignal()
		{
			return WaitForCallbackSignal(TimeoutMs);
		}

		public override ActionHandlerResult Start()
		{
			ActionHandlerResult result = base.Start();
			
			// Get sequence number
			byte seqNo = SessionLayer.SequenceNumber;
			
			// Get request data
			byte dataLength = (byte)Data.Length;
			// The frame is node id, payload length, payload, transmit options and sequence number.
			// For example, a 3-byte payload gives [node, 3, p0, p1, p2, options, seq], which is 7
			// bytes.
			byte[] requestData = new byte [dataLength+4];
			// nodeId
			requestData[0] = this.NodeId;
			// data legth
			requestData[1] = dataLength;
			// Application payload
			Array.Copy(Data, 0, requestData, 2, dataLength);
			// TX options bit mask
			requestData[2+dataLength] = (byte)this.TxOptions;
			// Callback function (seq. no)
			requestData[3+dataLength] = seqNo;

			// Now use the request data for the operation
			result = SetHandled (FrameTypes.Request, CommandTypes.CmdZWaveSendData, requestData);

			// Set up abort handler
			Handlers.Add(new ActionHandler(
				new ByteIndex[] {
					new ByteIndex((byte)CommandTypes.CmdZWaveSendData), // first byte index
					new ByteIndex((byte)0x00) // second byte index
				},
				delegate(byte[] responseData)
				{
					SetCallbackSignal();
					// Marks the operation as failed with the busy status.
					this.TxStatus = TransmitStatuses.TRANSMIT_FAIL_NODE_BUSY;
					return SetFailed();
				}
			));

			// Set up callback
			Handlers.Add(new ActionHandler (
				new ByteIndex[] {
					new ByteIndex((byte)CommandTypes.CmdZWaveSendData),
					new ByteIndex(seqNo)
				},
				delegate(byte[] responseData)
				{
					SetCallbackSignal();
					
					// The status byte sits at index 2. A shorter or null response leaves TxStatus
					// unchanged but still completes the operation.
					if (responseData!=null && responseData.Length > 2) {
						this.TxStatus = (TransmitStatuses)responseData[2];
					}
					return SetCompleted();
				}		
			));
			
			return result;			
		}
	}
}
