/*
 * Holds one configuration parameter as its byte size, raw value bytes and integer value.
 */
namespace InControlZWaveController
{
    public class ConfigParam
    {
        public int size { get; set; }
        public byte[] values { get; set; }
        public int intValue { get; set; }
    }
}
