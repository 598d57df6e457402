using System;
using System.Collections.Generic;
using System.Linq;
using Pridevex.ZWave.ZWaveXml;
using Pridevex.ZWave.ZWaveHAL.Operations;
using Pridevex.ZWave.Actions;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.ZWaveXml.Generated;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.Events;
using Pridevex.ZWave.ZWaveHAL.Threading;

namespace Pridevex.ZWave.ZWaveHAL.Actions
{
    /// <summary>
    /// Base for view-specific action sets: decides per device whether a command goes out now or is
    /// queued, and logs the outcome. Subclasses override ProcessApplicationCommandHandler to react
    /// to incoming reports.
    /// </summary>
    public class ActionsHAL
    {
        protected const byte BASIC_TYPE_ROUTING_SLAVE = 4;
        protected const byte BASIC_TYPE_STATIC_CONTROLLER = 2;
        protected const byte BASIC_TYPE_CONTROLLER = 1;
        /// <summary>
        /// Default transmit options for every send except a plain Basic Get, which SendCommand
        /// switches to 0x41.
        /// </summary>
        protected const TransmitOptions TX_OPTIONS = (TransmitOptions)0x25;

        public delegate void AddQueueCommandDelegate(byte nodeId, QueueAction action);

        private AddQueueCommandDelegate mAddQueueCommandCallback;

        protected LogManager mLogManager;
        protected XmlDataManager mXmlDataManager;
        protected ExceptionManager mExceptionManager;

        //Entrypoint for supporting concurrent commiunication to devices
        public BaseEntryPointHAL mEntryPointHAL = null;

        /// <summary>
        /// This is an instance field, so it is always false in the constructor; each new instance
        /// subscribes to the entry point once more.
        /// </summary>
        private bool isCommandAbortedRegistered;

        public AddQueueCommandDelegate AddQueueCommandCallback
        {
            get { return mAddQueueCommandCallback; }
            set { mAddQueueCommandCallback = value; }
        }

        public event SendDataPool.CommandAbortedEventHandler onCommandAborted;

        private void mEntryPointHAL_onCommandAborted(byte nodeId)
        {
            if (onCommandAborted != null)
            {
                onCommandAborted(nodeId);
            }
        }

        /// <summary>
        /// entryPointHAL must not be null, because the constructor subscribes to its
        /// onCommandAborted event straight away.
        /// </summary>
        public ActionsHAL(BaseEntryPointHAL entryPointHAL)
        {
            mEntryPointHAL = entryPointHAL;
            if (!isCommandAbortedRegistered)
            {
                isCommandAbortedRegistered = true;
                mEntryPointHAL.onCommandAborted += mEntryPointHAL_onCommandAborted;
            }
        }

        /// <summary>
        /// Must be called before any send, since the send paths log through mLogManager and name
        /// commands through mXmlDataManager.
        /// </summary>
        public void Initialize(LogManager logManager, ExceptionManager exceptionManager, XmlDataManager xmlDataManager)
        {
            mLogManager = logManager;
            mExceptionManager = exceptionManager;
            mXmlDataManager = xmlDataManager;
        }

        public virtual void ProcessApplicationCommandHandler(IController controller, DeviceAppCommandHandlerEventArgs args)
        {
        }

        #region SendData Methods
        /// <summary>
        /// Returns a printable command name for logs: the XML manager's name for two or more bytes,
        /// "NOP" for the single byte 0, and an empty string for null or any other single byte.
        /// </summary>
        protected string GetCmdName(byte[] data)
        {
            string cmdName = "";
            if ((data != null) && (data.Length >= 2))
            {
                cmdName = mXmlDataManager.ToString(data);
            }
            else if ((data != null) && (data.Length == 1) && (data[0] == 0))
            {
                cmdName = "NOP";
            }

            return cmdName;
        }

        /// <summary>
        /// Returns true only when an immediate send reports OK. A queued command, or one dropped
        /// because no queue callback is set, returns false even if it is sent later.
        /// </summary>
        public bool SendDataWrapper(IController controller, IDeviceInfo device, byte[] data, SubstituteModes substituteMode)
        {
            bool result = false;

            //Need to figure out if this command must wait
            //If the device is not listening or commands are being queued, then add to queue to send command later.
            //If device is listening, then send immediatly or wait for turned on action.
            if (device.IsListening || device.IsCommandQueueOverrided || ((device.Security & 32) == 32) || ((device.Security & 64) == 64))
            {
                // ForceQueueWhenSleeping skips the immediate send even for reachable devices and
                // falls through to the queue below.
                if (substituteMode != SubstituteModes.ForceQueueWhenSleeping)
                {
                    TransmitStatuses status = SendCommand(controller, device.Id, data, substituteMode);
                    
                    result = status == TransmitStatuses.CompleteOk ? true : false;
                    return result;
                }
            }

            if (AddQueueCommandCallback != null)
            {
                // The boxed arguments must match SendCommandDelegate's parameter order exactly,
                // because the queue invokes the delegate dynamically later.
                QueueAction action = new QueueAction(new SendCommandDelegate(this.SendCommand), new object[] { controller, device.Id, data, substituteMode },
                                                        "Sending Command", false, (byte)CommandTypes.CmdZWaveSendData,
                    "Send Command: " + GetCmdName(data), 0);

                AddQueueCommandCallback.DynamicInvoke(device.Id, action);
                mLogManager.LogMessage(String.Format("{0} added to command queue for Node {1}.", GetCmdName(data), device.Id));
            }

            return result;
        }

