using System;

namespace Pridevex.ZWave.Enums
{
    /// <summary>
    /// Serial API function ids (the command byte of a frame).
    /// </summary>
    public enum CommandTypes : byte
    {
        /// <summary>
        /// Cast from the command byte of a frame. A byte with no name here is logged by the parser
        /// as hex only, and none of its fields are decoded.
        /// </summary>
        CmdSerialApiGetInitData = 0x02,
        CmdSerialApiApplNodeInformation = 0x03,
        CmdApplicationCommandHandler = 0x04,
        CmdZWaveGetControllerCapabilities = 0x05,
        CmdSerialApiSetTimeouts = 0x06,
        CmdSerialApiGetCapabilities = 0x07,
        CmdSerialApiSoftReset = 0x08,
        CmdZWaveSetRFReceiveMode = 0x10,
        CmdZWaveSetSleepMode = 0x11,
        CmdZWaveSendNodeInformation = 0x12,
        CmdZWaveSendData = 0x13,
        CmdZWaveSendDataMulti = 0x14,
        CmdZWaveGetVersion = 0x15,
        CmdZWaveSendDataAbort = 0x16,
        CmdZWaveRFPowerLevelSet = 0x17,
        CmdZWaveSendDataMeta = 0x18,
        CmdZWaveSendDataMR = 0x19,
        CmdZWaveSendDataMetaMR = 0x1A,
        CmdZWaveSetRoutingInfo = 0x1B,
        CmdZWaveGetRandom = 0x1C,
        CmdMemoryGetId = 0x20,
        CmdMemoryGetByte = 0x21,
        CmdMemoryPutByte = 0x22,
        CmdMemoryGetBuffer = 0x23,
        CmdMemoryPutBuffer = 0x24,
        CmdClockSet = 0x30,
        CmdClockGet = 0x31,
        CmdClockCompare = 0x32,
        CmdRtcTimerCreate = 0x33,
        CmdRtcTimerRead = 0x34,
        CmdRtcTimerDelete = 0x35,
        CmdRtcTimerCall = 0x36,
        CmdZWaveGetNodeProtocolInfo = 0x41,
        CmdZWaveSetDefault = 0x42,
        CmdZWaveReplicationCommandComplete = 0x44,
        CmdZWaveReplicationSendData = 0x45,
        CmdZWaveAssignReturnRoute = 0x46,
        CmdZWaveDeleteReturnRoute = 0x47,
        CmdZWaveRequestNodeNeighborUpdate = 0x48,
        CmdApplicationControllerUpdate = 0x49,
        CmdZWaveAddNodeToNetwork = 0x4A,
        CmdZWaveRemoveNodeFromNetwork = 0x4B,
        CmdZWaveCreateNewPrimary = 0x4C,
        CmdZWaveControllerChange = 0x4D,
        CmdZWaveSetLearnMode = 0x50,
        CmdZWaveAssignSucReturnRoute = 0x51,
        CmdZWaveEnableSuc = 0x52,
        CmdZWaveRequestNetworkUpdate = 0x53,
        CmdZWaveSetSucNodeId = 0x54,
        CmdZWaveDeleteSucReturnRoute = 0x55,
        CmdZWaveGetSucNodeId = 0x56,
        CmdZWaveSendSucId = 0x57,
        CmdZWaveAssignReturnRouteMR = 0x58,
        CmdZWaveRediscoveryNeeded = 0x59,
        CmdZWaveRequestNodeNeighborUpdateMR = 0x5A,
        CmdZWaveAssignSucReturnRouteMR = 0x5B,
        CmdZWaveRequestNodeInfo = 0x60,
        CmdZWaveRemoveFailedNodeId = 0x61,
        CmdZWaveIsFailedNode = 0x62,
        CmdZWaveReplaceFailedNode = 0x63,
        CmdTimerStart = 0x70,
        CmdTimerRestart = 0x71,
        CmdTimerCancel = 0x72,
        CmdTimerCall = 0x73,
        CmdZWaveFirmwareUpdateNvm = 0x78,
        CmdGetRoutingTableLine = 0x80,
        CmdGetTXCounter = 0x81,
        CmdResetTXCounter = 0x82,
        CmdStoreNodeInfo = 0x83,
        CmdStoreHomeId = 0x84,
        CmdLockRouteResponse = 0x90,
        CmdZWaveSendDataRouteDemo = 0x91,
        CmdSerialApiTest = 0x95,
        CmdSerialApiSlaveNodeInfo = 0xA0,
        CmdApplicationSlaveCommandHandler = 0xA1,
        CmdZWaveSendSlaveNodeInfo = 0xA2,
        CmdZWaveSendSlaveData = 0xA3,
        CmdZWaveSetSlaveLearnMode = 0xA4,
        CmdZWaveGetVirtualNodes = 0xA5,
        CmdZWaveIsVirtualNode = 0xA6,
        CmdZWaveReservedSSD = 0xA7,
        CmdApplicationCommandHandler_Bridge = 0xA8,
        CmdZWaveSendTestFrame = 0xBE,
        CmdZWaveSetPromiscuousMode = 0xD0
    }

