using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Surcharge d'un observableCollectionAvec la gestion des ajouts et supression d'une collection
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ObservableCollectionAddRange<T> : ObservableCollection<T>
    {
        public ObservableCollectionAddRange()
            : base()
        { }

        public ObservableCollectionAddRange(IEnumerable<T> liste)
            : base(liste)
        { }

        /// <summary>
        /// Ajoute une liste d'objet a la fin de la collection
        /// </summary>
        /// <param name="dataToAdd">objets a ajouter</param>
        public void AddRange(IEnumerable<T> dataToAdd)
        {
            // Throws if called from a CollectionChanged handler that has other listeners, as the
            // built-in methods do.
            CheckReentrancy();

            int startingIndex = this.Count;
            // Copying the input first lets a lazy sequence over this collection be enumerated
            // safely and gives a stable count.
            List<T> data = new List<T>(dataToAdd);
            foreach (T item in data)
            {
                // Items are added to the inner list to skip one notification per Add; events are
                // raised afterwards.
                this.Items.Add(item);
            }

            OnPropertyChanged("Count");
            OnPropertyChanged("Item[]");


            // Refresh the collection
            for (int i = 0; i < data.Count; i++)
            {
                OnCollectionChanged(
                    new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Add,
                        data[i],
                        (i + startingIndex)));
            }
        }

        /// <summary>
        /// Supprime les objets specifiés
        /// </summary>
        /// <param name="dataToRemove">objet a supprimer, doivent exisiter dans la collection</param>
        public void RemoveRange(IEnumerable<T> dataToRemove)
        {
            CheckReentrancy();

            // Items not found are ignored. Only the first match of each value is found, so a
            // duplicate in the input yields the same index twice; each index is kept once.
            var items = dataToRemove.Select(d =>
                                        new { Item = d, Index = this.Items.IndexOf(d) })
             .Where(r => r.Index >= 0)
             .GroupBy(r => r.Index)
             .Select(g => g.First())
             .OrderByDescending(r => r.Index)
             .ToList();

            foreach (var x in items)
            {
                this.Items.RemoveAt(x.Index);

                OnCollectionChanged(
                    new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Remove,
                        x.Item,
                        x.Index));
            }

            OnPropertyChanged("Count");
            OnPropertyChanged("Item[]");
        }

        private void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}
