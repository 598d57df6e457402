using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Pridevex.ZWave;
using Pridevex.ZWave.Actions;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.Events;
using Pridevex.ZWave.SecurityCustomHAL;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.ZWaveHAL.Actions;
using Pridevex.ZWave.ZWaveHAL.Operations;
using Pridevex.ZWave.ZWaveXml.Generated;
using Xunit;

namespace SELNERIO.Tests.ZWaveHal
{
    /// <summary>
    /// The HAL (013) over the core's controller and the simulated stick, with the security HAL (011)
    /// that CustomLoader finds by file name in the output folder; node 5 (door lock) is secure.
    /// </summary>
    public class HalJobsTests : IDisposable
    {
        private const TransmitOptions TX = TransmitOptions.ACK | TransmitOptions.AutoRoute | TransmitOptions.Explore;
        internal const string NETWORK_KEY = "0102030405060708090A0B0C0D0E0F10";

        private readonly ZWaveStick.ZWaveStick stick = new ZWaveStick.ZWaveStick();
        private readonly IController controller = new ZWaveManager().ApplicationLayer.CreateController();
        private readonly LogManager log = new LogManager();
        private readonly List<DeviceAppCommandHandlerEventArgs> processed = new List<DeviceAppCommandHandlerEventArgs>();
        private readonly ZWaveStick.S0Channel secureNode;

        public HalJobsTests()
        {
            secureNode = stick.Secure(5, Pridevex.Framework.Tools.FromHexString(NETWORK_KEY));
            stick.Start(0);
            controller.Open("socket:///127.0.0.1:" + stick.Port);
            // As the program's SetUpController does: controller data, the HAL and its views, then
            // incoming commands are processed.
            controller.GetNodes();
            controller.GetControllerCapabilities();
            controller.Memory.GetId();
            ExceptionManager exceptions = new ExceptionManager(ex => { });
            XmlDataManager xml = new XmlDataManager();
            CustomLoader.Instance.Initialize(controller, controller.SerialPort, log, exceptions, xml, NETWORK_KEY);
            CustomLoader.NodesViewActions.Initialize(log, exceptions, xml);
            CustomLoader.ControllerViewActions.Initialize(log, exceptions, xml);
            CustomLoader.AssociationsViewActions.Initialize(log, exceptions, xml);
            CustomLoader.PollViewActions.Initialize(log, exceptions, xml);
            CustomLoader.CommandClassViewActions.Initialize(log, exceptions, xml);
            CustomLoader.Instance.ResumeProcessACH();
            CustomLoader.Instance.OnProcessApplicationCommandHandler += onProcessed;
        }

        public void Dispose()
        {
            CustomLoader.Instance.OnProcessApplicationCommandHandler -= onProcessed;
            CustomLoader.Instance.Close();
            controller.Close();
            stick.Stop();
        }

        private void onProcessed(DeviceAppCommandHandlerEventArgs args)
        {
            lock (processed)
            {
                processed.Add(args);
                Monitor.PulseAll(processed);
            }
        }

        private DeviceAppCommandHandlerEventArgs waitProcessed(byte commandClass, byte command)
        {
            lock (processed)
            {
                for (int i = 0; ; i++)
                {
                    DeviceAppCommandHandlerEventArgs found = processed.FirstOrDefault(a => a.CommandClassKey == commandClass && a.CommandKey == command);
                    if (found != null || i >= 75)
                        return found;
                    Monitor.Wait(processed, 200);
                }
            }
        }

        [Fact]
        public void initializeLoadsSecurityHalOverTheController()
        {
            Assert.IsType<EntryPointHAL>(CustomLoader.Instance);
            Assert.IsType<NodesViewSecurityActions>(CustomLoader.NodesViewActions);
            // The security HAL's node information went to the stick, and the stick's frames reach
            // the HAL's handlers.
            Assert.Contains(COMMAND_CLASS_SECURITY.ID, controller.SupportedCommandClasses);
            stick.WakeUp(6);
            DeviceAppCommandHandlerEventArgs wakeUp = waitProcessed(COMMAND_CLASS_WAKE_UP.ID, COMMAND_CLASS_WAKE_UP.WAKE_UP_NOTIFICATION.ID);
            Assert.NotNull(wakeUp);
            Assert.Equal(6, wakeUp.SourceNodeId);
        }

