/*
 * One device log entry with its time, text and direction flag.
 */
using System;

namespace SELNERIO.Common
{
	public class DeviceLogDto
	{
        public DateTime logDate { get; set; }
        public string logMessage { get; set; }
        public bool incoming { get; set; }
	}
}
