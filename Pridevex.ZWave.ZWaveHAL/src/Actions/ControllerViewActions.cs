/*
 * Runs Z-Wave firmware metadata reads and firmware updates against a node, and also opens the
 * controller to load or store its command class and role type stores and to set its SUC/SIS role.
 * A metadata read first asks the node for its Firmware Update command class version. It waits up
 * to three seconds for the Version report that ProcessApplicationCommandHandler stores in
 * ACHEvents, then sends the V2 or V3 metadata Get. An update splits the image with GenerateOutput
 * and sends a request; the handler then answers each fragment Get from the node with a
 * CRC-protected report. fwUpdateCmdClassVersion and the started and cancelled flags are state
 * shared by the start calls, the cancel call and the handler.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Threading;
using Pridevex.ZWave;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.Events;
using Pridevex.ZWave.Exceptions;
using Pridevex.ZWave.ZWaveXml.Generated;

#endregion

namespace Pridevex.ZWave.ZWaveHAL.Actions
{
    /// <summary>
    /// Action set built on ActionsHAL; uses the base members SendCommand, SendDataWrapper,
    /// AddQueueCommandCallback, mLogManager and mExceptionManager.
    /// </summary>
    public class ControllerViewActions : ActionsHAL
    {
        #region Constants
        /// <summary>
        /// Function value passed to EnableSUC when the controller is set to the SUC role.
        /// </summary>
        private const int ZW_SUC_FUNC_BASIC_SUC = 0;
        /// <summary>
        /// Function value passed to EnableSUC when the controller is set to the SIS role.
        /// </summary>
        private const int ZW_SUC_FUNC_NODEID_SERVER = 1;
        /// <summary>
        /// Generator polynomial used by CalcCrc16 for the checksum at the end of each fragment
        /// report.
        /// </summary>
        private const short POLY = 0x1021;
        #endregion

        #region Events

        /// <summary>
        /// This event is raised after re-read a controller's activity.
        /// </summary>
        public event EventHandler AfterReReadController;

        /// <summary>
        /// This event is raised after did a Firmware MetaData Get action.
        /// </summary>
        public event EventHandler<FirmwareMDGetEventArgs> FirmwareMetaDataGetActionCompleted;

        /// <summary>
        /// This event is raised after did a Firmware MetaData Get Version 3 action.
        /// </summary>
        public event EventHandler<FirmwareMDGetV3EventArgs> FirmwareMetaDataGetV3ActionCompleted;

        /// <summary>
        /// This event is raised for indicating the progress of Firmware Update.
        /// </summary>
        public event EventHandler<FirmwareMDUpdateProgressChangedEventArgs> FirmwareMetaDataUpdateProgressChanged;

        /// <summary>
        /// This event is raised for indicating the progress of Firmware Update has completed.
        /// </summary>
        public event EventHandler<FirmwareMDUpdateCompletedEventArgs> FirmwareMetaDataUpdateCompleted;

        /// <summary>
        /// This event is raised for indicating the progress of Firmware Update has exception happened.
        /// </summary>
        public event EventHandler<FirmwareMetaDataErrorReceivedEventArgs> FirmwareMetaDataErrorReceived;

        #endregion

        #region Fields
        /// <summary>
        /// Signalled by ProcessApplicationCommandHandler when a Version report arrives.
        /// FirmwareMetaDataGetActionInner resets it before sending and waits on it afterwards.
        /// </summary>
        public AutoResetEvent ACHReceived = new AutoResetEvent(false);
        /// <summary>
        /// Version reports collected by the handler; FirmwareMetaDataGetActionInner clears the list
        /// and then reads only its first entry.
        /// </summary>
        public List<DeviceAppCommandHandlerEventArgs> ACHEvents = new List<DeviceAppCommandHandlerEventArgs>();

        /// <summary>
        /// Image split into fragments by GenerateOutput. Report number n from the node maps to
        /// entry n - 1.
        /// </summary>
        private List<byte[]> firmwareData;
        /// <summary>
        /// Set only when the node answers the update request with status 0xFF and no cancel is
        /// pending. Fragment Gets are answered with real data only while it is true.
        /// </summary>
        private bool isFirmwareUpdateStarted = false;
        /// <summary>
        /// Set by FirmwareMetaDataUpdateCancel and cleared by each start call; keeps a late 0xFF
        /// request report from starting the transfer.
        /// </summary>
        private bool isFirmwareUpdateCanceled = false;
        /// <summary>
        /// Report number last computed while serving a fragment Get; reported as the current
        /// position in progress events.
        /// </summary>
        private short firmwareDataIndex = 0;
        /// <summary>
        /// Default fragment length in bytes. GenerateOutput overwrites it with any non-zero V3
        /// fragment size, so the new value persists into later V2 updates unless
        /// SetFirmwareFragmentSize changes it.
        /// </summary>
        protected int FIRMWARE_FRAGMENT_SIZE = 40;
        /// <summary>
        /// Selects whether metadata and status reports are parsed as V2 or V3. It is set by the
        /// version query or by the start call that was used.
        /// </summary>
        private byte fwUpdateCmdClassVersion = 2;
        #endregion

        #region Constructor

        public ControllerViewActions(BaseEntryPointHAL entryPoint)
            : base(entryPoint)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Hook called at the start of a V2 update with the target node id. It does nothing here;
        /// derived classes can set FIRMWARE_FRAGMENT_SIZE before the image is split.
        /// </summary>
        protected virtual void SetFirmwareFragmentSize(byte nodeId)
        {

        }

        /// <summary>
        /// Runs the metadata read now or puts it in the node's command queue. If the node is not
        /// reachable directly and no queue callback is set, nothing is sent.
        /// </summary>
        public void FirmwareMetaDataGetAction(IController controller, IDeviceInfo device)
        {
            // Sends at once when the node is listening, its queue is overridden, or either
            // Security flag bit 32 or 64 is set.
            if (device.IsListening || device.IsCommandQueueOverrided || ((device.Security & 32) != 0) ||
                ((device.Security & 64) != 0))
            {
                this.FirmwareMetaDataGetActionInner(controller, device);
            }
            else
            {
                if (AddQueueCommandCallback != null)
                {
                    // Wraps the inner method and its two arguments so the queue can run it later
                    // under the given description.
                    QueueAction newQueueAction = new QueueAction(new FirmwareMetaDataGetActionDelegate(this.FirmwareMetaDataGetActionInner),
                        new object[] { controller, device }, "", false, (byte)CommandTypes.CmdZWaveSendData, "Get Firmware MD Update Command Class Version", 0);
                    AddQueueCommandCallback.DynamicInvoke(new object[] { device.Id, newQueueAction });
                    mLogManager.LogMessage(string.Format("{0} added to command queue for Node {1}.", "Get Firmware MD Update Command Class Version", device.Id));
                }
            }
        }

        /// <summary>
        /// Blocking step of the metadata read. It learns the node's Firmware Update command class
        /// version, then sends the Get of that version.
        /// </summary>
        private void FirmwareMetaDataGetActionInner(IController controller, IDeviceInfo device)
        {
            // Clearing and resetting before the send keeps a report from an earlier query from
            // being taken as this answer.
            ACHEvents.Clear();
            ACHReceived.Reset();
            COMMAND_CLASS_VERSION.VERSION_COMMAND_CLASS_GET versionGet = new COMMAND_CLASS_VERSION.VERSION_COMMAND_CLASS_GET();
            versionGet.requestedCommandClass = COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.ID;
            SendCommand(controller, device.Id, versionGet, SubstituteModes.Undefined);

            // Skips the wait when the report already arrived while SendCommand was running.
            // Otherwise it waits at most three seconds; after a timeout the list is still empty
            // and nothing more is sent.
            if (ACHEvents.Count == 0)
            {
                ACHReceived.WaitOne(new TimeSpan(0, 0, 3), true);
            }

            // A usable Version report body here is exactly two bytes, with the version at index 1.
            // For example, {0x7A, 0x03} gives version 3.
            if (ACHEvents.Count > 0 && ACHEvents[0].CommandBuffer.Length > 0 && ACHEvents[0].CommandBuffer.Length == 2)
            {
                // Stored even when the version is neither 2 nor 3. In that case no Get is sent,
                // and a later metadata report is routed to the V3 event.
                fwUpdateCmdClassVersion = ACHEvents[0].CommandBuffer[1];

                if (fwUpdateCmdClassVersion == 2)
                {
                    COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_MD_GET firmwareGet = new COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_MD_GET();
                    SendCommand(controller, device.Id, firmwareGet, SubstituteModes.Undefined);
                }

                if (fwUpdateCmdClassVersion == 3)
                {
                    COMMAND_CLASS_FIRMWARE_UPDATE_MD_V3.FIRMWARE_MD_GET firmwareGet = new COMMAND_CLASS_FIRMWARE_UPDATE_MD_V3.FIRMWARE_MD_GET();
                    SendCommand(controller, device.Id, firmwareGet, SubstituteModes.Undefined);
                }
            }
        }

        /// <summary>
        /// Starts a V2 update. The image is split with the current fragment size, and a request
        /// carrying the manufacturer id, firmware id and checksum as MSB/LSB pairs is sent. The
        /// fragments are served later, when the node asks for them.
        /// </summary>
        public void FirmwareMetaDataUpdateAction(IController controller, IDeviceInfo device, byte[] fData, byte manufacturerIdMSB, byte manufacturerIdLSB, byte firmwareIdMSB, byte firmwareIdLSB, byte firmwareCrcMSB, byte firmwareCrcLSB)
        {
            // Called before GenerateOutput so an override can change the fragment size used for
            // this split.
            SetFirmwareFragmentSize(device.Id);
            // Resetting the flags means that a cancel left over from an earlier update does not
            // block this one.
            fwUpdateCmdClassVersion = 2;
            isFirmwareUpdateStarted = false;
            isFirmwareUpdateCanceled = false;
            COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_UPDATE_MD_REQUEST_GET requestGet = new COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_UPDATE_MD_REQUEST_GET();
            requestGet.manufacturerId = new byte[] { manufacturerIdMSB, manufacturerIdLSB };
            requestGet.firmwareId = new byte[] { firmwareIdMSB, firmwareIdLSB };
            requestGet.checksum = new byte[] { firmwareCrcMSB, firmwareCrcLSB };
            // A fragment size of 0 tells GenerateOutput to keep FIRMWARE_FRAGMENT_SIZE as it is.
            firmwareData = GenerateOutput(fData, 0);
            SendDataWrapper(controller, device, requestGet, SubstituteModes.Undefined);
        }

        /// <summary>
        /// Stops serving real fragments. If the transfer had not yet been accepted, it reports
        /// completion with status 0x00 at once; once started, no event is raised here.
        /// </summary>
        public void FirmwareMetaDataUpdateCancel()
        {
            isFirmwareUpdateCanceled = true;
            if (!isFirmwareUpdateStarted && this.FirmwareMetaDataUpdateCompleted != null)
            {
                this.FirmwareMetaDataUpdateCompleted(this, new FirmwareMDUpdateCompletedEventArgs(0x00, 0, "Cancelled by user."));
            }
            // With the flag cleared, further fragment Gets fall to the branch that answers with a
            // flagged report of zero bytes.
            isFirmwareUpdateStarted = false;
        }

        /// <summary>
        /// Starts a V3 update. Unlike the V2 start it does not call SetFirmwareFragmentSize; the
        /// fragment size comes from the two size bytes and is also sent in the request.
        /// </summary>
        public void FirmwareMetaDataUpdateV3Action(IController controller, IDeviceInfo device, byte[] fData, byte manufacturerIdMSB, byte manufacturerIdLSB, byte firmwareIdMSB, byte firmwareIdLSB, byte firmwareCrcMSB, byte firmwareCrcLSB, byte firmwareTarget, byte firmwareSizeMSB, byte firmwareSizeLSB)
        {
            fwUpdateCmdClassVersion = 3;
            isFirmwareUpdateStarted = false;
            isFirmwareUpdateCanceled = false;
            COMMAND_CLASS_FIRMWARE_UPDATE_MD_V3.FIRMWARE_UPDATE_MD_REQUEST_GET requestGet = new COMMAND_CLASS_FIRMWARE_UPDATE_MD_V3.FIRMWARE_UPDATE_MD_REQUEST_GET();
            requestGet.manufacturerId = new byte[] { manufacturerIdMSB, manufacturerIdLSB };
            requestGet.firmwareId = new byte[] { firmwareIdMSB, firmwareIdLSB };
            requestGet.checksum = new byte[] { firmwareCrcMSB, firmwareCrcLSB };
            requestGet.firmwareTarget = firmwareTarget;
            requestGet.fragmentSize = new byte[] { firmwareSizeMSB, firmwareSizeLSB };
            // Big-endian size, e.g. MSB 0x00 and LSB 0x28 give 40. If both bytes are 0, the
            // current FIRMWARE_FRAGMENT_SIZE is kept.
            int fragSize = (firmwareSizeMSB << 8) + firmwareSizeLSB;
            firmwareData = GenerateOutput(fData, fragSize);
            SendDataWrapper(controller, device, requestGet, SubstituteModes.Undefined);
        }

        /// <summary>
        /// Cuts data into fragments of FIRMWARE_FRAGMENT_SIZE bytes, in order; only the last one
        /// may be shorter.
        /// </summary>
        private List<byte[]> GenerateOutput(byte[] data, int fragmentSize)
        {
            if(fragmentSize != 0)
                FIRMWARE_FRAGMENT_SIZE = fragmentSize;
            List<byte[]> output = new List<byte[]>();    
            // An image no longer than one fragment, including an empty one, is added as the same
            // array and is not copied.
            if (data.Length <= FIRMWARE_FRAGMENT_SIZE)
            {
                output.Add(data);
            }
            else
            {
                // For 100 bytes at size 40: i = 0 and i = 40 copy 40 bytes each, and i = 80 fails
                // the test below and copies the last 20. For 80 bytes, i = 40 also takes the else
                // branch, which still copies 40 bytes.
                for (int i = 0; i < data.Length; i += FIRMWARE_FRAGMENT_SIZE)
                {
                    byte[] outData = new byte[FIRMWARE_FRAGMENT_SIZE];
                    if (i < (data.Length - FIRMWARE_FRAGMENT_SIZE))
                    {
                        Buffer.BlockCopy(data, i, outData, 0, FIRMWARE_FRAGMENT_SIZE);
                    }
                    else
                    {
                        // The tail buffer is made exactly as long as the remaining bytes, so the
                        // last fragment is not padded.
                        outData = new byte[data.Length - i];
                        Buffer.BlockCopy(data, i, outData, 0, outData.Length);
                    }
                    output.Add(outData);
                }
            }

            return output;
        }

        /// <summary>
        /// Handles frames from nodes. Version reports go to the waiting metadata read; firmware
        /// update frames drive the metadata events, the fragment transfer and the final status.
        /// </summary>
        public override void ProcessApplicationCommandHandler(IController controller, DeviceAppCommandHandlerEventArgs args)
        {
            // Only the Version report command is kept; other Version commands are ignored.
            if (args.CommandClassKey == COMMAND_CLASS_VERSION.ID)
            {
                if (args.CommandKey == COMMAND_CLASS_VERSION.VERSION_COMMAND_CLASS_REPORT.ID)
                {
                    ACHEvents.Add(args);
                    ACHReceived.Set();
                }
            }
            else if (args.CommandClassKey == COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.ID)
            {
                // Every firmware update frame, including those handled as V3, is matched against
                // the V2 command class and command identifiers; fwUpdateCmdClassVersion decides
                // which parsed form is used.
                if (args.CommandKey == COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_MD_REPORT.ID)
                {
                    if (fwUpdateCmdClassVersion == 2)
                    {
                        if (FirmwareMetaDataGetActionCompleted != null)
                        {
                            COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_MD_REPORT firmwareReport = (COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_MD_REPORT)args.GetCommandValue();
                            FirmwareMetaDataGetActionCompleted(this, new FirmwareMDGetEventArgs(firmwareReport.manufacturerId,
                                                                                                firmwareReport.firmwareId,
                                                                                                firmwareReport.checksum));
                        }

                    }
                    else
                    {
                        if (FirmwareMetaDataGetV3ActionCompleted != null)
                        {
                            COMMAND_CLASS_FIRMWARE_UPDATE_MD_V3.FIRMWARE_MD_REPORT firmwareReport = (COMMAND_CLASS_FIRMWARE_UPDATE_MD_V3.FIRMWARE_MD_REPORT)args.GetCommandValue();
                            FirmwareMetaDataGetV3ActionCompleted(this, new FirmwareMDGetV3EventArgs(firmwareReport.manufacturerId,
                                                                                                    firmwareReport.firmware0Id,
                                                                                                    firmwareReport.firmware0Checksum,
                                                                                                    firmwareReport.firmwareUpgradable,
                                                                                                    firmwareReport.numberOfFirmwareTargets,
                                                                                                    firmwareReport.maxFragmentSize,
                                                                                                    firmwareReport.vg1));
                        }
                    }
                }
                else if (args.CommandKey == COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_UPDATE_MD_GET.ID)
                {
                    // Real fragments are sent only after the node accepted the request (status
                    // 0xFF) and while no cancel has cleared the started flag.
                    if (firmwareData != null && isFirmwareUpdateStarted)
                    {   
                        COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_UPDATE_MD_GET updateGet = (COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_UPDATE_MD_GET)args.GetCommandValue();

                        // The node may ask for several consecutive reports in one Get; each one is
                        // answered with its own frame.
                        for (byte reportIndex = 0; reportIndex < updateGet.numberOfReports; reportIndex++)
                        {
                            // The report number is the 1-based fragment number plus the loop
                            // offset. For example, reportNumber1 = 0, reportNumber2 = 5 and
                            // numberOfReports = 2 serve numbers 5 and 6, which are list entries 4
                            // and 5.
                            firmwareDataIndex = (short)((updateGet.properties1.reportNumber1 << 8) + updateGet.reportNumber2 + reportIndex);
                            // Numbers 0 or past the last fragment send nothing, but still fall
                            // through to the progress event below.
                            if (firmwareDataIndex > 0 && firmwareData.Count > firmwareDataIndex - 1)
                            {   
                                // Frame layout: command class id, report command id, number high
                                // byte, number low byte, fragment bytes, then CRC high and low.
                                List<byte> commandSend = new List<byte>(firmwareData[firmwareDataIndex - 1]);
                                commandSend.Insert(0, COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.ID);
                                commandSend.Insert(1, COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_UPDATE_MD_REPORT.ID);
                                // Bit 0x80 in the high number byte marks the final fragment. It is
                                // set when the number reaches the fragment count.
                                if (firmwareData.Count <= firmwareDataIndex)
                                {
                                    commandSend.Insert(2, (byte)((firmwareDataIndex >> 8) | 0x80));
                                }
                                else
                                {
                                    commandSend.Insert(2, (byte)(firmwareDataIndex >> 8));
                                }
                                commandSend.Insert(3, (byte)(firmwareDataIndex));
                                // The CRC covers the header bytes and the payload, and is appended
                                // high byte first.
                                short crc = CalcCrc16(commandSend);
                                commandSend.Add((byte)(crc >> 8));
                                commandSend.Add((byte)(crc));

                                SendCommand(controller, args.SourceNodeId, commandSend.ToArray(), SubstituteModes.Undefined);
                            }

                            // Raised once per requested report with the total fragment count and
                            // the current number, whether or not a frame was sent.
                            if (this.FirmwareMetaDataUpdateProgressChanged != null)
                            {
                                this.FirmwareMetaDataUpdateProgressChanged(this, new FirmwareMDUpdateProgressChangedEventArgs(0x00, firmwareData.Count, firmwareDataIndex));
                            }
                        }
                    }
                    else if (!isFirmwareUpdateStarted)
                    {
                        COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_UPDATE_MD_GET updateGet = (COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_UPDATE_MD_GET)args.GetCommandValue();

                        firmwareDataIndex = (short)((updateGet.properties1.reportNumber1 << 8) + updateGet.reportNumber2);
                        // Eight zero bytes become the payload, because the four header bytes are
                        // inserted before them. The frame is 4 + 8 + 2 CRC = 14 bytes.
                        List<byte> commandSend = new List<byte>(new byte[8]);

                        commandSend.Insert(0, COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.ID);
                        commandSend.Insert(1, COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_UPDATE_MD_REPORT.ID);
                        commandSend.Insert(2, (byte)((firmwareDataIndex >> 8) | 0x80));
                        commandSend.Insert(3, (byte)(firmwareDataIndex));
                        short crc = CalcCrc16(commandSend);
                        commandSend.Add((byte)(crc >> 8));
                        commandSend.Add((byte)(crc));

                        SendCommand(controller, args.SourceNodeId, commandSend.ToArray(), SubstituteModes.Undefined);
                    }
                }
                else if (args.CommandKey == COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_UPDATE_MD_REQUEST_REPORT.ID)
                {
                    // Answer to the update request. Status 0xFF allows the transfer; statuses 0x00
                    // to 0x03 are logged and passed to the error event.
                    COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_UPDATE_MD_REQUEST_REPORT requestReport = (COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_UPDATE_MD_REQUEST_REPORT)args.GetCommandValue();

                    string errorDesc = "";
                    
                    if (requestReport.status == 0xFF)
                    {
                        // A cancel that came before this answer keeps the transfer from starting.
                        if (!isFirmwareUpdateCanceled)
                        {
                            isFirmwareUpdateStarted = true;
                        }
                        mLogManager.LogMessage("Received status: Valid combination");
                    }
                    else if (requestReport.status == 0x00)
                    {
                        errorDesc = "Received status: Invalid combination";
                        mLogManager.LogOperationFailure(errorDesc); 
                    }
                    else if (requestReport.status == 0x01)
                    {
                        errorDesc = "Received status: Requires authentication";
                        mLogManager.LogOperationFailure(errorDesc); 
                    }
                    else if (requestReport.status == 0x02)
                    {
                        errorDesc = "Received status: The requested Fragment Size exceeds the Max Fragment Size";
                        mLogManager.LogOperationFailure(errorDesc); 
                    }
                    else if (requestReport.status == 0x03)
                    {
                        errorDesc = "Received status: The firmware target is not upgradable";
                        mLogManager.LogOperationFailure(errorDesc); 
                    }

                    // Status 0xFF and any status not listed leave the description empty, so no
                    // error event is raised for them.
                    if (FirmwareMetaDataErrorReceived != null && !string.IsNullOrEmpty(errorDesc))
                    {
                        FirmwareMetaDataErrorReceived(this, new FirmwareMetaDataErrorReceivedEventArgs(errorDesc));
                    }

                }
                else if (args.CommandKey == COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_UPDATE_MD_STATUS_REPORT.ID)
                {
                    // Final result from the node. The completion event is raised for any status in
                    // the matching branch, with an empty description when the status is not
                    // listed.
                    if (fwUpdateCmdClassVersion == 2)
                    {
                        COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_UPDATE_MD_STATUS_REPORT statusReport = (COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_UPDATE_MD_STATUS_REPORT)args.GetCommandValue();
                        string errorDesc = "";
                        if (statusReport.status == 0xFF)
                        {
                            errorDesc = "Received status: Successfully";
                            mLogManager.LogMessage(errorDesc);
                        }
                        else if (statusReport.status == 0x01)
                        {
                            errorDesc = "Received status: Unable to receive";
                            mLogManager.LogOperationFailure(errorDesc);
                        }
                        else if (statusReport.status == 0x00)
                        {
                            errorDesc = "Received status: Unable to receive without checksum error";
                            mLogManager.LogOperationFailure(errorDesc);
                        }

                        if (this.FirmwareMetaDataUpdateCompleted != null)
                        {
                            // V2 status reports carry no wait time, so 0 is passed.
                            this.FirmwareMetaDataUpdateCompleted(this, new FirmwareMDUpdateCompletedEventArgs(statusReport.status, 0, errorDesc));
                        }
                    }
                    else if (fwUpdateCmdClassVersion == 3)
                    {
                        COMMAND_CLASS_FIRMWARE_UPDATE_MD_V3.FIRMWARE_UPDATE_MD_STATUS_REPORT statusReport = (COMMAND_CLASS_FIRMWARE_UPDATE_MD_V3.FIRMWARE_UPDATE_MD_STATUS_REPORT)args.GetCommandValue();
                        string errorDesc = "";
                        if (statusReport.status == 0xFF)
                        {
                            errorDesc = "Received status: New image was succesfully stored to temporary NVM. The device will now start storing the ne image to the primary NVM. Then the device will restart itself.";
                            mLogManager.LogMessage(errorDesc);
                        }
                        else if (statusReport.status == 0x00)
                        {
                            errorDesc = "Received status: Unable to receive without checksum error";
                            mLogManager.LogOperationFailure(errorDesc);
                        }
                        else if (statusReport.status == 0x01)
                        {
                            errorDesc = "Received status: Unable to receive";
                            mLogManager.LogOperationFailure(errorDesc);
                        }
                        else if (statusReport.status == 0xFE)
                        {
                            errorDesc = "Received status: New image was succesfully stored to temporary NVM. The device does not restart itself";
                            mLogManager.LogOperationFailure(errorDesc);
                        }

                        // The wait time is the sum of the two waittime bytes when exactly two are
                        // present, e.g. {0x00, 0x0A} gives 10; otherwise it is 0.
                        int waitTime = 0;
                        if (statusReport.waittime != null && statusReport.waittime.Length == 2)
                        {
                            waitTime = statusReport.waittime[0] + statusReport.waittime[1];
                        }
                        if (this.FirmwareMetaDataUpdateCompleted != null)
                        {
                            this.FirmwareMetaDataUpdateCompleted(this, new FirmwareMDUpdateCompletedEventArgs(statusReport.status, waitTime, errorDesc));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CRC-16 over data, taken most significant bit first, with polynomial 0x1021, start value
        /// 0x1D0F and no final XOR; the fragment reports append it high byte first.
        /// </summary>
        public short CalcCrc16(List<byte> data)
        {
            short crc = 0x1D0F;
            foreach (byte b in data)
            {
                // i walks the bit masks 0x80, 0x40 … 0x01, so the bits of each byte are fed from
                // the top down.
                for (byte i = 0x80; i != 0; i >>= 1)
                {
                    // Feedback bit: the data bit XOR the current top bit of the CRC. Testing with
                    // 0x8000 works on the sign-extended short as well.
                    byte bit = (byte)((Convert.ToByte((b & i) != 0)) ^ (Convert.ToByte((crc & 0x8000) != 0)));
                    // The compound shift narrows back to short, so the bit shifted out of the top
                    // is dropped.
                    crc <<= 1;
                    if (bit != 0)
                        crc ^= POLY;
                }
            }

            return crc;
        }


        #region Network view


        /// <summary>
        /// Load all command classes and role types from the device memory
        /// </summary>
        public void LoadCClassesFromDeviceMemory(IController controller)
        {
            // Opens the controller on its own serial port when it is disconnected, loads command
            // classes and then role types, and registers any exception with the exception manager
            // without rethrowing it.
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Disconnected)
                    controller.Open(controller.SerialPort);
                controller.CommandClassesStore.LoadAllFromDeviceMemory();
                controller.RoleTypesStore.LoadAllFromDeviceMemory();
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
        }

        /// <summary>
        /// Save all command classes and role types to the device memory
        /// </summary>
        public void SaveCClassesToDeviceMemory(IController controller)
        {
            // Same open-then-act pattern as the load; command classes are stored before role
            // types, and errors are registered rather than thrown.
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Disconnected)
                    controller.Open(controller.SerialPort);
                controller.CommandClassesStore.StoreAllToDeviceMemory();
                controller.RoleTypesStore.StoreAllToDeviceMemory();
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
        }

        /// <summary>
        /// Opens the controller if needed, then passes both arguments unchanged to SetSelfAsSUC;
        /// failures are registered, not thrown.
        /// </summary>
        public void AssignNetworkRoleOptionAction(IController controller, bool sucState, byte select_SUC_or_SIS)
        {
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Disconnected)
                    controller.Open(controller.SerialPort);

                controller.SetSelfAsSUC(sucState, select_SUC_or_SIS);
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
        }

        /// <summary>
        /// Maps the chosen role to an EnableSUC call: SIS enables with function 1, SUC enables with
        /// function 0, and None disables with 0. Any other role value only opens the controller.
        /// </summary>
        public void EnableSucSisAction(IController controller, ControllerRoles controllerRole)
        {
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Disconnected)
                    controller.Open(controller.SerialPort);

                switch (controllerRole)
                {
                    case ControllerRoles.RoleSis:                        
                        controller.EnableSUC(true, ZW_SUC_FUNC_NODEID_SERVER);                        
                        break;
                    case ControllerRoles.RoleSuc:
                        controller.EnableSUC(true, ZW_SUC_FUNC_BASIC_SUC);
                        break;
                    case ControllerRoles.RoleNone:
                        controller.EnableSUC(false, 0);
                        break;
                }
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Signature used to wrap FirmwareMetaDataGetActionInner in a QueueAction so the command
        /// queue can invoke it later.
        /// </summary>
        private delegate void FirmwareMetaDataGetActionDelegate(IController controller, IDeviceInfo device);
    }

    /// <summary>
    /// Payload of the V2 metadata event: manufacturer id, firmware id and checksum, each as a
    /// two-byte array.
    /// </summary>
    public class FirmwareMDGetEventArgs : EventArgs
    {
        private byte[] mManufacturerId;
        private byte[] mFirmwareId;
        private byte[] mChecksum;
        /// <summary>
        /// Builds each array from its MSB and LSB bytes, in that order.
        /// </summary>
        public FirmwareMDGetEventArgs(byte manufacturerIdMSB, byte manufacturerIdLSB, byte firmwareIdMSB, byte firmwareIdLSB, byte checksumMSB, byte checksumLSB)
        {
            this.ManufacturerId = new byte[] { manufacturerIdMSB, manufacturerIdLSB };
            this.FirmwareId = new byte[] { firmwareIdMSB, firmwareIdLSB };
            this.Checksum = new byte[] { checksumMSB, checksumLSB };
        }
        /// <summary>
        /// Keeps the arrays passed in as they are, without resizing them.
        /// </summary>
        public FirmwareMDGetEventArgs(byte[] manufacturerId, byte[] firmwareId, byte[] checksum)
        {
            ManufacturerId = manufacturerId;
            FirmwareId = firmwareId;
            Checksum = checksum;
        }
        public byte[] ManufacturerId
        {
            get { return mManufacturerId; }
            set { mManufacturerId = value; }
        }
        public byte[] FirmwareId
        {
            get { return mFirmwareId; }
            set { mFirmwareId = value; }
        }
        public byte[] Checksum
        {
            get { return mChecksum; }
            set { mChecksum = value; }
        }
    }
}
