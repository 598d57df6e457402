/*
 * Holds one group id and a bindable list of device ids. When a Windows Forms binding context is
 * given, a CurrencyManager tracks that list so the selected device id can be read. Groups sort by
 * group id.
 */
using System;
using System.Windows.Forms;
using Pridevex.ZWave.Logging;

namespace Pridevex.ZWave.ZWaveHAL
{
    public class AssociativeGroup : IComparable
    {
        private byte mGroupId;
        
        private ThreadedBindingList<byte> mDeviceIds;
        private CurrencyManager mDeviceIdsCurrencyManager;

        public AssociativeGroup( BindingContext context )
        {
            mDeviceIds = new ThreadedBindingList<byte>();
            // With a null context no manager is created, so DeviceIdsCurrencyManager stays null
            // and CurrentDeviceId returns 0.
            if( context != null )
            {
                mDeviceIdsCurrencyManager = (CurrencyManager)context[mDeviceIds];
            }
        }

        public byte GroupId
        {
            get { return mGroupId; }
            set { mGroupId = value; }
        }

        public ThreadedBindingList<byte> DeviceIds
        {
            get { return mDeviceIds; }
            // Assigning a new list does not rebind the manager, which keeps tracking the list
            // built in the constructor.
            set { mDeviceIds = value; }
        }

        public CurrencyManager DeviceIdsCurrencyManager
        {
            get  { return mDeviceIdsCurrencyManager; }
        }

        public byte CurrentDeviceId
        {
            get
            {
                // Position -1 means there is no current item, as with an empty list, and 0 is
                // returned then.
                if( mDeviceIdsCurrencyManager != null && mDeviceIdsCurrencyManager.Position != -1 )
                {
                    return (byte)mDeviceIdsCurrencyManager.Current;
                }
                else
                {
                    return 0;
                }
            }
        }

        #region IComparable Members
        public int CompareTo(object obj)
        {
            // A null obj casts to null and then throws at GroupId; any other type throws
            // InvalidCastException.
            AssociativeGroup other = (AssociativeGroup)obj;
            return this.GroupId.CompareTo(other.GroupId);
        }
        #endregion
    }
}
