/*
 * Shows empty or "empty" values as the translated empty label, and otherwise returns the value as
 * it is or reformats it as a date or time span in the current culture.
 */
using MyTranslation.FW;
using System;

namespace MyKernel.BI.BI.Helper;

public static class TraductionChaineHelper
{
    public static string TraduireChaineDateTimeAvecVide(string valeur, string format)
    {
        // Case is ignored, so the label in any casing also gives back rs_Vide.
        if (string.IsNullOrEmpty(valeur) || string.Equals(valeur, Traduction.rs_Vide, StringComparison.InvariantCultureIgnoreCase))
        { return Traduction.rs_Vide; }
        // Parsing uses the current culture, so the text must be in that culture's date form; text
        // that cannot be parsed throws.
        var value = DateTime.Parse(valeur, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None);
        return value.ToString(format, System.Globalization.CultureInfo.CurrentCulture);
    }
    public static string TraduireChaineTimeSpanAvecVide(string valeur, string format)
    {
        if (string.IsNullOrEmpty(valeur) || string.Equals(valeur, Traduction.rs_Vide, StringComparison.InvariantCultureIgnoreCase))
        {
            return Traduction.rs_Vide;
        }
        // As with dates, an unparseable time span throws instead of falling back to the empty
        // label.
        var value = TimeSpan.Parse(valeur, System.Globalization.CultureInfo.CurrentCulture);
        return value.ToString(format, System.Globalization.CultureInfo.CurrentCulture);
    }
    public static string TraduireChaineAvecVide(string valeur)
    {
        if (string.IsNullOrEmpty(valeur) || string.Equals(valeur, Traduction.rs_Vide, StringComparison.InvariantCultureIgnoreCase))
        {
            return Traduction.rs_Vide;
        }
        return valeur;
    }
}
