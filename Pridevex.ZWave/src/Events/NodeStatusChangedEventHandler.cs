/*
 * Delegate signature for void handlers that take one NodeStatusChangedEventArgs argument.
 */
namespace Pridevex.ZWave.Events
{
    public delegate void NodeStatusChangedEventHandler(NodeStatusChangedEventArgs args);
}
