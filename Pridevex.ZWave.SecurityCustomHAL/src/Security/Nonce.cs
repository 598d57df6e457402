using System;
using Pridevex.Framework;

namespace Pridevex.ZWave.SecurityCustomHAL
{
    /// <summary>
    /// An 8-byte nonce handed to a node; its first byte is its id on the wire, and it is stored
    /// under (node id, nonce id) with its creation time.
    /// </summary>
    public class Nonce
    {
        public readonly byte NodeId;
        public readonly byte[] Value;
        public readonly DateTime CreatedAt;

        public Nonce(byte nodeId, byte[] value)
        {
            NodeId = nodeId;
            Value = value;
            CreatedAt = DateTime.Now;
        }

        public UInt16 Key
        {
            get { return GetKey(NodeId, Value[0]); }
        }

        public static UInt16 GetKey(byte nodeId, byte nonceId)
        {
            return (UInt16)((nodeId << 8) | nonceId);
        }

        public override string ToString()
        {
            return string.Format("{0:000}:{1}", NodeId, Tools.GetHex(Value));
        }
    }
}
