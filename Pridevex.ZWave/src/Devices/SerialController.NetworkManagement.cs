using System.Collections.Generic;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.Events;

namespace Pridevex.ZWave.Devices
{
    /// <summary>
    /// Learn mode, controller shift, new primary, failed node replacement and SUC assignment.
    /// </summary>
    public partial class SerialController
    {
        private const byte LEARN_MODE_CLASSIC = 0x01;
        private const byte LEARN_MODE_STARTED = 0x01;
        private const byte LEARN_MODE_DONE = 0x06;
        private const byte LEARN_MODE_FAILED = 0x07;
        private const byte FAILED_NODE_REPLACE_DONE = 0x04;
        private const byte FAILED_NODE_REPLACE_FAILED = 0x05;

        /// <summary>
        /// Starts empty, so SupportedCommandClasses is not null before it is set.
        /// </summary>
        private byte[] mSupportedCommandClasses = new byte[0];

        public event LearnModeStatusChangedEventHandler LearnModeStatusChanged;

        public byte[] SupportedCommandClasses { get { return mSupportedCommandClasses; } }

        public SubstituteReceivedDelegate SubstituteReceived { get; set; }

        /// <summary>
        /// The frame SubstituteReceived hands back in place of args, else args. The hook always
        /// sees the frame in the serial form ([SOF][length][type][command][payload][checksum]),
        /// also when it came over the remote framing.
        /// </summary>
        private FrameReceivedEventArgs Substitute(FrameReceivedEventArgs args)
        {
            SubstituteReceivedDelegate substitute = SubstituteReceived;
            // With no hook or no data, the frame is passed on untouched.
            if (substitute == null || args.Data == null)
                return args;
            FrameReceivedEventArgs serial = args;
            // Remote frames carry only the command type and payload, so the serial frame is
            // rebuilt. A 3-byte payload gives an 8-byte frame with length byte 6.
            if (mIsRemoteSerialApi)
            {
                byte[] frame = new byte[args.Data.Length + 5];
                frame[0] = (byte)MiscellaneousTypes.HEADER_START;
                frame[1] = (byte)(args.Data.Length + 3);
                frame[2] = (byte)FrameTypes.Request;
                frame[3] = args.CommandType;
                args.Data.CopyTo(frame, 4);
                // The checksum is 0xFF XORed with every byte from the length byte to the last
                // payload byte.
                byte checksum = 0xFF;
                for (int i = 1; i < frame.Length - 1; i++)
                    checksum ^= frame[i];
                frame[frame.Length - 1] = checksum;
                serial = new FrameReceivedEventArgs(args.Data, args.IsSubstituted, args.CommandType, frame);
            }
            // A null from the hook keeps the original args, not the rebuilt serial form.
            return substitute(serial) ?? args;
        }

        /// <summary>
        /// Runs learn mode until the stick reports done or failed; each status is raised with the
        /// node id it carries. RoutingSelf when the stick joined a network, else Disable.
        /// </summary>
        public LearnMode SetLearnMode(bool enable)
        {
            byte funcId = SessionLayer.SequenceNumber;
            CallbackWaiter waiter = AddWaiter(CommandTypes.CmdZWaveSetLearnMode, funcId);
            try
            {
                Send(CommandTypes.CmdZWaveSetLearnMode, new byte[] { (byte)(enable ? LEARN_MODE_CLASSIC : 0x00), funcId });
                byte[] status;
                // With enable false, no callback is awaited and Disable is returned at once. A
                // timeout also ends with Disable.
                while (enable && (status = waiter.Next(ADD_REMOVE_TIMEOUT)) != null)
                {
                    // The event is raised only for statuses long enough to carry a node id in byte
                    // 2.
                    if (status.Length > 2 && LearnModeStatusChanged != null)
                    {
                        LearnModeStatusChangedEventArgs args = new LearnModeStatusChangedEventArgs();
                        args.SourceNodeId = status[2];
                        LearnModeStatusChanged(args);
                    }
                    if (status[1] == LEARN_MODE_DONE)
                    {
                        // The stick takes the node id it was given in the new network.
                        if (status.Length > 2)
                            mId = status[2];
                        return LearnMode.RoutingSelf;
                    }
                    if (status[1] == LEARN_MODE_FAILED)
                        break;
                }
                return LearnMode.Disable;
            }
            finally
            {
                RemoveWaiter(waiter);
            }
        }

        public IDeviceInfo ControllerChange(ControllerChangeMode mode)
        {
            return AddRemoveNode(CommandTypes.CmdZWaveControllerChange, (byte)mode);
        }

        public IDeviceInfo CreateNewPrimaryCtrl(CreateNewPrimaryControllerMode mode)
        {
            return AddRemoveNode(CommandTypes.CmdZWaveCreateNewPrimary, (byte)mode);
        }

        /// <summary>
        /// Lets a new device take the failed node's id; its protocol info once done, else null.
        /// </summary>
        public IDeviceInfo ReplaceFailedNode(byte nodeId)
        {
            byte funcId = SessionLayer.SequenceNumber;
            CallbackWaiter waiter = AddWaiter(CommandTypes.CmdZWaveReplaceFailedNode, funcId);
            try
            {
                // A non-zero first response byte ends the call with null, without waiting for
                // callbacks.
                if (Request(CommandTypes.CmdZWaveReplaceFailedNode, nodeId, funcId)[0] != 0)
                    return null;
                byte[] status;
                while ((status = waiter.Next(ADD_REMOVE_TIMEOUT)) != null)
                {
                    // On done, the node's protocol info is read again for the same id.
                    if (status[1] == FAILED_NODE_REPLACE_DONE)
                        return GetProtocolInfo(nodeId, false);
                    if (status[1] == FAILED_NODE_REPLACE_FAILED)
                        break;
                }
                return null;
            }
            finally
            {
                RemoveWaiter(waiter);
            }
        }

        /// <summary>
        /// Makes nodeId the network's SUC (or stops that); setting the stick itself gets no callback.
        /// </summary>
        public SetSucReturnValue SetSUCNodeID(byte nodeId, bool sucState, TransmitOptions txOptions, byte capabilities)
        {
            byte[] payload = new byte[] { nodeId, (byte)(sucState ? 0x01 : 0x00), (byte)txOptions, capabilities };
            if (nodeId == mId)
            {
                byte funcId = SessionLayer.SequenceNumber;
                byte[] response = Request(CommandTypes.CmdZWaveSetSucNodeId, nodeId, payload[1], payload[2], payload[3], funcId);
                // A zero first response byte counts as failure.
                if (response[0] == 0)
                    return SetSucReturnValue.SetFailed;
                // Turning SUC off stores 0 as the SUC id.
                mSucNodeId = sucState ? nodeId : (byte)0;
                return SetSucReturnValue.SetSuccessOperationDoneStaticUpdateNotSupported;
            }
            byte[] callback = RequestCallback(CommandTypes.CmdZWaveSetSucNodeId, 0x01, CALLBACK_TIMEOUT, payload);
            // A missing or short callback counts as failure.
            if (callback == null || callback.Length < 2)
                return SetSucReturnValue.SetFailed;
            // Only success updates mSucNodeId. Any other status is returned unchanged.
            if (callback[1] == (byte)SetSucReturnValue.SucSetSucceeded)
                mSucNodeId = sucState ? nodeId : (byte)0;
            return (SetSucReturnValue)callback[1];
        }

        public SetSucReturnValue SetSelfAsSUC(bool sucState, byte capabilities)
        {
            // Always takes the own-id branch of SetSUCNodeID, with no transmit options.
            return SetSUCNodeID(mId, sucState, 0, capabilities);
        }
    }
}
