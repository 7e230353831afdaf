/*
 * Computes the border Thickness of a grid view header or cell from the column it belongs to.
 * Headers get a bottom line, and every column except the last gets a line on the right. The
 * single-value form reads the line width from the parameter. The multi-value form takes the
 * element from values[0] and the width from values[1], and applies the same rules.
 */
namespace MyKernel.RUI.Vue.Converters;

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MyKernel.RUI.Vue.Composants;

/// <summary>
/// Renvoi l'épaisseur de bordure en fonction du rang de la colonne
/// </summary>
[ValueConversion(typeof(System.Windows.FrameworkElement), typeof(System.Windows.Thickness))]
public sealed class ConverterRangGridViewColumnToThickness : IValueConverter
    ,IMultiValueConverter //multi pour LisGridView.itemcontainerstyle à court de tous les paramètres...
{

    #region Constructeurs

    public ConverterRangGridViewColumnToThickness()
    {
    }


    #endregion

    #region Méthodes publiques

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The default width of 1 is kept unless the parameter is a boxed double; a string
        // parameter does not match this test.
        double epaisseurTrait = 1;

        if (parameter is double valeur)
            epaisseurTrait = valeur;

        if (value is GridViewColumnHeader element)
        {
            // Example with a width of 2: a header that is not in the last column gives (0,0,2,2),
            // and the last column gives only the bottom line (0,0,0,2). A header whose Column is
            // not an MrGridViewColumn falls through to the bottom-line default.
            if (element.Column is MrGridViewColumn gridViewColumn)
                return gridViewColumn.IsLastColumn ? new Thickness(0, 0, 0, epaisseurTrait) : new Thickness(0, 0, epaisseurTrait, epaisseurTrait);
        }
        else if (value is ContentPresenter contentPresenter
                 && contentPresenter.Content is MrGridViewColumn column)
        {
            // Cells get no bottom line, only the right-hand separator, and the last column gets no
            // border at all.
            return column.IsLastColumn ? new Thickness(0, 0, 0, 0) : new Thickness(0, 0, epaisseurTrait, 0);
        }

        return new Thickness(0, 0, 0, epaisseurTrait);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    public object Convert(object[] values,Type targetType,object parameter,CultureInfo culture)
    {
        // Fewer than two values, or either value unset, gives a zero border on every side.
        if (values.Length < 2 || values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
            return new Thickness(0);

        double epaisseurTrait = 1;
        object obj = values[1];

        if (obj is double valeur)
            epaisseurTrait = valeur;

        if (values[0] is GridViewColumnHeader element)
        {
            if (element.Column is MrGridViewColumn gridViewColumn)
                return gridViewColumn.IsLastColumn ? new Thickness(0, 0, 0, epaisseurTrait) : new Thickness(0, 0, epaisseurTrait, epaisseurTrait);
        }
        else if (values[0] is ContentPresenter contentPresenter
                 && contentPresenter.Content is MrGridViewColumn column)
        {
            return column.IsLastColumn ? new Thickness(0, 0, 0, 0) : new Thickness(0, 0, epaisseurTrait, 0);
        }

        return new Thickness(0, 0, 0, epaisseurTrait);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }


    #endregion
}
