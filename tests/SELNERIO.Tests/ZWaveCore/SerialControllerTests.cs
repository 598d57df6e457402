using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Pridevex.ZWave;
using Pridevex.ZWave.Actions;
using Pridevex.ZWave.Application;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.Events;
using Xunit;

namespace SELNERIO.Tests.ZWaveCore
{
    /// <summary>
    /// Drives the Pridevex.ZWave controller against the simulated stick (stubs/ZWaveStick) over its
    /// remote Serial API socket: 2 switch, 3 dimmer, 4 thermostat, 8 unplugged switch.
    /// </summary>
    public class SerialControllerTests : IDisposable
    {
        private const TransmitOptions TX = TransmitOptions.ACK | TransmitOptions.AutoRoute | TransmitOptions.Explore;

        /// <summary>
        /// Start(0) is paired with stick.Port below, so the socket port is read from the stick
        /// rather than fixed.
        /// </summary>
        private readonly ZWaveStick.ZWaveStick stick = new ZWaveStick.ZWaveStick();
        private readonly IController controller = new ZWaveManager().ApplicationLayer.CreateController();
        private readonly XmlDataManager xml = new XmlDataManager();
        private readonly List<DeviceAppCommandHandlerEventArgs> received = new List<DeviceAppCommandHandlerEventArgs>();
        /// <summary>
        /// Each Set releases one wait. nextReport therefore waits for a new command, not for one an
        /// earlier test step already saw.
        /// </summary>
        private readonly AutoResetEvent receivedSignal = new AutoResetEvent(false);

        public SerialControllerTests()
        {
            stick.Start(0);
            controller.ApplicationCommandHandlerEvent += args =>
            {
                lock (received)
                    received.Add(args);
                receivedSignal.Set();
            };
            controller.Open("socket:///127.0.0.1:" + stick.Port);
        }

        public void Dispose()
        {
            controller.Close();
            stick.Stop();
        }

        private CommandClassValue nextReport()
        {
            // Fails after 2 seconds if the node never reports.
            Assert.True(receivedSignal.WaitOne(2000), "no application command came back");
            DeviceAppCommandHandlerEventArgs args;
            lock (received)
                args = received.Last();
            CommandClassValue[] values;
            // The parser expects the command class and command bytes in front of the payload, so
            // they are put back before the buffer.
            xml.ParseApplicationObject(new[] { args.CommandClassKey, args.CommandKey }.Concat(args.CommandBuffer).ToArray(), out values);
            // Single throws if the bytes parse to no value or to several.
            return values.Single();
        }

        [Fact]
        public void readsVersionAndNodeList()
        {
            VersionInfo version = controller.GetVersion();
            // controller.Id is only checked after this call.
            controller.Memory.GetId();
            List<IDeviceInfo> nodes = controller.GetNodes();

            Assert.Equal(Libraries.ControllerStaticLib, version.Library);
            Assert.Equal(4, version.ZWaveProtocolVersion);
            Assert.Equal(5, version.ZWaveProtocolSubVersion);
            Assert.Equal(1, controller.Id);
            // The unplugged node 8 is still listed, because the list comes from the stick, not
            // from the nodes.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, nodes.Select(n => n.Id));
            Assert.Equal(0x10, nodes.Single(n => n.Id == 2).Generic);
            Assert.True(nodes.Single(n => n.Id == 2).IsListening);
            Assert.False(nodes.Single(n => n.Id == 5).IsListening);
        }

        [Fact]
        public void requestsANodesInfo()
        {
            IDeviceInfo node = controller.RequestNodeInfo(4);

            Assert.Equal(0x08, node.Generic);
            Assert.Equal(new byte[] { 0x40, 0x43, 0x31, 0x86, 0x72 }, node.SupportedCommandClasses);
        }

        [Fact]
        public void setsAndGetsABinarySwitch()
        {
            Assert.Equal(TransmitStatuses.CompleteOk, controller.SendDataMeta(2, xml.FillCommand("COMMAND_CLASS_SWITCH_BINARY", "SWITCH_BINARY_SET", new byte[] { 0xFF }), TX));
            Assert.Equal(TransmitStatuses.CompleteOk, controller.SendDataMeta(2, xml.FillCommand("COMMAND_CLASS_SWITCH_BINARY", "SWITCH_BINARY_GET", null), TX));

            CommandClassValue report = nextReport();
            Assert.Equal(2, received.Last().SourceNodeId);
            Assert.Equal("SWITCH_BINARY_REPORT", report.CommandValue.CommandDefinition.Name);
            Assert.Equal(0xFF, report.CommandValue.ParamValues[0].ByteValueList[0]);
        }

