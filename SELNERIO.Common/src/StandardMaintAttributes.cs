/*
 * Explicit consecutive values run from 40 (HalfYear) to 44 (LifeTime).
 */
namespace SELNERIO.Common
{
    public enum StandardMaintAttributes
    {
        HalfYear = 40,
        OneYear = 41,
        TwoYears = 42,
        ThreeYears = 43,
        LifeTime = 44
    }
}
