/*
 * Delegate signature for a callback that returns a byte array for a 32-bit offset and a byte-sized
 * length, so length is 0 to 255.
 */
using System;

namespace Pridevex.ZWave.Events
{
    public delegate Byte[] GetExternalStorageBufferEventHandler(UInt32 offset, byte length);
}
