/*
 * Visible in the designer, or whenever the bound value implements IMaintenableItem at all,
 * whatever its flags. Collapsed for null or any other type. One-way only, because ConvertBack
 * throws.
 */
using System.Windows;
using System.Windows.Data;
using GalroVik.RUI.Vue;

namespace MyAdministrator.RUI.Vue.Converters;

public sealed class ConverterIExtensionItemImportVMToIsImportVisibility : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        if (ResourceDictionaryDesign.IsInDesignMode)
        {
            return Visibility.Visible;
        }

        // Only the type is checked here, unlike the sibling converters, which also test a flag.
        if (value is IMaintenableItem)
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
