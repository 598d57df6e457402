/*
 * Kinds of floor-plan file; the last three names alias the first three, so Background equals
 * BackgroundImage (0).
 */
namespace SELNERIO.Common
{
    public enum FloorPlanFileType
    {
        BackgroundImage,
        DeviceImageOn,
        DeviceImageOff,
        Background = BackgroundImage,
        StateOn = DeviceImageOn,
        StateOff = DeviceImageOff
    }
}
