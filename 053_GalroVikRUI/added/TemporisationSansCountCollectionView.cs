using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using GalroVik.FW.Classe;

namespace GalroVik.RUI.VueModele
{
    /// <summary>
    /// A list of rows for a grid that reads its source as it is asked for rows, without counting the source first:
    /// it holds the rows read so far (a first page at once), and reading a row past them reads the source up to it.
    /// </summary>
    public sealed class TemporisationSansCountCollectionView<T> : IList, IReadOnlyList<T>, INotifyCollectionChanged
    {
        private const int TaillePage = 100;
        private readonly MemoizedEnumerable<T> _Source;

        public TemporisationSansCountCollectionView(MemoizedEnumerable<T> source)
        {
            _Source = source;
            _Source.IsIndexValide(TaillePage - 1);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// True once the whole source is read, so that Count is the number of rows.
        /// </summary>
        public bool IsComplete() => _Source.CountValeur.HasValue;

        public int Count => _Source.CountTemporaire;

        /// <summary>
        /// A row past those read reads the source up to it (and tells the grid that the list grew); past the end it is the default.
        /// </summary>
        public T this[int index]
        {
            get
            {
                if (index < _Source.CountTemporaire)
                    return _Source[index];

                bool isValide = _Source.IsIndexValide(index);
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                return isValide ? _Source[index] : default;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < _Source.CountTemporaire; i++)
                yield return _Source[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        object IList.this[int index]
        {
            get => this[index];
            set => throw new NotSupportedException();
        }

        public bool IsReadOnly => true;

        public bool IsFixedSize => false;

        public object SyncRoot => this;

        public bool IsSynchronized => false;

        public bool Contains(object value) => IndexOf(value) >= 0;

        public int IndexOf(object value)
        {
            for (int i = 0; i < _Source.CountTemporaire; i++)
            {
                if (Equals(_Source[i], value))
                    return i;
            }
            return -1;
        }

        public void CopyTo(Array array, int index)
        {
            for (int i = 0; i < _Source.CountTemporaire; i++)
                array.SetValue(_Source[i], index + i);
        }

        int IList.Add(object value) => throw new NotSupportedException();

        void IList.Clear() => throw new NotSupportedException();

        void IList.Insert(int index, object value) => throw new NotSupportedException();

        void IList.Remove(object value) => throw new NotSupportedException();

        void IList.RemoveAt(int index) => throw new NotSupportedException();
    }
}
