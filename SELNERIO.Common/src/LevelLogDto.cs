/*
 * One logged level reading for a device, with its id and time.
 */
using System;

namespace SELNERIO.Common
{
	public class LevelLogDto
	{
        public int levelValue { get; set; }
        public DateTime logDate { get; set; }
        public Guid logId { get; set; }
        public Guid deviceId { get; set; }
	}
}
