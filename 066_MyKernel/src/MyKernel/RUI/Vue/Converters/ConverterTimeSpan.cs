/*
 * Formats a TimeSpan as its non-zero day, hour and minute parts followed by the seconds, each with
 * a translated initial. When Texte is set, it comes first, followed by a colon.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MyKernel.RUI.Vue.Converters;

using MyTranslation.FW;

public sealed class ConverterTimeSpan : IValueConverter
{

    #region Fields

    private string _Texte;



    #endregion
    #region Properties

    public string Texte { get {return _Texte; } set {_Texte = value; } }


    #endregion

    #region Méthodes publiques

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        TimeSpan timeSpan = (TimeSpan)value;

        // A zero span gives an empty string, but a span under one second that is not zero still
        // shows 0 seconds.
        if (timeSpan == TimeSpan.Zero)
            return "";

        // The text is built from the right: seconds always, then each larger unit added in front
        // only when it is positive. So 1 day 0 h 0 min 5 s shows only the days and seconds;
        // negative parts never pass the > 0 tests.
        string textSansLibelleTexte = timeSpan.Seconds.ToString(CultureInfo.CurrentCulture) + Traduction.rs_SecondeInitiale;
        if (timeSpan.Minutes > 0)
            textSansLibelleTexte = timeSpan.Minutes.ToString(CultureInfo.CurrentCulture) + Traduction.rs_MinuteInitiale + " " + textSansLibelleTexte;
        if (timeSpan.Hours > 0)
            textSansLibelleTexte = timeSpan.Hours.ToString(CultureInfo.CurrentCulture) + Traduction.rs_HeureInitiale + " " + textSansLibelleTexte;
        if (timeSpan.Days > 0)
            textSansLibelleTexte = timeSpan.Days.ToString(CultureInfo.CurrentCulture) + Traduction.rs_JourInitiale + " " + textSansLibelleTexte;

        return string.IsNullOrEmpty(Texte) ? textSansLibelleTexte : Texte + " : " + textSansLibelleTexte;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    #endregion

}
