/*
 * Holds one plugin setting's identifier, display name, value, description and value type.
 */
namespace SELNERIO.ZWave.Service
{
	public class PluginSetting
	{
		public string uniqueIdentifier { get; set; }
		public string name { get; set; }
		public string value { get; set; }
		public string description { get; set; }
		public DataType valueType { get; set; }
	}
}
