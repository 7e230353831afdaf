/*
 * One-way WPF converter from an EnumEtatProgression to a brush. Both error states map to dark
 * orange and Annule to Couleurs.RougeErreur. EnAttente maps to Couleurs.GrisBA, and EnCours and
 * Termine to Couleurs.VertProgressBar.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using GalroVik.RUI.Vue.Resources;
using MyKernel.BI.Moteur.MyEnum;

internal sealed class ProgressStateToBrushConverter : IValueConverter
{
    public ProgressStateToBrushConverter()
    {
    }

    public object? Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        // Any value that is not an EnumEtatProgression, null included, falls through to a fuchsia
        // brush.
        if (value is EnumEtatProgression etatProgression)
        {
            switch (etatProgression)
            {
                case EnumEtatProgression.Erreur:
                case EnumEtatProgression.TermineAvecErreur:
                    return new SolidColorBrush(Colors.DarkOrange);

                case EnumEtatProgression.Annule:
                    return Couleurs.RougeErreur;

                case EnumEtatProgression.EnAttente:
                    return Couleurs.GrisBA;

                case EnumEtatProgression.EnCours:
                case EnumEtatProgression.Termine:
                    return Couleurs.VertProgressBar;

                // A state missing from the cases throws, so each new enum member needs a case
                // here.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        return new SolidColorBrush(Colors.Fuchsia);
    }

    public object? ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        throw new NotImplementedException();
    }
}
