using System;
using System.Collections.Generic;
using System.Threading;
using Pridevex.ZWave.Enums;

namespace Pridevex.ZWave.Actions
{
    /// <summary>
    /// How a mask entry is compared with the payload byte at its position.
    /// </summary>
    public enum Presence
    {
        Value,
        NotValue,
        AnyValue
    }

    /// <summary>
    /// One entry of an <see cref="ActionHandler"/> mask.
    /// </summary>
    public class ByteIndex
    {
        public Presence Presence;
        public byte Value;
        public byte MaskInData;

        public ByteIndex(byte value)
        {
            Presence = Presence.Value;
            Value = value;
        }

        public ByteIndex(Presence presence)
        {
            Presence = presence;
        }
    }

    /// <summary>
    /// Called with the matched frame: its command byte followed by its payload.
    /// </summary>
    public delegate ActionHandlerResult ActionDelegate(byte[] payload);

    public enum ActionStates
    {
        None,
        Running,
        OK,
        Aborted,
        Expired,
        ERROR
    }

    public class ActionResult
    {
        public ActionStates State;
        public byte[] ResponseData;
    }

    /// <summary>
    /// What a step of an action asks of the controller: a request frame to send next, if any.
    /// </summary>
    public class ActionHandlerResult
    {
        public FrameTypes FrameType;
        public CommandTypes CommandType;
        public byte[] Parameters;
        public bool HasFrame;
    }

    /// <summary>
    /// A Serial API exchange run by IController.ExecuteActionAsync: Start gives the first request,
    /// then each incoming frame that matches one of the Handlers' masks is handed to that handler
    /// until one of them completes or fails the action, or TimeoutMs runs out.
    /// </summary>
    public abstract class ActionBase
    {
        private ManualResetEvent mCompletedSignal = new ManualResetEvent(false);
        private readonly object mSignalLocker = new object();
        private bool mIsSignalClosed;

        public List<ActionHandler> Handlers = new List<ActionHandler>();
        public ActionResult Result = new ActionResult();
        public int TimeoutMs = 65000;

        public bool IsCompleted
        {
            get { return Result.State != ActionStates.None && Result.State != ActionStates.Running; }
        }

        public virtual ActionHandlerResult Start()
        {
            Result.State = ActionStates.Running;
            return new ActionHandlerResult();
        }

        protected ActionHandlerResult SetHandled()
        {
            return new ActionHandlerResult();
        }

        protected ActionHandlerResult SetHandled(FrameTypes frameType, CommandTypes commandType, byte[] parameters)
        {
            ActionHandlerResult result = new ActionHandlerResult();
            result.FrameType = frameType;
            result.CommandType = commandType;
            result.Parameters = parameters;
            result.HasFrame = true;
            return result;
        }

        protected ActionHandlerResult SetCompleted()
        {
            return Finish(ActionStates.OK);
        }

        protected ActionHandlerResult SetFailed()
        {
            return Finish(ActionStates.ERROR);
        }

        /// <summary>
        /// Ends the action with the given state; only the first end counts.
        /// </summary>
        public ActionHandlerResult Finish(ActionStates state)
        {
            lock (mSignalLocker)
            {
                if (!IsCompleted)
                {
                    Result.State = state;
                    if (!mIsSignalClosed)
                        mCompletedSignal.Set();
                }
            }
            return new ActionHandlerResult();
        }

        /// <summary>
        /// Waits until the action ends; the controller ends it as Expired after TimeoutMs.
        /// </summary>
        public bool WaitForCompletedSignal()
        {
            return mCompletedSignal.WaitOne(TimeoutMs + 1000);
        }

        public void CloseCompletedSignal()
        {
            lock (mSignalLocker)
            {
                mIsSignalClosed = true;
                mCompletedSignal.Close();
            }
        }
    }
}
