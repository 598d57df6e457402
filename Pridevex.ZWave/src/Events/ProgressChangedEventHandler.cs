/*
 * Delegate signature for void handlers that take one ProgressChangedEventArgs argument.
 */
namespace Pridevex.ZWave.Events
{
    public delegate void ProgressChangedEventHandler(ProgressChangedEventArgs args);
}
