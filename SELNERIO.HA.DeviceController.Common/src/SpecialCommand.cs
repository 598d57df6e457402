/*
 * Commands beyond level and power, for media, colour and modes; the last three names alias earlier
 * values.
 */
namespace SELNERIO.HA.DeviceController.Common
{
    public enum SpecialCommand
    {
        NextTrack,
        PriorTrack,
        SetDeviceXYColor,
        SetHomeAwayMode,
        SetPlayList,
        SetRGBWColor,
        Buzzer,
        setPOOL_CLEAN_END,
        next = NextTrack,
        previous = PriorTrack,
        PlaySonosPlaylist = SetPlayList
    }
}
