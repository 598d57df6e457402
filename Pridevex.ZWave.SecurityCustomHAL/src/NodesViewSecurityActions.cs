/*
 * Extends the nodes-view actions so that commands, learn mode and node inclusion go through a
 * SecurityManager reached via the entry point. SendCommand and SendDataMulti decide per call
 * whether a frame is passed to SecurityManager.SendCommand or to the base send path. The choice
 * depends on the substitute mode and on the command classes recorded per node in
 * CustomCommandClassesStore. The learn-mode and add-node hooks start and finish the key exchange.
 * ProcessApplicationCommandHandler then drives that exchange as a state machine on
 * SecurityManager.CurrentState, answering each security frame only in the state that expects it
 * and restarting the inclusion timer. Test flags in Properties.Settings can delay replies with
 * Thread.Sleep or put configured invalid values into outgoing frames.
 */
namespace Pridevex.ZWave.SecurityCustomHAL
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using Pridevex.ZWave.Devices;
    using Pridevex.ZWave.Enums;
    using Pridevex.ZWave.Events;
    using Pridevex.ZWave.ZWaveHAL;
    using Pridevex.ZWave.ZWaveHAL.Actions;
    using Pridevex.ZWave.ZWaveXml.Generated;

    /// <summary>
    /// Security-aware variant of NodesViewActions; all state it reads and changes lives in the
    /// SecurityManager and the two command class stores, not in fields of this class.
    /// </summary>
    public class NodesViewSecurityActions : NodesViewActions
    {
        #region Delegate Action

        /// <summary>
        /// Parameterless delegate used to hand the warning dialog to Control.Invoke in
        /// AddNodeCustomActionBefore.
        /// </summary>
        private delegate void Action();

        #endregion

        /// <summary>
        /// Casts the entry point to EntryPointHAL on every access, so an entry point of another
        /// BaseEntryPointHAL type makes each use throw InvalidCastException.
        /// </summary>
        SecurityManager SecurityManager
        {
            get
            {
                return ((EntryPointHAL)mEntryPointHAL).SecurityManager;
            }
        }
        /// <summary>
        /// Per-node record of command classes learned from a Security Commands Supported Report;
        /// SendCommand and SendDataMulti consult it to choose encapsulation.
        /// </summary>
        CommandClassesStore CustomCommandClassesStore
        {
            get
            {
                return ((EntryPointHAL)mEntryPointHAL).CustomCommandClassesStore;
            }
        }

        public NodesViewSecurityActions(BaseEntryPointHAL entryPoint) : base(entryPoint)
        {
        }

        /// <summary>
        /// After node info is requested, asks the node for its secure command classes when security
        /// is initialized and enabled. It then blocks on the wait event, with 10000 as the first
        /// argument, until the Commands Supported Report branch of ProcessApplicationCommandHandler
        /// calls WaitEventSet.
        /// </summary>
        protected override void NodeInfoCustomAction(IController controller, IDeviceInfo device)
        {
            try
            {
                if (SecurityManager.IsInitialized && !SecurityManager.IsDisabled)
                {
                    // CurrentNode must be set before the Get is sent, because the report handler
                    // stores the classes only when the report's source node matches
                    // CurrentNode.Id.
                    SecurityManager.CurrentNode = device;
                    // Resetting before the send keeps a WaitEventSet left over from an earlier
                    // exchange from releasing this wait at once.
                    SecurityManager.WaitEventReset();

                    SecurityManager.CurrentState = States.SendDataSecure;
                    SendCommand(SecurityManager.CurrentController, device.Id, new COMMAND_CLASS_SECURITY.SECURITY_COMMANDS_SUPPORTED_GET(), SubstituteModes.WithSecurity);
                    SecurityManager.WaitEventStart(10000, true);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and not rethrown, so the base node info action still
                // completes.
                mLogManager.LogOperationFailure(ex.Message);
            }
        }

        /// <summary>
        /// Security activity is aborted before the base abort runs.
        /// </summary>
        public override bool AbortAction(IController device, byte commandType)
		{
            SecurityManager.AbortAction();
            return base.AbortAction(device, commandType);
		}

        protected override void SetLearnModeCustomActionBefore(LearnMode lmode, byte nodeId)
        {
            SecurityManager.ProcessSecurityBeforeLearnMode();
        }

        /// <summary>
        /// Only the NWE mode with a nonzero new node id continues the key exchange for that id. Any
        /// other mode, or an id of 0, resets the network key and the entry point.
        /// </summary>
        protected override void SetLearnModeCustomActionAfter(LearnMode lmode, byte newNodeId)
        {
            if (lmode == LearnMode.NWE && newNodeId > 0)
            {
                SecurityManager.ProcessSecurityAfterLearnMode(newNodeId);
            }
            else
            {
                //RESET
                SecurityManager.NetworkKey = new byte[16];
                // Keys are reloaded from the newly assigned 16-byte NetworkKey, before CustomReset
                // runs on the entry point.
                SecurityManager.LoadKeys();

                mEntryPointHAL.CustomReset();
            }
        }

        /// <summary>
        /// For a node listed in includedNodes, this only queries its secure command classes with
        /// security encapsulation. For any other node it runs the inclusion start: prepare, send an
        /// unencrypted Security Scheme Get, then finish. Nothing is sent when security is disabled.
        /// </summary>
        public void AddNodeToSecureNetwork(IDeviceInfo node, List<byte> includedNodes)
        {
            if (!SecurityManager.IsDisabled)
            {
                // A null includedNodes is treated like a list that lacks the node, so the full
                // inclusion path runs.
                if (includedNodes != null && includedNodes.Contains(node.Id))
                {
                    SendCommand(SecurityManager.CurrentController, node.Id, new COMMAND_CLASS_SECURITY.SECURITY_COMMANDS_SUPPORTED_GET(), SubstituteModes.WithSecurity);
                }
                else
                {
                    SecurityManager.ProcessSecurityBeforeAddNode(node);

                    // DelaySchemeGetValue is taken as seconds and multiplied by 1000 for
                    // Thread.Sleep; for example 3 gives a 3000 ms pause. The pause blocks the
                    // calling thread.
                    if (Properties.Settings.Default.SecurityTestEnabled && Properties.Settings.Default.IncludingController && Properties.Settings.Default.DelaySchemeGet)
                    {
                        mLogManager.LogMessage(string.Format("Security Test enabled{0}. Delay Scheme Get - {1} ms", SecurityManager.DisableAllTimers ? "(All Timers Disabled)" : "", Properties.Settings.Default.DelaySchemeGetValue * 1000));
                        System.Threading.Thread.Sleep(Properties.Settings.Default.DelaySchemeGetValue * 1000);
                    }
                    COMMAND_CLASS_SECURITY.SECURITY_SCHEME_GET schemeGet = new COMMAND_CLASS_SECURITY.SECURITY_SCHEME_GET();
                    // With this test flag the configured value is cast to byte; in an unchecked
                    // context, values above 255 keep only their low 8 bits, so 256 becomes 0.
                    if (Properties.Settings.Default.SecurityTestEnabled && Properties.Settings.Default.IncludingController && Properties.Settings.Default.InvalidSchemeGet)
                    {
                        mLogManager.LogMessage("Security Test enabled. Invalid Scheme Get");
                        schemeGet.supportedSecuritySchemes = (byte)Properties.Settings.Default.InvalidSchemeGetValue;
                        // WithoutSecurity makes SendCommand bypass the SecurityManager, so the
                        // Scheme Get goes out unencrypted.
                        SendCommand(SecurityManager.CurrentController, node.Id, schemeGet, SubstituteModes.WithoutSecurity);
                    }
                    else
                    {
                        // supportedSchemeGet is also the value a Scheme Get must carry to be
                        // accepted when this application is on the receiving side of the exchange.
                        schemeGet.supportedSecuritySchemes = SecurityManager.supportedSchemeGet;
                        SendCommand(SecurityManager.CurrentController, node.Id, schemeGet, SubstituteModes.WithoutSecurity);
                    }
                    // Runs after the Scheme Get is sent; the rest of the exchange continues in
                    // ProcessApplicationCommandHandler as replies arrive.
                    SecurityManager.ProcessSecurityAfterAddNode();
                }
            }
        }

        /// <summary>
        /// Returns true unless the controller supports the serial API test command, a main form
        /// exists, and the user answers No to the warning.
        /// </summary>
        protected override bool AddNodeCustomActionBefore(IController controller)
        {
            bool ret = true;
            if (controller.IsSupportedSerialApiCommand((byte)CommandTypes.CmdSerialApiTest) && mEntryPointHAL.MainForm != null)
            {
                // The anonymous method captures ret, so the dialog answer is written into the
                // local variable that is returned.
                Action warning = delegate
                {
                    ret = MessageBox.Show(mEntryPointHAL.MainForm, "Single library is only used in combination with the ERTT tab. Node will be added non-secure. Continue?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
                };
                // Invoke runs the dialog on the form's UI thread and blocks until it returns, so
                // ret is final before the method returns it.
                mEntryPointHAL.MainForm.Invoke(warning);
            }
            return ret;
        }

        /// <summary>
        /// Returns false when the added node does not list the security command class, or when the
        /// secure inclusion throws. Otherwise it returns the inverse of SecurityManager.IsFailed.
        /// When the manager is not initialized, or the current controller supports the serial API
        /// test command, inclusion is skipped but IsFailed is still read.
        /// </summary>
        protected override bool AddNodeCustomActionAfter(IDeviceInfo addedNode, List<byte> includedNodes)
        {
            bool ret;
            if (Array.IndexOf(addedNode.SupportedCommandClasses, COMMAND_CLASS_SECURITY.ID) >= 0)
            {
                try
                {
                    if (SecurityManager.IsInitialized && !SecurityManager.CurrentController.IsSupportedSerialApiCommand((byte)CommandTypes.CmdSerialApiTest))
                    {
                        AddNodeToSecureNetwork(addedNode, includedNodes);
                    }
                    ret = !SecurityManager.IsFailed;
                }
                catch (Exception ex)
                {
                    mLogManager.LogOperationFailure(ex.Message);
                    ret = false;
                }
            }
            else
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Merges a reported secure command class list into both stores and returns the controller
        /// store's full class list for the node. For example, a report of classes A and B adds A
        /// and B to both stores. It also adds BASIC to the custom store and SECURITY to the
        /// controller store when either is missing.
        /// </summary>
        private byte[] StoreSecureCommandClasses(byte nodeId, byte[] supportedSecurityCommandClasses)
        {
            foreach (byte cmdClass in supportedSecurityCommandClasses)
            {
                SecurityManager.CurrentController.CommandClassesStore.Store(nodeId, cmdClass);
                CustomCommandClassesStore.Store(nodeId, cmdClass);
            }

            // With BASIC recorded in the custom store, the node passes the check in SendDataMulti
            // that selects per-node secure sending.
            if (!CustomCommandClassesStore.IsSupported(nodeId, COMMAND_CLASS_BASIC.ID))
            {
                CustomCommandClassesStore.Store(nodeId, COMMAND_CLASS_BASIC.ID);
            }

            // Storing SECURITY here makes it part of the list returned below.
            if (!SecurityManager.CurrentController.CommandClassesStore.IsSupported(nodeId, COMMAND_CLASS_SECURITY.ID))
            {
                SecurityManager.CurrentController.CommandClassesStore.Store(nodeId, COMMAND_CLASS_SECURITY.ID);
            }

            mLogManager.LogMessage(string.Format("Node {0} support secure command classes:{1}", nodeId, Pridevex.Framework.Tools.GetHex(supportedSecurityCommandClasses)));
            // The returned array replaces CurrentNode.SupportedCommandClasses in the Commands
            // Supported Report handler.
            return SecurityManager.CurrentController.CommandClassesStore.CmdClasses(nodeId);
        }

        /// <summary>
        /// Checks every selected node first. Each node goes through its own secure SendCommand only
        /// if all nodes qualify; otherwise the whole batch goes through the base multi-send.
        /// </summary>
        protected override TransmitStatuses SendDataMulti(IController controller, IList<IDeviceInfo> selectedNodes, byte[] data)
        {
            TransmitStatuses sendStatus = TransmitStatuses.Fail;
            bool sendFrameWithoutEncapsulation = true;
            foreach (IDeviceInfo node in selectedNodes)
            {
                // A node disqualifies the batch if security is disabled, its id is outside 1..254,
                // or BASIC is not recorded for it in the custom store. An empty selection leaves
                // the flag true, sends nothing and returns Fail.
                if (SecurityManager.IsDisabled || node.Id <= 0 || node.Id >= 255 || !CustomCommandClassesStore.IsSupported(node.Id, COMMAND_CLASS_BASIC.ID))
                {
                    sendFrameWithoutEncapsulation = false;
                    break;
                }
            }
            // On the per-node path the method returns the first status other than CompleteOk,
            // or CompleteOk when every send succeeds.
            if (sendFrameWithoutEncapsulation)
            {
                // isFirstNode makes the first node's status replace the initial Fail, even when
                // that status is CompleteOk.
                bool isFirstNode = true;
                foreach (IDeviceInfo deviceInfo in selectedNodes)
                {
                    // The same raw frame goes to each node with WithSecurity, so each one is
                    // encapsulated separately through SecurityManager.
                    TransmitStatuses nodeStatus = SendCommand(SecurityManager.CurrentController, deviceInfo.Id, data, SubstituteModes.WithSecurity);
                    if (isFirstNode || (sendStatus == TransmitStatuses.CompleteOk && nodeStatus != TransmitStatuses.CompleteOk))
                    {
                        sendStatus = nodeStatus;
                    }
                    isFirstNode = false;
                }
            }
            else
            {
                sendStatus = base.SendDataMulti(controller, selectedNodes, data);
            }
            return sendStatus;
        }

        /// <summary>
        /// The frame goes to SecurityManager only when security is enabled, and either the mode is
        /// WithSecurity or the mode is not WithoutSecurity with an id in 1..254 whose custom store
        /// lists data[0] as the frame's command class. For example, node 5 with data[0] recorded
        /// for node 5 goes secure; WithoutSecurity always goes to the base path.
        /// </summary>
        public override TransmitStatuses SendCommand(IController controller, byte deviceId, byte[] data, SubstituteModes substituteMode)
        {
            // data[0] is read only when the third branch is evaluated; a WithSecurity or
            // WithoutSecurity mode never reaches it.
            if (!SecurityManager.IsDisabled && (substituteMode == SubstituteModes.WithSecurity || (substituteMode != SubstituteModes.WithoutSecurity && deviceId > 0 && deviceId < 255 && CustomCommandClassesStore.IsSupported(deviceId, data[0]))))
            {
                return SecurityManager.SendCommand(controller, deviceId, data);
            }

            return base.SendCommand(controller, deviceId, data, substituteMode);
        }

        /// <summary>
        /// Linear scan for the security command class id; a null or empty array returns false.
        /// </summary>
        private bool IsSecuritySupported(byte[] cmdClasses)
        {
            if (cmdClasses != null)
            {
                foreach (byte cmdClass in cmdClasses)
                {
                    if (cmdClass == COMMAND_CLASS_SECURITY.ID)
                    {
                        return true;
                    }
                }                
            }
            return false;
        }

        /// <summary>
        /// The base handler runs first for every frame. After that, only security command class
        /// frames are handled, and only when security is enabled. The inclusion state machine runs
        /// when IsInclusion is set. Nonce and supported-commands handling follows, whether or not
        /// inclusion is in progress.
        /// </summary>
        public override void ProcessApplicationCommandHandler(IController controller, DeviceAppCommandHandlerEventArgs args)
		{
            base.ProcessApplicationCommandHandler(controller, args);
            if (args.CommandClassKey == COMMAND_CLASS_SECURITY.ID && !SecurityManager.IsDisabled)
            {
                if (SecurityManager.IsInclusion)
                {
                    // On the side being included, a Network Key Set is accepted only when
                    // substituted and while in SchemeReportSent; other states fall through to the
                    // next checks.
                    if (args.IsSubstituted && args.CommandKey == COMMAND_CLASS_SECURITY.NETWORK_KEY_SET.ID && SecurityManager.CurrentState == States.SchemeReportSent)
                    {
                        SecurityManager.StopInclusionTimer();

                        SecurityManager.CurrentState = States.KeySetReceived;
                        // The received key is copied into a fresh 16-byte array. Longer keys are
                        // cut to 16 bytes, for example 20 bytes yields the first 16. A shorter key
                        // fills only its leading bytes, and a null list copies nothing.
                        COMMAND_CLASS_SECURITY.NETWORK_KEY_SET receivedKey = (COMMAND_CLASS_SECURITY.NETWORK_KEY_SET)args.GetCommandValue();
                        SecurityManager.NetworkKey = new byte[16];
                        if (receivedKey.networkKeyByte != null)
                        {
                            Array.Copy(receivedKey.networkKeyByte.ToArray(), SecurityManager.NetworkKey, Math.Min(receivedKey.networkKeyByte.Count, 16));
                        }
                        // The key is stored in the settings entry for this controller's serial
                        // port and saved at once, before the verify step.
                        Properties.Settings.Default.NetworkKey = ZWaveHAL.StoragePerPort.StoreData(Properties.Settings.Default.NetworkKey, controller.SerialPort, SecurityManager.NetworkKey);

                        Properties.Settings.Default.Save();
                        mLogManager.LogMessage("SecurityManager.SetKey");

                        if (Properties.Settings.Default.SecurityTestEnabled && Properties.Settings.Default.IncludedNode && Properties.Settings.Default.DelayKeyVerify)
                        {
                            mLogManager.LogMessage(string.Format("Security Test enabled{0}. Delay Network Key Verify - {1} ms", SecurityManager.DisableAllTimers ? "(All Timers Disabled)" : "", Properties.Settings.Default.DelayKeyVerifyValue * 1000));
                            System.Threading.Thread.Sleep(Properties.Settings.Default.DelayKeyVerifyValue * 1000);
                        }

                        // TestMAC applies to the next secure send and is cleared in the finally
                        // block, whether or not the send throws.
                        if (Properties.Settings.Default.SecurityTestEnabled && Properties.Settings.Default.IncludedNode && Properties.Settings.Default.InvalidMACNKV)
                        {
                            mLogManager.LogMessage("Security Test enabled. Invalid MAC in Network Key Verify");
                            SecurityManager.TestMAC = Properties.Settings.Default.InvalidMACNKVValue;
                        }
                        // TestNetworkKey is set before LoadKeys so the reload uses the configured
                        // invalid key; it is cleared once the verify frame has been sent.
                        if (Properties.Settings.Default.SecurityTestEnabled && Properties.Settings.Default.IncludedNode && Properties.Settings.Default.InvalidNKV)
                        {
                            SecurityManager.TestNetworkKey = Properties.Settings.Default.InvalidNKVValue;
                            SecurityManager.LoadKeys();
                        }
                        else
                        {
                            SecurityManager.LoadKeys();
                        }
                        try
                        {
                            // Send failures are swallowed here. The state then stays
                            // KeySetReceived and the inclusion timer is not restarted.
                            try
                            {
                                // The Network Key Verify is sent secure, after LoadKeys has loaded
                                // the newly received key.
                                SendCommand(SecurityManager.CurrentController, args.SourceNodeId, new COMMAND_CLASS_SECURITY.NETWORK_KEY_VERIFY(), SubstituteModes.WithSecurity);
                                SecurityManager.CurrentState = States.KeyVerifySent;
                                SecurityManager.TestNetworkKey = null;
                                SecurityManager.StartInclusionTimer();
                            }
                            catch (Exception)
                            { }
                        }
                        finally
                        {
                            SecurityManager.TestMAC = null;
                        }
                    }
                    else
                    {
                        // On the including side, a substituted Network Key Verify is accepted only
                        // while in KeySetSent.
                        if (args.IsSubstituted && args.CommandKey == COMMAND_CLASS_SECURITY.NETWORK_KEY_VERIFY.ID && SecurityManager.CurrentState == States.KeySetSent)
                        {
                            SecurityManager.StopInclusionTimer();

                            SecurityManager.CurrentState = States.KeyVerifyRecived;
                            // When CurrentNode is present and IsSlaveApi is false, a Security
                            // Scheme Inherit is sent and the state becomes SchemeInheritSent.
                            // Otherwise the Commands Supported Get is sent directly and the state
                            // becomes SupportedCommandsGetSent.
                            if (SecurityManager.CurrentNode != null && SecurityManager.CurrentNode.IsSlaveApi == false)
                            {
                                COMMAND_CLASS_SECURITY.SECURITY_SCHEME_INHERIT schemeInherit = new COMMAND_CLASS_SECURITY.SECURITY_SCHEME_INHERIT();
                                if (Properties.Settings.Default.SecurityTestEnabled && Properties.Settings.Default.IncludingController && Properties.Settings.Default.DelaySchemeInherit)
                                {
                                    mLogManager.LogMessage(string.Format("Security Test enabled{0}. Delay Scheme Inherit - {1} ms", SecurityManager.DisableAllTimers ? "(All Timers Disabled)" : "", Properties.Settings.Default.DelaySchemeInheritValue * 1000));
                                    System.Threading.Thread.Sleep(Properties.Settings.Default.DelaySchemeInheritValue * 1000);
                                }
                                // The test flag puts the configured value, cast to byte, in place
                                // of supportedSchemeReport.
                                if (Properties.Settings.Default.SecurityTestEnabled && Properties.Settings.Default.IncludingController && Properties.Settings.Default.InvalidSchemeInherit)
                                {
                                    mLogManager.LogMessage("Security Test enabled. Invalid Scheme Inherit");
                                    schemeInherit.supportedSecuritySchemes = (byte)Properties.Settings.Default.InvalidSchemeInheritValue;
                                }
                                else
                                {
                                    schemeInherit.supportedSecuritySchemes = SecurityManager.supportedSchemeReport;
                                }
                                SendCommand(SecurityManager.CurrentController, args.SourceNodeId, schemeInherit, SubstituteModes.WithSecurity);
                                SecurityManager.CurrentState = States.SchemeInheritSent;
                                SecurityManager.StartInclusionTimer();
                            }
                            else
                            {
                                SendCommand(SecurityManager.CurrentController, args.SourceNodeId, new COMMAND_CLASS_SECURITY.SECURITY_COMMANDS_SUPPORTED_GET(), SubstituteModes.WithSecurity);
                                SecurityManager.CurrentState = States.SupportedCommandsGetSent;
                                SecurityManager.StartInclusionTimer();
                            }
                        }
                        else
                        {
                            // A Scheme Get is handled in any state and whether or not it is
                            // substituted; it moves the state to SchemeGetReceived first.
                            if (args.CommandKey == COMMAND_CLASS_SECURITY.SECURITY_SCHEME_GET.ID)
                            {
                                SecurityManager.CurrentState = States.SchemeGetReceived;
                                SecurityManager.StopInclusionTimer();

                                COMMAND_CLASS_SECURITY.SECURITY_SCHEME_GET schemeGet = (COMMAND_CLASS_SECURITY.SECURITY_SCHEME_GET)args.GetCommandValue();
                                // Only an exact match with supportedSchemeGet is answered; any
                                // other value marks the inclusion failed with the received byte in
                                // the message.
                                if (schemeGet.supportedSecuritySchemes == SecurityManager.supportedSchemeGet)
                                {
                                    COMMAND_CLASS_SECURITY.SECURITY_SCHEME_REPORT schemeReport = new COMMAND_CLASS_SECURITY.SECURITY_SCHEME_REPORT();

                                    if (Properties.Settings.Default.SecurityTestEnabled && Properties.Settings.Default.IncludedNode && Properties.Settings.Default.DelaySchemeReport)
                                    {
                                        mLogManager.LogMessage(string.Format("Security Test enabled{0}. Delay Scheme Report - {1} ms", SecurityManager.DisableAllTimers ? "(All Timers Disabled)" : "", Properties.Settings.Default.DelaySchemeReportINValue * 1000));
                                        System.Threading.Thread.Sleep(Properties.Settings.Default.DelaySchemeReportINValue * 1000);
                                    }
                                    if (Properties.Settings.Default.SecurityTestEnabled && Properties.Settings.Default.IncludedNode && Properties.Settings.Default.InvalidSchemeReport)
                                    {
                                        mLogManager.LogMessage(string.Format("Security Test enabled{0}. Invalid Scheme Report - {1}", SecurityManager.DisableAllTimers ? "(All Timers Disabled)" : "", Properties.Settings.Default.InvalidSchemeReportValue));
                                        schemeReport.supportedSecuritySchemes = (byte)Properties.Settings.Default.InvalidSchemeReportValue;
                                    }
                                    else
                                    {
                                        // Temporary keys are loaded only on the normal path. With
                                        // the invalid-report test flag set, they are not loaded
                                        // before the report is sent.
                                        if (SecurityManager.IsInclusion)
                                        {
                                            SecurityManager.LoadTemporaryKeys();
                                        }
                                        schemeReport.supportedSecuritySchemes = SecurityManager.supportedSchemeReport;
                                    }
                                    // The Scheme Report is sent unencrypted, and SchemeReportSent
                                    // is the state in which the Network Key Set is then accepted.
                                    SendCommand(SecurityManager.CurrentController, args.SourceNodeId, schemeReport, SubstituteModes.WithoutSecurity);
                                    SecurityManager.CurrentState = States.SchemeReportSent;
                                    SecurityManager.StartInclusionTimer();
                                }
                                else
                                {
                                    SecurityManager.SetFailed(string.Format("Not supported Security Scheme Get received:{0}", schemeGet.supportedSecuritySchemes));
                                }
                            }
                            else
                            {
                                // A Scheme Inherit is accepted only while in KeyVerifySent.
                                if (args.CommandKey == COMMAND_CLASS_SECURITY.SECURITY_SCHEME_INHERIT.ID && SecurityManager.CurrentState == States.KeyVerifySent)
                                {
                                    SecurityManager.StopInclusionTimer();

                                    SecurityManager.CurrentState = States.SchemeInheritReceived;
                                    COMMAND_CLASS_SECURITY.SECURITY_SCHEME_INHERIT schemeInherit = (COMMAND_CLASS_SECURITY.SECURITY_SCHEME_INHERIT)args.GetCommandValue();
                                    // Only a scheme value of 0 is accepted; any other value marks
                                    // the inclusion failed.
                                    if (schemeInherit.supportedSecuritySchemes != 0)
                                    {
                                        SecurityManager.SetFailed(string.Format("Not supported Security Scheme Inherit received:{0}", schemeInherit.supportedSecuritySchemes));
                                    }
                                    else
                                    {
                                        if (Properties.Settings.Default.SecurityTestEnabled && Properties.Settings.Default.IncludedNode && Properties.Settings.Default.DelaySchemeReportASI)
                                        {
                                            mLogManager.LogMessage(string.Format("Security Test enabled{0}. Delay Scheme Report (after Scheme Inherit)- {1} ms", SecurityManager.DisableAllTimers ? "(All Timers Disabled)" : "", Properties.Settings.Default.DelaySchemeReportASIValue * 1000));
                                            System.Threading.Thread.Sleep(Properties.Settings.Default.DelaySchemeReportASIValue * 1000);
                                        }
                                        COMMAND_CLASS_SECURITY.SECURITY_SCHEME_REPORT schemeReport = new COMMAND_CLASS_SECURITY.SECURITY_SCHEME_REPORT();
                                        schemeReport.supportedSecuritySchemes = SecurityManager.supportedSchemeReport;
                                        // The reply to the inherit goes out secure, unlike the
                                        // unencrypted report sent after a Scheme Get.
                                        SendCommand(SecurityManager.CurrentController, args.SourceNodeId, schemeReport, SubstituteModes.WithSecurity);
                                        SecurityManager.CurrentState = States.SchemeReportSecureSent;
                                        // Releases any thread waiting on the wait event; no
                                        // inclusion timer is restarted after this step.
                                        SecurityManager.WaitEventSet();
                                    }
                                }
                                else
                                {
                                    // The inclusion timer stops on any Scheme Report, before the
                                    // state checks below decide whether the frame is used.
                                    if (args.CommandKey == COMMAND_CLASS_SECURITY.SECURITY_SCHEME_REPORT.ID)
                                    {
                                        SecurityManager.StopInclusionTimer();

                                        // An unsubstituted report is used only while in
                                        // SchemeGetSent; a substituted one is used only while in
                                        // SchemeInheritSent. The two checks exclude each other.
                                        if (!args.IsSubstituted && SecurityManager.CurrentState == States.SchemeGetSent)
                                        {
                                            COMMAND_CLASS_SECURITY.SECURITY_SCHEME_REPORT schemeReport = (COMMAND_CLASS_SECURITY.SECURITY_SCHEME_REPORT)args.GetCommandValue();
                                            SecurityManager.CurrentState = States.SchemeReportReceived;
                                            // Either of the two configured report values is
                                            // accepted; anything else marks the inclusion failed.
                                            if (schemeReport.supportedSecuritySchemes == SecurityManager.supportedSchemeReport || schemeReport.supportedSecuritySchemes == SecurityManager.supportedSchemeReport1)
                                            {
                                                // The Network Key Set is sent while the temporary
                                                // keys are loaded; LoadKeys runs only after the send
                                                // succeeds.
                                                SecurityManager.LoadTemporaryKeys();

                                                COMMAND_CLASS_SECURITY.NETWORK_KEY_SET keySet = new COMMAND_CLASS_SECURITY.NETWORK_KEY_SET();
                                                if (Properties.Settings.Default.SecurityTestEnabled && Properties.Settings.Default.IncludingController && Properties.Settings.Default.DelayKeySet)
                                                {
                                                    mLogManager.LogMessage(string.Format("Security Test enabled{0}. Delay Network Key Set - {1} ms", SecurityManager.DisableAllTimers ? "(All Timers Disabled)" : "", Properties.Settings.Default.DelayKeySetValue * 1000));
                                                    System.Threading.Thread.Sleep(Properties.Settings.Default.DelayKeySetValue * 1000);
                                                }

                                                if (Properties.Settings.Default.SecurityTestEnabled && Properties.Settings.Default.IncludingController && Properties.Settings.Default.InvalidMACNKS)
                                                {
                                                    mLogManager.LogMessage("Security Test enabled. Invalid MAC in Network Key Set");
                                                    SecurityManager.TestMAC = Properties.Settings.Default.InvalidMACNKSValue;
                                                }

                                                if (Properties.Settings.Default.SecurityTestEnabled && Properties.Settings.Default.IncludingController && Properties.Settings.Default.InvalidNKS)
                                                {
                                                    mLogManager.LogMessage("Security Test enabled. Invalid Network Key Set");
                                                    // The test flag sends the configured bytes in place
                                                    // of the real network key.
                                                    keySet.networkKeyByte = new List<byte>(Properties.Settings.Default.InvalidNKSValue);
                                                }
                                                else
                                                {
                                                    keySet.networkKeyByte = new List<byte>(SecurityManager.NetworkKey);
                                                }
                                                try
                                                {
                                                    // If the send throws, the state stays
                                                    // SchemeReportReceived and the inclusion timer is
                                                    // not restarted. TestMAC is still cleared by the
                                                    // finally block.
                                                    try
                                                    {
                                                        SendCommand(SecurityManager.CurrentController, args.SourceNodeId, keySet, SubstituteModes.WithSecurity);
                                                        SecurityManager.CurrentState = States.KeySetSent;

                                                        SecurityManager.LoadKeys();
                                                        SecurityManager.StartInclusionTimer();
                                                    }
                                                    catch (Exception)
                                                    { }
                                                }
                                                finally
                                                {
                                                    SecurityManager.TestMAC = null;
                                                }
                                            }
                                            else
                                            {
                                                SecurityManager.SetFailed(string.Format("not supported Security Scheme received:{0}", schemeReport.supportedSecuritySchemes));
                                            }
                                        }
                                        if (args.IsSubstituted && SecurityManager.CurrentState == States.SchemeInheritSent)
                                        {
                                            // SchemeReportSecureReceived is set only briefly; the
                                            // Commands Supported Get follows at once and moves the
                                            // state to SupportedCommandsGetSent.
                                            SecurityManager.CurrentState = States.SchemeReportSecureReceived;
                                            SendCommand(SecurityManager.CurrentController, args.SourceNodeId, new COMMAND_CLASS_SECURITY.SECURITY_COMMANDS_SUPPORTED_GET(), SubstituteModes.WithSecurity);
                                            SecurityManager.CurrentState = States.SupportedCommandsGetSent;
                                            SecurityManager.StartInclusionTimer();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Frames from the node recorded in inclusionFailedNodeId are ignored, and a value
                // of 255 disables this whole section. For example, with 7 recorded, frames from
                // node 3 are handled and frames from node 7 are not; with 255, no frame is handled
                // here.
                if (SecurityManager.inclusionFailedNodeId != args.SourceNodeId && SecurityManager.inclusionFailedNodeId != 255)
                {
                    // Both nonce request kinds get the same Nonce Report. When both test delays
                    // are enabled, the pauses add up before the reply.
                    if (args.CommandKey == COMMAND_CLASS_SECURITY.SECURITY_NONCE_GET.ID || args.CommandKey == COMMAND_CLASS_SECURITY.SECURITY_MESSAGE_ENCAPSULATION_NONCE_GET.ID)
                    {
                        if (Properties.Settings.Default.SecurityTestEnabled && Properties.Settings.Default.IncludingController && Properties.Settings.Default.DelayNonceReportIC)
                        {
                            mLogManager.LogMessage(string.Format("Security Test enabled{0}. Delay Nonce Report - {1} ms", SecurityManager.DisableAllTimers ? "(All Timers Disabled)" : "", Properties.Settings.Default.DelayNonceReportICValue * 1000));
                            System.Threading.Thread.Sleep(Properties.Settings.Default.DelayNonceReportICValue * 1000);
                        }
                        if (Properties.Settings.Default.SecurityTestEnabled && Properties.Settings.Default.IncludedNode && Properties.Settings.Default.DelayNonceReportIN)
                        {
                            mLogManager.LogMessage(string.Format("Security Test enabled{0}. Delay Nonce Report - {1} ms", SecurityManager.DisableAllTimers ? "(All Timers Disabled)" : "", Properties.Settings.Default.DelayNonceReportINValue * 1000));
                            System.Threading.Thread.Sleep(Properties.Settings.Default.DelayNonceReportINValue * 1000);
                        }
                        COMMAND_CLASS_SECURITY.SECURITY_NONCE_REPORT response = new COMMAND_CLASS_SECURITY.SECURITY_NONCE_REPORT();

                        // A nonce is generated for the requesting node and sent back unencrypted.
                        response.nonceByte = new List<byte>(SecurityManager.GenerateNonceReport(args.SourceNodeId));

                        SendCommand(SecurityManager.CurrentController, args.SourceNodeId, response, SubstituteModes.WithoutSecurity);
                    }
                    else
                    {
                        // A substituted Commands Supported Get is answered in a single secure
                        // report, with reportsToFollow 0, listing all of the current controller's
                        // supported command classes.
                        if (args.IsSubstituted && args.CommandKey == COMMAND_CLASS_SECURITY.SECURITY_COMMANDS_SUPPORTED_GET.ID)
                        {
                            COMMAND_CLASS_SECURITY.SECURITY_COMMANDS_SUPPORTED_REPORT response = new COMMAND_CLASS_SECURITY.SECURITY_COMMANDS_SUPPORTED_REPORT();

                            response.reportsToFollow = 0;
                            response.commandClassSupport = new System.Collections.Generic.List<byte>(SecurityManager.CurrentController.SupportedCommandClasses);
                            SendCommand(SecurityManager.CurrentController, args.SourceNodeId, response, SubstituteModes.WithSecurity);
                        }
                        else
                        {
                            if (args.IsSubstituted && args.CommandKey == COMMAND_CLASS_SECURITY.SECURITY_COMMANDS_SUPPORTED_REPORT.ID)
                            {
                                // WaitEventSet releases the wait started in NodeInfoCustomAction,
                                // even when the report comes from a node other than CurrentNode.
                                SecurityManager.WaitEventSet();
                                COMMAND_CLASS_SECURITY.SECURITY_COMMANDS_SUPPORTED_REPORT report = (COMMAND_CLASS_SECURITY.SECURITY_COMMANDS_SUPPORTED_REPORT)args.GetCommandValue();
                                if (SecurityManager.CurrentNode != null && SecurityManager.CurrentNode.Id == args.SourceNodeId)
                                {
                                    // The stored classes are applied only when the report's source
                                    // matches CurrentNode; otherwise the report only releases the
                                    // wait.
                                    SecurityManager.CurrentNode.SupportedCommandClasses = StoreSecureCommandClasses(args.SourceNodeId, report.commandClassSupport.ToArray());
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
