/*
 * Declares an empty marker class in the EnhancedSecurityFree namespace.
 */
namespace EnhancedSecurityFree
{
    public class FreeEditionMarker
    {
    }
}