    /// <summary>
    /// Single-byte frames of the serial link.
    /// </summary>
    public enum HeaderTypes : byte
    {
        /// <summary>
        /// The logger treats a packet as one of these only when its payload is this single byte and
        /// equals the packet's application byte.
        /// </summary>
        ACK = 0x06,
        NAK = 0x15,
        CAN = 0x18
    }

    /// <summary>
    /// In the parser, isReq matches Request. A Response from the stick carries a single return
    /// value, while a Request from it is a callback that starts with funcID.
    /// </summary>
    public enum FrameTypes : byte
    {
        Request = 0x00,
        Response = 0x01
    }

    public enum MiscellaneousTypes : byte
    {
        /// <summary>
        /// HEADER_START has the same value as FrameTypes.Response and TransmitOptions.ACK, so only
        /// its position in the frame tells a 0x01 byte apart.
        /// </summary>
        HEADER_START = 0x01,
        CAN_MAX_ATTEMPTS = 3
    }

    /// <summary>
    /// Flags the frame layer collects while writing a frame.
    /// </summary>
    [Flags]
    public enum Z_WaveStatusCodes : byte
    {
        /// <summary>
        /// WAVE_SUCCESS is zero, so HasFlag(WAVE_SUCCESS) is always true; test for success by
        /// equality. WAVE_FAIL sets all eight bits, so HasFlag(WAVE_FAIL) holds only when every
        /// flag is set.
        /// </summary>
        WAVE_SUCCESS = 0x00,
        WAVE_LOCK = 0x01,
        WAVE_PUT = 0x02,
        WAVE_WRITE = 0x04,
        WAVE_RETRIES = 0x08,
        WAVE_REPLY_TIMEOUT = 0x10,
        WAVE_CAN = 0x20,
        WAVE_CAN_WAIT = 0x40,
        WAVE_NOACK = 0x80,
        WAVE_FAIL = 0xFF
    }

    [Flags]
    public enum TransmitOptions : byte
    {
        /// <summary>
        /// Options combine by OR; for example ACK | AutoRoute | Explore is 0x25. No member uses
        /// 0x08.
        /// </summary>
        ACK = 0x01,
        LowPower = 0x02,
        AutoRoute = 0x04,
        NoRoute = 0x10,
        Explore = 0x20
    }

    /// <summary>
    /// txStatus of a send data callback; QueueFull and TRANSMIT_FAIL_NODE_BUSY are set by the host.
    /// </summary>
    public enum TransmitStatuses : byte
    {
        CompleteOk = 0x00,
        NoAck = 0x01,
        Fail = 0x02,
        /// <summary>
        /// The host-set statuses sit at 0xFD and 0xFE, well apart from the low values, so the two
        /// groups cannot be mixed up.
        /// </summary>
        TRANSMIT_FAIL_NODE_BUSY = 0xFD,
        QueueFull = 0xFE
    }

