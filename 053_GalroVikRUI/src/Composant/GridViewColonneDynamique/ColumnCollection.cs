/*
 * Produces one GridViewColumn per object in ItemsHeader, giving each the shared HeaderTemplate and
 * its own cell selector built from the column's index, CellTemplateSelector and ItemsName. It
 * raises CollectionChanged when the Columns collection changes or when ItemsHeader or
 * CellTemplateSelector is assigned, and ViewMulticolonne listens to that to rebuild its columns.
 * Setting HeaderTemplate, ItemsName or CellTemplate raises nothing. New column objects are created
 * each time the result of GetColumns is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MyCore.FW.Helper;

namespace GalroVik.RUI.Composant.GridViewColonneDynamique
{
    public sealed class ColumnCollection : DependencyObject, IColumnBase
    {
        #region Propriétés de dépendance

        /// <summary>
        /// Dependency property names come from ReflexionHelper applied to the member expression
        /// instead of string literals.
        /// </summary>
        static readonly String nomColumns = ReflexionHelper<ColumnCollection>.GetNomMembreAvecAjout(x => x.Columns);
        /// <summary>
        /// The default GridViewColumnCollection is built once, when this registration runs, and
        /// supplied as the metadata default.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register(nomColumns,
            typeof(GridViewColumnCollection), typeof(ColumnCollection), new UIPropertyMetadata(new GridViewColumnCollection()));
        static readonly String nomItemsHeader = ReflexionHelper<ColumnCollection>.GetNomMembreAvecAjout(x => x.ItemsHeader);
        /// <summary>
        /// Only assigning a new ItemsHeader triggers the callback; adding items to the collection
        /// already assigned does not.
        /// </summary>
        public static readonly DependencyProperty ItemsHeaderProperty = DependencyProperty.Register(nomItemsHeader, typeof(IEnumerable<object>),
            typeof(ColumnCollection), new UIPropertyMetadata(null, OnItemsHeaderChanged));
        static readonly String nomCellTemplate = ReflexionHelper<ColumnCollection>.GetNomMembreAvecAjout(x => x.CellTemplate);
        public static readonly DependencyProperty CellTemplateProperty = DependencyProperty.Register(nomCellTemplate, typeof(DataTemplate),
            typeof(ColumnCollection), new UIPropertyMetadata(null));
        static readonly String nomItemsName = ReflexionHelper<ColumnCollection>.GetNomMembreAvecAjout(x => x.ItemsName);
        /// <summary>
        /// Defaults to an empty string and is passed unchanged to every IndexedTemplateSelector.
        /// </summary>
        public static readonly DependencyProperty ItemsNameProperty = DependencyProperty.Register(nomItemsName, typeof(string),
            typeof(ColumnCollection), new UIPropertyMetadata(string.Empty));
        static readonly String nomHeaderTemplate = ReflexionHelper<ColumnCollection>.GetNomMembreAvecAjout(x => x.HeaderTemplate);
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register(nomHeaderTemplate, typeof(DataTemplate),
            typeof(ColumnCollection), new UIPropertyMetadata(null));
        static readonly String nomCellTemplateSelector = ReflexionHelper<ColumnCollection>.GetNomMembreAvecAjout(x => x.CellTemplateSelector);
        public static readonly DependencyProperty CellTemplateSelectorProperty = DependencyProperty.Register(nomCellTemplateSelector,
            typeof(DataTemplateSelector), typeof(ColumnCollection), new FrameworkPropertyMetadata(null,
                new PropertyChangedCallback(OnCellTemplateSelectorChanged)));
        #endregion Propriétés de dépendance


        #region Constructeur / Destructeur

        public ColumnCollection()
        {
            // Subscribes to the collection Columns returns at construction, forwarding its changes
            // as CollectionChanged.
            Columns.CollectionChanged += Columns_CollectionChanged;
        }
        #endregion Constructeur / Destructeur


        #region Evenements

        void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifierChangement();
        }

        void NotifierChangement()
        {
            // The null-conditional call does nothing when no listener is attached.
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion Evenements

        #region Propriétés CLR

        public GridViewColumnCollection Columns
        {
            get { return (GridViewColumnCollection)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        public IEnumerable<object> ItemsHeader
        {
            get { return (IEnumerable<object>)GetValue(ItemsHeaderProperty); }
            set { SetValue(ItemsHeaderProperty, value); }
        }

        static void OnItemsHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The as-cast with a null check makes the callback a no-op for any other owner type.
            ColumnCollection collection = d as ColumnCollection;
            if (collection != null)
            {
                collection.NotifierChangement();
            }
        }

        public DataTemplate CellTemplate
        {
            get { return (DataTemplate)GetValue(CellTemplateProperty); }
            set { SetValue(CellTemplateProperty, value); }
        }

        public string ItemsName
        {
            get { return (string)GetValue(ItemsNameProperty); }
            set { SetValue(ItemsNameProperty, value); }
        }

        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }
        #endregion Propriétés CLR

        #region Methodes
        /// <summary>
        /// The Select is lazy, so headers are read and columns created anew each time the result is
        /// enumerated. Example: headers "A" and "B" give two columns with indexes 0 and 1. With no
        /// ItemsHeader an empty list is returned.
        /// </summary>
        public IEnumerable<GridViewColumn> GetColumns()
        {
            if (ItemsHeader != null)
            {
                return ItemsHeader.Select<object, GridViewColumn>(CreerColonnePourEntete);
            }

            return new List<GridViewColumn>();
        }

        public event EventHandler CollectionChanged;
        #endregion Methodes

        #region Fonctions privées

        /// <summary>
        /// CellTemplateSelector, HeaderTemplate and ItemsName are read when the column is created,
        /// so later changes reach only columns created afterwards.
        /// </summary>
        GridViewColumn CreerColonne(int index, object entete)
        {
            return new GridViewColumn
            {
                Header = entete,
                HeaderTemplate = HeaderTemplate,
                CellTemplateSelector = new IndexedTemplateSelector(CellTemplateSelector, index, ItemsName)
            };
        }
        #endregion

        public DataTemplateSelector CellTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(CellTemplateSelectorProperty); }
            set { SetValue(CellTemplateSelectorProperty, value); }
        }

        static void OnCellTemplateSelectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColumnCollection collection = d as ColumnCollection;
            if (collection != null)
            {
                collection.NotifierChangement();
            }
        }

        /// <summary>
        /// Matches the element-then-index order of the Select overload used by GetColumns, then
        /// forwards to CreerColonne with the arguments swapped.
        /// </summary>
        GridViewColumn CreerColonnePourEntete(object entete, int index)
        {
            return CreerColonne(index, entete);
        }
    }
}