        public bool isBusy
        {
            get
            {
                // if EntryPoint is not initialized ( should not happen ; but if that happen ; we don't want to block command queue infinitly)
                if (mEntryPointHAL == null)
                {
                    return true;
                }

                return mEntryPointHAL.IsBusy;
            }
        }
        /// <summary>
        /// Sends through the entry point and waits for the operation's result. Every outcome other
        /// than OK, including Aborted and Expired, is returned as QueueFull.
        /// </summary>
        public virtual TransmitStatuses SendCommand(IController controller, byte deviceId, byte[] data, SubstituteModes substituteMode)
        {
            TransmitOptions txOptions = TX_OPTIONS;
            //COMMAND_CLASS_BASIC_BASIC_GET
            if ((substituteMode == SubstituteModes.NotRequired) && (data.Length >= 2))
            {
                // A Basic Get that needs no substitution is sent with options 0x41 instead of the
                // 0x25 default.
                if (data[0] == COMMAND_CLASS_BASIC.ID && data[1] == COMMAND_CLASS_BASIC.BASIC_GET.ID)
                {
                    txOptions = (TransmitOptions)0x41;
                }
            }

            SendDataOperation operation = new SendDataOperation(mLogManager, deviceId, data, txOptions);
            ActionResult ret = mEntryPointHAL.Execute(operation);
            switch (ret.State)
            {
                case ActionStates.Aborted:
                case ActionStates.Expired:
                    {
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine("Expired Command: " + deviceId + " " + GetCmdName(data));
                        Console.ForegroundColor = ConsoleColor.Gray;
                        // Only Aborted and Expired raise the com-failed notification; other non-OK
                        // states are just logged.
                        controller.raiseComFailed(deviceId, GetCmdName(data));
                        break;
                        
                    }
                default:
                    break;
            }
            
            //security nonce reports are not logged
            if (data == null || data.Length <= 1 || !(data[0] == COMMAND_CLASS_SECURITY.ID && data[1] == COMMAND_CLASS_SECURITY.SECURITY_NONCE_REPORT.ID))
            {
                mLogManager.LogMessage(String.Format("{0}: {1:000} - {2}", ret.State, deviceId, GetCmdName(data)));
            }

            if (ret.State == ActionStates.OK)
            {
                // The cast relies on TxStatus values lining up with TransmitStatuses.
                return (TransmitStatuses)(((SendDataOperation)operation).TxStatus);
            }

            return TransmitStatuses.QueueFull;

        }

        /// <summary>
        /// Blocks until the entry point finishes, the expected reply arrives, or timeout (ms)
        /// passes; the caller reads the outcome from the returned ActionResult.
        /// </summary>
        public virtual ActionResult RequestData(IController controller, byte nodeId, byte[] data, byte[] expectData, TransmitOptions txOptions, int timeout)
        {
            RequestDataOperation operation = new RequestDataOperation(mLogManager, nodeId, data, txOptions, expectData);
            operation.TimeoutMs = timeout;
            return mEntryPointHAL.Execute(operation);
        }

        public void SendDataMetaWrapper(IController controller, IDeviceInfo device, byte[] data)
        {
            //Need to figure out if this command must wait
            //If the device is not listening or commands are being queued, then add to queue to send command later.
            //If device is listening, then send immediatly or wait for turned on action.
            if (device.IsListening || device.IsCommandQueueOverrided || ((device.Security & 32) == 32) || ((device.Security & 64) == 64))
            {
                SendMetaCommand(controller, device, data);
            }
            else if (AddQueueCommandCallback != null)
            {
                //Need to delay for 1 second
                QueueAction action = new QueueAction(new SendMetaCommandDelegate(this.SendMetaCommand), new object[] { controller, device, data },
                                                        "Sending Command (Meta)", false, (byte)CommandTypes.CmdZWaveSendDataMeta,
                    "Send Meta Command: " + GetCmdName(data), 1000);

                AddQueueCommandCallback.DynamicInvoke(device.Id, action);
                mLogManager.LogMessage(String.Format("{0} added to command queue for Node {1}.", GetCmdName(data), device.Id));
            }
        }

        public TransmitStatuses SendMetaCommand(IController controller, IDeviceInfo device, byte[] data)
        {
            TransmitStatuses ret = TransmitStatuses.QueueFull;
            ret = controller.SendDataMeta(device.Id, data, TX_OPTIONS);

            if (ret != TransmitStatuses.CompleteOk)
            {
                mLogManager.LogMessage(String.Format("Failed: {0:000} - {1}", device.Id, GetCmdName(data)));
            }
            else
            {
                mLogManager.LogMessage(String.Format("Completed: {0:000} - {1}", device.Id, GetCmdName(data)));
            }

            return ret;
        }

