using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using MyKernel.RUI.VueModele.Interface;

namespace MyBuilder.RUI.Vue.Converters;

/// <summary>
/// Converter spécifique pour convertir un format de disposition en image.
/// </summary>
[ValueConversion(typeof(ITriVM), typeof(ControlTemplate))]
public sealed partial class ConverterImageTri : IValueConverter
{
    #region Méthodes d'instance

    #region Méthodes de IValueConverter

    /// <summary>
    /// The vector pictogram of a sort's kind, keyed by the kind's name; no sort, or a key the
    /// dictionary lacks, gives null.
    /// </summary>
    public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        string cle = value is ITriVM tri ? "svg_tri " + tri.TypeTri : null;
        return cle != null && GalroVik.RUI.Vue.Resources.ResourceImagesVectorielles.DictionaryVectoriels.Contains(cle) ? GalroVik.RUI.Vue.Resources.ResourceImagesVectorielles.DictionaryVectoriels[cle] : null;
    }

    /// <summary>
    /// Conversion is one-way only. A binding that writes back through this converter throws
    /// NotSupportedException.
    /// </summary>
    public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture) => throw new NotSupportedException();

    #endregion
    #endregion
}
