/*
 * Maps an EnumChamp value to a new SolidColorBrush for one-way WPF bindings. Each field kind gets
 * its own fixed RGB colour, except Formule and Uml, which share one. Any value that is not an
 * EnumChamp is treated as the enum's default value before the lookup.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.RUI.Vue.Converters;

[ValueConversion(typeof(EnumChamp), typeof(SolidColorBrush))]
public sealed class ConverterTypeChampToSolidColorBrush : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null or foreign value falls back to default(EnumChamp), so the converter returns a
        // brush instead of throwing; which brush depends on the enum's zero member.
        var enumValue = value is EnumChamp enumChamp ? enumChamp : default(EnumChamp);
        return ObtenirCouleurParType(enumValue);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// A fresh brush is built on every call, so two bindings never share an instance; members
    /// without a case get the brush from the default branch.
    /// </summary>
    private static SolidColorBrush ObtenirCouleurParType(EnumChamp e)
    {
        switch (e)
        {
            case EnumChamp.Calcul:
                return new SolidColorBrush(Color.FromRgb(0, 146, 248));
            case EnumChamp.MR:
                return new SolidColorBrush(Color.FromRgb(253, 202, 0));
            case EnumChamp.Resultat:
                return new SolidColorBrush(Color.FromRgb(41,173, 20));
            case EnumChamp.Formule:
            case EnumChamp.Uml:
                return new SolidColorBrush(Color.FromRgb(255, 130, 9));
            case EnumChamp.Filtre:
                return new SolidColorBrush(Color.FromRgb(225, 33, 0));
            case EnumChamp.Contrainte:
                return new SolidColorBrush(Color.FromRgb(133, 133, 133));
            default:
                return new SolidColorBrush(Color.FromRgb(214, 214, 214));
        }
    }
}
