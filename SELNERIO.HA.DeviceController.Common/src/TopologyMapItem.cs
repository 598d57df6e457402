/*
 * Pairs a node id with its routing byte array, plus a nodeName and an untyped frameworkObject; the
 * constructor sets only the id and the routing data.
 */
namespace SELNERIO.HA.DeviceController.Common
{
    public class TopologyMapItem
    {
        public byte nodeId { get; set; }
        public byte[] deviceRoutingInfo { get; set; }
        public string nodeName { get; set; }

        public TopologyMapItem(byte nodeId, byte[] deviceRoutingInfo)
        {
            this.deviceRoutingInfo = deviceRoutingInfo;
            this.nodeId = nodeId;
        }

        public object frameworkObject { get; set; }
    }
}
