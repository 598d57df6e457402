/*
 * Delegate signature for void handlers that take one StatusChangedArgs argument.
 */
namespace Pridevex.ZWave.Events
{
    public delegate void StatusChangedEventHandler(StatusChangedArgs args);
}
