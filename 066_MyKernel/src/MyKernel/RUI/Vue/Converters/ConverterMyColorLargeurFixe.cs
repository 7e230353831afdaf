/*
 * Picks one of three brushes from a two-value binding. A true flag in the first value wins;
 * otherwise an integer second value equal to IndexValeurs selects Brush2True; any other case gives
 * BrushFalse.
 */
namespace MyKernel.RUI.Vue.Converters;

using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

public sealed class ConverterMyColorLargeurFixe:IMultiValueConverter
{

    #region Fields

    private Brush _Brush1True;
    private Brush _Brush2True;
    private Brush _BrushFalse;
    private int _IndexValeurs;


    #endregion
    #region Properties

    public Brush Brush1True { get => _Brush1True; set => _Brush1True = value; }
    public Brush Brush2True { get => _Brush2True; set => _Brush2True = value; }
    public Brush BrushFalse { get => _BrushFalse; set => _BrushFalse = value; }
    public int IndexValeurs { get => _IndexValeurs; set => _IndexValeurs = value; }


    #endregion

    #region Constructeurs

    public ConverterMyColorLargeurFixe()
    {
    }


    #endregion
    #region Méthodes publiques

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // This test runs first, so when values[0] is true, Brush1True is returned and values[1] is
        // never read. Example: {false, 3} with IndexValeurs 3 gives Brush2True, while {false, 4}
        // gives BrushFalse.
        if (values[0] is bool && (bool)values[0])
            return Brush1True;
        if (values[1] is int && (int)values[1] == IndexValeurs)
            return Brush2True;
        return BrushFalse;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }


    #endregion
}
