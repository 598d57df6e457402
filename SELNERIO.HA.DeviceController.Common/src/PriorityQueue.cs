/*
 * Keeps two FIFO queues and serves the primary one first. Each queue has its own lock, so adding
 * to one does not wait on work in the other.
 */
using System;
using System.Collections.Generic;

namespace SELNERIO.HA.DeviceController.Common
{
    public class PriorityQueue<T>
    {
        private Queue<T> primaryQueue = new Queue<T>();
        private Queue<T> secondaryQueue = new Queue<T>();

        private readonly Object primaryLock = new Object();
        private readonly Object secondaryLock = new Object();

        public int count
        {
            get
            {
                return primaryQueue.Count + secondaryQueue.Count;
            }
        }
        public void enque(T item, QueuePriority queuePriority)
        {
            Queue<T> queue;
            // Any priority other than Primary goes to the secondary queue.
            if (queuePriority == QueuePriority.Primary)
                queue = primaryQueue;
            else
                queue = secondaryQueue;

            lock ((queuePriority == QueuePriority.Primary) ? primaryLock : secondaryLock)
            {
                queue.Enqueue(item);
            }
        }

        /// <summary>
        /// E.g. enqueue A as secondary, then B and C as primary: dequeue returns B, C and A, then
        /// default(T), which for reference types is null and can't be told apart from a stored
        /// null.
        /// </summary>
        public T dequeue()
        {
            lock (primaryLock)
            {
                if (primaryQueue.Count > 0)
                {
                    return primaryQueue.Dequeue();
                }
            }

            lock (secondaryLock)
            {
                if (secondaryQueue.Count > 0)
                {
                    return secondaryQueue.Dequeue();
                }
            }

            return default(T);
        }

        public delegate void DequeueCallback(T item);
    }
}
