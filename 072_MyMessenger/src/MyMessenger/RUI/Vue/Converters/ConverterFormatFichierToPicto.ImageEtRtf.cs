/*
 * WPF one-way converter that turns a file format value into the vector pictogram shown for it,
 * looked up by image name in the shared vector dictionary.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using MyMessenger.BI.Service.Classe;
using GalroVik.RUI.Vue.Resources;
using GalroVik.RUI.MyEnum;
using MyTableur.FW.FW.MyEnum;

namespace MyMessenger.RUI.Vue.Converters;

public sealed class ConverterFormatFichierToPicto : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A binding that has no value yet gets null, so nothing is drawn instead of the cast below
        // failing.
        if (value == DependencyProperty.UnsetValue)
        {
            return null;
        }

        // Any non-null value that is not an EnumFormat throws at this cast, and so does null.
        switch ((EnumFormat)value!)
        {
            case EnumFormat.Image:
            {
                return ResourceImagesVectorielles.DictionaryVectoriels[nameof(EnumImageVectoriel.Nouveaulogo)];
            }
            case EnumFormat.Rtf:
            {
                return ResourceImagesVectorielles.DictionaryVectoriels[nameof(EnumImageVectoriel.Office_Word)];
            }
            case EnumFormat.Html:
            {
                return ResourceImagesVectorielles.DictionaryVectoriels[nameof(EnumImageVectoriel.DocumentHTML)];
            }
            case EnumFormat.Texte:
            {
                return ResourceImagesVectorielles.DictionaryVectoriels[nameof(EnumImageVectoriel.Texte)];
            }
            // Every format not listed above gets the Corbeille pictogram.
            default:
            {
                return ResourceImagesVectorielles.DictionaryVectoriels[nameof(EnumImageVectoriel.Corbeille)];
            }
        }
    }


    /// <summary>
    /// Converting back always throws NotImplementedException, so a binding using this converter
    /// must not push values from the target back to the source.
    /// </summary>
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
