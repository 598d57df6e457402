/*
 * Delegate signature for void handlers that take one SerialApiTestEventArgs argument.
 */
namespace Pridevex.ZWave.Events
{
    public delegate void SerialApiTestEventHandler(SerialApiTestEventArgs args);
}
