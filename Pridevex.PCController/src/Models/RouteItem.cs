/*
 * Holds one device together with an optional array of further RouteItem destinations, so items can
 * form a tree. The one-argument constructor leaves Destinations null, so callers must check for
 * null before walking it.
 */
using Pridevex.ZWave.Devices;

namespace Pridevex.PCController.Models
{
    public class RouteItem
    {
        private IDeviceInfo mDevice;
        private RouteItem[] mDestinations;
               
        public RouteItem(IDeviceInfo device)
        {
            mDevice = device;
        }
        
        /// <summary>
        /// Stores the array reference itself, so later changes to the caller's array show through
        /// Destinations.
        /// </summary>
        public RouteItem(IDeviceInfo device, RouteItem[] destinations)
        {
            mDevice = device;
            mDestinations = destinations;
        }

        public IDeviceInfo Device
        {
            get 
            { 
                return mDevice; 
            }
            set 
            {
                mDevice = value; 
            }
        }

        public RouteItem[] Destinations
        {
            get 
            { 
                return mDestinations; 
            }
            set 
            {
                mDestinations = value; 
            }
        }
    }
}
