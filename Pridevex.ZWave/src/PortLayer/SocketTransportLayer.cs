using System;
using System.Net.Sockets;
using System.Threading;

namespace Pridevex.ZWave.PortLayer
{
    /// <summary>
    /// A remote Serial API reached over TCP; portName is "host:port".
    /// </summary>
    public class SocketTransportLayer : ITransportLayer
    {
        private TcpClient mClient;
        private NetworkStream mStream;

        public event DataReceivedEventHandler DataReceived;

        public void Open(string portName)
        {
            // The last colon splits host from port, so "localhost:4901" connects to localhost on
            // port 4901. Without a colon, Substring throws.
            int colon = portName.LastIndexOf(':');
            mClient = new TcpClient();
            // Small writes, such as single ACK bytes, are sent at once instead of being batched.
            mClient.NoDelay = true;
            mClient.Connect(portName.Substring(0, colon), int.Parse(portName.Substring(colon + 1)));
            mStream = mClient.GetStream();
            Thread reader = new Thread(ReadLoop);
            reader.IsBackground = true;
            reader.Start(mStream);
        }

        private void ReadLoop(object state)
        {
            NetworkStream stream = (NetworkStream)state;
            byte[] buffer = new byte[256];
            try
            {
                int read;
                // Read returns 0 when the peer closes, which ends the loop. A local Close makes
                // Read throw, and the catch ends the thread quietly.
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    byte[] data = new byte[read];
                    Array.Copy(buffer, data, read);
                    if (DataReceived != null)
                        DataReceived(new DataReceivedEventArgs(data));
                }
            }
            catch (Exception)
            {
            }
        }

        public void Close()
        {
            if (mClient != null)
                mClient.Close();
        }

        public int Write(byte[] data)
        {
            mStream.Write(data, 0, data.Length);
            return data.Length;
        }
    }
}
