/*
 * Holds one queued action: a delegate with the arguments to pass it, plus a progress text, a
 * cancel flag, a command type byte, a name and a response timeout. The constructor sets all of
 * these, and each one is exposed as a read-write property.
 */
using System;
using Pridevex.ZWave.Enums;

namespace Pridevex.ZWave.ZWaveHAL
{
	public class QueueAction
	{
		public QueueAction(Delegate actionHandler, object[] actionHandlerParameters, string progressInfo, bool canCancel, byte commandType, string actionName, int waitResponseTimeout)
		{
			// The handler is typed as Delegate, so any signature can be stored. Nothing here
			// checks that ActionHandlerParameters match that signature.
			this.ActionHandler = actionHandler;
			this.ProgressInfo = progressInfo;
			this.CanCancel = canCancel;
			this.CommandType = commandType;
			this.ActionName = actionName;
			this.ActionHandlerParameters = actionHandlerParameters;
			// The units of the timeout are not fixed here.
			this.WaitResponseTimeout = waitResponseTimeout;
		}

		private object[] mActionHandlerParameters;
		public object[] ActionHandlerParameters
		{
			get { return mActionHandlerParameters; }
			set { mActionHandlerParameters = value; }
		}

		private string mActionName;
		public string ActionName {
			get { return mActionName; }
			set { mActionName = value; }
		}

		#region ActionHandler
			private Delegate mActionHandler;
		
			public Delegate ActionHandler
			{
				get { return mActionHandler; }
				set { mActionHandler = value; }
			}
		#endregion ActionHandler
		#region ProgressInfo
			private string mProgressInfo;

			public string ProgressInfo
			{
				get { return mProgressInfo; }
				set { mProgressInfo = value; }
			}
		#endregion
		#region CanCancel
			private bool mCanCancel;
		
			public bool CanCancel
			{
				get { return mCanCancel; }
				set { mCanCancel = value; }
			}
		#endregion
		#region CommandType
			private byte mCommandType;

			public byte CommandType
			{
				get { return mCommandType; }
				set { mCommandType = value; }
			}
		#endregion
		#region WaitResponseTimeout
			private int mWaitResponseTimeout;
		
			public int WaitResponseTimeout
			{
				get { return mWaitResponseTimeout; }
				set { mWaitResponseTimeout = value; }
			}
		#endregion
	}
}
