/*
 * WPF converter that puts the lower-cased label of a broadcast type into the translated
 * rs_PourLaDiffusion format. It converts in one direction only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;

internal sealed class TypeDiffusionLabelConverter : IValueConverter
{
    #region Implémentation de IValueConverter

    public object Convert(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        // An unset binding value returns null instead of reaching the cast. Any other value that
        // is not an EnumTypeDiffusion throws at the cast.
        if (value == DependencyProperty.UnsetValue)
            return null;

        EnumTypeDiffusion type = (EnumTypeDiffusion)value;
        
        return String.Format(Traduction.rs_PourLaDiffusion, TypeDiffusionHelper.GetLibelle(type, false).ToLower());
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        // Converting back always throws.
        throw new NotImplementedException();
    }

    #endregion
}
