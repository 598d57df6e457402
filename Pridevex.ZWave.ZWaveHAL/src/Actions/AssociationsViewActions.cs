/*
 * Reads and edits a device's association groups, sending at once when the device can be reached
 * and otherwise deferring work to the per-node command queue. Each public Action method checks the
 * same condition as the base-class wrappers: the device is listening, its queue is overridden, or
 * its Security value has bit 32 or 64 set. If none holds, it wraps the matching private worker in
 * a QueueAction and passes it to AddQueueCommandCallback. Reading groups is two-stage:
 * RequestAssociationGroupCount sends a groupings get, then waits on ACHReceived until
 * ProcessApplicationCommandHandler stores the groupings report in ACHEvents, then asks for each
 * group. Association replies are not awaited; they surface later through the AssociationReport
 * event.
 */
using System;
using System.Collections.Generic;
using Pridevex.ZWave.ZWaveXml;
using Pridevex.ZWave.ZWaveXml.Generated;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Enums;
using System.Threading;
using Pridevex.ZWave.Events;
using Pridevex.ZWave.ZWaveHAL.Actions;
using Pridevex.ZWave.Actions;

namespace Pridevex.ZWave.ZWaveHAL.Actions
{
    public class AssociationsViewActions : ActionsHAL
    {
        public event EventHandler<AssociationReportEventArgs> AssociationReport;

        #region Fields of the Associative Groups operation

        /// <summary>
        /// Set by ProcessApplicationCommandHandler when a groupings report arrives.
        /// RequestAssociationGroupCount resets it before sending, so a signal left from an earlier
        /// request cannot end its wait early.
        /// </summary>
        public AutoResetEvent ACHReceived = new AutoResetEvent(false);
        /// <summary>
        /// Groupings reports collected since the last RequestAssociationGroupCount call. That call
        /// clears the list first and reads only the first entry.
        /// </summary>
        public List<DeviceAppCommandHandlerEventArgs> ACHEvents = new List<DeviceAppCommandHandlerEventArgs>();

        #endregion

        /// <summary>
        /// Signatures matching the private workers so they can be wrapped in a QueueAction and
        /// invoked later; the object[] argument lists built in the Action methods must follow these
        /// parameter orders.
        /// </summary>
        private delegate void CreateAssociationDelegate(IController controller, IDeviceInfo device, byte groupId, byte[] destDevices, bool assignReturnRoute);
        private delegate void RemoveAssociationDelegate(IController controller, IDeviceInfo device, byte groupId, byte[] selectedDeviceIdInGroup, bool assignReturnRoute);
        private delegate void RequestAssociationGroupCountDelegate(IController controller, IDeviceInfo device);

        public AssociationsViewActions(BaseEntryPointHAL entryPoint)
            : base( entryPoint)
        {
        }

        #region Associations View

        /// <summary>
        /// msgGetGroupingsFrame becomes the queued action's description text; it is not sent to the
        /// device.
        /// </summary>
        public void RequestAssociationsAction(IController controller, IDeviceInfo device, string msgGetGroupingsFrame)
        {
            if (device.IsListening || device.IsCommandQueueOverrided || ((device.Security & 32) == 32) || ((device.Security & 64) == 64))
            {
                RequestAssociationGroupCount(controller, device);
                return;
            }

            // When the device cannot be reached and no callback is set, nothing is sent and
            // nothing is logged.
            if (AddQueueCommandCallback != null)
            {
                QueueAction action = new QueueAction(new RequestAssociationGroupCountDelegate(this.RequestAssociationGroupCount), new object[] { controller, device },
                                                        msgGetGroupingsFrame, false, (byte)CommandTypes.CmdZWaveSendData,
                    "Load Association", 2000);

                AddQueueCommandCallback.DynamicInvoke(device.Id, action);
                mLogManager.LogMessage(String.Format("{0} added to command queue for Node {1}.", "Load Association", device.Id));
            }
        }

        
        private void RequestAssociationGroupCount(IController controller, IDeviceInfo device)
        {
            // Clearing and resetting before the send keeps a report from an earlier request from
            // being taken as the answer to this one.
            ACHEvents.Clear();
            ACHReceived.Reset();
            COMMAND_CLASS_ASSOCIATION.ASSOCIATION_GROUPINGS_GET groupingsGet = new COMMAND_CLASS_ASSOCIATION.ASSOCIATION_GROUPINGS_GET();

            SendCommand(controller, device.Id, groupingsGet, SubstituteModes.Undefined);

            // The handler may already have stored the report while SendCommand was running, so the
            // wait is skipped in that case. Otherwise it waits at most 3 seconds; on timeout
            // ACHEvents stays empty and no group is requested.
            if (ACHEvents.Count == 0)
            {
                ACHReceived.WaitOne(new TimeSpan(0, 0, 3), true);
            }

            //Go ahead and get all the groups back
            if ((ACHEvents.Count > 0) && (ACHEvents[0].CommandBuffer.Length > 0))
            {
                // The report's first byte is read as the group count, and groups are numbered from
                // 1. For example, a buffer starting with 3 sends gets for groups 1, 2 and 3.
                for (int i = 1; i < ACHEvents[0].CommandBuffer[0] + 1; ++i)
                {
                    COMMAND_CLASS_ASSOCIATION.ASSOCIATION_GET associationGet = new COMMAND_CLASS_ASSOCIATION.ASSOCIATION_GET();
                    associationGet.groupingIdentifier = (byte)i;

                    // Sent to the node that produced the report rather than to device.Id. Replies
                    // are not awaited here; they reach subscribers through AssociationReport.
                    SendCommand(controller, ACHEvents[0].SourceNodeId, associationGet, SubstituteModes.Undefined);


                }
            }



        }
        #endregion

