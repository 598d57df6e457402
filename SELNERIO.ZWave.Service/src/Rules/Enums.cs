/*
 * Declares interval units, from seconds to months, and the sunrise and sunset trigger times.
 */
namespace SELNERIO.ZWave.Service.Rules
{
    public enum IntervalTypes { Seconds, Minutes, Hours, Days, Months }
    public enum SunShineTriggerTime { Sunrise, Sunset }
}
