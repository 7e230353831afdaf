/*
 * ListView that can share its available width among the large columns of its GridView and that
 * runs a command on double-click. When HasColonneLarge is set, OnApplyTemplate attaches each
 * column to this list, disables horizontal scrolling and resizes the columns. ResizeColumns runs
 * again after every render and whenever a column's Width changes. It gives each large column an
 * equal share of what the other columns and the padding leave, never less than the column's
 * MinWidth. It also raises the list's MinWidth so that all columns fit at their minimums.
 */
using MyCore.FW.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace MyKernel.RUI.Vue.Composants
{
    public sealed class MrListView : ListView
    {
        #region Constructors

        public MrListView()
        : base()
        {

        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// HasColonneLarge de List
        /// </summary>
        private static readonly String IsPremiereColonneLargeName = ReflexionHelper<MrListView>.GetNomMembreAvecAjout(p => p.HasColonneLarge);

        /// <summary>
        /// DependencyProperty for IsPremiereColonneLarge
        /// </summary>
        public static readonly DependencyProperty IsPremiereColonneLargeProperty = DependencyProperty.Register(IsPremiereColonneLargeName, typeof(Boolean), typeof(MrListView), new UIPropertyMetadata(false));

        /// <summary>
        /// When true, View must be a GridView whose columns are all MrGridViewColumn, since
        /// OnApplyTemplate casts each of them.
        /// </summary>
        public Boolean HasColonneLarge
        {
            get
            {
                return ((Boolean)(base.GetValue(IsPremiereColonneLargeProperty)));
            }
            set
            {
                base.SetValue(IsPremiereColonneLargeProperty, value);
            }
        }

        /// <summary>
        /// doubleClickCommand
        /// </summary>
        private static readonly String DoubleClickCommandName = ReflexionHelper<MrListView>.GetNomMembreSansAjout(p => p.DoubleClickCommand);

        /// <summary>
        /// DependencyProperty for doubleClickCommand
        /// </summary>
        public static readonly DependencyProperty DoubleClickCommandProperty = DependencyProperty.Register(DoubleClickCommandName, typeof(ICommand), typeof(MrListView));

        public ICommand DoubleClickCommand
        {
            get
            {
                return ((ICommand)(base.GetValue(DoubleClickCommandProperty)));
            }
            set
            {
                base.SetValue(DoubleClickCommandProperty, value);
            }
        }

        /// <summary>
        /// doubleClickParameter
        /// </summary>
        private static readonly String DoubleClickParameterName = ReflexionHelper<MrListView>.GetNomMembreSansAjout(p => p.DoubleClickParameter);

        /// <summary>
        /// DependencyProperty for doubleClickParameter
        /// </summary>
        public static readonly DependencyProperty DoubleClickParameterProperty = DependencyProperty.Register(DoubleClickParameterName, typeof(Object), typeof(MrListView));

        public Object DoubleClickParameter
        {
            get
            {
                return ((Object)(base.GetValue(DoubleClickParameterProperty)));
            }
            set
            {
                base.SetValue(DoubleClickParameterProperty, value);
            }
        }

        #endregion Properties

        #region Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (HasColonneLarge)
            {
                foreach (GridViewColumn column in ((GridView)this.View).Columns)
                {
                    ((MrGridViewColumn)column).SetListView(this);
                }
            }

            ResizeColumns();
            if (HasColonneLarge)
            {
                // With no horizontal scroll bar, the large columns are sized to the visible width
                // instead of growing past it.
                this.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            }

            this.MouseDoubleClick += OnDoubleClick;
        }

        /// <summary>
        /// Runs DoubleClickCommand with DoubleClickParameter only when a command is set and its
        /// CanExecute returns true for that parameter.
        /// </summary>
        private void OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (DoubleClickCommand != null && DoubleClickCommand.CanExecute(DoubleClickParameter))
            {
                DoubleClickCommand.Execute(DoubleClickParameter);
            }
        }

        /// <summary>
        /// Resizing after each render picks up changes to ActualWidth; SetWidth skips unchanged
        /// widths, so repeated calls change nothing once the widths have settled.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            ResizeColumns();
        }

        /// <summary>
        /// Example: ActualWidth 600, one fixed column with FixedWidth 100 and another column 80
        /// wide give 180; with padding 10 on each side and two large columns, each gets (600 - 180
        /// - 20) / 2 = 200, or its MinWidth if that is larger, say 250.
        /// </summary>
        internal void ResizeColumns()
        {
            if (HasColonneLarge)
            {
                if (double.IsNaN(this.ActualWidth))
                {
                    return;
                }

                // Calculate the colonne with existing elements...
                Double widthOfOtherColumns = 0.0;
                Double nbrLargeColonne;
                List<MrGridViewColumn> largeColonne = GetLargeColumns();
                foreach (MrGridViewColumn column in GetFixedColumns())
                {
                    if (column != null)
                    {
                        if (column.IsFixed)
                        {
                            // Fixed columns count with their recorded width, other non-large
                            // columns with their rendered width.
                            widthOfOtherColumns += column.FixedWidth;
                        }
                        else
                        {
                            widthOfOtherColumns += column.ActualWidth;
                        }
                    }
                }
                Double widthForActiveCols = (this.ActualWidth - widthOfOtherColumns - Padding.Left - Padding.Right) / largeColonne.Count;
                nbrLargeColonne = 0;
                foreach (MrGridViewColumn colonne in largeColonne)
                {
                    nbrLargeColonne += colonne.MinWidth;
                    colonne.SetWidth(widthForActiveCols > colonne.MinWidth ? widthForActiveCols : colonne.MinWidth);
                }
                // Calcule du size minimum de la listView
                if (nbrLargeColonne + widthOfOtherColumns > MinWidth)
                {
                    // The sum of the large columns' minimums plus the other columns' widths;
                    // MinWidth only grows and is never lowered here.
                    MinWidth = nbrLargeColonne + widthOfOtherColumns;
                }
            }
        }

        /// <summary>
        /// Large columns in grid order; columns of other types are skipped.
        /// </summary>
        private List<MrGridViewColumn> GetLargeColumns()
        {
            return ((GridView)this.View).Columns.OfType<MrGridViewColumn>().Where(gvc => gvc.IsLarge).ToList();
        }

        /// <summary>
        /// Every MrGridViewColumn that is not large, whether or not IsFixed is set.
        /// </summary>
        private List<MrGridViewColumn> GetFixedColumns()
        {
            return ((GridView)this.View).Columns.OfType<MrGridViewColumn>().Where(gvc => !gvc.IsLarge).ToList();
        }

        /// <summary>
        /// Large columns that follow the given one in grid order; for a column outside that list,
        /// IndexOf gives -1, nothing is removed and all large columns are returned.
        /// </summary>
        internal  List<MrGridViewColumn> GetColumnsAfter(MrGridViewColumn column)
        {
            List<MrGridViewColumn> gridViewColumns = this.GetLargeColumns();
            gridViewColumns.RemoveRange(0, gridViewColumns.IndexOf(column) + 1);
            return gridViewColumns;
        }

        #endregion Methods
    }
}
