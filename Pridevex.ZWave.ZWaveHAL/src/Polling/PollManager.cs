/*
 * Polls devices one at a time, driven by a 100 ms timer. Start keeps only nodes whose PollTime and
 * ReportTime are at least 1. Each TimerTick dispatches at most one ready node to the poll callback
 * on a thread-pool thread and moves it from mNodes to mPolledQueue. Once mNodes is empty, the
 * queued nodes are put back in the order they were polled, so polling repeats in round-robin
 * fashion. mIsBusy stops dispatch while a callback runs. Stop disposes the timer and clears all
 * lists and times. PollDeviceInfo passes Id and Type through to the wrapped IDeviceInfo.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Pridevex.ZWave;
using Pridevex.Framework;
using Pridevex.ZWave.Events;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Application;
using Pridevex.ZWave.Actions;
using Pridevex.ZWave.Enums;

namespace Pridevex.ZWave.ZWaveHAL.Polling
{
	public class PollDeviceInfo {
		private IDeviceInfo mDeviceInfo; // node id, type
		
		private DateTime mLastPollTime;
		private int mPollTime;
		private int mReportTime;

		private int mRequests;
		private int mFailures;
		private int mMissingReports;
		private int mMaxCommandTime;

		public PollDeviceInfo(IDeviceInfo deviceInfo)
		{
			mDeviceInfo = deviceInfo;
			// Starting at MinValue makes a new node count as overdue at its first check.
			LastPollTime = DateTime.MinValue;
		}

		// node to poll
		public byte Id {
			get { return mDeviceInfo.Id; }
			set { mDeviceInfo.Id = value; }
		}

		// dev type (generic, specific) type
		public string Type {
			get { return mDeviceInfo.Type; }
			set { mDeviceInfo.Type = value; }
		}

		public DateTime LastPollTime {
			get { return mLastPollTime; }
			set { mLastPollTime = value; }
		}

		// polling intervall for each node
		public int PollTime {
			get { return mPollTime; }
			set { mPollTime = value; }
		}

		// max report delay for each node
		public int ReportTime {
			get { return mReportTime; }
			set { mReportTime = value; }
		}

		public int Requests {
			get { return mRequests; }
			set { mRequests = value; }
		}

		public int Failures {
			get { return mFailures; }
			set { mFailures = value; }
		}

		public int MissingReports {
			get { return mMissingReports; }
			set { mMissingReports = value; }
		}

		public int MaxCommandTime {
			get { return mMaxCommandTime; }
			set { mMaxCommandTime = value; }
		}
	}


	public class PollManager
	{
		private List<PollDeviceInfo> mNodes = new List<PollDeviceInfo>();
		private Queue<PollDeviceInfo> mPolledQueue = new Queue<PollDeviceInfo> ();
		private System.Threading.Timer mTimer;
		private bool mIsBusy;
		private DateTime mLastPollTime;

		private Action<PollDeviceInfo> mPollCallback;

		public void Stop()
		{
			if (mTimer!=null) {
				mTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
				mTimer.Dispose();
				mTimer = null;
			}
			mNodes.Clear();
			mPolledQueue.Clear();
			mLastPollTime = DateTime.MinValue;

		}

		public bool Start(IList<PollDeviceInfo> nodes, Action<PollDeviceInfo> pollCallback)
		{
			bool retVal = false;

			mPollCallback = pollCallback;
			mNodes.Clear();
			mPolledQueue.Clear();
			// Nodes are added in reverse because TimerTick scans from the end, so the caller's
			// first node is checked first.
			for (int i = nodes.Count - 1; i >= 0; i--)
			{
				if (nodes[i].PollTime >= 1 && nodes[i].ReportTime >= 1)
				{
					mNodes.Add(nodes[i]);
				}
			}
			if (mNodes.Count > 0) {
				if (mTimer==null) {
					mTimer = new System.Threading.Timer(new TimerCallback(this.TimerTick));
				}
				// An existing timer is reused, and both the first delay and the period are 100 ms.
				mTimer.Change(100, 100);
				retVal = true;
			}
			return retVal;
		}

		public void TimerTick(object state) {
			
			DateTime dt = Pridevex.Framework.Tools.CurrentDateTime;

			if (mNodes.Count == 0)
			{
				// Inserting each dequeued node at the front rebuilds the same order. For example,
				// polled A, B, C becomes [C, B, A], and the backward scan again reaches A first.
				while (mPolledQueue.Count > 0)
				{
					mNodes.Insert(0, mPolledQueue.Dequeue());
				}
			}

			for (int i = mNodes.Count - 1; i >= 0; i--)
			{
				PollDeviceInfo node = mNodes[i];
				if (this.IsReady(node, dt)) {
					System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(this.RequestCallback), node);
					mNodes.RemoveAt(i);
					mPolledQueue.Enqueue(node);
					// Returning here caps dispatch at one node per tick.
					return;
				}
			}
		}

		private bool IsReady(PollDeviceInfo node, DateTime dt) {
			if (mIsBusy)
			{
				return false;
			}
			// PollTime is in seconds. With PollTime 30, a node is ready only when more than 30 s
			// have passed since its own last poll and also since the last poll of any node.
			TimeSpan poll = TimeSpan.FromMilliseconds(node.PollTime * 1000);
			return ((dt - mLastPollTime) > poll && (dt - node.LastPollTime) > poll);
		}

		private void RequestCallback(object state)
		{
			mIsBusy = true;

			PollDeviceInfo node = (PollDeviceInfo)state;
			mPollCallback(node);
			// The time is taken after the callback returns, so the interval counts from when the
			// previous poll finished.
			mLastPollTime = Pridevex.Framework.Tools.CurrentDateTime;
			
			node.LastPollTime = mLastPollTime;
			mIsBusy = false;
		}
	}
}
