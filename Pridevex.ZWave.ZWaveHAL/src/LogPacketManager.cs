/*
 * Buffers log packets in a bounded store queue and hands them out by swapping it with a worker
 * queue under one lock. Producers keep adding while a consumer reads the last batch.
 */
using System.Collections.Generic;
using Pridevex.ZWave.Logging;

namespace Pridevex.ZWave.ZWaveHAL
{
    public class LogPacketManager
    {
        public static int MAX_PACKETS = 200;

        public Queue<LogPacket> PacketsWorker;
        public Queue<LogPacket> PacketsStore;
        public Queue<LogPacket> PacketsTemp;

        private object locker = new object();

        public LogPacketManager()
        {
            PacketsStore = new Queue<LogPacket>();
            PacketsWorker = new Queue<LogPacket>();
        }

        /// <summary>
        /// Swaps the stored packets into the worker queue and returns it.
        /// </summary>
        public Queue<LogPacket> Get()
        {
            lock (locker)
            {
                // After the swap, the old worker queue becomes the store and is cleared. Each Get
                // therefore returns only the packets added since the previous Get, and the
                // returned queue is reused by the next call.
                PacketsTemp = PacketsWorker;
                PacketsWorker = PacketsStore;
                PacketsStore = PacketsTemp;
                PacketsStore.Clear();
            }
            return PacketsWorker;
        }

        public void AddLogPacket(LogPacket logPacket)
        {
            lock (locker)
            {
                // Trimming runs while Count exceeds MAX_PACKETS and before the enqueue. The store
                // can therefore reach MAX_PACKETS + 1 entries, for example 201 with the default of
                // 200, dropping the oldest first.
                while (PacketsStore.Count > MAX_PACKETS)
                {
                    PacketsStore.Dequeue();
                }
                PacketsStore.Enqueue(logPacket);
            }
        }
    }
}
