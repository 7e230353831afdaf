using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using MyBuilder.BI.MyPreference.Classe;

namespace MyBuilder.RUI.Vue.Converters;

/// <summary>
/// Converter spécifique pour convertir les données des configurations des modèles recents en icones.
/// </summary>
[ValueConversion(typeof(EnumConfigurationModeleRecent), typeof(ControlTemplate))]
public sealed partial class ConverterIconeModeleRecent : IValueConverter
{
    #region Méthodes d'instance

    #region Méthodes de IValueConverter

    /// <summary>
    /// The vector pictogram of a recent model's configuration kind, keyed by the kind's name; a key
    /// the dictionary lacks gives null.
    /// </summary>
    public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        string cle = value is EnumConfigurationModeleRecent configuration ? "svg_modele " + configuration : null;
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
