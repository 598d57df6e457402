/*
 * Delivers queued application command frames to a callback on one background thread. Add enqueues
 * a frame under a lock and signals the worker. The worker waits for that signal and for the pause
 * gate, then swaps the adding and processing queues under the lock. It drains the processing queue
 * outside the lock, so Add is not held up while callbacks run. The gate starts closed, so nothing
 * is delivered until Resume is called. Open must be called to start the worker.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Pridevex.ZWave.Events;

namespace Pridevex.ZWave.ZWaveHAL.Threading {
	public class ProcessACH {
		private Thread processACH;
		private object locker = new object();
		/// <summary>
		/// Queue processing.
		/// </summary>
		private Queue<DeviceAppCommandHandlerEventArgs> FramesQueueProcessing = new Queue<DeviceAppCommandHandlerEventArgs>();
		/// <summary>
		/// Queue adding.
		/// </summary>
		private Queue<DeviceAppCommandHandlerEventArgs> FramesQueueAdding = new Queue<DeviceAppCommandHandlerEventArgs>();
		private Queue<DeviceAppCommandHandlerEventArgs> FramesQueueTemp;

		private AutoResetEvent NewAddedResetEvent = new AutoResetEvent(false);
		private ManualResetEvent LockedResetEvent = new ManualResetEvent(false);

		public void Open(DeviceAppCommandHandlerEventHandler processACHInternal) {
			processACH = new Thread(new ParameterizedThreadStart(delegate(Object param) { Action(processACHInternal); }));

			processACH.IsBackground = true;
			processACH.Start();
		}

		public void Close() {

		}

		public void Action(DeviceAppCommandHandlerEventHandler frameReceivedCallback) {
			while (true) {
				// Several Adds before a wake merge into one signal, which is enough because the
				// whole queue is swapped at once.
				NewAddedResetEvent.WaitOne();
				LockedResetEvent.WaitOne();

				lock(locker) {
					// After the swap, producers fill the queue that was just emptied while the
					// worker drains the one it took.
					FramesQueueTemp = FramesQueueProcessing;
					FramesQueueProcessing = FramesQueueAdding;
					FramesQueueAdding = FramesQueueTemp;
				}
				if(frameReceivedCallback != null) {
					while(FramesQueueProcessing.Count > 0) {
						DeviceAppCommandHandlerEventArgs args = FramesQueueProcessing.Dequeue();
						frameReceivedCallback(args);
					}
				}
			}
		}

		public void Add(DeviceAppCommandHandlerEventArgs args) {
			lock(locker) {
				FramesQueueAdding.Enqueue(args);
			}
			NewAddedResetEvent.Set();
		}

		public void Pause() {
			// Closing the gate before clearing stops the next swap. Frames already swapped into
			// the processing queue are still delivered, but those not yet taken are discarded.
			LockedResetEvent.Reset();
			lock(locker) {
				FramesQueueAdding.Clear();
			}
		}

		public void Resume() {
			LockedResetEvent.Set();
		}
	}
}
