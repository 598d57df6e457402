/*
 * Repeatedly polls a set of Z-Wave nodes on a background thread. Each node gets a Basic Get, or a
 * Door Lock Operation Get if it supports Door Lock V2 but not Basic, and the worker waits for the
 * matching report. Callers add and remove nodes in a lock-protected sorted list while the worker
 * sweeps node ids 0 to 239 in ascending order. Start launches the worker with an optional pause
 * after each query, and Stop raises a cancel flag and joins the thread. Each query runs
 * synchronously through CustomLoader as a RequestDataOperation with a ten-second timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Pridevex.ZWave.Application;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.ZWaveHAL.Operations;
using Pridevex.ZWave.ZWaveXml.Generated;

namespace Pridevex.ZWave.ZWaveHAL.Tasks
{
    public class BasicGetToggleTestTask
    {
        protected const Enums.TransmitOptions TX_OPTIONS = Enums.TransmitOptions.ACK | Enums.TransmitOptions.AutoRoute | Enums.TransmitOptions.Explore; // 37 decimal

        protected IController mController;
        protected LogManager mLogManager;
        protected XmlDataManager mXmlDataManager;

        /// <summary>
        /// Set true by the worker thread when it begins and false when it exits, so Stop can tell
        /// whether there is a thread to join.
        /// </summary>
        private bool mIsOpen = false;
        public bool IsOpen { get { return this.mIsOpen; } }

        /// <summary>
        /// Nodes to poll, keyed by node id; callers and the worker thread share it, so every access
        /// goes through locker.
        /// </summary>
        private SortedList<byte, IDeviceInfo> mNodes = new SortedList<byte, IDeviceInfo>();
        private Thread mWorkerThread;
        /// <summary>
        /// Milliseconds to sleep after each query; zero or less means no pause.
        /// </summary>
        private int mDelay = 0;
        
        protected byte[] mDataGet = new COMMAND_CLASS_BASIC.BASIC_GET();
        protected byte[] mDataReport = new COMMAND_CLASS_BASIC.BASIC_REPORT();

        /// <summary>
        /// Door Lock Operation Get and Report templates, used only for devices that list Door Lock
        /// V2 but not Basic.
        /// </summary>
        protected byte[] mDoorLockDataGet = new COMMAND_CLASS_DOOR_LOCK_V2.DOOR_LOCK_OPERATION_GET();
        protected byte[] mDoorLockDataReport = new COMMAND_CLASS_DOOR_LOCK_V2.DOOR_LOCK_OPERATION_REPORT();
        
        private bool mIsCancelled;

        public BasicGetToggleTestTask(IController controller, LogManager logManager, XmlDataManager xmlDataManager)
        {
            this.mController = controller;
            this.mLogManager = logManager;
            this.mXmlDataManager = xmlDataManager;
        }

        /// <summary>
        /// The cancel flag is checked only between full sweeps, so Join waits until the current
        /// pass over ids 0 to 239 ends, including each remaining query's timeout and delay.
        /// </summary>
        public void Stop()
        {
            this.mIsCancelled = true;

            if (this.IsOpen) this.mWorkerThread.Join();
        }

        /// <summary>
        /// The delay is stored even while the worker runs, so a running sweep uses it at its next
        /// pause; a new thread starts only when none is open.
        /// </summary>
        public void Start(int delay)
        {
            this.mDelay = delay;

            if (this.mIsOpen == false)
            {
                this.mIsCancelled = false;

                this.mWorkerThread = new Thread(DoWork);
                this.mWorkerThread.IsBackground = true;
                this.mWorkerThread.Start();
            }
        }

        private Object locker = new Object();
        public void ClearNodes()
        {
            lock (locker)
            {
                this.mNodes.Clear();
            }
        }

        /// <summary>
        /// A device whose id is already present is ignored, so the first registered instance is
        /// kept.
        /// </summary>
        public void AddNode(IDeviceInfo device)
        {
            lock (locker)
            {
                if (this.mNodes.ContainsKey(device.Id) == false)
                {
                    this.mNodes.Add(device.Id, device);
                }
            }
        }

        public void RemoveNode(byte deviceId)
        {
            lock (locker)
            {
                if (this.mNodes.ContainsKey(deviceId))
                {
                    this.mNodes.Remove(deviceId);
                }
            }
        }

        /// <summary>
        /// The byte loop stops at 240, so it never wraps and ids 240 to 255 are never queried; the
        /// lock is released before each query, so nodes can be added or removed mid-sweep.
        /// </summary>
        private void DoWork()
        {
            this.mIsOpen = true;
            
            while (this.mIsCancelled == false)
            {
                for (byte nodeId = 0; nodeId < 240; nodeId++)
                {
                    IDeviceInfo device;
                    lock (locker)
                    {
                        // The lock covers the membership check and the device lookup; the query
                        // after it runs outside the lock.
                        if (this.mNodes.TryGetValue(nodeId, out device) == false) continue;
                    }

                    this.RequestDataInternal(device);
                    if (this.mDelay > 0) Thread.Sleep(this.mDelay);
                }
            }
            
            this.mIsOpen = false;
        }

        /// <summary>
        /// Scans the device's supported command class ids for a match; a null list counts as
        /// unsupported.
        /// </summary>
        protected bool IsSupported(IDeviceInfo device, byte cmdClassId)
        {
            if (device.SupportedCommandClasses != null)
            {
                foreach (byte id in device.SupportedCommandClasses)
                {
                    if (id == cmdClassId)
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// A device listing Basic always gets Basic Get, even if it also lists Door Lock V2; only
        /// Door Lock without Basic switches to the door lock pair. Execute blocks until the report
        /// arrives or 10000 ms pass, and only ActionStates.OK yields true.
        /// </summary>
        protected virtual bool RequestDataInternal(IDeviceInfo device)
        {
            byte[] dataGet = this.mDataGet;
            byte[] dataReport = this.mDataReport;

            if (this.IsSupported(device, COMMAND_CLASS_DOOR_LOCK_V2.ID) && this.IsSupported(device, COMMAND_CLASS_BASIC.ID) == false)
            {
                dataGet = this.mDoorLockDataGet;
                dataReport = this.mDoorLockDataReport;
            }

            RequestDataOperation op = new RequestDataOperation(this.mLogManager, device.Id, dataGet, TX_OPTIONS, dataReport);
            
            op.TimeoutMs = 10000;

            var result = CustomLoader.Instance.Execute(op);

            return result.State == Pridevex.ZWave.Actions.ActionStates.OK;
        }

        /// <summary>
        /// Data of two or more bytes is named by XmlDataManager, and a single 0x00 byte becomes
        /// NOP; null, empty or any other single byte gives an empty string.
        /// </summary>
        protected string GetCmdName(byte[] data)
        {
            string result = "";

            // SendData - Add cmdClass and cmd to log
            if (data != null && data.Length >= 2)
            {
                result = this.mXmlDataManager.ToString(data);
            }
            // SwitchAll - Signals/Commands does not have cmdClass and cmd
            else if (data != null && data.Length == 1 && data[0] == 0x00)
            {
                result = "NOP"; // No Operation
            }
            return result;
        }
    }
}
