/*
 * Carries one alert: its id, message, date, numeric severity and whether it has been read.
 */
using System;

namespace SELNERIO.Common
{
	public class AlertDto
	{
        public bool read { get; set; }
        public Guid alertId { get; set; }
        public string message { get; set; }
        public DateTime alertDate { get; set; }
        public int severity { get; set; }
	}
}
