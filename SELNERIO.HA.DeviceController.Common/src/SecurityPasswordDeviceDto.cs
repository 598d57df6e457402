/*
 * Links one security password to one device by their ids, with view and interact flags and the
 * device name.
 */
using System;

namespace SELNERIO.HA.DeviceController.Common
{
    public class SecurityPasswordDeviceDto
    {
        public Guid id { get; set; }
        public bool interact { get; set; }
        public Guid passwordId { get; set; }
        public Guid deviceId { get; set; }
        public bool view { get; set; }
        public string deviceName { get; set; }
    }
}
