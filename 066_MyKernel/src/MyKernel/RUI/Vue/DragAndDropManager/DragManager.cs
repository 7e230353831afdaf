/*
 * Starts a WPF drag from an ItemsControl. A left press that is not on a scroll bar, an editable
 * combo box or, in a tab control, outside a tab header records the press point and subscribes a
 * move handler. Once the pointer passes the system drag threshold with the button held, the move
 * handler takes the items from the container's selector or the control's own selection. It lets
 * IConteneurDraggable approve them, wraps them in a DragSourceInfo and calls DragDrop.DoDragDrop.
 * The move handler removes itself when the button is released or a drag starts.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GalroVik.RUI.Vue.Helpers;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.Vue.Extension;

namespace MyKernel.RUI.Vue.DragAndDropManager;

public sealed class DragManager<T> where T : ISelectable
{
    private readonly ItemsControl itemsControl;
    private readonly EnumComposant typeComposant;
    private Point mouseDownPosition;
    /// <summary>
    /// Replaceable through the write-only Draggable property, so the drag source can change while
    /// the event hooks stay in place.
    /// </summary>
    private IConteneurDraggable<T> draggable;

    internal DragManager(ItemsControl itemsControl, IConteneurDraggable<T> draggable, EnumComposant typeComposant)
    {
        this.itemsControl = itemsControl;
        Draggable = draggable;
        this.typeComposant = typeComposant;

        this.itemsControl.PreviewMouseLeftButtonDown += GererMouseLeftButtonDown;
        this.itemsControl.IsMouseCapturedChanged += GererMouseCaptureChanged;
    }

    private IConteneurDraggable<T> ObtenirDraggable()
    {
        return draggable;
    }

    public IConteneurDraggable<T> Draggable
    {
        set => draggable = value;
    }

    private void GererMouseCaptureChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        itemsControl.ReleaseMouseCapture();
    }

    private void GererMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (!itemsControl.IsHitTestVisible)
        {
            return;
        }

        // In a TabControl only presses on a TabItem arm a drag; presses in the content area never
        // start one.
        if (itemsControl is TabControl && ControlHelper.FindAncestor<TabItem>(e.OriginalSource as DependencyObject) ==
            null)
        {
            return;
        }

        if (ControlHelper.FindAncestor<ScrollBar>(e.OriginalSource as DependencyObject) != null)
        {
            return;
        }

        ComboBox comboBox = ControlHelper.FindAncestor<ComboBox>(e.OriginalSource as DependencyObject);

        if (comboBox is { IsEditable: true })
        {
            return;
        }

        mouseDownPosition = e.GetPosition(itemsControl);
        // Removing before adding keeps exactly one subscription even if several presses arrive
        // without a release between them.
        itemsControl.PreviewMouseMove -= GererPreviewMousemove;
        itemsControl.PreviewMouseMove += GererPreviewMousemove;
    }

    private void GererPreviewMousemove(object sender, MouseEventArgs e)
    {
        if (e.LeftButton != MouseButtonState.Pressed)
        {
            itemsControl.PreviewMouseMove -= GererPreviewMousemove;
            return;
        }

        // When DragFlags reports true the move is ignored, but the handler stays subscribed, so a
        // later move can still start the drag.
        if (DragFlags.NonAyantElementSlectionnableEtNonSelectionne())
        {
            return;
        }

        Point currentMousePosition = e.GetPosition(itemsControl);
        Vector diff = mouseDownPosition - currentMousePosition;

        // Either axis alone is enough: a purely horizontal move beyond
        // MinimumHorizontalDragDistance starts the drag even with no vertical change.
        if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
            Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
        {
            object draggingItems = ObtenirElementDraggable();

            // The multi-selection is tried first; a null or empty list falls back to the single
            // selected item, which may itself be null.
            if (draggingItems == null || ((IList)draggingItems).Count == 0)
            {
                draggingItems = ObtenirElementDraggableMono();
            }

            if (draggingItems != null && ObtenirDraggable().IsAllowDrag(draggingItems))
            {
                // Unsubscribed before DoDragDrop, which blocks until the drop ends, so moves
                // during the drag do not re-enter this handler.
                itemsControl.PreviewMouseMove -= GererPreviewMousemove;
                DataObject data = new DataObject(new DragSourceInfo(ObtenirDraggable(), draggingItems));
                DragDrop.DoDragDrop(itemsControl, data, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll);
            }
        }
    }

    /// <summary>
    /// Returns a new list copied from the multiple selection, or null when the selection is empty
    /// or single-valued. A selector on the container takes precedence. The control type decides
    /// only when that selector is neither ISelecteurUnique nor ISelecteurMultiple, and then only
    /// ListBox and ListView are read.
    /// </summary>
    private IList ObtenirElementDraggable()
    {
        var selecteurContenaire = ObtenirDraggable().Selecteur;
        switch (selecteurContenaire)
        {
            case ISelecteurUnique:
                return null;
            case ISelecteurMultiple multiple:
            {
                if (multiple.SelectedItems.Count == 0)
                {
                    return null;
                }

                return multiple.SelectedItems.Cast<object>().ToList();
            }
        }

        switch (typeComposant)
        {
            case EnumComposant.TreeView:
                return null;
            case EnumComposant.ListBox:
            case EnumComposant.ListView:
            {
                var selectedItems = ((ListBox)itemsControl).SelectedItems.Cast<object>().ToList();
                if (selectedItems.Count == 0)
                {
                    return null;
                }

                return selectedItems;
            }
            case EnumComposant.TabControl:
                return null;
            default:
                return null;
        }
    }

    /// <summary>
    /// A container ISelecteurUnique wins; otherwise the SelectedItem of the control, cast according
    /// to typeComposant, is used, and any other kind yields null.
    /// </summary>
    private object ObtenirElementDraggableMono()
    {
        var selecteurContenaire = ObtenirDraggable().Selecteur;
        if (selecteurContenaire is ISelecteurUnique selecUnique)
        {
            return selecUnique.SelectedItem;
        }

        switch (typeComposant)
        {
            case EnumComposant.TreeView:
                return ((TreeView)itemsControl).SelectedItem;
            case EnumComposant.ListBox:
            case EnumComposant.ListView:
                return ((Selector)(ListBox)itemsControl).SelectedItem;
            case EnumComposant.TabControl:
                return ((Selector)(TabControl)itemsControl).SelectedItem;
            default:
                return null;
        }
    }
}
