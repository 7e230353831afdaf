/*
 * Picks a legend-position pictogram from the shared vector resource dictionary. The input must be
 * a NommableValeurVM wrapping an EnumPositionLegendeGraphique. Each of the seven listed positions
 * maps to its own "svg_… legend" key, an unlisted position throws, and any other input returns
 * null. ConvertBack throws.
 */
using System;
using System.Globalization;
using GalroVik.RUI.Vue.Resources;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.MyEnum;
using DataConverter = System.Windows.Data.IValueConverter;

namespace MyBuilder.RUI.Vue.Converters;

public sealed class ConverterPositionLegendeGraphiqueToPictogramme : DataConverter
{
    #region Méthodes Publiques

    #region IValueConverter Membres

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A bare EnumPositionLegendeGraphique is not a NommableValeurVM, so it fails this test and
        // falls through to null, just as null does.
        if (value is NommableValeurVM<EnumPositionLegendeGraphique> nommableValeurGraphique)
        {
            // Only the wrapped Valeur is read, so the wrapper's other members do not affect the
            // image.
            switch (nommableValeurGraphique.Valeur)
            {
                case EnumPositionLegendeGraphique.Aucune:
                    return ResourceImagesVectorielles.DictionaryVectoriels["svg_without legend"];
                case EnumPositionLegendeGraphique.Droite:
                    return ResourceImagesVectorielles.DictionaryVectoriels["svg_right legend"];
                case EnumPositionLegendeGraphique.Top:
                    return ResourceImagesVectorielles.DictionaryVectoriels["svg_top legend"];
                case EnumPositionLegendeGraphique.PointeHaut:
                    return ResourceImagesVectorielles.DictionaryVectoriels["svg_pointed top legend"];
                case EnumPositionLegendeGraphique.PointeDroite:
                    return ResourceImagesVectorielles.DictionaryVectoriels["svg_pointed right legend"];
                case EnumPositionLegendeGraphique.PointeBas:
                    return ResourceImagesVectorielles.DictionaryVectoriels["svg_pointed bottom legend"];
                case EnumPositionLegendeGraphique.PointeGauche:
                    return ResourceImagesVectorielles.DictionaryVectoriels["svg_pointed left legend"];
                // Any new legend position needs both a case here and a matching key in the
                // dictionary.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    #endregion

    #endregion
}
