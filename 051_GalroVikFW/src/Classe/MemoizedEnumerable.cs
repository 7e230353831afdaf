/*
 * Wraps a sequence and reads it lazily through one enumerator created in the constructor, caching
 * each item in a list. Enumerators, the indexer and IsIndexValide all read that cache and pull
 * from the source only when they need an item past its end. Because every consumer shares the
 * cache and the source enumerator, the source is enumerated only once. isDone records that the
 * source is exhausted, and until then CountValeur stays null.
 */
using GalroVik.FW.Diagnostics;
using System;
using System.Collections;
using System.Collections.Generic;

namespace GalroVik.FW.Classe
{
    public sealed class MemoizedEnumerable<T> : IEnumerable<T>
    {
        private readonly List<T> innerTypedList = new List<T>();
        private readonly IEnumerator<T> innerEnumerator;
        private bool isDone;

        public MemoizedEnumerable(IEnumerable<T> innerList)
        {
            isDone = false;
            innerEnumerator = innerList.GetEnumerator();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new MemoizedEnumerator(this, innerEnumerator);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Pulls items until the index is cached; for example, index 2 with nothing cached pulls
        /// three items. If the source runs out first, isDone is set and IndexOutOfRangeException is
        /// thrown.
        /// </summary>
        public T this[int index]
        {
            get
            {
                if (!isDone)
                {
                    while (index > innerTypedList.Count - 1)
                    {
                        if (!innerEnumerator.MoveNext())
                        {
                            isDone = true;
                            throw new IndexOutOfRangeException();
                        }
                        innerTypedList.Add(innerEnumerator.Current);
                    }
                }
                return innerTypedList[index];
            }
        }

        /// <summary>
        /// Uses the same pulling loop as the indexer but returns false instead of throwing when the
        /// source runs out.
        /// </summary>
        public bool IsIndexValide(int index)
        {
            // The timing is stopped in the finally block, so every return path ends it.
            ChronometreManager.Lancer(this, nameof(IsIndexValide));
            try
            {
                if (isDone)
                {
                    return index < innerTypedList.Count;
                }
                while (index > innerTypedList.Count - 1)
                {
                    if (!innerEnumerator.MoveNext())
                    {
                        isDone = true;
                        return false;
                    }
                    innerTypedList.Add(innerEnumerator.Current);
                }
                return true;
            }
            finally
            {
                ChronometreManager.Arreter(this, nameof(IsIndexValide));
            }
        }

        /// <summary>
        /// CountTemporaire is only the number cached so far; CountValeur gives it only once the
        /// source is exhausted.
        /// </summary>
        public int? CountValeur => isDone ? (int?)CountTemporaire : null;

        public int CountTemporaire
        {
            get
            {
                return innerTypedList.Count;
            }
        }

        class MemoizedEnumerator : IEnumerator<T>
        {
            private readonly MemoizedEnumerable<T> _Parent;
            private readonly IEnumerator<T> _Inner;
            private int _Index = -1;

            public MemoizedEnumerator(MemoizedEnumerable<T> parent, IEnumerator<T> inner)
            {
                _Parent = parent;
                _Inner = inner;
            }

            public bool MoveNext()
            {
                _Index += 1;
                // Past the cache, pull one item from the shared source; otherwise the cached item
                // at _Index is reused.
                if (_Index > _Parent.innerTypedList.Count - 1)
                {
                    if (!(_Inner.MoveNext()))
                    {
                        // Steps back so that Current still returns the last valid item.
                        _Index -= 1;
                        return false;
                    }
                    else
                    {
                        _Parent.innerTypedList.Add(_Inner.Current);
                    }
                }
                return true;
            }

            public void Reset()
            {
                _Index = -1;
            }

            public T Current
            {
                get { return _Parent.innerTypedList[_Index]; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            /// <summary>
            /// Does nothing, so the shared source enumerator stays open for other readers.
            /// </summary>
            public void Dispose()
            {
            }
        }
    }
}
