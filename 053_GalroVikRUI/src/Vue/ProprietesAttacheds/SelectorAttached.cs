/*
 * Lets a bound source veto a selection change. When IsSelectionAnnulable is true, the Selector's
 * SelectionChanged is handled here. If the SelectedItem binding's source implements
 * ISelectionAnnulable, its IsAnnulerSelection is asked with the added items. A veto reloads the
 * source's value into the control; otherwise the new selection is pushed to the source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GalroVik.RUI.VueModele.Interface;

namespace GalroVik.RUI.Vue.ProprietesAttacheds;

public sealed class SelectorAttached
{
    public static readonly DependencyProperty IsSelectionAnnulableProperty =
        DependencyProperty.RegisterAttached("IsSelectionAnnulable", typeof(bool), typeof(SelectorAttached), new PropertyMetadata(false, PropertyChangedCallback));

    public static readonly DependencyProperty IsAnnulationEnCoursProperty =
        DependencyProperty.RegisterAttached("IsAnnulationEnCours", typeof(bool), typeof(SelectorAttached), new PropertyMetadata(false));

    private static void PropertyChangedCallback(DependencyObject e, DependencyPropertyChangedEventArgs as_)
    {
        if (e is not Selector s)
        {
            return;
        }

        if ((bool) as_.NewValue)
        {
            s.SelectionChanged += OnSelectorSelectionChanged;
        }
        else
        {
            s.SelectionChanged -= OnSelectorSelectionChanged;
        }
    }

    private static void OnSelectorSelectionChanged(object o, SelectionChangedEventArgs as_)
    {
        if (o is not Selector s)
        {
            return;
        }

        var be = s.GetBindingExpression(Selector.SelectedItemProperty);
        // Nothing is done without a SelectedItem binding or when its source lacks the interface.
        // The flag check makes the SelectionChanged raised by UpdateTarget below return here.
        if (be?.ResolvedSource is not ISelectionAnnulable source || GetIsAnnulationEnCours(s))
        {
            return;
        }

        if (source.IsAnnulerSelection(as_.AddedItems))
        {
            // UpdateTarget copies the source's current item back into SelectedItem, putting the
            // control's selection back to what the source holds.
            SetIsAnnulationEnCours(s, true);
            be.UpdateTarget();
            SetIsAnnulationEnCours(s, false);
        }
        else
        {
            // Otherwise the new selection is written to the source explicitly through the binding.
            be.UpdateSource();
        }
    }

    public static void SetIsSelectionAnnulable(DependencyObject element, bool value)
    {
        element.SetValue(IsSelectionAnnulableProperty, value);
    }

    public static bool GetIsSelectionAnnulable(DependencyObject element)
    {
        return (bool) element.GetValue(IsSelectionAnnulableProperty);
    }

    private static void SetIsAnnulationEnCours(DependencyObject e, bool value)
    {
        e.SetValue(IsAnnulationEnCoursProperty, value);
    }

    private static bool GetIsAnnulationEnCours(DependencyObject e)
    {
        return (bool) e.GetValue(IsAnnulationEnCoursProperty);
    }
}
