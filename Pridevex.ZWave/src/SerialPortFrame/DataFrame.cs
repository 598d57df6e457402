using System;
using System.Collections.Generic;
using Pridevex.ZWave.Enums;
using Pridevex.Framework;

namespace Pridevex.ZWave.SerialPortFrame
{
    internal class DataFrame : IDataFrame
    {
        // Frame BUFFER SIZE
        private const int BUFFER_SIZE = 200; //works up to packets of 200 bytes which is a lot for Z-Wave

        // fram parser positions
        private const int IDX_HEADER = 0x00;
        private const int IDX_LENGTH = 0x01;
        private const int IDX_TYPE = 0x02;
        private const int IDX_CMD = 0x03;
        private const int IDX_DATA = 0x04;

        bool mIsRemoteSerialApi;
        public bool IsRemoteSerialApi
        {
            get { return mIsRemoteSerialApi; }
            set { mIsRemoteSerialApi = value; }
        }

        private byte[] payloadBuffer = null;
        private byte payloadIdx = 0;

        private byte cmd;
        private FrameTypes type;

        private DateTime timestamp;

        public bool ToStringShowCmdAsEnum = true;

        /// <summary>
        /// Constructor
        /// Used when receiving a frame
        /// </summary>
        public DataFrame(bool isRemoteSerialApi)
        {
            this.mIsRemoteSerialApi = isRemoteSerialApi;
            timestamp = System.DateTime.Now;
            this.payloadBuffer = new byte[BUFFER_SIZE];
        }

        /// <summary>
        /// Constructor
        /// Used when sendind a frame
        /// </summary>
        public DataFrame(byte payloadSize, bool isRemoteSerialApi)
        {
            this.mIsRemoteSerialApi = isRemoteSerialApi;
            timestamp = System.DateTime.Now;
            this.payloadBuffer = new byte[payloadSize];
        }

        /// <summary>
        /// Add one byte to payload
        /// </summary>
        /// <param name="data">Byte to be added to payload</param>
        /// <returns>True for success</returns>
        public bool AddPayload(byte data)
        {
            if (payloadIdx > (payloadBuffer.Length - 1)) return false;
            payloadBuffer[payloadIdx++] = data;

            return true;
        }

        /// <summary>
        /// Add an array of bytes to payload
        /// </summary>
        /// <param name="data">Byte array to be added to payload</param>
        /// <returns>True for success</returns>
        public bool AddPayload(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("data");
            // This check matches the single-byte overload, so an array can fill the buffer up to
            // its last free slot. For a 200-byte buffer that is empty, at most 200 bytes are
            // accepted.
            if ((payloadIdx + data.Length) > payloadBuffer.Length)
                return false;

            data.CopyTo(payloadBuffer, payloadIdx);
            // The cast wraps past 255, but the length check above keeps the index at or below the
            // buffer size.
            payloadIdx = (byte)(payloadIdx + data.Length);

            return true;
        }
        /// <summary>
        /// Get the frame payload buffer
        /// </summary>
        /// <returns>Frame payload buffer</returns>
        public byte[] GetPayloadBuffer()
        {
            return payloadBuffer;
        }

        /// <summary>
        /// Set command IApplicationLayer.COMMAND type
        /// </summary>
        public byte Command
        {
            get { return cmd; }
            set { cmd = value; }
        }
        /// <summary>
        /// Get/Set frame FrameTypes type
        /// </summary>
        public FrameTypes Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Check if frame payload is full
        /// </summary>
        /// <returns>True if frame payload is full</returns>
        public bool IsPayloadFull()
        {
            // A receiving frame is sized to its declared payload length, so this turns true right
            // after the last expected byte. With a zero-length payload it is already true before
            // any data arrives.
            return payloadIdx > (payloadBuffer.Length - 1);
        }

        /// <summary>
        /// Check if checksum is correct
        /// </summary>
        /// <param name="checksum">The checkum reported with the frame</param>
        /// <returns></returns>
        public bool IsChecksumValid(byte checksum)
        {
            // Remote serial API frames carry no checksum byte, so any value is accepted here.
            if (IsRemoteSerialApi)
                return true;

            return calculateChecksum() == checksum;
        }

