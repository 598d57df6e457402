/*
 * Adds removal by device Id to an observable collection of topology map items. FindByDeviceId
 * scans Items in order, skips items without a device and returns the first match. Each call
 * therefore removes at most one item, and an unknown Id changes nothing.
 */
using Pridevex.Framework;

namespace Pridevex.PCController.Models
{
    public class TopologyMapItemCollection : ObservableCollection<TopologyMapItem>
    {
        public void RemoveByDeviceId(byte id)
        {
            TopologyMapItem itemToRemove = FindByDeviceId(id);
            if (itemToRemove != null)
                Remove(itemToRemove);
        }

        private TopologyMapItem FindByDeviceId(byte id)
        {
            TopologyMapItem result = null;
            foreach (TopologyMapItem item in Items)
            {
                if ((item.Device != null) && (item.Device.Id == id))
                {
                    result = item;
                    break;
                }
            }

            return result;
        }
    }
}
