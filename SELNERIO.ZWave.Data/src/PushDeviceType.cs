/*
 * Names the device types that push notifications can target.
 */
namespace SELNERIO.ZWave.Data
{
    public enum PushDeviceType { Android, Windows, iOS };
}
