/*
 * Delegate signature for a void callback that takes a 32-bit offset, a byte array and a separate
 * 32-bit length.
 */
using System;

namespace Pridevex.ZWave.Events
{
    public delegate void PutExternalStorageBufferEventHandler(UInt32 offset, Byte[] buffer, UInt32 length);
}
