/*
 * Turns a bound double offset into a negative margin on the top edge or the left edge, depending
 * on IsVertical.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MyKernel.RUI.Vue.Converters;

/// <summary>
/// Renvoi le calcul inversé d'un Thickness
/// </summary>
public sealed class ConverterOffset:IValueConverter
{

    #region Fields

    private bool _IsVertical;

    #endregion
    #region Properties

    public bool IsVertical { get => _IsVertical; set => _IsVertical = value; }


    #endregion

    #region Méthodes publiques

    public object Convert(object value,Type targetType,object parameter,CultureInfo culture)
    {
        // This unboxing cast needs a boxed double and throws InvalidCastException on any other
        // type. Example: 12 gives Thickness(0,-12,0,0) when IsVertical is true and
        // Thickness(-12,0,0,0) otherwise.
        double offsetHeader = (double)value;
        return IsVertical ? new System.Windows.Thickness(0,-offsetHeader,0,0) : new System.Windows.Thickness(-offsetHeader,0,0,0);
    }

    public object ConvertBack(object value,Type targetType,object parameter,CultureInfo culture)
    {
        throw new NotImplementedException();
    }


    #endregion
}
