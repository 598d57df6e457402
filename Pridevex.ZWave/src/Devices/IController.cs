using System;
using System.Collections.Generic;
using Pridevex.ZWave.Actions;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.Events;

namespace Pridevex.ZWave.Devices
{
    /// <summary>
    /// The Z-Wave controller (USB stick) behind a COM port or a remote Serial API socket.
    /// </summary>
    public interface IController : IDisposable
    {
        byte Id { get; set; }
        byte[] HomeId { get; }
        string SerialPort { get; }
        ConnectionStatuses ConnectionStatus { get; }
        ControllerRoles NetworkRole { get; }
        byte SucNodeId { get; }
        List<IDeviceInfo> IncludedNodes { get; }
        VersionInfo Version { get; }
        /// <summary>
        /// The stick's EEPROM, which CommandClassesStore uses unless it is set to external storage.
        /// </summary>
        Memory Memory { get; }
        CommandClassesStore CommandClassesStore { get; }
        CommandClassesStore RoleTypesStore { get; }

        event NodeStatusChangedEventHandler NodeStatusChanged;
        event ControllerUpdatedEventHandler ControllerUpdated;
        event CommunicationFailedEventHandler communicationFailed;
        event DeviceAppCommandHandlerEventHandler ApplicationCommandHandlerEvent;

        void Open(string portName);
        void Close();
        VersionInfo GetVersion();
        List<IDeviceInfo> GetNodes();
        List<byte> GetNodeIds();
        byte[] GetCapabilities();
        bool IsSupportedSerialApiCommand(byte commandType);
        ControllerRoles GetControllerCapabilities();
        byte GetSUCNodeID();
        IDeviceInfo GetProtocolInfo(byte nodeId, bool checkIfVirtual);
        IDeviceInfo RequestNodeInfo(byte nodeId);
        byte[] GetRoutingInfo(byte nodeId, int removeBad, int removeNonReps);
        void SetNodeInformation(bool isListening, byte generic, byte specific, byte[] nodeParameters);
        void ReplicationReceiveComplete();

        TransmitStatuses SendDataMeta(byte nodeId, byte[] data, TransmitOptions txOptions);
        TransmitStatuses SendDataMulti(List<byte> nodeIds, byte[] data, TransmitOptions txOptions);
        void ExecuteActionAsync(ActionBase action);
        ByteIndex[] CreateACHandler(byte nodeId, byte cmdClass, byte cmd);
        byte[] GetACHandlerData(byte[] data);
        void raiseComFailed(byte nodeId, string command);

        IDeviceInfo AddNodeToNetwork();
        IDeviceInfo AddNodeToNetworkWide();
        void NodeAddedProtocolDone();
        IDeviceInfo RemoveNodeFromNetwork();
        void StopRequest(byte commandType);

        void SetDefault();
        bool IsFailedNode(byte nodeId);
        FailedNodeStatus RemoveFailedNodeID(byte nodeId);
        bool AssignReturnRoute(byte nodeId, byte destId);
        bool DeleteReturnRoute(byte nodeId);
        bool EnableSUC(bool enable, byte capabilities);
        bool RequestNetworkUpdate();
        /// <summary>
        /// In SerialController, Started callbacks are skipped and a timeout gives Failed.
        /// </summary>
        RequestNeighborUpdateStatuses RequestNodeNeighborUpdate(byte nodeId);
        /// <summary>
        /// Chip type and revision as reported in the init data.
        /// </summary>
        byte ChipType { get; }
        byte ChipRevision { get; }

        /// <summary>
        /// The command classes the stick advertises (the last SetNodeInformation).
        /// </summary>
        byte[] SupportedCommandClasses { get; }
        /// <summary>
        /// Sees each frame the stick sends before anything else does, and may hand back one that
        /// replaces it (e.g. the decrypted form of a security-encapsulated command).
        /// </summary>
        SubstituteReceivedDelegate SubstituteReceived { get; set; }

        event LearnModeStatusChangedEventHandler LearnModeStatusChanged;
        /// <summary>
        /// In SerialController this returns RoutingSelf once the stick joins a network, otherwise
        /// Disable. With enable false it returns without waiting.
        /// </summary>
        LearnMode SetLearnMode(bool enable);
        IDeviceInfo ControllerChange(ControllerChangeMode mode);
        IDeviceInfo CreateNewPrimaryCtrl(CreateNewPrimaryControllerMode mode);
        /// <summary>
        /// Null when the stick refuses or reports failure.
        /// </summary>
        IDeviceInfo ReplaceFailedNode(byte nodeId);
        /// <summary>
        /// When nodeId is the stick's own id, only the immediate response is used and no callback
        /// is awaited.
        /// </summary>
        SetSucReturnValue SetSUCNodeID(byte nodeId, bool sucState, TransmitOptions txOptions, byte capabilities);
        /// <summary>
        /// Shorthand for SetSUCNodeID with the stick's own id and no transmit options.
        /// </summary>
        SetSucReturnValue SetSelfAsSUC(bool sucState, byte capabilities);
    }

    /// <summary>
    /// The answer to GetVersion, with the application version from GetCapabilities.
    /// </summary>
    public class VersionInfo
    {
        public string Text;
        public Libraries Library;
        public byte ZWaveProtocolVersion;
        public byte ZWaveProtocolSubVersion;
        public byte ZWaveApplicationVersion;
        public byte ZWaveApplicationSubVersion;
    }
}
