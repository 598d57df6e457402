/*
 * Carries event data for one node: its id, version, role type and node type bytes. Each byte sits
 * in a private field behind a read-write property, and the constructor fills all four.
 */
using System;

namespace Pridevex.ZWave.ZWaveHAL.Actions
{
    public class ZWavePlusInfoEventArgs : EventArgs
    {
        //Role Type byte
        private byte mRoleType;
        public byte RoleType
        {
            get { return mRoleType; }
            set { mRoleType = value; }
        }

        //NodeId byte
        private byte mNodeId;
        public byte NodeId
        {
            get { return mNodeId; }
            set { mNodeId = value; }
        }

        //NodeType byte
        private byte mNodeType;
        public byte NodeType
        {
            get { return mNodeType; }
            set { mNodeType = value; }
        }

        //Version byte
        private byte mVersion;
        public byte Version
        {
            get { return mVersion; }
            set { mVersion = value; }
        }

        /// <summary>
        /// The arguments come in the order node id, version, role type, node type, which differs
        /// from the field order above.
        /// </summary>
        public ZWavePlusInfoEventArgs(byte nodeId, byte version, byte roleType, byte nodeType)
        {
            NodeId = nodeId;
            Version = version;
            RoleType = roleType;
            NodeType = nodeType;
        }
    }
}
