using System;

namespace Pridevex.ZWave.PortLayer
{
    public delegate void DataReceivedEventHandler(DataReceivedEventArgs e);

    public class DataReceivedEventArgs : EventArgs
    {
        public byte[] Data;

        public DataReceivedEventArgs(byte[] data)
        {
            Data = data;
        }
    }

    /// <summary>
    /// The byte stream under the frame layer: a serial port or a TCP connection.
    /// </summary>
    public interface ITransportLayer
    {
        event DataReceivedEventHandler DataReceived;
        void Open(string portName);
        void Close();
        int Write(byte[] data);
    }
}
