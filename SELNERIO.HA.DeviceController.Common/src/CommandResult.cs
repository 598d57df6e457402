/*
 * Holds a command's outcome as a success flag and a message.
 */
namespace SELNERIO.HA.DeviceController.Common
{
    public class CommandResult
    {
        public bool success { get; set; }
        public string message { get; set; }
    }
}