    public enum ConnectionStatuses
    {
        /// <summary>
        /// These have no explicit values, so reordering the members changes their numbers.
        /// </summary>
        Disconnected,
        Connected,
        Failed
    }

    /// <summary>
    /// Bits of the GetControllerCapabilities answer.
    /// </summary>
    [Flags]
    public enum ControllerRoles : byte
    {
        /// <summary>
        /// Roles combine by OR; for example 0x1C is RoleSis, RoleRealPrimary and RoleSuc together.
        /// RoleNone is the empty set.
        /// </summary>
        RoleNone = 0x00,
        RoleSecondary = 0x01,
        RoleOtherNetwork = 0x02,
        RoleSis = 0x04,
        RoleRealPrimary = 0x08,
        RoleSuc = 0x10
    }

    /// <summary>
    /// Z-Wave Plus role types, as kept per node in the role type store.
    /// </summary>
    public enum RoleTypes : byte
    {
        RoleTypeCentralStaticController = 0x00,
        RoleTypeSubStaticController = 0x01,
        RoleTypePortableController = 0x02,
        RoleTypePortableReportingController = 0x03,
        RoleTypePortableSlave = 0x04,
        RoleTypeAlwaysOnSlave = 0x05,
        RoleTypeSleepingReportingSensor = 0x06,
        RoleTypeListeningDoorLockKeyPad = 0x07,
        /// <summary>
        /// RoleTypeUnknown lies outside the defined range 0x00 to 0x07, so it cannot collide with a
        /// real role type.
        /// </summary>
        RoleTypeUnknown = 0xFF
    }

    /// <summary>
    /// Status byte of add/remove node callbacks; INCLUDE_WAIT is the learn-ready state.
    /// </summary>
    public enum NodeStatuses : byte
    {
        /// <summary>
        /// These are plain values 1 to 7, not flags, so compare them by equality.
        /// </summary>
        INCLUDE_WAIT = 0x01,
        NodeFound = 0x02,
        AddingRemovingSlave = 0x03,
        AddingRemovingController = 0x04,
        ProtocolDone = 0x05,
        Done = 0x06,
        Failed = 0x07
    }

    /// <summary>
    /// Callback status of RemoveFailedNodeId.
    /// </summary>
    public enum FailedNodeStatus : byte
    {
        NodeOk = 0x00,
        Removed = 0x01,
        NotRemoved = 0x02
    }

    /// <summary>
    /// bStatus of ApplicationControllerUpdate.
    /// </summary>
    public enum ApplicationControllerUpdateStatuses : byte
    {
        /// <summary>
        /// These are not flags. 0x81, 0x82 and 0x84 all carry the 0x80 bit of RoutingPending, so a
        /// mask test for RoutingPending would also match them.
        /// </summary>
        SucId = 0x10,
        DeleteDone = 0x20,
        NewIdAssigned = 0x40,
        RoutingPending = 0x80,
        NodeInfoRequestFailed = 0x81,
        NodeInfoRequestDone = 0x82,
        NodeInfoReceived = 0x84
    }

    /// <summary>
    /// library_type byte of the GetVersion answer.
    /// </summary>
    public enum Libraries : byte
    {
        /// <summary>
        /// The parser prints this byte in hex only; cast it to this enum to get its name.
        /// </summary>
        NoLib = 0x00,
        ControllerStaticLib = 0x01,
        ControllerLib = 0x02,
        SlaveEnhancedLib = 0x03,
        SlaveLib = 0x04,
        InstallerLib = 0x05,
        SlaveRoutingLib = 0x06,
        ControllerBridgeLib = 0x07
    }

    public enum LedTypes
    {
        Green,
        Red
    }
}

namespace Pridevex.ZWave.Enums
{
    /// <summary>
    /// Callback status of RequestNodeNeighborUpdate.
    /// </summary>
    public enum RequestNeighborUpdateStatuses : byte
    {
        /// <summary>
        /// Values start at 0x21, so a zero byte is none of these statuses.
        /// </summary>
        Started = 0x21,
        Done = 0x22,
        Failed = 0x23
    }
}
