/*
 * Holds the application's shared data: network devices, devices to poll, associative devices and
 * groups, routes, topology map items, and the active controller. Each list is a
 * ThreadedBindingList whose CurrencyManager, taken from the BindingContext, tracks the selected
 * row that the Current* properties read. Changes in the route and topology collections, and
 * controller setup, are all funnelled into a single DocumentModelStateChanged event that views
 * subscribe to through their dispatchers. SetUpController also routes the controller's two
 * external storage stores into a 2000-byte in-memory array.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Linq;
using Pridevex.Framework;
using Pridevex.ZWave;
using Pridevex.ZWave.Logging;
using Pridevex.ZWave.Events;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.ZWaveHAL.Polling;
using Pridevex.PCController.Controllers;
using Pridevex.PCController.Properties;
using Pridevex.PCController.Classes;

namespace Pridevex.PCController.Models
{
    public class DocumentModel
    {
        /// <summary>
        /// Backing memory for the controller's command class and role type stores, filled and read
        /// through the Put/Get handlers below. Both stores share this single array, so their
        /// offsets must not overlap.
        /// </summary>
        public byte[] ExternalCommandClassesStorage = new Byte[2000];

        /// <summary>
        /// 
        /// </summary>
        /// <param name="context"></param>
        public DocumentModel(BindingContext context)
        {
            // The lists are created before the currency managers are looked up, because the
            // BindingContext indexer keys each manager by the list instance.
            mDevices = new ThreadedBindingList<IDeviceInfo>();
            mPollDevices = new ThreadedBindingList<PollDeviceInfo>();
            mAssociativeDevices = new ThreadedBindingList<IDeviceInfo>();
            mAssociativeGroups = new ThreadedBindingList<AssociativeGroup>();

            mRoutesCollection = new RoutesCollection();
            // All three route events and the topology change below are forwarded to the one public
            // DocumentModelStateChanged event, so subscribers cannot tell which collection
            // changed.
            mRoutesCollection.RouteCollectionChanged += new EventHandler<EventArgs>(OnDocumentModelStateChanged);
            mRoutesCollection.SelectedDestinationRouteChanged += new EventHandler<EventArgs>(OnDocumentModelStateChanged);
            mRoutesCollection.SelectedSourceRouteChanged += new EventHandler<EventArgs>(OnDocumentModelStateChanged);

            mTopologyMapItemCollection = new TopologyMapItemCollection();
            // The handler's EventArgs parameter accepts NotifyCollectionChangedEventArgs through
            // delegate contravariance, so one method serves every source.
            mTopologyMapItemCollection.CollectionChanged += new EventHandler<NotifyCollectionChangedEventArgs>(OnDocumentModelStateChanged);
            // null is OK in the Document Model Unit tests
            if (context != null)
            {
                mContext = context;
                // For a list data source the indexer returns a CurrencyManager. The same context
                // and list always yield the same manager, so views bound through this context
                // share its Position.
                mDevicesCurrencyManager = (CurrencyManager)context[mDevices];
                mPollDevicesCurrencyManager = (CurrencyManager)context[mPollDevices];
                mAssociativeDevicesCurrencyManager = (CurrencyManager)context[mAssociativeDevices];
                mAssociativeGroupsCurrencyManager = (CurrencyManager)context[mAssociativeGroups];
            }
        }
        
        /// <summary>
        /// Devices in the network.
        /// </summary>
        public ThreadedBindingList<IDeviceInfo> Devices
        {
            // Replacing the list does not refresh mDevicesCurrencyManager. That manager stays tied
            // to the list that was passed to the context in the constructor.
            get { return mDevices;}
            set { mDevices = value; }
        }
        /// <summary>
        /// Devices currency manager.
        /// </summary>
        public CurrencyManager DevicesCurrencyManager
        {
            get { return mDevicesCurrencyManager;}
        }

        /// <summary>
        /// Access to current selected ZWave devices.
        /// </summary>
        public IDeviceInfo CurrentDevice
        {
            get
            {
                // Position is -1 when the list is empty or nothing is selected. If the model was
                // built with a null context the manager is null, and this getter throws
                // NullReferenceException.
                if (mDevicesCurrencyManager.Position != -1 )
                {
                    return (IDeviceInfo)mDevicesCurrencyManager.Current;
                }
                return null;
            }
        }

        /// <summary>
        /// Devices that the controller should poll.
        /// </summary>
        public ThreadedBindingList<PollDeviceInfo> PollDevices
        {
            get { return mPollDevices; }
            set { mPollDevices = value; }
        }
        /// <summary>
        /// Poll devices currency manager.
        /// </summary>
        public CurrencyManager PollDevicesCurrencyManager
        {
            get { return mPollDevicesCurrencyManager; }
        }

        /// <summary>
        /// Access to current selected ZWave poll devices.
        /// </summary>
        public PollDeviceInfo CurrentPollDevice
        {
            get
            {
                if (mPollDevicesCurrencyManager.Position != -1)
                {
                    return (PollDeviceInfo)mPollDevicesCurrencyManager.Current;
                }
                return null;
            }
        }

        /// <summary>
        /// Devices that the associative devices can choose to control.
        /// </summary>
        public ThreadedBindingList<IDeviceInfo> AssociativeDevices
        {
            get { return mAssociativeDevices; }
            set { mAssociativeDevices = value; }
        }

        /// <summary>
        /// Associative Devices currency manager.
        /// </summary>
        public CurrencyManager AssociativeDevicesCurrencyManager
        {
            get { return mAssociativeDevicesCurrencyManager; }
        }

        /// <summary>
        /// Access to current selected ZWave associative devices.
        /// </summary>
        public IDeviceInfo CurrentAssociativeDevice
        {
            get
            {
                // Unlike the other Current* getters, this one also checks for a null manager, so
                // it returns null when the model was built without a BindingContext.
                if (mAssociativeDevicesCurrencyManager != null && mAssociativeDevicesCurrencyManager.Position != -1)
                {
                    return (IDeviceInfo)mAssociativeDevicesCurrencyManager.Current;
                }
                return null;
            }
        }
        /// <summary>
        /// Associative groups
        /// </summary>
        public ThreadedBindingList<AssociativeGroup> AssociativeGroups
        {
            get { return mAssociativeGroups; }
            set { mAssociativeGroups = value; }
        }
        /// <summary>
        /// Associative groups currency manager
        /// </summary>
        public CurrencyManager AssociativeGroupsCurrencyManager
        {
            get { return mAssociativeGroupsCurrencyManager; }
        }
        /// <summary>
        /// Access to current selected Associative group.
        /// </summary>
        public AssociativeGroup CurrentAssociativeGroup
        {
            get
            {
                if (mAssociativeGroupsCurrencyManager.Position != -1)
                {
                    return (AssociativeGroup)mAssociativeGroupsCurrencyManager.Current;
                }
                return null;
            }
        }

        public event EventHandler<EventArgs> DocumentModelStateChanged;

        /// <summary>
        /// Raise the document state changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDocumentModelStateChanged(Object sender, EventArgs e)
        {
            // Re-raises the event with the model as sender, so listeners see the model rather than
            // the collection that changed.
            SetDocumentModelStateChanged();
        }

        public void SetDocumentModelStateChanged()
        {
            // With no subscribers this is a no-op.
            if (DocumentModelStateChanged != null)
            {
                DocumentModelStateChanged(this, EventArgs.Empty);
            }
        }

        public DataSourceStates State
        {
            get { return mState; }
        }

        public event EventHandler<EventArgs> ControllerChanged;

        /// <summary>
        /// The setter only stores the reference. It hooks no events and raises no change
        /// notification; SetUpController does both.
        /// </summary>
        public IController Controller
        {
            get
            {
                return mController;
            }
            set
            {
                mController = value;
            }
        }

        /// <summary>
        /// Each handler is removed before it is added, so calling this repeatedly with the same
        /// controller leaves exactly one subscription per event instead of stacking them. Passing
        /// null clears the controller but still raises the state-change event.
        /// </summary>
        public void SetUpController(IController value)
        {
            mController = value;
            if (mController != null)
            {
                // These handlers are fetched from the ControllerManager singleton, so its Actions
                // must already exist when this runs.
                mController.ControllerUpdated -= new ControllerUpdatedEventHandler(ControllerManager.Instance.Actions.ControllerFormActions.ControllerUpdated);
                mController.ControllerUpdated += new ControllerUpdatedEventHandler(ControllerManager.Instance.Actions.ControllerFormActions.ControllerUpdated);
                mController.NodeStatusChanged -= new NodeStatusChangedEventHandler(ControllerManager.Instance.Actions.NodeFormActions.OnControllerNodeStatusChanged);
                mController.NodeStatusChanged += new NodeStatusChangedEventHandler(ControllerManager.Instance.Actions.NodeFormActions.OnControllerNodeStatusChanged);
                mController.CommandClassesStore.GetExternalStorageBuffer -= new GetExternalStorageBufferEventHandler(CommandClassesStore_GetExternalStorageBuffer);
                mController.CommandClassesStore.GetExternalStorageBuffer += new GetExternalStorageBufferEventHandler(CommandClassesStore_GetExternalStorageBuffer);
                mController.CommandClassesStore.PutExternalStorageBuffer -= new PutExternalStorageBufferEventHandler(CommandClassesStore_PutExternalStorageBuffer);
                mController.CommandClassesStore.PutExternalStorageBuffer += new PutExternalStorageBufferEventHandler(CommandClassesStore_PutExternalStorageBuffer);
                // The role type store is wired to the same handlers as the command class store, so
                // both read and write ExternalCommandClassesStorage.
                mController.RoleTypesStore.GetExternalStorageBuffer -= new GetExternalStorageBufferEventHandler(CommandClassesStore_GetExternalStorageBuffer);
                mController.RoleTypesStore.GetExternalStorageBuffer += new GetExternalStorageBufferEventHandler(CommandClassesStore_GetExternalStorageBuffer);
                mController.RoleTypesStore.PutExternalStorageBuffer -= new PutExternalStorageBufferEventHandler(CommandClassesStore_PutExternalStorageBuffer);
                mController.RoleTypesStore.PutExternalStorageBuffer += new PutExternalStorageBufferEventHandler(CommandClassesStore_PutExternalStorageBuffer);
            }
            SetDocumentModelStateChanged();
        }

        /// <summary>
        /// Copies length bytes from the start of buffer into the storage array at offset. For
        /// example, offset 10 and length 3 write buffer[0..2] to storage[10..12]. offset + length
        /// must not exceed 2000, and buffer must hold at least length bytes, or indexing throws
        /// IndexOutOfRangeException.
        /// </summary>
        private void CommandClassesStore_PutExternalStorageBuffer(uint offset, byte[] buffer, uint length)
        {
            for (uint i = offset; i < offset + length; i++)
            {
                ExternalCommandClassesStorage[i] = buffer[i - offset];
            }
        }

        /// <summary>
        /// Returns a new array containing length bytes of storage starting at offset. Because
        /// length is a byte, at most 255 bytes are returned per call. For example, offset 100 and
        /// length 4 return storage[100..103].
        /// </summary>
        private byte[] CommandClassesStore_GetExternalStorageBuffer(uint offset, byte length)
        {
            byte[] buffer = new byte[length];
            for (uint i = offset; i < offset + length; i++)
            {
                buffer[i - offset] = ExternalCommandClassesStorage[i];
            }
            return buffer;
        }

        /// <summary>
        /// Route Collection
        /// </summary>
        public RoutesCollection RoutesCollection
        {
            get { return mRoutesCollection; }
        }

        /// <summary>
        /// Adds a device to the Devices collection. Should be called from main thread.
        /// </summary>
        internal void AddDevice(IDeviceInfo device)
        {
            // Threadsafe operation
            lock (mDevices)
            {
                // The device is always added to Devices, even when it is the controller itself or
                // an Id that is already present.
                mDevices.Add(device);
                // Controller must have been set beforehand, otherwise reading Controller.Id throws
                // NullReferenceException.
                if (device.Id != Controller.Id)
                {
                    // A device other than the controller is also queued for polling if it is
                    // listening or if either of bits 32 or 64 is set in its Security value.
                    if ((device.IsListening) || (device.Security & 32) != 0 || (device.Security & 64) != 0)
                    {
                        mPollDevices.Add(new PollDeviceInfo(device));
                    }
                }
            }
        }

        /// <summary>
        /// Removes a device from the collection. Should be called from main thread.
        /// </summary>
        internal void RemoveDevice(byte deviceId)
        {
            // Threadsafe operation
            lock (mDevices)
            {
                // The loop has no break, so if several entries share the Id, the last one wins.
                // Only one entry is removed from each list per call.
                IDeviceInfo removeItem = null;
                foreach (IDeviceInfo di in mDevices)
                {
                    if (di.Id == deviceId)
                    {
                        removeItem = di;
                    }
                }
                if (removeItem != null)
                {
                    mDevices.Remove(removeItem);
                }

                // The poll list is searched separately, because a device may be in Devices without
                // having a poll entry.
                PollDeviceInfo removePollItem = null;
                foreach (PollDeviceInfo pdi in mPollDevices)
                {
                    if (pdi.Id == deviceId)
                    {
                        removePollItem = pdi;
                    }
                }
                if (removePollItem != null)
                {
                    mPollDevices.Remove(removePollItem);
                }
            }
        }

        /// <summary>
        /// Removes a device from the collection. Should be called from main thread.
        /// </summary>
        internal void RemoveAssociativeDevice(byte deviceId)
        {
            // Threadsafe operation
            lock (mDevices)
            {
                // This takes the lock on mDevices, not on mAssociativeDevices, so it serialises
                // with AddDevice and RemoveDevice. As in RemoveDevice, the last matching entry is
                // the one removed.
                IDeviceInfo removeItem = null;
                foreach (IDeviceInfo di in mAssociativeDevices)
                {
                    if (di.Id == deviceId)
                    {
                        removeItem = di;
                    }
                }
                if (removeItem != null)
                {
                    mAssociativeDevices.Remove(removeItem);
                }
            }
        }

        /// <summary>
        /// Create a new AssociativeGroup
        /// </summary>
        /// <returns></returns>
        public AssociativeGroup CreateAssociativeGroup()
        {
            // The group is given the model's BindingContext, which is null when the model was
            // built without one.
            return new AssociativeGroup(mContext);
        }

        /// <summary>
        /// Topology Map Item collection
        /// </summary>
        public TopologyMapItemCollection TopologyMapItemCollection
        {
            get { return mTopologyMapItemCollection; }
        }

        /// <summary>
        /// Look up in the Devices list, the IDeviceInfo object 
        /// that matches the id parameter
        /// </summary>
        /// <param name="id">Device identifier</param>
        /// <returns>IDeviceInfo object that matches the id or null</returns>
        public IDeviceInfo FindDeviceById(byte id)
        {
            // Returns the first device with a matching Id, or null if none matches. Unlike
            // AddDevice and RemoveDevice, this search takes no lock.
            IDeviceInfo di = null;
            foreach (IDeviceInfo d in Devices)
            {
                if (d.Id == id)
                {
                    di = d;
                    break;
                }
            }

            return di;
        }

        private BindingContext mContext;

        private ThreadedBindingList<IDeviceInfo> mDevices;
        private CurrencyManager mDevicesCurrencyManager;

        private ThreadedBindingList<PollDeviceInfo> mPollDevices;
        private CurrencyManager mPollDevicesCurrencyManager;

        private ThreadedBindingList<IDeviceInfo> mAssociativeDevices;
        private CurrencyManager mAssociativeDevicesCurrencyManager;

        private ThreadedBindingList<AssociativeGroup> mAssociativeGroups;
        private CurrencyManager mAssociativeGroupsCurrencyManager;

        private DataSourceStates mState;
        private IController mController;
        private RoutesCollection mRoutesCollection;
        private TopologyMapItemCollection mTopologyMapItemCollection;
    }
}
