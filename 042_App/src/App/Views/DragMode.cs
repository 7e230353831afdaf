/*
 * Defines four drag modes with explicit values 0 to 3, zero meaning no dragging.
 */
namespace App.Views
{
    internal enum DragMode
    {
        NoDragging = 0,
        AllowDragInView = 1,
        AllowDragOutOfViewOnlyBottomRight = 2,
        AllowDragOutOfViewBothDirection = 3,
    }
}
