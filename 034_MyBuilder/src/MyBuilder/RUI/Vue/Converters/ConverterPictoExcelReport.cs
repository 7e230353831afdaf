/*
 * Shows the spreadsheet-report pictogram from the shared vector resource dictionary whenever the
 * bound value is non-null. The value's content is not inspected, and ConvertBack throws.
 */
using System;
using System.Globalization;
using DataConverter = System.Windows.Data.IValueConverter;

namespace MyBuilder.RUI.Vue.Converters;

public sealed class ConverterPictoExcelReport : DataConverter
{
    #region Méthodes Publiques

    #region IValueConverter Membres

    /// <summary>
    /// The spreadsheet pictogram shown beside a report that is set (null hides it).
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The key is checked before indexing, so a dictionary without "svg_excel report" also
        // yields null.
        return value == null || !GalroVik.RUI.Vue.Resources.ResourceImagesVectorielles.DictionaryVectoriels.Contains("svg_excel report") ? null : GalroVik.RUI.Vue.Resources.ResourceImagesVectorielles.DictionaryVectoriels["svg_excel report"];
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    #endregion

    #endregion
}
