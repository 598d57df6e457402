/*
 * Delegate signature for void handlers that take one LearnModeStatusChangedEventArgs argument.
 */
namespace Pridevex.ZWave.Events
{
    public delegate void LearnModeStatusChangedEventHandler(LearnModeStatusChangedEventArgs args);
}
