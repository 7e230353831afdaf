/*
 * Attached properties that let a style or template on an element read a special foreground brush,
 * whether that brush is in use, and whether selection should make the text bold. Setting
 * SpecialForeground to a non-null brush also switches IsSpecialForeground on, so markup only has
 * to set the brush.
 */
using System.Windows;
using System.Windows.Media;

namespace MyKernel.RUI.Vue.ProprietesAttacheds;

public static class RadioButtonAttached
{
    public static readonly DependencyProperty SpecialForegroundProperty = DependencyProperty.RegisterAttached("SpecialForeground", typeof(Brush), typeof(RadioButtonAttached),
		new PropertyMetadata(null, SpecialForegroundValueChanged));

    /// <summary>
    /// Gets a value only from SpecialForegroundValueChanged or a direct Set call; it has no change
    /// callback of its own.
    /// </summary>
    public static readonly DependencyProperty IsSpecialForegroundProperty = DependencyProperty.RegisterAttached("IsSpecialForeground", typeof(bool), typeof(RadioButtonAttached),
        new PropertyMetadata(false, null));

    public static readonly DependencyProperty IsBoldWhenSelectedProperty = DependencyProperty.RegisterAttached("IsBoldWhenSelected", typeof(bool), typeof(RadioButtonAttached),
		new PropertyMetadata(false, null));

    private static void SpecialForegroundValueChanged(DependencyObject e, DependencyPropertyChangedEventArgs n)
    {
	    // Only a non-null new value acts; clearing the brush or setting null leaves
	    // IsSpecialForeground as it was, so once true it stays true until set to false directly.
	    if (n.NewValue != null)
	    {
		    e.SetValue(IsSpecialForegroundProperty, true);
	    }
    }

    public static void SetSpecialForeground(DependencyObject element, Brush value)
    {
        element.SetValue(SpecialForegroundProperty, value);
    }

    public static Brush? GetSpecialForeground(DependencyObject element)
    {
        return element.GetValue(SpecialForegroundProperty) as Brush;
    }

    public static void SetIsSpecialForeground(DependencyObject element, bool value)
    {
        element.SetValue(IsSpecialForegroundProperty, value);
    }

    public static bool GetIsSpecialForeground(DependencyObject element)
    {
        return (bool?)element.GetValue(IsSpecialForegroundProperty) ?? default;
    }

    public static void SetIsBoldWhenSelected(DependencyObject element, bool value)
    {
        element.SetValue(IsBoldWhenSelectedProperty, value);
    }

    public static bool GetIsBoldWhenSelected(DependencyObject element)
    {
        return (bool?)element.GetValue(IsBoldWhenSelectedProperty) ?? default;
    }
}
