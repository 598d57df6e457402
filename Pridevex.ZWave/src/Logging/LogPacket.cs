using System;

namespace Pridevex.ZWave.Logging
{
    public delegate void LogPacketDelegate(LogPacket packet);

    /// <summary>
    /// One frame or header byte as it went to or came from the stick, for the log.
    /// </summary>
    public class LogPacket
    {
        public byte[] Payload;
        public bool IsPut;
        public bool IsRequest;
        public DateTime Timestamp;
        public byte ApplicationByte;
        public Type EnumType;

        public LogPacket(byte[] payload, bool isPut, bool isRequest, DateTime timestamp, byte applicationByte, Type enumType)
        {
            Payload = payload;
            IsPut = isPut;
            IsRequest = isRequest;
            Timestamp = timestamp;
            ApplicationByte = applicationByte;
            EnumType = enumType;
        }

        /// <summary>
        /// e.g. "-> 13-CmdZWaveSendData nodeID=02; pData=25 02 ; ..."
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} {1} {2}", IsPut ? "->" : "<-",
                SerialApiParser.GetApplicationString(ApplicationByte, Payload, EnumType),
                SerialApiParser.GetParameterString(ApplicationByte, Payload, IsPut, IsRequest));
        }
    }
}
