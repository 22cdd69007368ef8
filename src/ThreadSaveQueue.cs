using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SpotLib
{
    /// <summary>
    /// This producer-consumer queue will block on dequeue when no item is
    /// available and the queue is empty.
    /// It will block on enqueue when there is no space available.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    class ThreadSaveQueue<T> : IQueueProducer<T>, IQueueConsumer<T>
    {
        /// <summary>
        /// Also serves as the lock and monitor object for every operation.
        /// </summary>
        private Queue<T> queue;
        private bool isClosing;
        /// <summary>
        /// Zero means unbounded, so Enqueue never waits.
        /// </summary>
        private uint maxSize;

        /// <summary>
        /// Returns a producer-consumer queue 
        /// </summary>
        /// <param name="maxSize">the maximum size of the queue, set to 0 for unlimited size. defaults to 10000</param>
        public ThreadSaveQueue(uint maxSize = 10000)
        {
            queue = new Queue<T>();
            isClosing = false;
            this.maxSize = maxSize;
        }

        /// <summary>
        /// Closes the queue so dequeue methods will return false when the queue is empty.
        /// </summary>
        public void Close()
        {
            lock (queue)
            {
                // Once closed, the queue is never reopened. Pending items can still be dequeued.
                isClosing = true;
                Monitor.PulseAll(queue); //wake them all up!
            }
        }

        /// <summary>
        /// Enqueues an item. If there is no space available, this method blocks until
        /// space is available, or until the queue is closed.
        /// If the queue is closed, returns false, otherwise true.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Enqueue(T item)
        {
            lock (queue)
            {
                // The limit is rechecked after each wake-up because another producer may have
                // taken the space first.
                while (this.maxSize > 0 && queue.Count >= this.maxSize)
                {
                    // Returns false only when the queue is full. If there is room, items are still
                    // accepted after Close.
                    if (isClosing)
                    {
                        return false;
                    }
                    Monitor.Wait(queue); //wait for space to be available
                }
                queue.Enqueue(item);
                // Consumers can only be waiting when the queue was empty, so pulsing only on the
                // transition to one item is enough.
                if (queue.Count == 1)
                {
                    Monitor.PulseAll(queue); //wake everyone up - maybe they were waiting for room
                }
            }
            return true;
        }

        /// <summary>
        /// Dequeues an item. If there is no item in the queue then this method blocks
        /// until an item is available to dequeue, or until the queue is closed.
        /// Returns false if the queue is empty when it is closed.
        /// </summary>
        /// <returns></returns>
        public bool Dequeue(out T item)
        {
            lock (queue)
            {
                while (queue.Count == 0)
                {
                    // Closing is honoured only once the queue is drained, so no queued item is
                    // lost.
                    if (isClosing)
                    {
                        item = default(T);
                        return false;
                    }
                    Monitor.Wait(queue);
                }
                item = queue.Dequeue();
                // Producers can only be waiting when the queue was full. With maxSize 10000, the
                // pulse happens when the count drops to 9999.
                if (queue.Count == (this.maxSize - 1)) //queue is not full any more - notify any waiting threads on enqueue!
                {
                    Monitor.PulseAll(queue);
                }
            }
            return true;
        }

        public int Count()
        {
            int result = 0;
            lock (queue)
            {
                result = queue.Count();
            }
            return result;
        }
    }
}
