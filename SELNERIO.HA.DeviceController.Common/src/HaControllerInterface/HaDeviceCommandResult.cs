/*
 * Result of a device command: a success flag and a message string.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    public class HaDeviceCommandResult
    {
        public bool success { get; set; }
        public string message { get; set; }
    }
}
