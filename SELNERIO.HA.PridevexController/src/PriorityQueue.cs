using System.Collections.Generic;
using System.Linq;

namespace SELNERIO.HA.PridevexController
{
    public class PriorityQueue<T>
    {
        /// <summary>
        /// Each queue has its own lock, so primary and secondary enqueues never block each other.
        /// </summary>
        private readonly object primaryLock = new object();
        private readonly object secondaryLock = new object();

        private Queue<T> primaryQueue = new Queue<T>();
        private Queue<T> secondaryQueue = new Queue<T>();

        public delegate void DequeueCallback(T item);

        /// <summary>
        /// This returns all of the items.
        /// </summary>
        public int count
        {
            get
            {
                // Takes neither lock, so the sum can be stale while other threads enqueue or
                // dequeue.
                return primaryQueue.Count + secondaryQueue.Count;
            }
        }

        /// <summary>
        /// This function enques an item onto the priority queue. This function blocks until the
        /// queue can obtain a lock.
        /// </summary>
        /// <param name="qItem">The item to place on the queue.</param>
        /// <param name="queuePriority">The priority of the item being placed on the queue.</param>
        public void enque(T qItem, QueuePriority queuePriority)
        {
            Queue<T> queue = null;
            object lockObject = null;

            // Any priority other than secondary goes to the primary queue.
            if (queuePriority == QueuePriority.Secondary)
            {
                queue = secondaryQueue;
                lockObject = secondaryLock;
            }
            else
            {
                queue = primaryQueue;
                lockObject = primaryLock;
            }

            lock (lockObject)
            {
                queue.Enqueue(qItem);
            }
        }

        /// <summary>
        /// This function dequeues an item from the queue.  
        /// Items that are in the secondary queue are always 
        /// removed from the queue after the primary queue is empty.
        /// </summary>
        /// <returns>This function returns the top item from the queue. If the queue is empty -- default(T) is returned.</returns>
        public T dequeue()
        {

            // Primary is drained first; secondary items come out only when the primary queue is
            // empty at this check.
            lock (primaryLock)
            {
                if (primaryQueue.Count > 0)
                    return primaryQueue.Dequeue();
            }
            lock (secondaryLock)
            {
                if (secondaryQueue.Count > 0)
                    return secondaryQueue.Dequeue();
            }
            // For reference types this is null, so a queued null looks the same as an empty queue.
            return default(T);
        }

    }
}
