using System;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.ZWaveXml.Generated;

namespace Pridevex.ZWave.Events
{
    public delegate void DeviceAppCommandHandlerEventHandler(DeviceAppCommandHandlerEventArgs args);
    public delegate void ControllerUpdatedEventHandler(ControllerUpdatedEventArgs args);
    public delegate void CommunicationFailedEventHandler(byte nodeId, string command);
    public delegate void FrameReceivedEventHandler(FrameReceivedEventArgs args);
    public delegate void ExceptionReceivedEventHandler(ExceptionReceivedEventArgs args);
    /// <summary>
    /// Unlike the other delegates this one returns FrameReceivedEventArgs, so a handler can hand
    /// back args other than the ones it was given.
    /// </summary>
    public delegate FrameReceivedEventArgs SubstituteReceivedDelegate(FrameReceivedEventArgs args);

    /// <summary>
    /// An application command a node sent: its class, command and the bytes after them.
    /// </summary>
    public class DeviceAppCommandHandlerEventArgs : EventArgs
    {
        public byte SourceNodeId;
        public byte CommandClassKey;
        public byte CommandKey;
        public byte[] CommandBuffer;
        public bool IsBroadcast;
        /// <summary>
        /// The constructor leaves IsSubstituted false; it is only set afterwards.
        /// </summary>
        public bool IsSubstituted;

        /// <param name="command">Command class, command, then its parameters.</param>
        public DeviceAppCommandHandlerEventArgs(byte sourceNodeId, byte[] command, bool isBroadcast)
        {
            SourceNodeId = sourceNodeId;
            IsBroadcast = isBroadcast;
            // A command shorter than two bytes gives zero for each missing key. A null command
            // throws NullReferenceException.
            CommandClassKey = command.Length > 0 ? command[0] : (byte)0;
            CommandKey = command.Length > 1 ? command[1] : (byte)0;
            // Example: { 0xAA, 0xBB, 0x01, 0x02 } gives class 0xAA, command 0xBB and a buffer of
            // 01 02. An empty or one-byte command gives an empty buffer.
            CommandBuffer = new byte[Math.Max(0, command.Length - 2)];
            // Math.Min keeps the start index inside the array when the command is short. The
            // buffer is a new copy, so later changes to the passed array do not reach it.
            Array.Copy(command, Math.Min(2, command.Length), CommandBuffer, 0, CommandBuffer.Length);
        }

        /// <summary>
        /// The command as its generated class, e.g. COMMAND_CLASS_ASSOCIATION.ASSOCIATION_REPORT;
        /// null when no generated class has these keys.
        /// </summary>
        public object GetCommandValue()
        {
            // The keys are passed separately, so the buffer holds only the parameters.
            return GeneratedCommand.Parse(CommandClassKey, CommandKey, CommandBuffer);
        }
    }

    public class NodeStatusChangedEventArgs : EventArgs
    {
        public CommandTypes CommandType;
        public NodeStatuses Status;
        public byte SourceNodeId;

        public NodeStatusChangedEventArgs(CommandTypes commandType, NodeStatuses status, byte sourceNodeId)
        {
            CommandType = commandType;
            Status = status;
            SourceNodeId = sourceNodeId;
        }
    }

    public class ControllerUpdatedEventArgs : EventArgs
    {
        public IDeviceInfo ChangedNode;
        public ApplicationControllerUpdateStatuses ChangedStatus;

        public ControllerUpdatedEventArgs(IDeviceInfo changedNode, ApplicationControllerUpdateStatuses changedStatus)
        {
            ChangedNode = changedNode;
            ChangedStatus = changedStatus;
        }
    }

    /// <summary>
    /// A frame from the frame layer: Data is the payload, FrameBuffer the whole frame as received.
    /// </summary>
    public class FrameReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// The constructor stores both arrays as given, without copying them.
        /// </summary>
        public byte[] Data;
        public byte CommandType;
        public byte[] FrameBuffer;
        public bool IsSubstituted;

        public FrameReceivedEventArgs(byte[] data, bool isSubstituted, byte commandType, byte[] frameBuffer)
        {
            Data = data;
            IsSubstituted = isSubstituted;
            CommandType = commandType;
            FrameBuffer = frameBuffer;
        }
    }

    public class ExceptionReceivedEventArgs : EventArgs
    {
        public byte[] Data;
        public Exception Exception;

        public ExceptionReceivedEventArgs(byte[] data, Exception exception)
        {
            Data = data;
            Exception = exception;
        }
    }

    public class LearnModeStatusChangedEventArgs : EventArgs
    {
        public byte SourceNodeId;
    }

    public class ProgressChangedEventArgs : EventArgs
    {
    }

    public class ResponseReceivedEventArgs : EventArgs
    {
    }

    public class SerialApiTestEventArgs : EventArgs
    {
    }

    public class StatusChangedArgs : EventArgs
    {
    }

    public class UnsolititedFrameReceivedArgs : EventArgs
    {
    }
}
