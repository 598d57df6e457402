/*
 * Explicit consecutive values run from 164 (OneYear) to 167 (Lifetime).
 */
namespace SELNERIO.Common
{
    public enum StandardMaintenanceVariants
    {
        OneYear = 164, 
        TwoYear = 165,
        ThreeYear = 166,
        Lifetime = 167
    }
}
