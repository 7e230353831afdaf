/*
 * Turns an IComparable bound value into Visible or Collapsed by comparing it with the converter
 * parameter. Two internal flags choose the direction of the test and whether equality counts.
 */
namespace MyKernel.RUI.Vue.Converters;

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

/// <summary>
/// Convertisseur permettant de cacher un champ 
/// </summary>
public sealed class ConverterSuperieurA:IValueConverter
{

    #region Fields

    private bool _StipuleSuperieurNonEgal;
    private bool _StipuleEgal;


    #endregion

    #region Constructeurs

    public ConverterSuperieurA()
    {
        // With these defaults the test is strictly greater-than: the element is visible only when
        // the value is above the parameter.
        SetUpperBoundInclusive(false);
        SetLowerBoundInclusive(false);
    }


    #endregion
    #region Properties

    private bool GetUpperBoundInclusive() => _StipuleSuperieurNonEgal;
    internal void SetUpperBoundInclusive(bool valeur) => _StipuleSuperieurNonEgal = valeur;

    private bool GetLowerBoundInclusive() => _StipuleEgal;
    internal void SetLowerBoundInclusive(bool valeur) => _StipuleEgal = valeur;


    #endregion

    #region Méthodes publiques

    public object Convert(object value,Type targetType,object parameter,CultureInfo culture)
    {
        bool visible;
        // When _StipuleSuperieurNonEgal is set, the test becomes below the parameter, or at or
        // below it when _StipuleEgal is also set; otherwise the test is above, or at or above.
        // Example: value 5 with parameter 3 and both flags false gives CompareTo > 0, so Visible.
        if (GetUpperBoundInclusive())
            visible = GetLowerBoundInclusive() ? ((IComparable)value).CompareTo(parameter) <= 0 : ((IComparable)value).CompareTo(parameter) < 0;
        else
            visible = GetLowerBoundInclusive() ? ((IComparable)value).CompareTo(parameter) >= 0 : ((IComparable)value).CompareTo(parameter) > 0;
        return visible ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value,Type targetType,object parameter,CultureInfo culture)
    {
        throw new NotImplementedException();
    }


    #endregion
}
