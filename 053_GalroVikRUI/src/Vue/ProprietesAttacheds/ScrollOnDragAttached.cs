/*
 * Scrolls an element's ScrollViewer while a drag is held near or beyond its edges. Setting
 * ScrollOnDragDrop hooks PreviewQueryContinueDrag and DragEnter. The first starts a shared timer
 * while the left button is down and stops it when the button is released. The second moves that
 * timer to another enabled element entered during the drag. Each tick runs on the UI thread and
 * shifts the viewer toward the cursor, by an amount that grows once the cursor leaves the viewer.
 * Timer and element are static, so one element scrolls at a time.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GalroVik.FW.Win;
using GalroVik.RUI.Vue.Helpers;
using Valeurs = GalroVik.RUI.Vue.Resources.Valeurs;
using ListView = System.Windows.Controls.ListView;
using Timer = System.Threading.Timer;
using Point = System.Windows.Point;

namespace GalroVik.RUI.Vue.ProprietesAttacheds;

public static class ScrollOnDragAttached
{
    static ScrollOnDragAttached()
    {
        ScrollOnDragDropProperty =
            DependencyProperty.RegisterAttached("ScrollOnDragDrop", typeof(bool), typeof(ScrollOnDragAttached), new PropertyMetadata(false, PropertyChangedCallback));
    }

    private static void PropertyChangedCallback(DependencyObject e, DependencyPropertyChangedEventArgs as_)
    {
        if (e is not FrameworkElement element)
        {
            return;
        }

        // Unhooking first keeps a single subscription when true is set again, and stops the timer
        // if this element owned it.
        Arreter(element);
        if (true.Equals(as_.NewValue))
        {
            Demarrer(element);
        }
    }

    public static bool GetScrollOnDragDrop(DependencyObject element)
    {
        return (bool) element.GetValue(ScrollOnDragDropProperty);
    }

    public static void SetScrollOnDragDrop(DependencyObject element, bool value)
    {
        element.SetValue(ScrollOnDragDropProperty, value);
    }

    public static readonly DependencyProperty ScrollOnDragDropProperty;

    /// <summary>
    /// Shared by all elements. Both are set in DemarrerScrollTimer and cleared together in
    /// ArreterScrollTimer.
    /// </summary>
    private static Timer? _timer;
    private static FrameworkElement? _frameworkElement;

    private static void Demarrer(FrameworkElement e)
    {
        e.PreviewQueryContinueDrag += OnFinishDrop;
        e.DragEnter += OnDragEnter;
    }

    private static void Arreter(FrameworkElement e)
    {
        if (_frameworkElement == e)
        {
            ArreterScrollTimer();
        }

        e.PreviewQueryContinueDrag -= OnFinishDrop;
        e.DragEnter -= OnDragEnter;
    }

    private static void OnFinishDrop(object o, QueryContinueDragEventArgs as_)
    {
        if (o is not FrameworkElement e)
        {
            return;
        }

        // Bit 1 of KeyStates is DragDropKeyStates.LeftMouseButton. The timer null checks keep this
        // from stopping twice or starting a second timer.
        if (((int) as_.KeyStates & 1) != 1 &&
            _timer != null)
        {
            ArreterScrollTimer();
        }
        else if (((int) as_.KeyStates & 1) == 1 &&
                 _timer == null)
        {
            DemarrerScrollTimer(e);
        }
    }

    private static void OnDragEnter(object o, DragEventArgs inutilise)
    {
        if (o is not FrameworkElement e)
        {
            return;
        }

        // Acts only while a timer is running for another element, restarting it so the newly
        // entered element's viewer scrolls instead.
        if (_timer != null &&
            _frameworkElement != e)
        {
            ArreterScrollTimer();
            DemarrerScrollTimer(e);
        }
    }

    private static void DemarrerScrollTimer(FrameworkElement e)
    {
        var se = e.GetScrollViewer();
        _frameworkElement = e;
        var tempo = 15;
        var scrollFactor = 3d;
        // By default the timer ticks every 15 ms with factor 3. A plain ListBox that is not a
        // ListView ticks every 60 ms with factor 1, so it moves more slowly.
        if (e is System.Windows.Controls.ListBox and not ListView)
        {
            tempo = 60;
            scrollFactor = 1;
        }

        // The callback runs on a thread-pool thread. It skips work once the dispatcher is shutting
        // down, and otherwise runs the scroll synchronously on the UI thread. The first tick comes
        // after 15 ms.
        _timer = new Timer(_ =>
                           {
                               if (!(e.Dispatcher.HasShutdownStarted ||
                                     e.Dispatcher.HasShutdownFinished))
                               {
                                   e.Dispatcher.Invoke(() => ScrollScrollViewer(se, scrollFactor));
                               }
                           }, null, 15, tempo);
    }

    private static void ArreterScrollTimer()
    {
        _timer?.Dispose();
        _timer = null;
        _frameworkElement = null;
    }

    private static void ScrollScrollViewer(ScrollViewer? se, double scrollFactor)
    {
        if (se == null)
        {
            return;
        }

        var s = MethodesNatives.GetCursorPosition();
        var p = se.PointFromScreen(new Point(s.X, s.Y));

        if (se.ComputedVerticalScrollBarVisibility == Visibility.Visible)
        {
            var y = p.Y;
            var h = se.GetHeightScrollViewerUtilisable();
            // The edge band is a third of the usable height, capped at 30: h = 300 gives 30 and h
            // = 60 gives 20. With factor 3 and h = 300, y = 10 scrolls up 3, y = -5 up 7.5, y =
            // 285 down 3 and y = 320 down 7.5.
            var step = Math.Min(30, h / 3);

            if (y < step)
            {
                se.ScrollToVerticalOffset(se.VerticalOffset - scrollFactor * ExtraitValeurStep(y < 0));
            }
            else if (y > h - step)
            {
                se.ScrollToVerticalOffset(se.VerticalOffset + scrollFactor * ExtraitValeurStep(y > h));
            }
        }

        if (se.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
        {
            var x = p.X;
            var w = se.GetWidthScrollViewerUtilisable();
            // Same band rule horizontally, measured against the usable width.
            var step = Math.Min(30, w / 3);

            if (x < step)
            {
                se.ScrollToHorizontalOffset(se.HorizontalOffset - scrollFactor * ExtraitValeurStep(x < 0));
            }
            else if (x > w - step)
            {
                se.ScrollToHorizontalOffset(se.HorizontalOffset + scrollFactor * ExtraitValeurStep(x > w));
            }
        }
    }

    /// <summary>
    /// Returns a multiplier of 2.5 when the cursor is outside the viewer on that side, otherwise 1.
    /// </summary>
    private static double ExtraitValeurStep(bool extremes)
    {
        return extremes
                   ? 2.5
                   : 1;
    }

    /// <summary>
    /// Height inside borders and padding, less Valeurs.EpaisseurScrollBar unless the horizontal bar
    /// is Collapsed. For example, ActualHeight 200 with borders of 1 and paddings of 2 gives 194
    /// before that deduction.
    /// </summary>
    private static double GetHeightScrollViewerUtilisable(this ScrollViewer e)
    {
        return e.ComputedHorizontalScrollBarVisibility == Visibility.Collapsed
                   ? e.ActualHeight - e.BorderThickness.Top - e.Padding.Top - e.Padding.Bottom - e.BorderThickness.Bottom
                   : e.ActualHeight - e.BorderThickness.Top - e.Padding.Top - e.Padding.Bottom - e.BorderThickness.Bottom - Valeurs.EpaisseurScrollBar;
    }

    private static double GetWidthScrollViewerUtilisable(this ScrollViewer e)
    {
        return e.ComputedVerticalScrollBarVisibility == Visibility.Collapsed
                   ? e.ActualWidth - e.BorderThickness.Left - e.Padding.Left - e.Padding.Right - e.BorderThickness.Right
                   : e.ActualWidth - e.BorderThickness.Left - e.Padding.Left - e.Padding.Right - e.BorderThickness.Right - Valeurs.EpaisseurScrollBar;
    }
}
