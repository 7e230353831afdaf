/*
 * Turns a border-thickness enum value into the dash pattern used for a stroke's dash array, one
 * way only, since ConvertBack throws. Solid styles return null, which leaves the line undashed.
 * The dashed styles return a new DoubleCollection of alternating dash and gap lengths, and WPF
 * multiplies these by the stroke thickness. ConverterLineWeight supplies that thickness for the
 * same enum, and Converters exposes both as shared instances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media;
using MyTableur.FW.FW.MyEnum;
using DataConverter = System.Windows.Data.IValueConverter;

namespace MyBuilder.RUI.Vue.Converters
{
    public sealed class ConverterLineStyle : DataConverter
    {
        #region Méthodes Publiques

        #region IValueConverter Membres

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed EnumEpaisseurBordure, so null or any other type fails at
            // this cast.
            switch ((EnumEpaisseurBordure)value)
            {
                case EnumEpaisseurBordure.Aucun:
                case EnumEpaisseurBordure.Fin:
                case EnumEpaisseurBordure.Epais:
                case EnumEpaisseurBordure.Epaisseur500:
                case EnumEpaisseurBordure.NonDefini:
                    // No dash array means a continuous stroke at whatever thickness
                    // ConverterLineWeight gives.
                    return null;
                case EnumEpaisseurBordure.FinPointill:
                    // A dash of 3 and a gap of 2. At the weight of 1.0 that ConverterLineWeight
                    // gives this style, that is 3 px on and 2 px off.
                    return new DoubleCollection(new List<double>()
                    {
                        3,
                        2
                    });
                // ConverterLineWeight draws this style at 2.0, so 4.5 and 1.5 become a 9 px dash
                // and a 3 px gap.
                case EnumEpaisseurBordure.MoyenTireMoyen:
                    return new DoubleCollection(new List<double>()
                    {
                        4.5,
                        1.5
                    });
                case EnumEpaisseurBordure.MoyenPointMoyen:
                    // Four entries make a long dash, a gap, a short dash and a gap before the
                    // pattern repeats. At weight 1.0 this is 9, 3, 3, 3 px.
                    return new DoubleCollection(new List<double>()
                    {
                        9,
                        3,
                        3,
                        3
                    });
                // This is the MoyenPointMoyen pattern halved. Drawn at weight 2.0, it gives the
                // same 9, 3, 3, 3 px lengths on a thicker line.
                case EnumEpaisseurBordure.Moyen_pointile_moyen:
                    return new DoubleCollection(new List<double>()
                    {
                        4.5,
                        1.5,
                        1.5,
                        1.5
                    });
                // A long dash followed by two short dash-and-gap pairs, drawn at weight 1.0.
                case EnumEpaisseurBordure.MoyenTiretPointMoyen:
                    return new DoubleCollection(new List<double>()
                    {
                        9,
                        3,
                        3,
                        3,
                        3,
                        3
                    });
                // This is the previous pattern halved. At weight 2.0 it gives the same pixel
                // lengths as MoyenTiretPointMoyen.
                case EnumEpaisseurBordure.MoyenTiretPointPoinMoyen:
                    return new DoubleCollection(new List<double>()
                    {
                        4.5,
                        1.5,
                        1.5,
                        1.5,
                        1.5,
                        1.5
                    });
                case EnumEpaisseurBordure.TirePointille:
                    return new DoubleCollection(new List<double>()
                    {
                        2,
                        2
                    });
                // Enum values not listed above throw instead of falling back to a solid line.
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
