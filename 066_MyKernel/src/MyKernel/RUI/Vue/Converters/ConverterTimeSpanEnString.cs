/*
 * Formats a TimeSpan as text using ConstantStrings.FORMAT_CHAINE_HHMMss, and parses text in that
 * format back into a TimeSpan.
 */
namespace MyKernel.RUI.Vue.Converters;

using System;
using System.Globalization;
using System.Windows.Data;
using GalroVik.RUI.Vue.Resources;

[ValueConversion(typeof(TimeSpan), typeof(string))]
public sealed class ConverterTimeSpanEnString:IValueConverter
{
    #region Constructeurs

    public ConverterTimeSpanEnString()
    {
    }


    #endregion

    #region Méthodes publiques

    public object Convert(object value,Type targetType,object parameter,CultureInfo culture)
    {
        // Null gives an empty string; a value of any other type makes the nullable cast throw.
        return ((TimeSpan?)value)?.ToString(ConstantStrings.FORMAT_CHAINE_HHMMss) ?? string.Empty;
    }

    public object ConvertBack(object value,Type targetType,object parameter,CultureInfo culture)
    {
        // Parsing uses the current culture and exactly the same format. Null, or text that does
        // not match, returns null.
        return TimeSpan.TryParseExact(value?.ToString(),ConstantStrings.FORMAT_CHAINE_HHMMss,CultureInfo.CurrentCulture,System.Globalization.TimeSpanStyles.None, out TimeSpan timeSpan) ? timeSpan : null;
    }


    #endregion
}
