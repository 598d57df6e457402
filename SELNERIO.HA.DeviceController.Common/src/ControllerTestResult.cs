/*
 * Reports a controller test as a Boolean result and a message.
 */
using System;

namespace SELNERIO.HA.DeviceController.Common
{
    public class ControllerTestResult
    {
        public Boolean result { get; set; }
        public String message { get; set; }
    }
}
