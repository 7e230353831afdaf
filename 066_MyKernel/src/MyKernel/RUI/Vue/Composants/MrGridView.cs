/*
 * Builds GridView columns at run time from a Headers collection: one column per header, whose cell
 * shows either a XAML template with the column index filled in or a binding to an indexed property
 * of the row. Changes to Headers, CellTemplate or ProprieteHeaders go through OnPropriete, which
 * rebuilds only once Headers and a cell source are both set. A Headers collection that raises
 * CollectionChanged also triggers a rebuild on each change. Each rebuild removes the columns added
 * last time, counted in _count, and appends new ones after any columns declared otherwise.
 */
using MyCore.FW.Helper;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Resources;
using System.Xml;

namespace MyKernel.RUI.Vue.Composants
{
    /// <summary>
    /// Vue materielle des GridView
    /// </summary>
    public sealed class MrGridView : GridView
    {

        #region Fields

        /// <summary>
        /// Number of columns the last rebuild appended; only that many are removed from the end of
        /// Columns on the next rebuild, so columns placed before them stay.
        /// </summary>
        private Int32 _count;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructeur de la classe
        /// </summary>
        public MrGridView()
        : base()
        {
            // Users cannot drag headers, so the generated columns stay at the end of Columns,
            // where the rebuild removes them.
            AllowsColumnReorder = false;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Nom de la propriété Headers
        /// </summary>
        private static readonly String HeadersName = ReflexionHelper<MrGridView>.GetNomMembreSansAjout(p => p.Headers);

        /// <summary>
        /// DependencyProperty for Headers
        /// </summary>
        public static readonly DependencyProperty HeadersProperty = DependencyProperty.Register(HeadersName, typeof(IEnumerable<Object>), typeof(MrGridView), new UIPropertyMetadata(null, OnHeadersChanged));

        public IEnumerable<Object> Headers
        {
            get 
            {
                return ((IEnumerable<Object>)(base.GetValue(HeadersProperty))); 
            }
            set
            {
                base.SetValue(HeadersProperty ,value);
            }
        }

        /// <summary>
        /// Moves the CollectionChanged subscription from the old collection to the new one, so
        /// edits to a replaced collection no longer rebuild this grid, then applies the same
        /// rebuild check as the other properties.
        /// </summary>
        private static void OnHeadersChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        

        {
            if (sender is MrGridView grid)
            {
                if (e.OldValue is INotifyCollectionChanged collection)
                {
                    collection.CollectionChanged -= grid.CollectionChanged;
                }
                if (grid.Headers is INotifyCollectionChanged newCollection)
                {
                    newCollection.CollectionChanged += grid.CollectionChanged;
                    
                }
                OnPropriete(sender, e);
            }
            
        }

        /// <summary>
        /// Rebuilds all generated columns on any change notification from the Headers collection.
        /// </summary>
        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshGridViewColumn();
        }

        /// <summary>
        /// Nom de la propriété CellTemplate
        /// </summary>
        private static readonly String CellTemplateName = ReflexionHelper<MrGridView>.GetNomMembreSansAjout(p => p.CellTemplate);

        /// <summary>
        /// DependencyProperty for CellTemplate
        /// </summary>
        public static readonly DependencyProperty CellTemplateProperty = DependencyProperty.Register(CellTemplateName, typeof(String), typeof(MrGridView), new UIPropertyMetadata(null, OnPropriete));

        /// <summary>
        /// A format string for a XAML DataTemplate: string.Format puts the column index in place of
        /// {0}, so literal braces must be doubled, e.g. {{Binding [{0}]}} becomes {Binding [2]} for
        /// column 2.
        /// </summary>
        public String CellTemplate
        {
            get
            {
                return ((String)(base.GetValue(CellTemplateProperty)));
            }
            set
            {
                base.SetValue(CellTemplateProperty, value);
            }
        }

        /// <summary>
        /// DataTemplate pour les headerTemplate
        /// </summary>
        private static readonly String HeaderTemplateName = ReflexionHelper<MrGridView>.GetNomMembreSansAjout(p => p.HeaderTemplate);

