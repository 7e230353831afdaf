/*
 * Makes a UIElement a drop target for drags whose data carries a DragSourceInfo. On DragOver and
 * Drop, the IConteneurDroppable decides the allowed effects, after a subclass preview hook has
 * run. An allowed DragOver writes marker values onto PositionAttached. Drop asks GetIndex for a
 * position and passes it plus one to Dropper, then refreshes command CanExecute states, finalises
 * the drag source and resets the marker to -50. DragLeave resets the marker the same way.
 */
using System;
using System.Windows;
using System.Windows.Media;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Helpers;
using MyKernel.RUI.Vue.Composants;

namespace MyKernel.RUI.Vue.DragAndDropManager;

public class DropManager
{
    private readonly UIElement uiElement;
    /// <summary>
    /// Read on each event, so a swap through SetDroppable takes effect on the next DragOver or Drop
    /// without re-subscribing.
    /// </summary>
    protected IConteneurDroppable _Droppable;

    public DropManager(UIElement uiElement, IConteneurDroppable droppable)
    {
        this.uiElement = uiElement;
        _Droppable = droppable;
        this.uiElement.AllowDrop = true;
        this.uiElement.DragLeave += OnTraitDragLeave;
        this.uiElement.DragOver += GererDragOver;
        this.uiElement.Drop += OnTraitDrop;
    }

    public virtual void SetDroppable(IConteneurDroppable droppable)
    {
        _Droppable = droppable;
    }

    private static void OnTraitDragLeave(object sender, DragEventArgs e)
    {
        var dependencyObject = (DependencyObject)sender;
        dependencyObject.SetValue(PositionAttached.HeightPositionProperty, -50.0);
        dependencyObject.SetValue(PositionAttached.WidthPositionProperty, -50.0);
    }

    private void GererDragOver(object sender, DragEventArgs e)
    {
        // GetData gives null when the payload has no DragSourceInfo; such drags are left unhandled
        // here.
        DragSourceInfo infosDrag = (DragSourceInfo)e.Data.GetData(typeof(DragSourceInfo));
        if (infosDrag == null)
        {
            return;
        }

        // Runs before IsAllowDrop, so a subclass can update the droppable, for instance its
        // receiver, before it is asked.
        PreviewDragOver(e);
        e.Effects = _Droppable.IsAllowDrop(infosDrag.GetConteneurDraggable());

        if (e.Effects != DragDropEffects.None)
        {
            if (sender is DependencyObject dependencyObject)
            {
                SetValueDependencyObject(dependencyObject, sender, e);
            }
        }

        // Handled even when the drop is refused, so ancestors do not also process this DragOver.
        e.Handled = true;
    }

    /// <summary>
    /// Zeroes one axis only: height when the container is horizontal, and width otherwise or when
    /// no DragDropContainer is found.
    /// </summary>
    protected virtual void SetValueDependencyObject(DependencyObject dependencyObject, object sender, DragEventArgs e)
    {
        DragDropContainer dragDropContainer = ControlHelper.FindAncestor<DragDropContainer>(dependencyObject);

        if (dragDropContainer is { IsTraitHorizontal: true })
        {
            dependencyObject.SetValue(PositionAttached.HeightPositionProperty, 0.0);
            return;
        }

        dependencyObject.SetValue(PositionAttached.WidthPositionProperty, 0.0);
    }

    private void OnTraitDrop(object sender, DragEventArgs e)
    {
        DragSourceInfo infosDrag = (DragSourceInfo)e.Data.GetData(typeof(DragSourceInfo));
        if (infosDrag == null)
        {
            return;
        }

        PreviewDrop(e);
        e.Effects = _Droppable.IsAllowDrop(infosDrag.GetConteneurDraggable());

        // A refused drop stops here: Dropper is not called and the marker values are left as they
        // are.
        if (e.Effects == DragDropEffects.None)
        {
            e.Handled = true;
            return;
        }

        // The base GetIndex returns -1, so the base class drops at index 0. With the subclass, a
        // pointer in the far half of item 3 gives 3, and the insertion index becomes 4.
        int index = GetIndex(e.GetPosition) + 1;
        _Droppable.Dropper(infosDrag.GetConteneurDraggable(), index, infosDrag.GetDraggable());
        CommandHelper.MettreAJourCanExecute();
        infosDrag.GetDraggable().FinaliserDrag();
        var dependencyObject = (DependencyObject)sender;

        dependencyObject.SetValue(PositionAttached.HeightPositionProperty, -50.0);
        dependencyObject.SetValue(PositionAttached.WidthPositionProperty, -50.0);
        e.Handled = true;
    }

    protected virtual int GetIndex(Func<IInputElement, Point> getPosition)
    {
        return -1;
    }

    protected virtual void PreviewDrop(DragEventArgs e)
    {
        return;
    }

    protected virtual void PreviewDragOver(DragEventArgs e)
    {
        return;
    }


    /// <summary>
    /// Returns the DataContext of the topmost visual under the pointer, or of a FrameworkElement
    /// ancestor when the hit is not one, and null when nothing is hit. Returning Stop keeps only
    /// the first, topmost hit.
    /// </summary>
    protected object GetDataContextSousSouris(Func<IInputElement, Point> getPosition)
    {
        DependencyObject dependencyObject = null;

        var pointMouseEventArgsGetPosition = getPosition(uiElement);
        VisualTreeHelper.HitTest(uiElement, null,
                                 result =>
                                 {
                                     dependencyObject = result.VisualHit;
                                     return HitTestResultBehavior.Stop;
                                 },
                                 new PointHitTestParameters(pointMouseEventArgsGetPosition));

        if (dependencyObject != null)
        {
            var dependencyObject1 = dependencyObject as FrameworkElement;
            if (dependencyObject1 != null)
            {
                return dependencyObject1.DataContext;
            }

            var ancestor = ControlHelper.FindAncestor<FrameworkElement>(dependencyObject);
            if (ancestor != null)
            {
                return ancestor.DataContext;
            }
        }

        return null;
    }
}
