/*
 * Controls whether an update marker is visible for a maintainable item. It is visible in the
 * designer, or when the value is an IMaintenableItem whose IsAMettreAJour is true. Otherwise it is
 * collapsed, including for null. One-way only.
 */
using System.Windows;
using System.Windows.Data;
using GalroVik.RUI.Vue;

namespace MyAdministrator.RUI.Vue.Converters;

public sealed class ConverterIExtensionItemImportVMToIsMiseAJourVisibility : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        if (ResourceDictionaryDesign.IsInDesignMode)
        {
            return Visibility.Visible;
        }

        // The property pattern fails for null and non-IMaintenableItem values, so those collapse.
        if (value is IMaintenableItem { IsAMettreAJour: true })
        {
            return Visibility.Visible;
        }

        return Visibility.Collapsed;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
