/*
 * Tree view item container that takes over mouse, keyboard and text-input selection so that its
 * ancestor MultipleSelectionTreeView can hold several selected items. Each handler sets IsSelected
 * on the item concerned and then reports it to the tree through TreatTvitemSelected; the tree's
 * SelectionMode decides whether a click replaces the selection or toggles the item. Mouse
 * selection is split between OnMouseDown and OnMouseUp. They share the tree's
 * IsDeselectionDansMouseDown and ItemPressed state, so a press is reported in at most one of the
 * two. Arrow keys walk the generated containers through static helpers that skip any item whose
 * Visibility is not Visible, and expanding through the template's toggle scrolls the new children
 * and then the item into view.
 */
using System;
using System.Runtime.CompilerServices;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace GalroVik.RUI.Composant
{
    /// <summary>
    /// Child items get this same container type through GetContainerForItemOverride, so the custom
    /// selection behaviour applies at every depth of the tree.
    /// </summary>
    [TemplatePart(Name = "ItemsHost", Type = typeof(ItemsPresenter))]
    [TemplatePart(Name = "Expander", Type = typeof(ToggleButton))]
    public sealed class MultipleSelectionTreeViewItem : TreeViewItem
    {
        /// <summary>
        /// When set, OnIsVisibleChanged calls BringIntoView the next time the item becomes visible
        /// and then clears the flag, so the scroll happens once per request.
        /// </summary>
        private bool bringIntoViewOnVisible;

        /// <summary>
        /// Presenter for the child items, found in the template; OnExpanderClick reads its first
        /// visual child to reach the children's panel. It stays null until OnApplyTemplate runs, or
        /// if the template has no such named element.
        /// </summary>
        private ItemsPresenter itemsHost;

        /// <summary>
        /// Expand toggle from the template; its Click handler is attached in OnApplyTemplate only
        /// when it is found.
        /// </summary>
        private ToggleButton expander;

        public ItemsControl ParentItemsControl
        {
            get
            {
                // The tree itself for a root item and the parent item otherwise; null while the
                // item is not inside a generated container.
                return ItemsControl.ItemsControlFromItemContainer(this);
            }
        }

        public MultipleSelectionTreeView ParentMultipleSelectionTreeView
        {
            get
            {
                // Climbs one generating container at a time until it meets the tree, and returns
                // null for an item that is not attached yet; OnMouseDown and OnKeyDown check for
                // that null.
                ItemsControl itemsControl = ParentItemsControl;
                while (itemsControl != null)
                {
                    MultipleSelectionTreeView multipleSelectionTreeView = itemsControl as MultipleSelectionTreeView;
                    if (multipleSelectionTreeView != null)
                    {
                        return multipleSelectionTreeView;
                    }
                    itemsControl = ItemsControl.ItemsControlFromItemContainer(itemsControl);
                }
                return null;
            }
        }

        public MultipleSelectionTreeViewItem ParentMultipleSelectionTreeViewItem
        {
            get
            {
                // Null for a root item, because its parent ItemsControl is the tree rather than an
                // item; this is how Left and Up stop at the top level.
                return ParentItemsControl as MultipleSelectionTreeViewItem;
            }
        }

        static MultipleSelectionTreeViewItem()
        {
            // Points the default style lookup at this type, so a theme style keyed on
            // MultipleSelectionTreeViewItem is used instead of the TreeViewItem one.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MultipleSelectionTreeViewItem), new FrameworkPropertyMetadata(typeof(MultipleSelectionTreeViewItem)));
        }

        public MultipleSelectionTreeViewItem()
        {
            // Attached for the item's whole lifetime; the handler returns at once unless
            // bringIntoViewOnVisible is set.
            base.IsVisibleChanged += this.OnIsVisibleChanged;
        }

        internal ItemsPresenter GetItemsHost()
        {
            // Null until OnApplyTemplate has run.
            return this.itemsHost;
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            // The base text search may move focus to a matching item. When it has handled the
            // input, that newly focused item becomes the selection and is reported to the tree.
            base.OnTextInput(e);
            if (e.Handled)
            {
                MultipleSelectionTreeViewItem itemWithFocus = Keyboard.FocusedElement as MultipleSelectionTreeViewItem;
                // If focus stayed on this item, or the focused item was already selected, the
                // event is marked unhandled again so it keeps routing.
                if (itemWithFocus == this)
                {
                    e.Handled = false;
                    return;
                }
                if (itemWithFocus != null)
                {
                    if (!itemWithFocus.IsSelected)
                    {
                        itemWithFocus.IsSelected = true;

                        // Reported with the same arguments that OnKeyDown uses for an arrow-key
                        // move.
                        this.ParentMultipleSelectionTreeView.TreatTvitemSelected(itemWithFocus, false, false); 
                        return;
                    }
                    e.Handled = false;
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.itemsHost = (base.Template.FindName(j.fl(-1849424087), this) as ItemsPresenter);
            this.expander = (base.Template.FindName(j.fl(-1849424122), this) as ToggleButton);
            if (this.expander != null)
            {
                // Because the handler is attached only when the toggle exists, OnExpanderClick
                // never runs without it.
                this.expander.Click += this.OnExpanderClick;
            }
            // The tree's text search settings are copied only when the tree defines a TextPath, so
            // typing among an item's children searches the same property as the tree.
            if (this.ParentMultipleSelectionTreeView != null && !string.IsNullOrEmpty(TextSearch.GetTextPath(this.ParentMultipleSelectionTreeView)))
            {
                base.IsTextSearchEnabled = this.ParentMultipleSelectionTreeView.IsTextSearchEnabled;
                base.IsTextSearchCaseSensitive = this.ParentMultipleSelectionTreeView.IsTextSearchCaseSensitive;
                TextSearch.SetTextPath(this, TextSearch.GetTextPath(this.ParentMultipleSelectionTreeView));
            }
        }

        private void OnExpanderClick(object sender, RoutedEventArgs e)
        {
            // Only an expand, with IsChecked true, does anything. The code first scrolls the
            // children's panel to its last child, then scrolls the panel holding this item back to
            // this item.
            if (this.expander.IsChecked.GetValueOrDefault())
            {
                if (base.Items.Count == 0)
                {
                    return;
                }
                // Right after an expand the children's panel may not exist yet. One UpdateLayout
                // is forced to generate it before the method gives up.
                if (VisualTreeHelper.GetChildrenCount(this.itemsHost) == 0)
                {
                    base.UpdateLayout();
                    if (VisualTreeHelper.GetChildrenCount(this.itemsHost) == 0)
                    {
                        return;
                    }
                }
                DependencyObject child = VisualTreeHelper.GetChild(this.itemsHost, 0);
                // With any panel other than a VirtualizingStackPanel nothing is scrolled.
                if (child is VirtualizingStackPanel)
                {
                    VirtualizingStackPanel virtualizingStackPanel = (VirtualizingStackPanel)child;
                    try
                    {
                        virtualizingStackPanel.BringIndexIntoViewPublic(base.Items.Count - 1);
                        // The ancestor panel is the one this item sits in among its siblings, not
                        // the one just scrolled for its children.
                        VirtualizingStackPanel virtualizingStackPanel2 = ControlHelper.FindAncestor<VirtualizingStackPanel>(this);
                        if (virtualizingStackPanel2 == null)
                        {
                            return;
                        }
                        // The parent's Items may hold data objects or the containers themselves,
                        // so the index is sought by DataContext first and then by the item. With
                        // bound data the first lookup succeeds; with MultipleSelectionTreeViewItem
                        // objects added directly, the second does.
                        int num = this.ParentItemsControl.Items.IndexOf(base.DataContext);
                        if (num == -1)
                        {
                            num = this.ParentItemsControl.Items.IndexOf(this);
                        }
                        if (num == -1)
                        {
                            return;
                        }
                        virtualizingStackPanel2.BringIndexIntoViewPublic(num);
                    }
                    catch (Exception)
                    {
                        // A scrolling failure is only written to the console; the expand has
                        // already taken effect.
                        ConsoleHelper.WriteLine(j.fl(-1849424015));
                    }
                    return;
                }
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultipleSelectionTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // An item that is already a MultipleSelectionTreeViewItem serves as its own container;
            // any other item is wrapped in a new one.
            return item is MultipleSelectionTreeViewItem;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // The base handler is never called, so TreeViewItem's own click selection is bypassed
            // and the tree's SelectionMode alone decides.
            MultipleSelectionTreeView parentMultipleSelectionTreeView = this.ParentMultipleSelectionTreeView;
            if (parentMultipleSelectionTreeView == null)
            {
                return;
            }
            EnumSelectionModalities selectionMode = parentMultipleSelectionTreeView.SelectionMode;
            if (selectionMode == EnumSelectionModalities.None)
            {
                return;
            }
            // The state before the click, passed on to TreatTvitemSelected.
            bool isSelected = base.IsSelected;
            // Single mode, or Extended mode without Ctrl, selects the item. An unselected item is
            // reported now; for one already selected the report waits for OnMouseUp (flag false).
            // With Ctrl held, or in any other mode, the item is toggled and reported at once.
            if (selectionMode == EnumSelectionModalities.Single || (selectionMode == EnumSelectionModalities.Extended && !Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                parentMultipleSelectionTreeView.IsDeselectionDansMouseDown = !base.IsSelected;
                if (!base.IsSelected)
                {
                    base.IsSelected = true;
                }
            }
            else
            {
                parentMultipleSelectionTreeView.IsDeselectionDansMouseDown = true;
                base.IsSelected = !base.IsSelected;
            }
            // Lets OnMouseUp report only when the button is released over the same item that was
            // pressed.
            parentMultipleSelectionTreeView.ItemPressed = this;
            if (parentMultipleSelectionTreeView.IsDeselectionDansMouseDown)
            {
                parentMultipleSelectionTreeView.TreatTvitemSelected(this, e.ChangedButton == MouseButton.Right, isSelected);
            }
            if (e.ChangedButton == MouseButton.Right)
            {
                // Marking right clicks handled stops the bubbling MouseDown from reaching ancestor
                // items' handlers.
                e.Handled = true;
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Finishes a press that OnMouseDown deferred: it reports only when the press did not
            // already report and this item is the one that was pressed.
            if (this.ParentMultipleSelectionTreeView != null && !this.ParentMultipleSelectionTreeView.IsDeselectionDansMouseDown && this == this.ParentMultipleSelectionTreeView.ItemPressed)
            {
                this.ParentMultipleSelectionTreeView.TreatTvitemSelected(this, e.ChangedButton == MouseButton.Right, true);
            }
        }


        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                // The base handler is never called, so TreeViewItem's own arrow navigation is
                // replaced. Left collapses the item or moves to its parent, and Right expands it
                // or moves to its first visible child.
                MultipleSelectionTreeView parentMultipleSelectionTreeView = this.ParentMultipleSelectionTreeView;
                if (parentMultipleSelectionTreeView == null)
                {
                    return;
                }
                if (parentMultipleSelectionTreeView.SelectionMode == EnumSelectionModalities.None)
                {
                    return;
                }
                MultipleSelectionTreeViewItem tvitem = null;
                if (e.Key == Key.Left)
                {
                    if (base.IsExpanded)
                    {
                        base.IsExpanded = false;
                    }
                    else
                    {
                        tvitem = this.ParentMultipleSelectionTreeViewItem;
                    }
                }
                else if (e.Key == Key.Right)
                {
                    if (!base.IsExpanded)
                    {
                        base.IsExpanded = true;
                    }
                    else
                    {
                        if (base.IsExpanded && base.Items.Count > 0)
                        {
                            tvitem = MultipleSelectionTreeViewItem.FirstVisibleChild(this);
                        }
                    }
                }
                else if (e.Key == Key.Up)
                {
                    // Index 0 means there is no earlier sibling, so Up goes to the parent, which
                    // is null at the top level. Otherwise it goes to the lowest visible item
                    // above, such as the deepest last child of an expanded previous sibling.
                    if (this.ParentItemsControl.ItemContainerGenerator.IndexFromContainer(this) == 0)
                    {
                        tvitem = this.ParentMultipleSelectionTreeViewItem;
                    }
                    else
                    {
                        tvitem = MultipleSelectionTreeViewItem.LastVisibleDescendant(MultipleSelectionTreeViewItem.PreviousVisibleSibling(this));
                    }
                }
                else if (e.Key == Key.Down)
                {
                    if (base.IsExpanded && base.Items.Count > 0)
                    {
                        tvitem = MultipleSelectionTreeViewItem.FirstVisibleChild(this);
                    }
                    else
                    {
                        // With no later sibling, the search climbs the ancestors until one has a
                        // visible next sibling. At the last item of the tree nothing is found and
                        // focus stays put.
                        tvitem = MultipleSelectionTreeViewItem.NextVisibleSibling(this);
                        if (tvitem == null)
                        {
                            MultipleSelectionTreeViewItem parentMultipleSelectionTreeViewItem = this.ParentMultipleSelectionTreeViewItem;
                            while (tvitem == null && parentMultipleSelectionTreeViewItem != null)
                            {
                                tvitem = MultipleSelectionTreeViewItem.NextVisibleSibling(parentMultipleSelectionTreeViewItem);
                                parentMultipleSelectionTreeViewItem = parentMultipleSelectionTreeViewItem.ParentMultipleSelectionTreeViewItem;
                            }
                        }
                    }
                }
                if (tvitem != null)
                {
                    // Focus moves before selection, and the target is reported even if it was
                    // already selected.
                    FocusHelper.MyFocus(tvitem);
                    if (!tvitem.IsSelected)
                    {
                        tvitem.IsSelected = true;
                    }
                    this.ParentMultipleSelectionTreeView.TreatTvitemSelected(tvitem, false, false);
                }
            }
            catch (Exception e2)
            {
                // Errors are logged and not rethrown, so the arrow key is still marked handled
                // below.
                Journal.EcrireException(e2, null);
            }
            // Reached after the try body finishes or fails, but not after its early returns for a
            // missing tree or None mode. An arrow key at the edge of the tree is still kept from
            // ancestor elements.
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }

        private static MultipleSelectionTreeViewItem FirstVisibleChild(MultipleSelectionTreeViewItem item)
        {
            // Returns the first generated child whose Visibility is Visible. It returns the item
            // itself when the item is null, collapsed, empty or has every child hidden, and
            // returns null at the first child with no generated container.
            MultipleSelectionTreeViewItem result = item;
            if (item != null && item.Items.Count > 0 && item.IsExpanded)
            {
                int num = 0;
                do
                {
                    if (item.Items.Count == num)
                    {
                        return item;
                    }
                    result = (item.ItemContainerGenerator.ContainerFromIndex(num) as MultipleSelectionTreeViewItem);
                    num++;
                }
                while (result != null && result.Visibility != Visibility.Visible);
            }
            return result;
        }

        /// <summary>
        /// Scans the children backward for a visible one and recurses into it. For example,
        /// expanded A with children B and C, where C is expanded and holds D, gives D. Falls back
        /// to the item when every child is hidden; an ungenerated child yields null.
        /// </summary>
        private static MultipleSelectionTreeViewItem LastVisibleDescendant(MultipleSelectionTreeViewItem item)
        {
            if (item == null || item.Items.Count == 0 || !item.IsExpanded)
            {
                return item;
            }
            int num = item.Items.Count - 1;
            MultipleSelectionTreeViewItem multipleSelectionTreeViewItem;
            do
            {
                if (-1 == num)
                {
                    return item;
                }
                multipleSelectionTreeViewItem = (item.ItemContainerGenerator.ContainerFromIndex(num) as MultipleSelectionTreeViewItem);
                num--;
            }
            while (multipleSelectionTreeViewItem != null && multipleSelectionTreeViewItem.Visibility != Visibility.Visible);
            if (multipleSelectionTreeViewItem != item)
            {
                return MultipleSelectionTreeViewItem.LastVisibleDescendant(multipleSelectionTreeViewItem);
            }
            return multipleSelectionTreeViewItem;
        }

        private static MultipleSelectionTreeViewItem PreviousVisibleSibling(MultipleSelectionTreeViewItem item)
        {
            if (item == null)
            {
                return null;
            }
            ItemsControl parentItemsControl = item.ParentItemsControl;
            if (parentItemsControl == null)
            {
                return null;
            }
            // Steps back from the item's own index; returns null at the start of the list or at
            // the first ungenerated container.
            int num = parentItemsControl.ItemContainerGenerator.IndexFromContainer(item) - 1;
            MultipleSelectionTreeViewItem multipleSelectionTreeViewItem;
            do
            {
                if (-1 == num)
                {
                    return null;
                }
                multipleSelectionTreeViewItem = (parentItemsControl.ItemContainerGenerator.ContainerFromIndex(num) as MultipleSelectionTreeViewItem);
                num--;
            }
            while (multipleSelectionTreeViewItem != null && multipleSelectionTreeViewItem.Visibility != Visibility.Visible);
            return multipleSelectionTreeViewItem;
        }

        private static MultipleSelectionTreeViewItem NextVisibleSibling(MultipleSelectionTreeViewItem item)
        {
            if (item == null)
            {
                return null;
            }
            ItemsControl parentItemsControl = item.ParentItemsControl;
            if (parentItemsControl == null)
            {
                return null;
            }
            // Same scan as PreviousVisibleSibling, forward; returns null past the last item or at
            // an ungenerated container.
            int num = parentItemsControl.ItemContainerGenerator.IndexFromContainer(item) + 1;
            MultipleSelectionTreeViewItem multipleSelectionTreeViewItem;
            do
            {
                if (parentItemsControl.Items.Count == num)
                {
                    return null;
                }
                multipleSelectionTreeViewItem = (parentItemsControl.ItemContainerGenerator.ContainerFromIndex(num) as MultipleSelectionTreeViewItem);
                num++;
            }
            while (multipleSelectionTreeViewItem != null && multipleSelectionTreeViewItem.Visibility != Visibility.Visible);
            return multipleSelectionTreeViewItem;
        }

        public void UnselectAllChildren(MultipleSelectionTreeViewItem ignoredItem)
        {
            // Depth first: clears IsSelected on every generated descendant and on this item,
            // except ignoredItem. Each item is reported to the tree after its own children, and
            // children with no generated container are skipped.
            foreach (object obj in base.Items)
            {
                MultipleSelectionTreeViewItem multipleSelectionTreeViewItem = obj as MultipleSelectionTreeViewItem;
                if (multipleSelectionTreeViewItem == null)
                {
                    multipleSelectionTreeViewItem = (base.ItemContainerGenerator.ContainerFromItem(obj) as MultipleSelectionTreeViewItem);
                }
                if (multipleSelectionTreeViewItem != null)
                {
                    multipleSelectionTreeViewItem.UnselectAllChildren(ignoredItem);
                }
            }
            if (base.IsSelected && this != ignoredItem)
            {
                base.IsSelected = false;
            }
            this.ParentMultipleSelectionTreeView.TreatTvitemSelected(this);
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!this.bringIntoViewOnVisible)
            {
                return;
            }
            // The flag is cleared only once the item turns visible, so a hide event leaves the
            // request pending.
            if ((e.NewValue is bool && (bool)e.NewValue) )
            {
                base.BringIntoView();
                this.bringIntoViewOnVisible = false;
            }
        }
    }
}