        /// <summary>
        /// Convert frame to string
        /// Results in frame like: "01 0A 00 04 00 ..."
        /// </summary>
        /// <returns>Frame as string</returns>
        public override string ToString()
        {
            return Tools.GetHex(GetFrameBuffer());
        }

        /// <summary>
        /// Get the frame buffer
        /// Buffer is a byte array containing a valid frame
        /// Used when sending a frame
        /// </summary>
        /// <returns></returns>
        public byte[] GetFrameBuffer()
        {
            byte[] frame;
            if (IsRemoteSerialApi)
            {
                // The remote serial API frame has no start byte and no checksum: length, type,
                // command, then payload. The length byte counts itself, type and command, so a
                // 2-byte payload gives a length of 5.
                frame = new byte[payloadIdx + 3];
                frame[0] = (byte)(payloadIdx + 3);
                frame[1] = (byte)Type;
                frame[2] = cmd;
                Array.Copy(payloadBuffer, 0, frame, 3, payloadIdx);
            }
            else
            {
                // The full frame is start byte, length, type, command, payload and checksum, which
                // is the payload plus 5 bytes. The length byte counts itself, type and command but
                // not the start byte or checksum, so a 2-byte payload gives a length of 5 in a
                // 7-byte frame.
                frame = new byte[payloadIdx + 5];
                frame[0] = (byte)MiscellaneousTypes.HEADER_START; // SOF
                frame[1] = (byte)(payloadIdx + 3);
                frame[2] = (byte)Type;
                frame[3] = cmd;
                Array.Copy(payloadBuffer, 0, frame, 4, payloadIdx);
                frame[frame.Length - 1] = calculateChecksum();
            }

            return frame;

        }

        /// <summary>
        /// Calculate frame checksum
        /// </summary>
        /// <returns>The frame checksum</returns>
        private byte calculateChecksum()
        {
            // The checksum is 0xFF XORed with the length, type, command and every payload byte.
            // Only the first payloadIdx bytes are included, so unused buffer space never changes
            // it.
            byte checksum = 0xFF;
            checksum ^= (byte)(payloadIdx + 3);
            checksum ^= (byte)type;
            checksum ^= cmd;
            for (int pIdx = 0; pIdx < payloadIdx; pIdx++)
            {
                checksum ^= payloadBuffer[pIdx];
            }

            return checksum;
        }

        /// <summary>
        /// The time stamp when the frame was created/received
        /// </summary>
        public DateTime Timestamp
        {
            get { return timestamp; }
        }

        public static bool operator ==(DataFrame df1, DataFrame df2)
        {
            // Two nulls compare equal; a null against a frame gives false.
            if ((object)df1 == null)
                return (object)df2 == null;
            if ((object)df2 == null)
                return false;
            if (df1.Type != df2.Type)
                return false;
            if (df1.Command != df2.Command)
                return false;
            // Only the filled part of the buffer is compared. Unused capacity and the timestamp
            // are ignored.
            if (df1.payloadIdx != df2.payloadIdx)
                return false;
            for (int i = 0; i < df1.payloadIdx; i++)
            {
                if (df1.payloadBuffer[i] != df2.payloadBuffer[i])
                    return false;
            }

            return true;
        }

        public static bool operator !=(DataFrame df1, DataFrame df2)
        {
            return !(df1 == df2);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DataFrame))
                return false;
            return this == (DataFrame)obj;
        }

        public override int GetHashCode()
        {
            // The hash comes from object identity, so two frames that compare equal can still have
            // different hash codes.
            return base.GetHashCode();
        }

        public byte[] GetPayload()
        {
            if (payloadIdx > 0)
            {
                byte[] data = new byte[payloadIdx];
                Array.Copy(payloadBuffer, 0, data, 0, payloadIdx);
                return data;
            }
            // An empty payload gives null, not an empty array.
            return null;
        }

    }
}
