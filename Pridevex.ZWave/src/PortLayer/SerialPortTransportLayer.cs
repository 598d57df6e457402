using System;
using System.IO.Ports;
using Pridevex.ZWave.PortLayer;

namespace Pridevex.ZWave.SerialPortTransport
{
    /// <summary>
    /// The stick on a COM port: 115200 8N1, as the Serial API asks.
    /// </summary>
    public class SerialPortTransportLayer : ITransportLayer
    {
        private SerialPort mPort;

        public event DataReceivedEventHandler DataReceived;

        public void Open(string portName)
        {
            mPort = new SerialPort(portName, 115200, Parity.None, 8, StopBits.One);
            mPort.DataReceived += delegate
            {
                // An error in the read or in a DataReceived handler is swallowed here, and that
                // chunk of bytes is lost.
                try
                {
                    // Read may return fewer bytes than BytesToRead reported, so the array is
                    // trimmed to the count read.
                    byte[] buffer = new byte[mPort.BytesToRead];
                    int read = mPort.Read(buffer, 0, buffer.Length);
                    if (read > 0 && DataReceived != null)
                    {
                        Array.Resize(ref buffer, read);
                        DataReceived(new DataReceivedEventArgs(buffer));
                    }
                }
                catch (Exception)
                {
                }
            };
            mPort.Open();
        }

        public void Close()
        {
            if (mPort != null)
                mPort.Close();
        }

        public int Write(byte[] data)
        {
            mPort.Write(data, 0, data.Length);
            return data.Length;
        }
    }
}
