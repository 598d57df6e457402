/*
 * Carries a device's stored settings between layers, keeping the provider as a raw int and the
 * device type as a string, and exposes typed views of both. The provider property casts to and
 * from deviceProviderRaw, so the two always hold the same value, while inControlDeviceType parses
 * the string again on every read.
 */
using System;
using System.Collections.Generic;

namespace SELNERIO.HA.DeviceController.Common
{
    public class HaDeviceDto
    {
        public byte nodeId { get; set; }
        public Guid deviceId { get; set; }
        public Guid? roomId { get; set; }
        public String uniqueName { get; set; }
        public int deviceProviderRaw { get; set; }

        public DeviceProviderTypes deviceProviderType
        {
            get
            {
                // The cast has no range check, so a stored number with no named member still comes
                // back as that number.
                return (DeviceProviderTypes)deviceProviderRaw;
            }
            set
            {
                deviceProviderRaw = (int)value;
            }
        }
        
        public String deviceName { get; set; }
        public bool autoToggleOff { get; set; }
        public int autoToggleSeconds { get; set; }
        public String deviceType { get; set; }
        public String deviceTypeOverridden { get; set; }
        public bool disablePolling { get; set; }
        public Int32? displayOrder { get; set; }

        public bool visible { get; set; }

        public DeviceType inControlDeviceType
        {
            get
            {
                DeviceType deviceType;

                // This TryParse overload is case-sensitive; a null, unknown or differently cased
                // name leaves default(DeviceType), the enum's zero value, instead of throwing.
                Enum.TryParse<DeviceType>(this.deviceType, out deviceType);

                return deviceType;
            }
        }
         
        public List<LevelPreset> levelPresets { get; set; }
        public List<Guid> mirroredDeviceIds { get; set; }
        public Int32? pollDelaySeconds { get; set; }
        public bool smartRoutePolling { get; set; }
        public String deviceProviderName { get; set; }
        public bool enableReporting { get; set; }
        public int shortId { get; set; }
        public bool mobileHidden { get; set; }
        public Boolean? pushUpdates { get; set; }
        public int batteryLevel { get; set; }
        public bool isOldRecoveryDevice { get; set; }
        public bool isNewRecoveryDevice { get; set; }
    }
}
