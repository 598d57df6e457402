/*
 * Explicit consecutive values run from 35 (HalfYear) to 39 (Lifetime).
 */
namespace SELNERIO.Common
{
    public enum ProMaintAttributes
    {
        HalfYear = 35,
        OneYear = 36,
        TwoYears = 37,
        ThreeYears = 38,
        Lifetime = 39
    }
}