        /// <summary>
        /// Uses the same reachability test as SendDataWrapper but has no force-queue mode, and
        /// nothing is returned to the caller.
        /// </summary>
        public void SendDataCRC16Wrapper(IController controller, IDeviceInfo device, byte[] data)
        {
            //Need to figure out if this command must wait
            //If the device is not listening or commands are being queued, then add to queue to send command later.
            //If device is listening, then send immediatly or wait for turned on action.
            if (device.IsListening || device.IsCommandQueueOverrided || ((device.Security & 32) == 32) || ((device.Security & 64) == 64))
            {
                SendCRC16Command(controller, device, data);
            }
            else if (AddQueueCommandCallback != null)
            {
                //Need to delay for 1 second
                QueueAction action = new QueueAction(new SendCRC16CommandDelegate(this.SendCRC16Command), new object[] { controller, device, data },
                                                        "Sending Command (CRC16)", false, (byte)CommandTypes.CmdZWaveSendData,
                    "Send CRC16 Command: " + GetCmdName(data), 1000);

                AddQueueCommandCallback.DynamicInvoke(device.Id, action);
                mLogManager.LogMessage(String.Format("{0} added to command queue for Node {1}.", GetCmdName(data), device.Id));
            }
        }

        protected delegate TransmitStatuses SendCRC16CommandDelegate(IController controller, IDeviceInfo device, byte[] data);
        protected delegate TransmitStatuses SendCommandDelegate(IController controller, byte deviceId, byte[] data, SubstituteModes substituteMode);
        protected delegate TransmitStatuses SendMetaCommandDelegate(IController controller, IDeviceInfo device, byte[] data);

        /// <summary>
        /// Wraps data in a CRC-16 encapsulation. data needs at least two bytes, the command class
        /// and the command.
        /// </summary>
        public TransmitStatuses SendCRC16Command(IController controller, IDeviceInfo device, byte[] data)
        {
            COMMAND_CLASS_CRC_16_ENCAP.CRC_16_ENCAP pCmd = new COMMAND_CLASS_CRC_16_ENCAP.CRC_16_ENCAP();
            pCmd.commandClass = data[0];
            pCmd.command = data[1];
            // Only the bytes after the class and command are copied into the payload.
            pCmd.data = new List<byte>(data.Skip(2));
            pCmd.checksum = new byte[2];
            // The checksum is set to two placeholder bytes first so the serialised buffer already
            // has its final length. The CRC covers everything except those last two bytes.
            byte[] frame = pCmd;
            // The byte cast caps the covered length at 255; longer frames would wrap around and be
            // checksummed short.
            ushort crc = ZW_CreateCrc16(null, 0, frame, (byte)(frame.Length - 2));
            // The CRC is stored high byte first, so a result of 0x1234 goes out as 0x12, 0x34.
            pCmd.checksum = new byte[] { (byte)(crc >> 8), (byte)(crc) };


            return SendCommand(controller, device.Id, pCmd, SubstituteModes.Undefined);
        }

        //CRC16 method ports from C code
        ushort ZW_CheckCrc16(
        ushort crc,         /* Initial value of the CCITT CRC16 input variable. */
        byte[] pDataAddr,    /* Address of data to be included in CRC computation. */
        ushort bDataLen     /* Number of bytes to include in CRC computation. */
        )
        {
            const ushort MAGIC_NUMBER = 0x1021;
            byte bByte, i;
            bool b;
            // The index is a byte, so it can only address the first 256 bytes of pDataAddr.
            byte j = 0;
            while (bDataLen-- > 0)
            {
                bByte = pDataAddr[j++];
                for (i = 0x80; i > 0; i >>= 1)
                {
                    // b is true when the data bit differs from the CRC's top bit; only then does
                    // the CRC get XORed with the polynomial after the shift.
                    b = (((bByte & i) == 0) ^ ((crc & 0x8000) == 0));
                    crc <<= 1;
                    if (b)
                        crc ^= MAGIC_NUMBER;
                }
            }
            return crc;
        }
        ushort ZW_CreateCrc16(
        byte[] pHeaderAddr,      /* The address of a (optional) prefix, used as CC, CMD data. */
        byte bHeaderLen,   /* The number of bytes in it. MAX 255! */
        byte[] pPayloadAddr, /* The address of a bit field to calculate CRC-16 on */
        byte bPayloadLen   /* The length of the bit field. */
        )
        {
            // 0x1D0F is the starting value of the CCITT CRC-16 variant used for this
            // encapsulation.
            ushort crcStart = 0x1D0F;

            // The optional header is folded in first, so it affects the CRC before the payload
            // does.
            if ((pHeaderAddr != null) && (bHeaderLen > 0))
                crcStart = ZW_CheckCrc16(crcStart, pHeaderAddr, bHeaderLen);

            crcStart = ZW_CheckCrc16(crcStart, pPayloadAddr, bPayloadLen);

            return crcStart;
        }
        #endregion
    }
}