        #region Create Association
        /// <summary>
        /// Only deviceToAdd is added, as a one-element array. When queued, the set is added before
        /// the reload, so the group list is fetched again after the change.
        /// </summary>
        public void CreateAssociationAction(IController controller, IDeviceInfo device, AssociativeGroup associativeGroup, IDeviceInfo deviceToAdd, bool isAssignChecked, string msgCreateAssociation, string msgGetGroupingsFrame)
        {
            if (device.IsListening || device.IsCommandQueueOverrided || ((device.Security & 32) == 32) || ((device.Security & 64) == 64))
            {
                CreateAssociation(controller, device, associativeGroup.GroupId, new byte[] { deviceToAdd.Id }, isAssignChecked);
                return;
            }

            if (AddQueueCommandCallback != null)
            {
                QueueAction action = new QueueAction(new CreateAssociationDelegate(this.CreateAssociation), new object[] { controller, device, associativeGroup.GroupId, new byte[] { deviceToAdd.Id }, isAssignChecked },
                                                        msgCreateAssociation, false, (byte)CommandTypes.CmdZWaveSendData,
                    "Create Association", 0);

                AddQueueCommandCallback.DynamicInvoke(device.Id, action);
                mLogManager.LogMessage(String.Format("{0} added to command queue for Node {1}.", "Create Association", device.Id));

                action = new QueueAction(new RequestAssociationGroupCountDelegate(this.RequestAssociationGroupCount), new object[] { controller, device },
                                                        msgGetGroupingsFrame, false, (byte)CommandTypes.CmdZWaveSendData,
                    "Load Association", 2000);

                AddQueueCommandCallback.DynamicInvoke(device.Id, action);
                mLogManager.LogMessage(String.Format("{0} added to command queue for Node {1}.", "Load Association", device.Id));
            }
        }

        /// <summary>
        /// For a routing slave with assignReturnRoute set, its return routes are deleted and one is
        /// assigned toward each destination before the set is sent. Other basic types get no route
        /// change.
        /// </summary>
        private void CreateAssociation(IController controller, IDeviceInfo device, byte groupId, byte[] destDevices, bool assignReturnRoute)
        {
            if (assignReturnRoute && (device.Basic == BASIC_TYPE_ROUTING_SLAVE))
            {
                controller.DeleteReturnRoute(device.Id);

                foreach (byte id in destDevices)
                {
                    controller.AssignReturnRoute(device.Id, id);
                }
            }
            COMMAND_CLASS_ASSOCIATION.ASSOCIATION_SET pCmd = new COMMAND_CLASS_ASSOCIATION.ASSOCIATION_SET();
            // groupId is already a byte, so the mask leaves it unchanged.
            pCmd.groupingIdentifier = ((byte)(groupId & 0xFF));
            pCmd.nodeId = new List<byte>(destDevices);

            SendCommand(controller, device.Id, pCmd, SubstituteModes.Undefined);
        }

        #endregion

