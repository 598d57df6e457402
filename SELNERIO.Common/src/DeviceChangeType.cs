/*
 * Records one device change: its kind by name and enum, old and new level, and the user.
 */
namespace SELNERIO.Common
{
	public class DeviceChangeType
	{
	    public string changeTypeName { get; set; }
        public ChangeType changeType { get; set; }
        public int oldLevel { get; set; }
        public int newLevel { get; set; }
        public string userName { get; set; }
	}
}
