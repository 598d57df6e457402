using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    /// <summary>
    /// A command to a device.
    /// </summary>
    public class HaDeviceCommand
    {
        /// <summary>
        /// Initialises commandData so that collection initialisers can add entries to it directly.
        /// </summary>
        public HaDeviceCommand()
        {
            this.commandData = new Dictionary<string, object>();
        }

        /// <summary>
        /// The GUID of the device as listed in the Database
        /// </summary>
        public Guid deviceId { get; set; }

        /// <summary>
        /// Free-form command name that the receiving controller interprets, for example "setPreset"
        /// or "gotoPreset".
        /// </summary>
        public String commandType { get; set; }

        /// <summary>
        /// Values are untyped, so after JSON round trips a number may come back as another numeric
        /// type.
        /// </summary>
        public Dictionary<String, object> commandData { get; set; }
    }
}
