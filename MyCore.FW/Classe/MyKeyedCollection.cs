using System.Collections.ObjectModel;
using MyCore.FW.Interface;

namespace MyCore.FW.Classe
{
    /// <summary>
    ///     Collection indexée par la clé que chaque élément donne (<see cref="IMyKeyedItem{TKey}.GetKey"/>).
    /// </summary>
    public partial class MyKeyedCollection<TKey, TItem> : KeyedCollection<TKey, TItem> where TItem : IMyKeyedItem<TKey>
    {
        public MyKeyedCollection() { }

        public MyKeyedCollection(IEqualityComparer<TKey> comparateur) : base(comparateur) { }

        public MyKeyedCollection(IEnumerable<TItem> elements)
        {
            foreach (TItem element in elements)
                Add(element);
        }

        protected override TKey GetKeyForItem(TItem item) => item.GetKey();
    }
}
