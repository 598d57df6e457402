/*
 * Keeps two lists of route items, one for source devices and one for destination devices, plus one
 * selected item for each side, and raises events so views can refresh. The add methods replace any
 * entry with the same device Id by removing it and appending a new RouteItem. Every change to
 * either list made through these methods raises RouteCollectionChanged. Only the destination add
 * and remove paths take oLock; source operations and ClearRoutes run without it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pridevex.ZWave.Devices;

namespace Pridevex.PCController.Models
{
    public class RoutesCollection
    {
        /// <summary>
        /// Exposed directly by SourceRoutes, so code that adds to the returned list bypasses the
        /// duplicate check and raises no RouteCollectionChanged.
        /// </summary>
        private List<RouteItem> mSourceRoutes = new List<RouteItem>();
        private List<RouteItem> mDestinationRoutes = new List<RouteItem>();

        /// <summary>
        /// Raised by the SelectedSourceRoute setter on every assignment, including when the same
        /// item is set again.
        /// </summary>
        public event EventHandler<EventArgs> SelectedSourceRouteChanged;
        public event EventHandler<EventArgs> SelectedDestinationRouteChanged;
        /// <summary>
        /// Raised after each add, each remove that finds an item and each clear. A replace raises
        /// it twice, once for the removal and once for the addition.
        /// </summary>
        public event EventHandler<EventArgs> RouteCollectionChanged;

        /// <summary>
        /// Gets list of source routes
        /// </summary>
        public List<RouteItem> SourceRoutes
        {
            get
            {
                return mSourceRoutes;
            }
        }

        /// <summary>
        /// Gets list of destinations routes
        /// </summary>
        public List<RouteItem> DestinationRoutes
        {
            get
            {
                return mDestinationRoutes;
            }
        }

        /// <summary>
        /// Add node to source routes.
        /// </summary>
        /// <param name="device">Device to add to source routes</param>
        public void AddSourceRoute(IDeviceInfo device)
        {
            // Holds the Id of a matching entry and stays null when the device is new. Both the
            // argument and every stored item need a non-null Device, since Id is read from each.
            byte? nodeIndex = null;

            // Check if node is already there. 
            foreach (RouteItem item in mSourceRoutes)
            {
                if (item.Device.Id == device.Id)
                {
                    nodeIndex = device.Id;
                }
            }
            
            if (nodeIndex != null)
            {
                // Replacing rather than skipping stores the new device object and moves the entry
                // to the end: with Ids [3, 5], adding device 3 removes the old entry, giving [5],
                // then appends it, giving [5, 3].
                RemoveSourceRoute(nodeIndex.Value);
            }
            

            mSourceRoutes.Add(new RouteItem(device));
            if (RouteCollectionChanged != null)
            {
                RouteCollectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Remove node from source routes.
        /// </summary>
        /// <param name="deviceId">Node id</param>
        public void RemoveSourceRoute(byte deviceId)
        {
            RouteItem item = null;
            // The loop does not stop early, so it keeps the last item whose Id matches, and only
            // that one is removed.
            foreach (RouteItem existingDevice in mSourceRoutes)
            {
                if (existingDevice.Device.Id == deviceId)
                {
                    item = existingDevice;
                }
            }

            // When no item matches, the list is unchanged and no event is raised.
            if (item != null)
            {
                mSourceRoutes.Remove(item);
                if (RouteCollectionChanged != null)
                {
                    RouteCollectionChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Add node to destination routes.
        /// </summary>
        /// <param name="device">Device to add to destination routes</param>
        public void AddDestinationRoute(IDeviceInfo device)
        {
            byte? nodeIndex = null;

            // The nested call to RemoveDestinationRoute takes oLock again on the same thread,
            // which C# lock allows. RouteCollectionChanged handlers run while the lock is held.
            lock (oLock)
            {
                // Check if node is already there. 
                foreach (RouteItem item in mDestinationRoutes)
                {
                    if (item.Device.Id == device.Id)
                    {
                        nodeIndex = device.Id;
                    }
                }

                if (nodeIndex != null)
                {
                    RemoveDestinationRoute(nodeIndex.Value);
                }

                mDestinationRoutes.Add(new RouteItem(device));
                if (RouteCollectionChanged != null)
                {
                    RouteCollectionChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Remove node from destination routes.
        /// </summary>
        /// <param name="deviceId">Node id</param>
        public void RemoveDestinationRoute(byte deviceId)
        {
            lock (oLock)
            {
                RouteItem item = null;
                foreach (RouteItem existingDevice in mDestinationRoutes)
                {
                    if (existingDevice.Device.Id == deviceId)
                    {
                        item = existingDevice;
                    }
                }

                if (item != null)
                {
                    mDestinationRoutes.Remove(item);
                    if (RouteCollectionChanged != null)
                    {
                        RouteCollectionChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Clears destination and source routes
        /// </summary>
        public void ClearRoutes()
        {
            // The selected routes are not cleared, so SelectedSourceRoute and
            // SelectedDestinationRoute can still refer to items that are in neither list.
            mSourceRoutes.Clear();
            mDestinationRoutes.Clear();

            if (RouteCollectionChanged != null)
            {
                RouteCollectionChanged(this, EventArgs.Empty);
            }

        }

        /// <summary>
        /// Guards only AddDestinationRoute and RemoveDestinationRoute.
        /// </summary>
        private object oLock = new object();
        private RouteItem mSelectedSourceRoute;
        private RouteItem mSelectedDestinationRoute;
        
        /// <summary>
        /// Gets or sets selected source route
        /// </summary>
        public RouteItem SelectedSourceRoute
        {
            get
            {
                return mSelectedSourceRoute;
            }

            // Stores any item, including null or one that is not in SourceRoutes; no membership
            // check is made.
            set
            {
                mSelectedSourceRoute = value;
                if (SelectedSourceRouteChanged != null)
                {
                    SelectedSourceRouteChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets selected destination route
        /// </summary>
        public RouteItem SelectedDestinationRoute
        {
            get
            {
                return mSelectedDestinationRoute;
            }

            set
            {
                mSelectedDestinationRoute = value;
                if (SelectedDestinationRouteChanged != null)
                {
                    SelectedDestinationRouteChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
