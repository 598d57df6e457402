using Pridevex.ZWave.Enums;

namespace Pridevex.ZWave.Devices
{
    /// <summary>
    /// Node neighbor update (the heal of one node): the stick asks the node to rediscover its
    /// neighbours and reports started, then done or failed.
    /// </summary>
    public partial class SerialController
    {
        public RequestNeighborUpdateStatuses RequestNodeNeighborUpdate(byte nodeId)
        {
            byte funcId = SessionLayer.SequenceNumber;
            CallbackWaiter waiter = AddWaiter(CommandTypes.CmdZWaveRequestNodeNeighborUpdate, funcId);
            try
            {
                Send(CommandTypes.CmdZWaveRequestNodeNeighborUpdate, new byte[] { nodeId, funcId });
                byte[] status;
                while ((status = waiter.Next(CALLBACK_TIMEOUT)) != null)
                {
                    if (status.Length > 1 && (RequestNeighborUpdateStatuses)status[1] != RequestNeighborUpdateStatuses.Started)
                        return (RequestNeighborUpdateStatuses)status[1];
                }
                return RequestNeighborUpdateStatuses.Failed;
            }
            finally
            {
                RemoveWaiter(waiter);
            }
        }
    }
}
