/*
 * Delegate signature for void handlers that take one ResponseReceivedEventArgs argument.
 */
namespace Pridevex.ZWave.Events
{
    public delegate void ResponseReceivedEventHandler(ResponseReceivedEventArgs args);
}
