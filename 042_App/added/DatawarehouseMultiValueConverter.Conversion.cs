using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using MyKernel.BI.BI.Classe;

/// <summary>
/// Shows an element for the models of its kind: the data-warehouse models (IsDatawarehouse) or the operational ones.
/// </summary>
internal sealed partial class DatawarehouseMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        return values.OfType<Modele>().Any(modele => modele.IsDestinationDW == _IsDatawarehouse) ? Visibility.Visible : Visibility.Collapsed;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
