/*
 * Names a location by latitude, longitude and integer size, linked to a device by string id.
 */
namespace SELNERIO.Common
{
    public class GeoLocation
    {
        public string locationId { get; set; }
        public string locationName { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public int size { get; set; }
        public string deviceId { get; set; }
    }
}
