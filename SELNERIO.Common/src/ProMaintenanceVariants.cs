/*
 * Explicit consecutive values run from 160 (OneYear) to 163 (Lifetime).
 */
namespace SELNERIO.Common
{
    public enum ProMaintenanceVariants
    {
        OneYear = 160, 
        TwoYear = 161,
        ThreeYear = 162,
        Lifetime = 163
    }
}
