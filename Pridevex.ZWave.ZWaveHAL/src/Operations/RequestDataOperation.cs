/*
 * Extends the send-data operation so that it completes only after two things have arrived: the
 * transmit callback for its sequence number, and an application command frame from the target node
 * that matches ExpectData. Start first runs the base Start and then swaps in a new action for the
 * callback handler. It also adds a second handler for the expected frame. Whichever of the two
 * arrives second calls SetCompleted, and the first only calls SetHandled. SendDataAbortOperation
 * sends one abort request and marks itself completed at once.
 */
using System;

using Pridevex.ZWave;
using Pridevex.ZWave.Actions;
using Pridevex.ZWave.Enums;

using Pridevex.Framework;

namespace Pridevex.ZWave.ZWaveHAL.Operations
{
	public class RequestDataOperation : SendDataOperation
	{
		private byte[] mExpectData;
		public byte[] ExpectData
		{
			get { return mExpectData; }
			set { mExpectData = value; }
		}

		/// <summary>
		/// Gets data from application command frame that will be processed as response data.
		/// </summary>
		public static GetACHandlerDataDelegate GetACHandlerData;
		/// <summary>
		/// Creates a byte array that should match an application command hanlder frame.
		/// </summary>
		public static CreateACHandlerDelegate CreateACHandler;

		private bool isCallbackReceived;
		private bool isResponseReceived;

		public RequestDataOperation(LogManager logManager, byte nodeId, byte[] data, TransmitOptions txOptions, byte[] expectData)
			:base (logManager, nodeId, data, txOptions)
		{
			mExpectData = expectData;
			// Missing or shorter expected data becomes two zero bytes, so Start can always read
			// ExpectData[0] and ExpectData[1].
			if (mExpectData == null || mExpectData.Length < 2)
				mExpectData = new byte[2];
		}

		public override ActionHandlerResult Start()
		{
			ActionHandlerResult result = base.Start();
			
			// The last handler that base.Start adds is the one keyed on the sequence number. This
			// new action takes its place and does not copy the transmit status into TxStatus.
			this.Handlers[Handlers.Count-1].Action = delegate(byte[] responseData)
			{
				SetCallbackSignal();
				isCallbackReceived = true;
				if (isResponseReceived)
				{
					return SetCompleted();
				}
				return SetHandled();
			};
			
			// CreateACHandler and GetACHandlerData are static and must be assigned before Start
			// runs.
			this.Handlers.Add(new ActionHandler(
				CreateACHandler(NodeId, ExpectData[0], ExpectData[1]),
				delegate(byte[] responseData)
				{
					this.Result.ResponseData = GetACHandlerData(responseData);
					isResponseReceived = true;
					if (isCallbackReceived)
					{
						return SetCompleted();
					}
					return SetHandled();
					
				}
			));
			
			return result;
		}
	}
	
	public class SendDataAbortOperation : ActionBase
	{
		private LogManager mLogManager;
		public LogManager LogManager {
			get { return mLogManager; }
			set { mLogManager = value; }
		}
		
		public SendDataAbortOperation(LogManager logManager)
		{
			this.LogManager = logManager;
		}

		public override ActionHandlerResult Start()
		{
			ActionHandlerResult result = base.Start();

			result = this.SetHandled(FrameTypes.Request, CommandTypes.CmdZWaveSendDataAbort, null);
			
			// Completes right after the request is handed over, without waiting for any reply.
			this.SetCompleted();
			
			return result;
		}
	}
}
