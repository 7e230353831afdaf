/*
 * Selects a TabItem when a drag rests over it for 300 ms. Setting
 * IsSelectionnerSurDragOverTemporised hooks DragEnter and DragLeave. Entering sets
 * UIElementAttached.BooleanProperty as a pending mark and leaving clears it. The tab is selected
 * only if the mark is still set after the delay.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace GalroVik.RUI.Vue.ProprietesAttacheds;

public static class TabItemAttached
{
    public static readonly DependencyProperty IsSelectionnerSurDragOverTemporisedProperty = DependencyProperty.RegisterAttached("IsSelectionnerSurDragOverTemporised",
                                                                                                                                typeof(bool), typeof(TabItemAttached),
                                                                                                                                new PropertyMetadata(false, PropertyChangedCallback));

    public static void SetIsSelectionnerSurDragOverTemporised(DependencyObject element, bool value)
    {
        element.SetValue(IsSelectionnerSurDragOverTemporisedProperty, value);
    }

    public static bool GetIsSelectionnerSurDragOverTemporised(DependencyObject element)
    {
        return (bool) element.GetValue(IsSelectionnerSurDragOverTemporisedProperty);
    }

    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs as_)
    {
        if (d is not TabItem uie)
        {
            return;
        }

        if ((bool) as_.NewValue)
        {
            uie.DragEnter += OnDragEntered;
            uie.DragLeave += OnDragExited;
        }
        else
        {
            uie.DragEnter -= OnDragEntered;
            uie.DragLeave -= OnDragExited;
        }
    }

    /// <summary>
    /// Being an async void handler, it resumes after the delay on the UI thread through the
    /// captured dispatcher context, so reading the mark and setting IsSelected happen there. An
    /// already selected tab is left untouched.
    /// </summary>
    private static async void OnDragEntered(object d, DragEventArgs as_)
    {
        if (d is not TabItem t ||
            t.IsSelected)
        {
            return;
        }

        t.SetValue(UIElementAttached.BooleanProperty, true);
        await Task.Delay(300);
        if ((bool) t.GetValue(UIElementAttached.BooleanProperty))
        {
            t.IsSelected = true;
        }
    }

    /// <summary>
    /// Clearing the mark before 300 ms pass stops a drag that only crosses the tab from selecting
    /// it.
    /// </summary>
    private static void OnDragExited(object d, DragEventArgs as_)
    {
        if (d is TabItem t)
        {
            t.SetValue(UIElementAttached.BooleanProperty, false);
        }
    }
}
