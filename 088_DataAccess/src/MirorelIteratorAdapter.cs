/*
 * Wraps a MirorelIterator so that query or command results can be read one at a time, either by
 * explicit calls or with foreach. The iterator's worker thread is created unstarted and begins on
 * the first HasNext, HasNextWithin, ReadNext, PeekNext or FetchInto call. Those calls then wait
 * for the worker to queue items. Each enumerator reads from that same queue and stops the worker
 * when disposed.
 */
using System.Collections.Generic;
using System.Collections;

namespace DataAccess
{
    /// <summary>
    /// Exposes an iterator over the results of a query or command.
    /// </summary>
    internal sealed class MirorelIteratorAdapter : IMirorelIterable, IEnumerable<ConnectionProperties2>, IEnumerable
    {
        private MirorelIterator iterator;

        // Iterates over the results of a query.
        public MirorelIteratorAdapter(ListenerHost d, string h, ConnectionProperties2 j) {
            this.iterator = MirorelIterator.Create(d, h, j, null, null, false);
        }

        // Iterates over the results of a command.
        public MirorelIteratorAdapter(ListenerHost d, CacheHandlerBase h, ConnectionProperties2 j) {
            this.iterator = MirorelIterator.Create(d, h, j, null, null, false);
        }

        public int GetQueueSize()
        {
            return iterator.GetQueueSize();
        }

        public void SetQueueSize(int d)
        {
            this.iterator.SetQueueSize(d);
        }

        public int GetOverflowPolicy()
        {
            return iterator.GetOverflowPolicy();
        }

        public void SetOverflowPolicy(int d)
        {
            this.iterator.SetOverflowPolicy(d);
        }

        public int GetTimeout()
        {
            return iterator.GetTimeout();
        }

        /// <summary>
        /// The value is in seconds and is stored as milliseconds; zero turns the read timeout off.
        /// </summary>
        public void SetTimeout(int d)
        {
            this.iterator.SetTimeout(d);
        }

        public bool HasNext()
        {
            // Blocks until an item is queued, the worker finishes or the read timeout expires;
            // false means the call finished and the queue is empty.
            return iterator.HasItems(-1);
        }

        public bool HasNextWithin(int d)
        {
            // The wait is in milliseconds: 0 starts the worker without waiting, and a positive
            // value waits at most that long.
            return this.iterator.HasItems(d);
        }

        public ConnectionProperties2 ReadNext()
        {
            return iterator.ReadItem();
        }

        public ConnectionProperties2 PeekNext()
        {
            return iterator.PeekItem();
        }

        public void FetchInto(CacheContext d)
        {
            this.iterator.FetchInto(d);
        }

        public void Stop()
        {
            // Acts only while the worker is running; it waits about two seconds for the worker to
            // finish and then interrupts the thread.
            iterator.Stop(null);
        }

        public void StopWithError(ProviderException d)
        {
            this.iterator.Stop(d);
        }

        public ConnectionProperties2 GetState()
        {
            return iterator.GetState();
        }

        // Accessor for internal use.
        public bool IsFinished()
        {
            return iterator.IsFinished();
        }

        public IEnumerator<ConnectionProperties2> GetEnumerator()
        {
            // Every enumerator shares this one iterator, so items consumed by one enumeration are
            // gone for the next, and a finished iterator yields nothing more.
            return new Enumerator(iterator);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        public sealed class Enumerator : System.Collections.Generic.IEnumerator<ConnectionProperties2>
        {

            private MirorelIterator iterator; // external reference

            private ConnectionProperties2 current;

            public Enumerator(MirorelIterator b)
            {
                iterator = b;
            }

            public void Dispose()
            {
                try
                {
                    // Stopping here ends the worker early when a foreach loop is left before the
                    // results run out.
                    iterator.Stop(null);
                }
                catch (ProviderException e)
                {
                    // ignore - Dispose must not throw.
                }
            }

            public bool MoveNext()
            {
                if (iterator.HasItems(-1))
                {
                    // ReadItem rethrows a ProviderException queued by the worker, so MoveNext can
                    // surface the call's own error.
                    current = iterator.ReadItem();
                    return true;
                }
                current = null;
                return false;
            }

            public void Reset()
            {
                throw new ProviderException("mirorel:iterator", "Reset is not supported.");
            }
            public ConnectionProperties2 Current
            {
                get
                {
                    return current;
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return current;
                }
            }
        }
    }
}
