/*
 * Turns one boolean, or several booleans combined with And or Any, into one of two opacities. A
 * true result gives OpacityMax, which is fixed at 1, and a false result gives OpacityMin;
 * IsInverted swaps the two. OpacityMin starts from Valeurs.IsEnabledOpacity and can be set from
 * outside. BooleanComparer is write-only, and only the multi-value Convert reads it.
 */
namespace MyKernel.RUI.Vue.Converters;

using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using GalroVik.RUI.Vue.Converters;
using GalroVik.RUI.Vue.Resources;

/// <summary>
/// Converter opacité
/// </summary>
public sealed class ConverterOpacity:IValueConverter,IMultiValueConverter
{

    #region Fields

    private readonly double _OpacityMax;
    private double _OpacityMin;
    private bool _IsInverted;
    private EnumBooleanComparer _BooleanComparer;


    #endregion
    #region Properties

    public double OpacityMax => _OpacityMax;
    public double OpacityMin { get => _OpacityMin; set => _OpacityMin = value; }
    public bool IsInverted { get => _IsInverted; set => _IsInverted = value; }
    public EnumBooleanComparer BooleanComparer { set => _BooleanComparer = value; }


    #endregion

    #region Constructeurs

    public ConverterOpacity()
    {
        _OpacityMax = 1;
        OpacityMin = Valeurs.IsEnabledOpacity;
    }


    #endregion
    #region Méthodes privées

    private EnumBooleanComparer GetBooleanComparer()
    {
        return _BooleanComparer;
    }


    #endregion
    #region Méthodes publiques

    /// <summary>
    /// Binding 'OneWay' monovalue
    /// </summary>
    /// <param name="value">Boolean d'entrée , opacité doit donc être binding en 'TwoWay', sauf si utilisé de manière 'OneTime'.exemple : Popup.IsOpen</param>
    /// <param name="targetType">Opacité en sortie!</param>
    public object Convert(object value,Type targetType,object parameter,CultureInfo culture)
    {

        // Example: with IsInverted true, a false value gives OpacityMax. The cast throws if the
        // value is not a boxed bool.
        return !IsInverted && (bool)value || IsInverted && !(bool)value ? OpacityMax : OpacityMin;
    }

    public object ConvertBack(object value,Type targetType,object parameter,CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Binding 'OneWay' multivalue
    /// </summary>
    public object Convert(object[] values,Type targetType,object parameter,CultureInfo culture)
    {
        // Cast needs every bound value to be a boxed bool; any other value, such as an unset one,
        // makes the enumeration throw.
        var valueList = values.Cast<bool>().ToList();
        // Any comparer value other than And falls back to Any. For an empty list, All returns true
        // and Any returns false.
        var result = GetBooleanComparer() == EnumBooleanComparer.And ? valueList.All(x => x) : valueList.Any(x => x);
        // Comparing with IsInverted flips the result when the converter is inverted. Example:
        // {true, false} with And gives false, so OpacityMin, or OpacityMax when IsInverted is
        // true.
        return result != IsInverted ? OpacityMax : OpacityMin;
    }

    public object[] ConvertBack(object value,Type[] targetTypes,object parameter,CultureInfo culture)
    {
        throw new NotImplementedException();
    }


    #endregion
}
