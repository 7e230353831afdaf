/*
 * Adapts an ItemIterator to the MIRORELIterator interface and to foreach, forwarding each call to
 * the inner iterator created by either constructor. Callers using HasNext and Next alternate a
 * TryWait(-1) with NextItem, and QueueEnumerator does the same pair inside MoveNext.
 */
namespace OAuthClient {
    using MelmeTro;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    internal sealed class ItemIterator2 : MelmeTro.MIRORELIterator, IEnumerable<MIRORELItem>, IEnumerable {
        private ItemIterator iterator;

        public ItemIterator2(ScriptContext ctx, string queueName, MelmeTro.MIRORELItem filter) {
            iterator = ItemIterator.Create(ctx, queueName, filter, null, null, false);
        }

        public ItemIterator2(ScriptContext ctx, MelmeTro.MIRORELOperation oper, MelmeTro.MIRORELItem filter) {
            iterator = ItemIterator.Create(ctx, oper, filter, null, null, false);
        }

        public int GetQueueSize() {
            return iterator.GetQueueSize();
        }

        public void SetQueueSize(int v) {
            iterator.SetQueueSize(v);
        }

        public int GetOverflowPolicy() {
            return iterator.GetOverflowPolicy();
        }

        public void SetOverflowPolicy(int v) {
            iterator.SetOverflowPolicy(v);
        }

        public int GetTimeout() {
            return iterator.GetTimeout();
        }

        public void SetTimeout(int timeout) {
            iterator.SetTimeout(timeout);
        }

        public bool HasNext() {
            return iterator.TryWait(-1);
        }

        public bool HasNext(int timeout) {
            return iterator.TryWait(timeout);
        }

        /// <summary>
        /// Next calls NextItem without a TryWait of its own, unlike MoveNext below, which always
        /// waits first.
        /// </summary>
        public MelmeTro.MIRORELItem Next() {
            return iterator.NextItem();
        }

        public MelmeTro.MIRORELItem Current() {
            return iterator.PeekItem();
        }

        public void Push(MelmeTro.MIRORELContext item) {
            iterator.Read(item);
        }

        /// <summary>
        /// End with no argument aborts with a null error, the same call that
        /// QueueEnumerator.Dispose makes.
        /// </summary>
        public void End() {
            iterator.AbortWithError(null);
        }

        public void End(MelmeTro.MIRORELException exception) {
            iterator.AbortWithError(exception);
        }

        public MelmeTro.MIRORELItem GetStatus() {
            return iterator.ToItem();
        }

        public bool IsFinished() {
            return iterator.IsFinished();
        }

        /// <summary>
        /// Each call returns a new QueueEnumerator over the same inner iterator rather than over a
        /// copy, so all enumerators and direct HasNext and Next callers read one shared stream.
        /// </summary>
        public IEnumerator<MIRORELItem> GetEnumerator() {
            return new QueueEnumerator(iterator);
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        public sealed class QueueEnumerator : IEnumerator<MIRORELItem>, IEnumerator, IDisposable {
            /// <summary>
            /// source is shared with the ItemIterator2 that created this enumerator, while current
            /// belongs to this enumerator alone.
            /// </summary>
            private ItemIterator source;
            private MIRORELItem current;

            public QueueEnumerator(ItemIterator iterator) {
                source = iterator;
            }

            /// <summary>
            /// Disposing ends the shared iterator, so leaving a foreach early stops the stream for
            /// every other consumer as well. An MIRORELException from the abort is swallowed so that
            /// disposal does not throw it.
            /// </summary>
            public void Dispose() {
                try {
                    source.AbortWithError(null);
                } catch (MIRORELException) { }
            }

            /// <summary>
            /// On false, current becomes null, so reading Current after the end gives null instead
            /// of the last item.
            /// </summary>
            public bool MoveNext() {
                if (source.TryWait(-1)) {
                    current = source.NextItem();
                    return true;
                }
                else {
                    current = null;
                    return false;
                }
            }

            /// <summary>
            /// Reset always throws, so an enumerator can only move forward.
            /// </summary>
            public void Reset() {
                throw new MIRORELException("mirorel:iterator", "Reset is not supported.");
            }

            public MIRORELItem Current { get { return current; } }

            object IEnumerator.Current { get { return current; } }
        }
    }
}
