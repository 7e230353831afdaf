/*
 * A GridView whose Columns are rebuilt from an ordered list of IColumnBase entries that XAML fills
 * as its content. Any change to that list, and any CollectionChanged raised by a ColumnCollection
 * in it, clears Columns and re-adds the columns each entry's GetColumns returns, in list order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Controls;
using MyCore.FW;
using System.Windows.Markup;

namespace GalroVik.RUI.Composant.GridViewColonneDynamique
{
    [ContentProperty("NouvelleColumns")]
    public sealed class ViewMulticolonne : GridView
    {
        #region Variables locales

        ObservableCollection<IColumnBase> nouvellesColonnes;

        #endregion

        #region Constructeur

        public ViewMulticolonne()
        {
            NouvelleColumns = new ObservableCollection<IColumnBase>();
            // Subscribing in the constructor means entries added later, such as XAML children,
            // trigger rebuilds.
            NouvelleColumns.CollectionChanged += NouvelleColumns_CollectionChanged;
        }
        #endregion Constructeur

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<IColumnBase> NouvelleColumns
        {
            get
            {
                return nouvellesColonnes;
            }
            set
            {
                nouvellesColonnes = value;
            }
        }

        #region Evenements

        void NouvelleColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove change subscriptions; for other actions, such as Replace or
            // Reset, the list is just rebuilt.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (object colonne in e.NewItems)
                {
                    if (colonne is ColumnCollection)
                    {
                        (colonne as ColumnCollection).CollectionChanged += ColumnCollection_CollectionChanged;
                    }
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (object colonne in e.OldItems)
                {
                    if (colonne is ColumnCollection)
                    {
                        (colonne as ColumnCollection).CollectionChanged -= ColumnCollection_CollectionChanged;
                    }
                }
            }

            // Rebuilds after every list change; the handler ignores sender and arguments, so null
            // and an empty value are enough.
            ColumnCollection_CollectionChanged(null, EventArgs.Empty);
        }

        void ColumnCollection_CollectionChanged(object sender, EventArgs e)
        {
            // Clearing first keeps columns from being added twice; with an empty list Columns ends
            // up empty.
            Columns.Clear();

            foreach (IColumnBase colonneBase in NouvelleColumns)
            {
                foreach (GridViewColumn colonne in colonneBase.GetColumns())
                {
                    Columns.Add(colonne);
                }
            }
        }
        #endregion Evenements
    }
}
