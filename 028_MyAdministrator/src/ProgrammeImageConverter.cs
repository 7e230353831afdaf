/*
 * Picks the vector icon for a programme in a multi-binding, where values[0] is the programme type
 * and values[1] is an optional diffusion type. A recognised diffusion type selects a
 * diffusion-specific icon; otherwise the icon follows the programme type. Icon keys come from the
 * string table and are looked up in the shared vector image dictionary.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GalroVik.RUI.Vue.Resources;
using MyKernel.BI.BI.MyEnum;

internal sealed class ProgrammeImageConverter : IMultiValueConverter
{
    public object? Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // When the first slot holds no programme type there is no image, and the binding receives
        // null.
        if (values == DependencyProperty.UnsetValue || values[0] is not EnumTypeProgramme)
        {
            return null;
        }

        // A diffusion type with no case here falls through to the programme-type switch below.
        if (values[1] is EnumTypeDiffusion typeDiffusion)
        {
            switch (typeDiffusion)
            {
                case EnumTypeDiffusion.Email:
                    return ResourceImagesVectorielles.DictionaryVectoriels[StringTable.Get(774027270)];
                case EnumTypeDiffusion.Fichier:
                    return ResourceImagesVectorielles.DictionaryVectoriels[StringTable.Get(774027340)];
                case EnumTypeDiffusion.Imprimante:
                    return ResourceImagesVectorielles.DictionaryVectoriels[StringTable.Get(774028211)];
                case EnumTypeDiffusion.Ftp:
                    return ResourceImagesVectorielles.DictionaryVectoriels[StringTable.Get(774028166)];
                case EnumTypeDiffusion.Messenger:
                    return ResourceImagesVectorielles.DictionaryVectoriels[StringTable.Get(774028270)];
                case EnumTypeDiffusion.Sharepoint:
                    return ResourceImagesVectorielles.DictionaryVectoriels[StringTable.Get(774028248)];
            }
        }

        switch ((EnumTypeProgramme)values[0])
        {
            case EnumTypeProgramme.Etl:
                return ResourceImagesVectorielles.DictionaryVectoriels[StringTable.Get(774028093)];
            case EnumTypeProgramme.Diffusion:
                return ResourceImagesVectorielles.DictionaryVectoriels[StringTable.Get(774027340)];
            case EnumTypeProgramme.Rapport:
                return ResourceImagesVectorielles.DictionaryVectoriels[StringTable.Get(774028135)];
            case EnumTypeProgramme.LigneCommande:
                return ResourceImagesVectorielles.DictionaryVectoriels[StringTable.Get(774027938)];
            default:
                // A programme type that is not listed throws instead of showing no image.
                throw new ArgumentOutOfRangeException(StringTable.Get(774027910), values, StringTable.Get(774027933));
        }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        // The converter works one way only, and writing back from the target is not supported.
        throw new NotSupportedException();
    }
}
