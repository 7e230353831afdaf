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
    /// Conversion is one-way only. A binding that writes back through this converter throws
    /// NotSupportedException.
    /// </summary>
    public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture) => throw new NotSupportedException();

    #endregion

    #endregion
}
