/*
 * A templated control that shows tables on a DraggableListBox taken from the template part
 * PART_Table. That list box is made to use the control as its drop target once the template is
 * applied. On SelectionChange the control clears the current selection, refreshes the tables, and
 * then selects every ListBoxItem child of the drag source whose zoomed canvas rectangle lies
 * wholly inside the rectangle carried by the event. The Tables dependency property is registered
 * in the static constructor, under a name derived from the property expression.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MyData.RUI.Vue.Composants;
using MyData.RUI.VueModele;
using GalroVik.RUI.Composant;
using System.Linq.Expressions;
using GalroVik.RUI;
using GalroVik.RUI.Vue.Helpers;
using System.Runtime.CompilerServices;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour ModelePlanBienC.xaml
    /// </summary>
    [TemplatePart(Name = "PART_Table", Type = typeof(DraggableListBox))]
    internal class TableSelectorControl : ControlMappingBase
    {
        private static readonly string tablesPropertyName;
        public static readonly DependencyProperty TablesProperty;

        public TableSelectorControl()
        {
            this.SelectionChange += OnSelectionChange;
        }

        #region Properties
        public DraggableListBox GetDragCanvas()
        {
            return this._ListBoxDragCanvas as DraggableListBox;
        }
        #endregion

        #region Evenement
        private void OnSelectionChange(object sender, MouseMoveEventArgs args)
        {
            // The selection is cleared first, so that afterwards only the items inside the current
            // bounds are selected.
            GetDragCanvas().UnselectAll(null);
            GetDragCanvas().RefreshTables();
            this._ListBoxDragCanvas = this.Template.FindName("PART_Table", this) as DraggableListBox;
            double zoom;
            foreach (FrameworkElement element in GetDragCanvas().GetDragSource().Children)
            {
                zoom = this.Zoom;
                // Canvas coordinates are scaled by Zoom into the event's space. For example, with
                // Zoom 2, an element at Left 10 and Top 5 that is 40 by 20 becomes the rectangle
                // (20, 10, 80, 40).
                Rect bounds = new Rect((Canvas.GetLeft(element) * zoom), (Canvas.GetTop(element) * zoom), element.ActualWidth * zoom, element.ActualHeight * zoom);
                // Rect.Contains needs the whole rectangle inside the bounds, so an item that is
                // only partly covered stays unselected.
                if (args.GetBounds().Contains(bounds) && element is ListBoxItem)
                {
                    (element as ListBoxItem).IsSelected = true;
                }
            }
        }

        protected virtual void SelectAllItems()
        {
            this.GetDragCanvas().SelectAll();
        }

        protected virtual void UnselectAllItems()
        {
            this.GetDragCanvas().UnselectAll(null);
        }
        #endregion

        #region Méthodes
        static TableSelectorControl()
        {
            // The registration name is the one GetNomMembreAvecAjout returns for the lambda that
            // selects Tables, not a literal. It has to be computed before Register runs.
            tablesPropertyName = MyCore.FW.Helper.ReflexionHelper<TableSelectorControl>.GetNomMembreAvecAjout<System.Collections.ObjectModel.ObservableCollection<TableVM>>(control => control.Tables);
            // The default value is null, so Tables stays null until something sets it.
            TablesProperty = DependencyProperty.Register(tablesPropertyName, typeof(System.Collections.ObjectModel.ObservableCollection<TableVM>), typeof(TableSelectorControl), new UIPropertyMetadata(null));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The part is looked up after base.OnApplyTemplate. If the template has no
            // DraggableListBox named PART_Table, the field becomes null and no drop target is set.
            this._ListBoxDragCanvas = this.Template.FindName("PART_Table", this) as DraggableListBox;
            if ((object)this._ListBoxDragCanvas is not null)
            {
                this._ListBoxDragCanvas.SetDropTarget(this);
            }
        }
        #endregion

        #region Propriétés de dépendances
        public System.Collections.ObjectModel.ObservableCollection<TableVM> Tables
        {
            get
            {
                return (System.Collections.ObjectModel.ObservableCollection<TableVM>)GetValue(TablesProperty);
            }
            set
            {
                SetValue(TablesProperty, value);
            }
        }
        #endregion

        #region Méthodes Surchargés
        protected override void RafraichirScrollBar()
        {
            // The null-conditional skips the remeasure while no template part has been found.
            this.GetDragCanvas()?.GetDragSource().InvalidateMeasure();
        }
        #endregion
    }
}
