/*
 * Maps the same border enum that ConverterLineStyle reads to a stroke thickness, returned as a
 * boxed double. The value is 0.0 for no border, 1.0 for thin and several dashed styles, 2.0 for
 * medium, and 3.0 for thick. Any unlisted value throws, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using MyTableur.FW.FW.MyEnum;
using DataConverter = System.Windows.Data.IValueConverter;

namespace MyBuilder.RUI.Vue.Converters
{
    public sealed class ConverterLineWeight : DataConverter
    {
        #region Méthodes Publiques

        #region IValueConverter Membres

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-enum value fails at this cast.
            switch ((EnumEpaisseurBordure)value)
            {
                case EnumEpaisseurBordure.Aucun:
                    // Returns a boxed double, matching the stroke thickness property's type.
                    return 0.0;
                // These styles include the dashed ones whose patterns in ConverterLineStyle are
                // written for a weight of 1.
                case EnumEpaisseurBordure.Fin:
                case EnumEpaisseurBordure.FinPointill:
                case EnumEpaisseurBordure.MoyenPointMoyen:
                case EnumEpaisseurBordure.MoyenTiretPointMoyen:
                case EnumEpaisseurBordure.TirePointille:
                case EnumEpaisseurBordure.NonDefini:
                    return 1.0;
                // These are the medium styles. Their dash patterns in ConverterLineStyle are
                // halved so that this doubled weight gives the same pixel lengths.
                case EnumEpaisseurBordure.Epaisseur500:
                case EnumEpaisseurBordure.MoyenTireMoyen:
                case EnumEpaisseurBordure.Moyen_pointile_moyen:
                case EnumEpaisseurBordure.MoyenTiretPointPoinMoyen:
                    return 2.0;
                case EnumEpaisseurBordure.Epais:
                    return 3.0;
                // A new enum member must be added to this switch, or binding to it will throw.
                default:
                    throw new ArgumentOutOfRangeException("value");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
