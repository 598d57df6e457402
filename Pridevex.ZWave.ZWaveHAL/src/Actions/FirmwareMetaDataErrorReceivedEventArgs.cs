using System;

namespace Pridevex.ZWave.ZWaveHAL.Actions
{
    /// <summary>
    /// Event argument used when firmware error messages are received
    /// </summary>
    public class FirmwareMetaDataErrorReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// The message is stored exactly as given, with no check or replacement, so null or empty
        /// text reaches listeners unchanged.
        /// </summary>
        public FirmwareMetaDataErrorReceivedEventArgs(string errorMessage)
        {
            // Message has a public setter, so a listener can overwrite it before other listeners
            // read it.
            this.Message = errorMessage;
        }

        /// <summary>
        /// Contains the data received from the firmware meta data provider.
        /// </summary>
		public string Message { get; set; }
    }
}
