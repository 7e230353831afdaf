/*
 * A GridView column that a MrListView can size: a large column shares the list's spare width, and
 * a fixed column keeps a recorded width. A coerce callback on Width accepts or reverts user
 * resizes. A one-way-to-source binding copies every Width value into FixedWidth, and every
 * accepted Width change asks the owning list to recompute its large columns. When a large column
 * is resized, the difference is spread evenly over the large columns after it, or refused if that
 * would push one below its MinWidth. SetWidth marks widths the code itself assigns, so the coerce
 * callback passes them through without redistributing again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MyCore.FW.Helper;

namespace MyKernel.RUI.Vue.Composants
{
    /// <summary>
    /// GridViewColumn surchargé avec des propriétés supplémentaires
    /// </summary>
    public sealed class MrGridViewColumn : GridViewColumn
    {
        #region Fields

        /// <summary>
        /// The owning list, set by the constructor or by MrListView.OnApplyTemplate; while it is
        /// null, IsLastColumn is false, width changes resize nothing and no redistribution happens.
        /// </summary>
        private MrListView _list;
        private Boolean _isLarge;
        private Boolean _isFixed;
        private Double _minColumnWidth;
        /// <summary>
        /// True only inside SetWidth, so CoerceLargeColumns does not redistribute again for widths
        /// the code assigns.
        /// </summary>
        private Boolean _isEvaluatingActualWidth = false;

        #endregion Fields
        #region Constructors

        static MrGridViewColumn()
        {
            // Each new Width passes through CoerceLargeColumns first, and the value it returns
            // then triggers OnWidthChanged.
            WidthProperty.OverrideMetadata(typeof(MrGridViewColumn),
                        new FrameworkPropertyMetadata(new PropertyChangedCallback(OnWidthChanged), new CoerceValueCallback(CoerceLargeColumns)));
        }

        
        public MrGridViewColumn()
        : base()
        {
            MinWidth = 0;
            // Pushes each Width value into FixedWidth, so a later coercion of a fixed column
            // returns the width it last had; the path is the name FixedWidthProperty is registered
            // under.
            Binding redimensionWidthBinding = new Binding(FixedWidthPropName)
            {
                Mode = BindingMode.OneWayToSource,
                Source = this,
            };
            BindingOperations.SetBinding(this, WidthProperty, redimensionWidthBinding);
        }

        /// <summary>
        /// Constructeur de la classe
        /// </summary>
        /// <param name="list">ListView contenant la colonne</param>
        public MrGridViewColumn(MrListView list)
            : this()
        {
            _list = list;
        }

        #endregion Constructors

        #region Properties

        public MrListView ListViewContainer
        {
            get { return _list; }
        }

        internal void SetListView(MrListView list)
        {
            _list = list;
        }

        /// <summary>
        /// Propriété GridViewContainer
        /// </summary>
        public GridView GridViewContainer
        {
            get { return ListViewContainer?.View as GridView; }
        }

        /// <summary>
        /// IsLarge des colonne
        /// </summary>
        public bool IsLarge
        {
            get { return _isLarge; }
            set { _isLarge = value; }
        }

        /// <summary>
        /// IsFixed des colonne
        /// </summary>
        public bool IsFixed
        {
            get { return _isFixed; }
            set { _isFixed = value; }
        }

        /// <summary>
        /// The lower bound used by CoerceLargeColumns and MrListView.ResizeColumns; it is a plain
        /// field rather than a dependency property, so it cannot be a binding target.
        /// </summary>
        public Double MinWidth
        {
            get { return _minColumnWidth; }
            set { _minColumnWidth = value; }
        }

        /// <summary>
        /// False when not attached to a list, true when the grid has no columns, otherwise true
        /// only if this exact instance is the grid's last column.
        /// </summary>
        public Boolean IsLastColumn
        {
            get
            {
                if (GridViewContainer == null)
                {
                    return false;
                }
                GridViewColumn lastColumn = GridViewContainer.Columns.LastOrDefault();
                if (lastColumn == null)
                {
                    return true;
                }
                return lastColumn == this;
            }
        }
        /// <summary>
        /// Each accepted Width change makes the owning list recompute its large columns, which can
        /// call SetWidth on other columns and come back here.
        /// </summary>
        private static void OnWidthChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            MrGridViewColumn gridViewColumn = dependencyObject as MrGridViewColumn;
            if (gridViewColumn != null)
            {
                gridViewColumn.ListViewContainer?.ResizeColumns();
            }
        }

        /// <summary>
        /// Nom de la propriété FixedWidth
        /// </summary>
        private static readonly String FixedWidthPropName = ReflexionHelper<MrGridViewColumn>.GetNomMembreAvecAjout(p => p.FixedWidth);

        /// <summary>
        /// DependencyProperty for FixedWidth
        /// </summary>
        public static readonly DependencyProperty FixedWidthProperty
            = DependencyProperty.Register(FixedWidthPropName,
                                        typeof(Double),
                                        typeof(MrGridViewColumn),
                                        new FrameworkPropertyMetadata((Double)Double.NaN, OnFixedWidthChanged));

        public Double FixedWidth
        {
            get { return ((Double)GetValue(FixedWidthProperty)); }
            set { SetValue(FixedWidthProperty, value); }
        }

        #endregion Properties

        #region Methods.

        /// <summary>
        /// Coercing Width again makes a fixed column adopt the new FixedWidth through
        /// CoerceLargeColumns.
        /// </summary>
        private static void OnFixedWidthChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            MrGridViewColumn column = dependencyObject as MrGridViewColumn;
            if (column != null)
            {
                // If we are fixed width then we need to update our width to fit and invalidate our width
                if (column.IsFixed)
                {
                    column.CoerceValue(WidthProperty);
                }
            }
        }

        /// <summary>
        /// Decides the Width actually kept, with checks in order: below MinWidth keeps ActualWidth;
        /// SetWidth values pass; fixed columns return FixedWidth; the last column keeps
        /// ActualWidth; a large column hands the difference to the large columns after it. Example:
        /// shrinking a large column from 200 to 140 with two large columns after it gives change =
        /// 30, and each widens by 30. If change is -30 and one of them is 100 wide with MinWidth
        /// 80, it would fall to 70, so nothing moves and 200 is kept.
        /// </summary>
        private static object CoerceLargeColumns(DependencyObject dependencyObject, object baseValue)
        {
            MrGridViewColumn gridViewColumn = dependencyObject as MrGridViewColumn;
            if (gridViewColumn == null)
            {
                return baseValue;
            }

            Double newWidth = (Double)baseValue;
            if (gridViewColumn.MinWidth > newWidth)
            {
                // This test comes before the SetWidth test, so widths the code assigns below
                // MinWidth are refused too.
                return gridViewColumn.ActualWidth;
            }

            if (gridViewColumn._isEvaluatingActualWidth)
            {
                return newWidth; // don't try to make a correction if we're evaluating ActualWidth
            }
            else if (gridViewColumn.IsFixed)
            {
                // This column has a fixed width. Reset to the original number.
                return gridViewColumn.FixedWidth;
            }
            else if (gridViewColumn.IsLastColumn)
            {
                return gridViewColumn.ActualWidth;
            }
            else if (gridViewColumn.IsLarge && gridViewColumn.ListViewContainer != null)
            {
                List<MrGridViewColumn> activeLargeColumns = gridViewColumn.ListViewContainer.GetColumnsAfter(gridViewColumn);
                if (activeLargeColumns.Count > 0)
                {
                    Double change = (gridViewColumn.ActualWidth - newWidth) / activeLargeColumns.Count;
                    List<MrGridViewColumn> widenableColumns = activeLargeColumns.Where(c => c.ActualWidth + change >= c.MinWidth).ToList();

                    if (widenableColumns.Count == activeLargeColumns.Count)
                    {
                        foreach (MrGridViewColumn column in widenableColumns)
                        {
                            column.SetWidth(column.ActualWidth + change);
                        }
                    }
                    else
                    {
                        return gridViewColumn.ActualWidth; // We can't redistribute the width, so just use the previous value
                    }
                }
            }
            // Reached for non-large columns, for a large column without a list, and when no large
            // column follows, so the requested width stands.
            return newWidth;
        }

        /// <summary>
        /// Assigns a width without triggering redistribution; an equal value is skipped, so no
        /// callbacks run for it.
        /// </summary>
        internal void SetWidth(Double value)
        {
            if (Width != value)
            {
                _isEvaluatingActualWidth = true;
                Width = value;
                _isEvaluatingActualWidth = false;
            }
        }
        #endregion Methods
    }
}
