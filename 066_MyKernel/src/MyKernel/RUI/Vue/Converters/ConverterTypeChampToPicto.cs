/*
 * Maps a field type enum value to a vector image from
 * ResourceImagesVectorielles.DictionaryVectoriels, with a fixed key for each of the eight listed
 * types. An unset source gives null, a value of another type gives a fallback image, and an
 * unlisted enum value throws.
 */
namespace MyKernel.RUI.Vue.Converters;

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GalroVik.RUI.Vue.Resources;
using MyKernel.RUI.VueModele.MyEnum;

/// <summary>
/// Convertisseur du type de champ en picto
/// </summary>
public sealed class ConverterTypeChampToPicto : IValueConverter
{
    #region Constructeurs

    public ConverterTypeChampToPicto()
    {
    }


    #endregion

    #region Méthodes publiques

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Unset is tested first, so it returns null rather than the fallback image.
        if (value == DependencyProperty.UnsetValue)
            return null;

        if (value is EnumTypeComposeChampVM enumeration)
        {
            switch (enumeration)
            {
                case EnumTypeComposeChampVM.Texte:
                    // Keys are fixed strings here, unlike the ETL result converter, which takes
                    // its keys from its constructor; renaming a resource means editing these
                    // strings.
                    return ResourceImagesVectorielles.DictionaryVectoriels["Image_Generique1Mesure"];
                case EnumTypeComposeChampVM.Entier:
                    return ResourceImagesVectorielles.DictionaryVectoriels["Image_LoiNormale2"];
                case EnumTypeComposeChampVM.Decimal:
                    return ResourceImagesVectorielles.DictionaryVectoriels["Image_LoiNormale3"];
                case EnumTypeComposeChampVM.Date:
                    return ResourceImagesVectorielles.DictionaryVectoriels["Image_Cible3"];
                case EnumTypeComposeChampVM.Heure:
                    return ResourceImagesVectorielles.DictionaryVectoriels["Image_Indice2"];
                case EnumTypeComposeChampVM.DateHeure:
                    return ResourceImagesVectorielles.DictionaryVectoriels["Image_Indice1"];
                case EnumTypeComposeChampVM.Booleen:
                    return ResourceImagesVectorielles.DictionaryVectoriels["Image_Generique2Mesure"];
                case EnumTypeComposeChampVM.Localisation:
                    return ResourceImagesVectorielles.DictionaryVectoriels["Image_MoisAxePoissonAxeAutoFormule"];
                default:
                    // Reached for any enum value outside the eight listed members, for example an
                    // integer cast to the enum.
                    throw new ArgumentOutOfRangeException();
            }
        }

        // Fallback for null and for any value that is not an EnumTypeComposeChampVM.
        return ResourceImagesVectorielles.DictionaryVectoriels["Image_Sens2"];
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }


    #endregion
}
