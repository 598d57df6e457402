using System;
using Pridevex.ZWave.Enums;

namespace Pridevex.ZWave.Devices
{
    /// <summary>
    /// What the controller knows of a node: its protocol info and, once asked, its node info.
    /// </summary>
    public interface IDeviceInfo
    {
        byte Id { get; set; }
        string Type { get; set; }
        byte Basic { get; set; }
        byte Generic { get; set; }
        byte Specific { get; set; }
        RoleTypes RoleType { get; set; }
        byte[] SupportedCommandClasses { get; set; }
        bool IsListening { get; }
        bool isSecuredDevice { get; set; }
        byte Capability { get; set; }
        byte Security { get; set; }
        byte Reserved { get; set; }
        bool CommandQueueOverrided { get; set; }
        bool IsCommandQueueOverrided { get; }
        bool IsSlaveApi { get; set; }
    }

    /// <summary>
    /// A plain holder: every member except IsListening and IsCommandQueueOverrided is a settable
    /// auto-property.
    /// </summary>
    public class DeviceInfo : IDeviceInfo
    {
        /// <summary>
        /// Bit 7 of Capability, so a Capability of 0x93 reads as listening and 0x13 as not.
        /// </summary>
        private const byte NODEINFO_LISTENING_SUPPORT = 0x80;

        public DeviceInfo(byte id)
        {
            Id = id;
            // Every other member starts at its default of zero, false or null.
            RoleType = RoleTypes.RoleTypeUnknown;
        }

        public byte Id { get; set; }

        public string Type { get; set; }
        public byte Basic { get; set; }
        public byte Generic { get; set; }
        public byte Specific { get; set; }
        public RoleTypes RoleType { get; set; }
        public byte[] SupportedCommandClasses { get; set; }
        public bool isSecuredDevice { get; set; }
        public byte Capability { get; set; }
        public byte Security { get; set; }
        public byte Reserved { get; set; }
        public bool CommandQueueOverrided { get; set; }
        public bool IsSlaveApi { get; set; }

        /// <summary>
        /// A read-only view of CommandQueueOverrided.
        /// </summary>
        public bool IsCommandQueueOverrided
        {
            get { return CommandQueueOverrided; }
        }

        /// <summary>
        /// The listening bit of the protocol info's capability byte.
        /// </summary>
        public bool IsListening
        {
            get { return (Capability & NODEINFO_LISTENING_SUPPORT) != 0; }
        }
    }

    public interface IDeviceLed
    {
        LedTypes Type { get; }
    }
}
