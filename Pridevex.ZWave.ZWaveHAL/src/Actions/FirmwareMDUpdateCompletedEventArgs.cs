using Generated = Pridevex.ZWave.ZWaveXml.Generated;
using System;

namespace Pridevex.ZWave.ZWaveHAL.Actions
{
    /// <summary>
    /// This class holds event args that are used when a firmware update is completed.
    /// </summary>
    public class FirmwareMDUpdateCompletedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Constructor for FirmwareMDUpdateCompletedEventArgs class.
        /// </summary>
        ///<param name="status">Holds the final status of a updating process.</param>
        public FirmwareMDUpdateCompletedEventArgs(Byte status, int waitTime, String message)
        {
            // Status is kept as the raw byte and is not mapped or checked here, so handlers
            // interpret its values themselves.
            this.Status = status;
            this.Message = message;
            this.WaitTime = waitTime;
        }

        /// <summary>
        /// Give the final status of a updating process.
        /// </summary>
        public Byte Status { get; set; }

        /// <summary>
        /// Free text for the completed update; it may be null, since the constructor stores
        /// whatever it is given.
        /// </summary>
        public String Message { get; set; }

        /// <summary>
        /// Give the final wait time of a updating process.
        /// </summary>
        public int WaitTime { get; set; }
    }
}