        #region Remove Association
        /// <summary>
        /// Removes only group.CurrentDeviceId from the group. When queued, the remove is followed
        /// by a reload, in the same way as CreateAssociationAction.
        /// </summary>
        public void RemoveAssociationAction(IController controller, IDeviceInfo device, AssociativeGroup group, bool assignChecked, string msgRemoveAssociation, string msgGetGroupingsFrame)
        {
            if (device.IsListening || device.IsCommandQueueOverrided || ((device.Security & 32) == 32) || ((device.Security & 64) == 64))
            {
                RemoveAssociation(controller, device, group.GroupId, new byte[] { group.CurrentDeviceId }, assignChecked);
                return;
            }

            if (AddQueueCommandCallback != null)
            {
                QueueAction action = new QueueAction(new RemoveAssociationDelegate(this.RemoveAssociation), new object[] { controller, device, group.GroupId, new byte[] { group.CurrentDeviceId }, assignChecked },
                                                        msgRemoveAssociation, false, (byte)CommandTypes.CmdZWaveSendData,
                    "Remove Association", 0);

                AddQueueCommandCallback.DynamicInvoke(device.Id, action);
                mLogManager.LogMessage(String.Format("{0} added to command queue for Node {1}.", "Remove Association", device.Id));

                action = new QueueAction(new RequestAssociationGroupCountDelegate(this.RequestAssociationGroupCount), new object[] { controller, device },
                                                        msgGetGroupingsFrame, false, (byte)CommandTypes.CmdZWaveSendData,
                    "Load Association", 2000);

                AddQueueCommandCallback.DynamicInvoke(device.Id, action);
                mLogManager.LogMessage(String.Format("{0} added to command queue for Node {1}.", "Load Association", device.Id));
            }
        }

        /// <summary>
        /// Unlike CreateAssociation, this deletes the return routes but assigns no new ones.
        /// </summary>
        private void RemoveAssociation(IController controller, IDeviceInfo device, byte groupId, byte[] selectedDeviceIdInGroup, bool assignReturnRoute)
        {
            if (assignReturnRoute && (device.Basic == BASIC_TYPE_ROUTING_SLAVE))
            {
                controller.DeleteReturnRoute(device.Id);
            }

            COMMAND_CLASS_ASSOCIATION.ASSOCIATION_REMOVE pCmd = new COMMAND_CLASS_ASSOCIATION.ASSOCIATION_REMOVE();
            pCmd.groupingIdentifier = ((byte)(groupId & 0xFF));
            pCmd.nodeId = new List<byte>(selectedDeviceIdInGroup);

            SendCommand(controller, device.Id, pCmd, SubstituteModes.Undefined);
        }
        #endregion

        #region ApplicationCommandHandler
        /// <summary>
        /// Only association command-class frames are handled. A groupings report wakes
        /// RequestAssociationGroupCount. An association report is parsed and raised on
        /// AssociationReport, and is dropped when there are no subscribers.
        /// </summary>
        public override void ProcessApplicationCommandHandler(IController controller, DeviceAppCommandHandlerEventArgs args)
        {
            if (args.CommandClassKey == COMMAND_CLASS_ASSOCIATION.ID)
            {
                //Associative Groups view
                if (args.CommandKey == COMMAND_CLASS_ASSOCIATION.ASSOCIATION_GROUPINGS_REPORT.ID)
                {
                    ACHEvents.Add(args);
                    ACHReceived.Set();
                }
                else if (args.CommandKey == COMMAND_CLASS_ASSOCIATION.ASSOCIATION_REPORT.ID)
                {
                    if (AssociationReport != null)
                    {
                        AssociationReport(this, new AssociationReportEventArgs((COMMAND_CLASS_ASSOCIATION.ASSOCIATION_REPORT)args.GetCommandValue()));
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Carries one parsed association report to AssociationReport subscribers.
    /// </summary>
    public class AssociationReportEventArgs : EventArgs
    {
        private COMMAND_CLASS_ASSOCIATION.ASSOCIATION_REPORT mData;

        public AssociationReportEventArgs(COMMAND_CLASS_ASSOCIATION.ASSOCIATION_REPORT data)
        {
            this.Data = data;
        }

        public COMMAND_CLASS_ASSOCIATION.ASSOCIATION_REPORT Data
        {
            get { return this.mData; }
            set { this.mData = value; }
        }
    }
}