        [Fact]
        public void initializeWithoutAKeyKeepsTheKeyStoredForThePort()
        {
            // As SetUpController() without a network key does, after a start that stored one.
            CustomLoader.Instance.Initialize(controller, controller.SerialPort, log, new ExceptionManager(ex => { }), new XmlDataManager(), null);

            Assert.Equal(TransmitStatuses.CompleteOk, CustomLoader.NodesViewActions.SendCommand(controller, 5, new COMMAND_CLASS_DOOR_LOCK_V2.DOOR_LOCK_OPERATION_GET(), SubstituteModes.WithSecurity));
            Assert.Equal(new byte[] { 0x62, 0x02 }, secureNode.Decrypted.Single());
        }

        [Fact]
        public void sendDataOperationAndRequestReportReachANode()
        {
            COMMAND_CLASS_BASIC.BASIC_SET set = new COMMAND_CLASS_BASIC.BASIC_SET();
            set.value = 0x30;
            SendDataOperation operation = new SendDataOperation(log, 3, set, TX);
            Assert.Equal(ActionStates.OK, CustomLoader.Instance.Execute(operation).State);
            Assert.Equal(TransmitStatuses.CompleteOk, operation.TxStatus);
            Assert.Equal(0x30, stick.Node(3).Level);

            ActionResult result = CustomLoader.ControllerViewActions.RequestData(controller, 3, new COMMAND_CLASS_BASIC.BASIC_GET(), new COMMAND_CLASS_BASIC.BASIC_REPORT(), TX, 5000);
            Assert.Equal(ActionStates.OK, result.State);
            Assert.Equal(new byte[] { 0x20, 0x03, 0x30 }, result.ResponseData.Take(3).ToArray());

            // An unplugged node gets no acknowledge.
            Assert.NotEqual(TransmitStatuses.CompleteOk, CustomLoader.NodesViewActions.SendCommand(controller, 8, new COMMAND_CLASS_BASIC.BASIC_GET(), SubstituteModes.Undefined));
        }

        [Fact]
        public void crc16EncapsulationCarriesTheCommandOnce()
        {
            // The Z-Wave specification's example: Basic Get in CRC-16 encapsulation.
            Assert.Equal(TransmitStatuses.CompleteOk, CustomLoader.CommandClassViewActions.SendCRC16Command(controller, new DeviceInfo(3), new byte[] { 0x20, 0x02 }));
            Assert.Equal(new byte[] { 0x56, 0x01, 0x20, 0x02, 0x4D, 0x26 }, stick.Node(3).Received.Last());
        }

        [Fact]
        public void logKeepsTheHalMessagesForItsView()
        {
            log.Get();
            // The unplugged node gives no node information.
            CustomLoader.NodesViewActions.NodeInfoAction(controller, 8, new DeviceInfo(8));
            Assert.Contains(": Request Node information from the network failed...", log.Get());
        }

        [Fact]
        public void securitySendReachesSecureNodeAndItsReplyIsDecrypted()
        {
            TransmitStatuses status = CustomLoader.NodesViewActions.SendCommand(controller, 5, new COMMAND_CLASS_DOOR_LOCK_V2.DOOR_LOCK_OPERATION_GET(), SubstituteModes.WithSecurity);
            Assert.Equal(TransmitStatuses.CompleteOk, status);
            // The node decrypted the get (nonce get, encapsulation)...
            Assert.Equal(new byte[] { 0x62, 0x02 }, secureNode.Decrypted.Single());
            // ...and its encapsulated report came back decrypted by 011.
            DeviceAppCommandHandlerEventArgs report = waitProcessed(COMMAND_CLASS_DOOR_LOCK_V2.ID, COMMAND_CLASS_DOOR_LOCK_V2.DOOR_LOCK_OPERATION_REPORT.ID);
            Assert.NotNull(report);
            Assert.True(report.IsSubstituted);
            Assert.Equal(5, report.SourceNodeId);
        }
    }
}
