/*
 * Marks PreviewMouseWheel on a ScrollViewer as handled so the viewer does not scroll itself. It
 * then raises a MouseWheel event with the same delta on the viewer's parent, if that parent is a
 * UIElement.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GalroVik.RUI.Helper;

public static class ScrollViewerHelper
{
    public static void PropagerPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (!(sender is ScrollViewer) || e.Handled)
            return;
        e.Handled = true;
        (((Control) sender).Parent as UIElement)?.RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
            RoutedEvent = UIElement.MouseWheelEvent,
            Source = sender
        });
    }
}
