/*
 * Maps an ETL progress state to a background colour for the load progress display. The states are
 * grouped into orange, red, green and a neutral colour. Input that is not the enum gets a fuchsia
 * brush, and an unlisted enum value throws.
 */
namespace MyKernel.RUI.Vue.Converters;

using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using GalroVik.RUI.Vue.Resources;
using MyKernel.BI.Moteur.MyEnum;

/// <summary>
/// Converter de la couleur de fond de l'état d'avancement du chargement en fonction de l'état de progression de l'ETL
/// </summary>
public sealed class ConverterProgressionEtlToSolidColorBrush:IValueConverter
{

    #region Fields

    /// <summary>
    /// Chooses the neutral colour for the Inconnu and Annule states: BlancPur when true, GrisBA
    /// when false.
    /// </summary>
    private readonly bool _isInconnuEtAnnuledBlanc;


    #endregion

    #region Constructeurs

    public ConverterProgressionEtlToSolidColorBrush(bool isInconnuEtAnnuledBlanc) 
    {
        _isInconnuEtAnnuledBlanc = isInconnuEtAnnuledBlanc;
    }


    #endregion

    #region Méthodes publiques

    public object Convert(object value,Type targetType,object parameter,CultureInfo culture)
    {
        // Only a boxed EnumEtatProgression enters the switch; null or any other type goes straight
        // to the fuchsia brush at the end.
        if (value is EnumEtatProgression valeur)
        {
            switch (valeur)
            {
                case EnumEtatProgression.Probleme:
                case EnumEtatProgression.EnPause:
                case EnumEtatProgression.EnPauseMemoire:
                case EnumEtatProgression.LimitationDesRessourcesPhysiquesDuPC:
                    return Couleurs.OrangeChargementEtl;
                case EnumEtatProgression.Erreur:
                case EnumEtatProgression.TermineAvecErreur:
                    return Couleurs.RougeChargementEtl;
                case EnumEtatProgression.Inconnu:
                case EnumEtatProgression.Annule:
                    // This is the only branch that depends on the constructor flag.
                    return _isInconnuEtAnnuledBlanc ? Couleurs.BlancPur : Couleurs.GrisBA;
                case EnumEtatProgression.EnAttente:
                case EnumEtatProgression.EnCours:
                case EnumEtatProgression.TermineAvecProbleme:
                case EnumEtatProgression.Termine:
                    // TermineAvecProbleme shares the green of normal completion, not the orange
                    // used for Probleme.
                    return Couleurs.VertChargementEtl;
                default:
                    // Reached only by an enum value that matches no listed member, for example an
                    // integer cast to the enum.
                    throw new ArgumentOutOfRangeException();
            }
        }

        return new SolidColorBrush(Colors.Fuchsia);
    }

    public object ConvertBack(object value,Type targetType,object parameter,CultureInfo culture)
    {
        throw new NotImplementedException();
    }


    #endregion
}
