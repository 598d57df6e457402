namespace Pridevex.ZWave.ZWaveHAL.Actions
{
    /// <summary>
    /// Undefined is the default value of this enum.
    /// </summary>
    public enum SubstituteModes { Undefined, Required, NotRequired, ForceQueueWhenSleeping }
}
