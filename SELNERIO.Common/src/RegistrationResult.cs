using System;

namespace SELNERIO.Common
{
    public class RegisteredPushDeviceDto
    {
        public Guid pushDeviceId { get; set; }
        public string deviceName { get; set; }
        public string pushId { get; set; }
        public int deviceType { get; set; }

        /// <summary>
        /// Read-only and always equal to deviceName, including null.
        /// </summary>
        public string display
        {
            get
            {
                return deviceName;
            }
        }
    }

    /// <summary>
    /// Adds two channel ids to the success and message pair. Each stays null unless it is set.
    /// </summary>
    public class RegistrationResult
    {
        public Boolean success { get; set; }

        public String message { get; set; }

        public String channelId { get; set; }
        
        public String controlChannelId { get; set; }
    }
}
