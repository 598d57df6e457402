/*
 * Carries one floor plan file as string data with its image id and type.
 */
namespace SELNERIO.Common
{
	public class FloorPlanFileData
	{
        public string imageId { get; set; }
        public string fileData { get; set; }
        public string imageType { get; set; }
    }
}
