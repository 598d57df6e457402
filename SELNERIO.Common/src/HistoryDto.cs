using System;

namespace SELNERIO.Common
{
    /// <summary>
    /// One device event from the history, with the device's name.
    /// </summary>
    public class HistoryDto
    {
        public DateTime historyDate { get; set; }
        public string deviceName { get; set; }
        public string changeName { get; set; }
        public string changeType { get; set; }
    }
}
