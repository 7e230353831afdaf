/*
 * Gives the column span for a name field in the extension configuration view. Export
 * configurations of any type other than Vue span 3 columns. Everything else spans 1, including
 * null values and the designer. One-way only.
 */
using System.Windows.Data;
using MyAdministrator.BI.MyEnum;
using MyAdministrator.RUI.VueModele;
using GalroVik.RUI.Vue;

namespace MyAdministrator.RUI.Vue.Converters
{
    public sealed class UserControlExtensionConfigurationConverterNomColumsSpan : IValueConverter
    {
        public UserControlExtensionConfigurationConverterNomColumsSpan()
        {
        }

        public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            if (ResourceDictionaryDesign.IsInDesignMode)
            {
                return 1;
            }

            // Returns 1 when the value is not an ExportExtensionConfigurationVM. Otherwise the
            // span depends only on whether Type.Valeur equals EnumTypeExportExtension.Vue.
            return value is ExportExtensionConfigurationVM exportExtensionConfigurationVM &&
                   exportExtensionConfigurationVM.Type.Valeur != EnumTypeExportExtension.Vue
                ? 3
                : 1;
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
