using System;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.Events;
using Pridevex.ZWave.Logging;
using Pridevex.ZWave.PortLayer;

namespace Pridevex.ZWave
{
    /// <summary>
    /// A Serial API frame: type, command byte and payload.
    /// </summary>
    public interface IDataFrame
    {
        byte Command { get; set; }
        FrameTypes Type { get; set; }
        byte[] GetPayload();
    }
}

namespace Pridevex.ZWave.RfPacket
{
    /// <summary>
    /// Frames the byte stream of an <see cref="ITransportLayer"/> into Serial API frames.
    /// </summary>
    public interface IFrameLayer
    {
        event FrameReceivedEventHandler FrameReceived;
        event FrameReceivedEventHandler AcknowledgeReceived;
        event ExceptionReceivedEventHandler ExceptionReceived;
        bool IsRemoteSerialApi { get; set; }
        void Init(ITransportLayer transportLayer, LogPacketDelegate logDataSource);
        void Open(string portName);
        void Close();
        void stop();
        IDataFrame CreateDataFrame(FrameTypes frameType, byte commandType, params byte[] parameters);
        int Write(IDataFrame frame);
    }
}
