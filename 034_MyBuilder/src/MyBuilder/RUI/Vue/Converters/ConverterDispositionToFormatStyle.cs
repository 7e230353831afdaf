/*
 * Maps an EnumDisposition to one of the styles in a resource dictionary loaded from
 * StyleTotauxFormat.xaml. Data columns, rows and cells get STYLE_Cellule, variables get
 * STYLE_Libelle, headers get STYLE_Entete, and server visual headers get STYLE_EnteteServeur. A
 * value that is not an EnumDisposition gives null, and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.RUI.Vue.Converters;

/// <summary>
/// Converter spécifique pour convertir les données de disposition en conditions de style
/// </summary>
public sealed class ConverterDispositionToFormatStyle : IValueConverter
{
    /// <summary>
    /// Each converter instance builds its own copy of the dictionary from this relative URI when it
    /// is constructed, because setting Source loads the resource at that point.
    /// </summary>
    private readonly ResourceDictionary resourceDictionaryFormatStyle = new() { Source = new Uri("MyBuilder.RUI/Vue/StylesExecution/StyleTotauxFormat.xaml", UriKind.Relative) };

    #region Méthodes d'instance

    #region Méthodes de IValueConverter

    /// <summary>
    /// Every handled member is listed explicitly. Any EnumDisposition member not named in the
    /// switch throws ArgumentOutOfRangeException instead of falling back to a style, so each member
    /// that must be styled needs a case here.
    /// </summary>
    public Object? Convert(Object? value, Type targetType, Object? parameter, CultureInfo culture)
    {
        if (value is EnumDisposition enumDisposition)
        {
            switch (enumDisposition)
            {
                case EnumDisposition.ColonneDonnee:
                case EnumDisposition.ColonneDonneeBorduree:
                case EnumDisposition.ColonneDonneeHorsTotal:
                case EnumDisposition.ColonneDonneeHorsTotalBorduree:
                case EnumDisposition.ColonneDonneeHorsTotalEnSerie:
                case EnumDisposition.ColonneDonneeHorsTotalEnSerieBorduree:
                case EnumDisposition.ColonneDonneeTotale:
                case EnumDisposition.ColonneDonneeTotaleBorduree:
                case EnumDisposition.ColonneDonneeEnSerie:
                case EnumDisposition.ColonneDonneeEnSerieBorduree:
                case EnumDisposition.ColonneDonneeLibelleReference:
                case EnumDisposition.ColonneDonneeLibelleReferenceBorduree:
                case EnumDisposition.LigneDonnee:
                case EnumDisposition.LigneDonneeHorsTotal:
                case EnumDisposition.LigneDonneeHorsTotalEnSerie:
                case EnumDisposition.LigneDonneeTotale:
                case EnumDisposition.LigneDonneeEnSerie:
                case EnumDisposition.CelluleDonnee:
                case EnumDisposition.CelluleDonneeHorsTotal:
                case EnumDisposition.CelluleDonneeHorsTotalEnSerie:
                case EnumDisposition.CelluleDonneeTotale:
                case EnumDisposition.CelluleDonneeEnSerie:
                    // The ResourceDictionary indexer returns null for an absent key, so if a key
                    // is renamed in the XAML this returns null instead of throwing.
                    return resourceDictionaryFormatStyle["STYLE_Cellule"];

                case EnumDisposition.ColonneVariable:
                case EnumDisposition.LigneVariable:
                case EnumDisposition.CelluleVariable:
                    return resourceDictionaryFormatStyle["STYLE_Libelle"];

                case EnumDisposition.ColonneEntete:
                case EnumDisposition.LigneEntete:
                    return resourceDictionaryFormatStyle["STYLE_Entete"];

                case EnumDisposition.ColonneVisuelServeurEntete:
                case EnumDisposition.LigneVisuelServeurEntete:
                    return resourceDictionaryFormatStyle["STYLE_EnteteServeur"];

                // Condition du format par défaut
                case EnumDisposition.CelluleLibelleColonne:
                    // CelluleLibelleColonne stays a separate case under the default-format comment
                    // even though it returns the same STYLE_Cellule as the data dispositions
                    // above.
                    return resourceDictionaryFormatStyle["STYLE_Cellule"];

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        // Null, or a boxed value of any other type, arrives here and gives null rather than an
        // exception.
        return null;
    }

    public Object? ConvertBack(Object? value, Type targetType, Object? parameter, CultureInfo culture) => throw new NotSupportedException();

    #endregion

    #endregion
}
