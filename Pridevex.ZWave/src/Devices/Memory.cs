using System;

namespace Pridevex.ZWave.Devices
{
    /// <summary>
    /// The stick's home id and its external EEPROM (application area), through the Serial API.
    /// </summary>
    public class Memory
    {
        private SerialController mController;

        internal Memory(SerialController controller)
        {
            mController = controller;
        }

        /// <summary>
        /// Reads the home id and the controller's own node id into the controller.
        /// </summary>
        public byte[] GetId()
        {
            return mController.GetId();
        }

        public byte[] GetBuffer(uint offset, byte length)
        {
            return mController.MemoryRequest(Enums.CommandTypes.CmdMemoryGetBuffer, (byte)(offset >> 8), (byte)offset, length);
        }

        public byte PutByte(uint offset, byte value)
        {
            return mController.MemoryRequest(Enums.CommandTypes.CmdMemoryPutByte, (byte)(offset >> 8), (byte)offset, value)[0];
        }

        /// <summary>
        /// Writes the first length bytes of buffer at offset.
        /// </summary>
        public byte PutBuffer(uint offset, byte[] buffer, uint length)
        {
            byte[] payload = new byte[length + 5];
            payload[0] = (byte)(offset >> 8);
            payload[1] = (byte)offset;
            payload[2] = (byte)(length >> 8);
            payload[3] = (byte)length;
            Array.Copy(buffer, 0, payload, 4, length);
            payload[payload.Length - 1] = SessionLayer.SequenceNumber;
            return mController.MemoryRequest(Enums.CommandTypes.CmdMemoryPutBuffer, payload)[0];
        }
    }
}