        /// <summary>
        /// DependencyProperty for HeaderTemplate
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register(HeaderTemplateName, typeof(DataTemplate), typeof(MrGridView), new UIPropertyMetadata(null));

        public DataTemplate HeaderTemplate
        {
            get
            {
                return ((DataTemplate)(base.GetValue(HeaderTemplateProperty)));
            }
            set
            {
                base.SetValue(HeaderTemplateProperty, value);
            }
        }

        private static readonly String ProprieteHeadersName = ReflexionHelper<MrGridView>.GetNomMembreSansAjout(p => p.ProprieteHeaders);

        /// <summary>
        /// DependencyProperty for ProprieteHeaders
        /// </summary>
        public static readonly DependencyProperty ProprieteHeadersProperty = DependencyProperty.Register(ProprieteHeadersName, typeof(String), typeof(MrGridView), new UIPropertyMetadata(String.Empty, OnPropriete));

        /// <summary>
        /// Name of the indexed row property used when CellTemplate is null; column j binds to this
        /// name followed by [j].
        /// </summary>
        public String ProprieteHeaders
        {
            get
            {
                return ((String)(base.GetValue(ProprieteHeadersProperty)));
            }
            set
            {
                base.SetValue(ProprieteHeadersProperty, value);
            }
        }


        #endregion Properties

        #region Methods

        /// <summary>
        /// Permet l'Initialisation des colonnes en fonction des propriètés
        /// </summary>
        /// <param name="sender">Source</param>
        /// <param name="e">Evenement</param>
        private static void OnPropriete(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Rebuilds only once Headers is set and there is a cell source, a CellTemplate or a
            // non-empty ProprieteHeaders; earlier changes are ignored, so the order in which XAML
            // sets these properties does not matter.
            if (sender is MrGridView && ((MrGridView)sender).Headers != null)
            {
                if (((MrGridView)sender).CellTemplate != null || !String.IsNullOrEmpty(((MrGridView)sender).ProprieteHeaders))
                {
                    ((MrGridView)sender).RefreshGridViewColumn();
                }
            }
        }

        /// <summary>
        /// Example: with two columns declared beforehand and three headers, Columns ends with five
        /// entries and _count becomes 3; if Headers then shrinks to one, the last three are removed
        /// and one is added. With no headers, the old columns are removed and _count stays 0.
        /// </summary>
        private void RefreshGridViewColumn()
        {
            while (_count > 0)
            {
                Columns.RemoveAt(Columns.Count - 1);
                _count--;
            }
            if (Headers.Any())
            {
                Int32 i = Headers.Count();
                for (Int32 j = 0; j < i; j++)
                {
                    GridViewColumn gridViewColumn = new GridViewColumn();
                    if (HeaderTemplate != null)
                    {
                        gridViewColumn.HeaderTemplate = HeaderTemplate;
                    }
                    // The header object itself is the header; HeaderTemplate, when set, decides
                    // how it is drawn.
                    gridViewColumn.Header = Headers.ElementAtOrDefault(j);
                    if (CellTemplate != null)
                    {
                        // Each column parses its own copy of the template with its index j;
                        // XamlReader throws on invalid XAML, and the as cast leaves CellTemplate
                        // null if the result is not a DataTemplate.
                        XmlReader xmlReader = XmlReader.Create(new StringReader(string.Format(CellTemplate, j)));
                        gridViewColumn.CellTemplate = XamlReader.Load(xmlReader) as DataTemplate;
                    }
                    else if (ProprieteHeaders != null)
                    {
                        // With ProprieteHeaders Valeurs and j = 2, the path is Valeurs[2], read
                        // from each row's data item.
                        gridViewColumn.DisplayMemberBinding = new Binding(ProprieteHeaders + "[" + j.ToString() + "]");
                    }

                    Columns.Add(gridViewColumn);
                }

                // Recorded so that the next rebuild removes exactly these columns.
                _count = i;
            }
        }

        #endregion Methods
    }

}
