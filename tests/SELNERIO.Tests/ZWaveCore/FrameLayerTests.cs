using System.Collections.Generic;
using Pridevex.ZWave.Events;
using Pridevex.ZWave.PortLayer;
using Pridevex.ZWave.SerialPortFrame;
using Xunit;

namespace SELNERIO.Tests.ZWaveCore
{
    /// <summary>
    /// 012's frame layer on serial framing, fed bytes through a transport that records its writes.
    /// </summary>
    public class FrameLayerTests
    {
        private class RecordingTransport : ITransportLayer
        {
            public readonly List<byte> Written = new List<byte>();
            public event DataReceivedEventHandler DataReceived;
            public void Open(string portName) { }
            public void Close() { }
            public int Write(byte[] data) { Written.AddRange(data); return data.Length; }
            /// <summary>
            /// Hands the bytes to the layer on the calling thread, so the asserts that follow
            /// already see its answer.
            /// </summary>
            public void Receive(params byte[] data) { DataReceived(new DataReceivedEventArgs(data)); }
        }

        [Fact]
        public void aFrameWithABadChecksumIsRefusedWithNak()
        {
            RecordingTransport transport = new RecordingTransport();
            FrameLayer layer = new FrameLayer();
            // Packets are ignored here; received frames are checked through FrameReceived instead.
            layer.Init(transport, packet => { });
            layer.Open("COM1");
            List<FrameReceivedEventArgs> frames = new List<FrameReceivedEventArgs>();
            layer.FrameReceived += frames.Add;

            // SOF, length 4, response, GetSucNodeId, SUC node 1, checksum
            byte checksum = 0xFF ^ 0x04 ^ 0x01 ^ 0x56 ^ 0x01;
            // XOR with 0x5A spoils the checksum. The layer must answer NAK (0x15) and pass no
            // frame on.
            transport.Receive(0x01, 0x04, 0x01, 0x56, 0x01, (byte)(checksum ^ 0x5A));
            Assert.Equal(new byte[] { 0x15 }, transport.Written);
            Assert.Empty(frames);

            // The same bytes with the right checksum get ACK (0x06) and exactly one frame.
            transport.Receive(0x01, 0x04, 0x01, 0x56, 0x01, checksum);
            Assert.Equal(new byte[] { 0x15, 0x06 }, transport.Written);
            Assert.Equal(0x56, Assert.Single(frames).CommandType);
            layer.stop();
        }
    }
}
