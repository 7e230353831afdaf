/*
 * Converts between Visibility and bool in both directions: Visible gives true, and Hidden and
 * Collapsed both give false. Back-conversion turns true into Visible and false into Collapsed, so
 * Hidden does not survive a round trip. Unset or wrong-typed input yields false in both
 * directions.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MyKernel.RUI.Vue.Converters;

[ValueConversion(typeof(Visibility), typeof(bool))]
public class ConverterVisibilityToBool : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == DependencyProperty.UnsetValue) return false;

        if (!(value is Visibility)) return false;

        Visibility svisibility = (Visibility)value;

        bool visible;
        switch (svisibility)
        {
            case Visibility.Visible:
                visible = true;
                break;
            case Visibility.Hidden:
                visible = false;
                break;
            case Visibility.Collapsed:
                visible = false;
                break;
            default:
                // Only reached for an integer cast to Visibility outside its three defined
                // members.
                throw new ArgumentOutOfRangeException();
        }

        return visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == DependencyProperty.UnsetValue) return false;

        if (!(value is bool)) return false;

        bool isVisible = (bool)value;

        // false maps to Collapsed rather than Hidden, so the element also gives up its layout
        // space.
        return isVisible ? Visibility.Visible : Visibility.Collapsed;
    }
}