        [Fact]
        public void setsAndGetsAMultilevelSwitch()
        {
            Assert.Equal(TransmitStatuses.CompleteOk, controller.SendDataMeta(3, xml.FillCommand("COMMAND_CLASS_SWITCH_MULTILEVEL", "SWITCH_MULTILEVEL_SET", new byte[] { 40 }), TX));
            Assert.Equal(TransmitStatuses.CompleteOk, controller.SendDataMeta(3, xml.FillCommand("COMMAND_CLASS_SWITCH_MULTILEVEL", "SWITCH_MULTILEVEL_GET", null), TX));

            CommandClassValue report = nextReport();
            Assert.Equal(3, received.Last().SourceNodeId);
            Assert.Equal("SWITCH_MULTILEVEL_REPORT", report.CommandValue.CommandDefinition.Name);
            Assert.Equal(40, report.CommandValue.ParamValues[0].ByteValueList[0]);
        }

        /// <summary>
        /// A send that waits for the node's report, as 013's RequestDataOperation does.
        /// </summary>
        private class RequestAction : ActionBase
        {
            private readonly IController controller;
            private readonly byte nodeId;
            private readonly byte[] data;

            public RequestAction(IController controller, byte nodeId, byte[] data)
            {
                this.controller = controller;
                this.nodeId = nodeId;
                this.data = data;
            }

            public override ActionHandlerResult Start()
            {
                base.Start();
                // The sequence number is taken once and sent as the last byte of the frame.
                byte seqNo = SessionLayer.SequenceNumber;
                // The handler matches the reply by the sent command class (data[0]) and command
                // 0x03. So {0x25, 0x02} is answered by {0x25, 0x03, ...}.
                Handlers.Add(new ActionHandler(controller.CreateACHandler(nodeId, data[0], 0x03), frame =>
                {
                    Result.ResponseData = controller.GetACHandlerData(frame);
                    // Completing here ends the action before its timeout, carrying the report
                    // bytes.
                    return SetCompleted();
                }));
                // Send-data layout: node, length, data, transmit options, sequence number. For
                // node 2 that is 02 02 25 02 TX seqNo.
                return SetHandled(FrameTypes.Request, CommandTypes.CmdZWaveSendData,
                    new[] { nodeId, (byte)data.Length }.Concat(data).Concat(new[] { (byte)TX, seqNo }).ToArray());
            }
        }

        [Fact]
        public void anActionEndsWithTheReportOrExpires()
        {
            RequestAction get = new RequestAction(controller, 2, new byte[] { 0x25, 0x02 });
            RequestAction lost = new RequestAction(controller, 8, new byte[] { 0x25, 0x02 });
            // Node 8 never answers, so a short timeout lets this action expire within the test.
            lost.TimeoutMs = 300;

            // Both actions run at once; the answered one must complete while the lost one is still
            // pending.
            controller.ExecuteActionAsync(get);
            controller.ExecuteActionAsync(lost);

            Assert.True(get.WaitForCompletedSignal());
            Assert.Equal(ActionStates.OK, get.Result.State);
            Assert.Equal(new byte[] { 0x25, 0x03, 0x00 }, get.Result.ResponseData);
            Assert.True(lost.WaitForCompletedSignal());
            Assert.Equal(ActionStates.Expired, lost.Result.State);
        }

        [Fact]
        public void aNodeThatDoesNotAnswerFailsWithoutAcknowledge()
        {
            // The unplugged node gives NoAck, no node information and no application command
            // within 200 ms.
            Assert.Equal(TransmitStatuses.NoAck, controller.SendDataMeta(8, xml.FillCommand("COMMAND_CLASS_BASIC", "BASIC_GET", null), TX));
            Assert.Null(controller.RequestNodeInfo(8));
            Assert.False(receivedSignal.WaitOne(200));
        }

        [Fact]
        public void aClassStoredAgainAfterClearingIsKeptOnTheStick()
        {
            CommandClassesStore store = controller.CommandClassesStore;
            // Loads the stick's current data first, so the stores below work on what the stick
            // holds.
            store.Load();
            store.Store(2, 0x25);
            store.ClearEEPROMData();
            // Storing the class again after clearing must leave exactly one entry, not none and
            // not a duplicate.
            store.Store(2, 0x25);
            store.Load();
            Assert.Equal(new byte[] { 0x25 }, store.CmdClasses(2));
        }
    }
}
