using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using MyTranslation.FW;

namespace GalroVik.RUI.Vue.Converters
{
    // The converters that GalroVik.RUI.Vue.Resources.Converters holds and that no other part defines;
    // each does what its name and its description there say.

    /// <summary>The opposite of a boolean, both ways.</summary>
    public sealed class ConverterBoolToInverse : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }

    /// <summary>The complement of a boolean, both ways.</summary>
    public sealed class ConverterComplementerBool : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }

    /// <summary>A boolean as the text Oui or Non.</summary>
    public sealed class ConverterBoolToOuiNon : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? Traduction.rs_Oui : Traduction.rs_Non;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Equals(value, Traduction.rs_Oui);
    }

    /// <summary>True when the two bound brushes have the same colour.</summary>
    public sealed class ConverterBrushComparison : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) =>
            values.Length >= 2 && values[0] is SolidColorBrush a && values[1] is SolidColorBrush b && a.Color == b.Color;

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>A description shown in a tooltip: none when it is empty.</summary>
    public sealed class ConverterBulleDescription : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => string.IsNullOrWhiteSpace(value as string) ? null : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }

    /// <summary>The value divided by the parameter.</summary>
    public sealed class ConverterDivision : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            System.Convert.ToDouble(value, CultureInfo.InvariantCulture) / System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            System.Convert.ToDouble(value, CultureInfo.InvariantCulture) * System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
    }

    /// <summary>The value less the parameter.</summary>
    public sealed class ConverterSoustraction : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            System.Convert.ToDouble(value, CultureInfo.InvariantCulture) - System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            System.Convert.ToDouble(value, CultureInfo.InvariantCulture) + System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
    }

    /// <summary>A watermark is shown while the text it covers is empty (its length is 0).</summary>
    public sealed class ConverterFiligrane : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            (value is int longueur ? longueur == 0 : string.IsNullOrEmpty(value as string)) ? Visibility.Visible : Visibility.Collapsed;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>A colour as a brush of that colour.</summary>
    public sealed class ConverterMediaColorToBrush : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is Color couleur ? new SolidColorBrush(couleur) : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => (value as SolidColorBrush)?.Color;
    }

    /// <summary>Bold when there is a value.</summary>
    public sealed class ConverterNotNullObjectToBold : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null ? FontWeights.Bold : FontWeights.Normal;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>The text, or the parameter when the text is empty.</summary>
    public sealed class ConverterStringOrParameter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => string.IsNullOrEmpty(value as string) ? parameter : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }

    /// <summary>True when the text is not empty.</summary>
    public sealed class ConverterStringToBool : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrEmpty(value as string);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>A type as a new object of that type.</summary>
    public sealed class ConverterTypeToObject : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is Type type ? Activator.CreateInstance(type) : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value?.GetType();
    }
}
