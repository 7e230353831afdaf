using System.Windows;
using GalroVik.RUI.Vue.Helpers;
using MyKernel.RUI.Vue.Composants;

internal static partial class PositionAttached
{
    /// <summary>
    /// Moves the insertion line of the enclosing drag-and-drop container to the new height.
    /// </summary>
    private static void OnHeightPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        DragDropContainer? container = d as DragDropContainer ?? ControlHelper.FindAncestor<DragDropContainer>(d);
        if (container != null)
            container.YLigneDragDrop = (double)e.NewValue;
    }

    /// <summary>
    /// Moves the insertion column of the enclosing drag-and-drop container to the new width.
    /// </summary>
    private static void OnWidthPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        DragDropContainer? container = d as DragDropContainer ?? ControlHelper.FindAncestor<DragDropContainer>(d);
        if (container != null)
            container.XColonneDragDrop = (double)e.NewValue;
    }
}
