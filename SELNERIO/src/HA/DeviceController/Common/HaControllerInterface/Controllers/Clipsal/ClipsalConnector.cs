/*
 * Defines StreamInfo, which holds one Clipsal stream's state: its clipsalStreamType, its
 * NetworkStream, a byte buffer and a message string.
 */
using System;
using System.Net.Sockets;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface.Controllers.Clipsal
{
    public class StreamInfo
    {
        public clipsalStreamType streamType { get; set; }
        public NetworkStream streamObject { get; set; }
        public Byte[] streamBuffer { get; set; }
        public string streamMessage { get; set; }
    }
    /// <summary>
    /// Distinguishes the control, event and status streams held in a StreamInfo.
    /// </summary>
    public enum clipsalStreamType
    {
        controlStream,
        eventStream,
        statusStream
    };

}
