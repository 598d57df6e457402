// Stand-in for the ControlThink Z-Wave SDK's exceptions for a node that does not answer.
using System;

namespace ControlThink.ZWave
{
    public class CommandTimeoutException : Exception
    {
        public CommandTimeoutException(string message) : base(message)
        {
        }
    }

    public class DeviceNotRespondingException : Exception
    {
        public DeviceNotRespondingException(string message) : base(message)
        {
        }
    }

    public class DeviceBusyException : Exception
    {
        public DeviceBusyException(string message) : base(message)
        {
        }
    }
}
