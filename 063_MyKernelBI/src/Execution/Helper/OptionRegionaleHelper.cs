/*
 * Builds number and date format settings from a set of regional options, always starting from a
 * copy of the current culture's formats. When the options ask for system settings, the copy is
 * returned unchanged. Otherwise any non-empty separator or date pattern overrides the matching
 * culture value. The ModeleFichier overloads reach the options through a local file access in the
 * model's configuration and return null when any link in that chain is missing.
 */
using System.Globalization;
using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.Execution.Helper;

public static class OptionRegionaleHelper
{
    public static NumberFormatInfo? GetNumberFormatInfo(this OptionRegionale optionRegionale)
    {
        // Cloning gives a separate writable copy, so the overrides below never change the
        // culture's own format object.
        NumberFormatInfo? numberFormat = (NumberFormatInfo?)NumberFormatInfo.GetInstance(CultureInfo.CurrentCulture).Clone();
        
        if (optionRegionale.IsOptionSystem)
            return numberFormat;

        // An empty or null separator keeps the culture's value; a value such as "," becomes the
        // decimal separator for plain numbers, currency and percentages alike.
        if (!string.IsNullOrEmpty(optionRegionale.SeparateurDecimale) && numberFormat != null)
        {
            numberFormat.NumberDecimalSeparator = optionRegionale.SeparateurDecimale;
            numberFormat.CurrencyDecimalSeparator = optionRegionale.SeparateurDecimale;
            numberFormat.PercentDecimalSeparator = optionRegionale.SeparateurDecimale;
        }

        if (!string.IsNullOrEmpty(optionRegionale.SeparateurMillier) && numberFormat != null)
        {
            numberFormat.NumberGroupSeparator     = optionRegionale.SeparateurMillier;
            numberFormat.CurrencyGroupSeparator   = optionRegionale.SeparateurMillier;
            numberFormat.PercentGroupSeparator    = optionRegionale.SeparateurMillier;
        }

        return numberFormat;
    }

    public static DateTimeFormatInfo? GetDateTimeFormatInfo(this OptionRegionale optionRegionale)
    {
        DateTimeFormatInfo? dateTimeFormat = (DateTimeFormatInfo?)DateTimeFormatInfo.GetInstance(CultureInfo.CurrentCulture).Clone();
        
        if (optionRegionale.IsOptionSystem)
            return dateTimeFormat;

        if (dateTimeFormat != null)
        {
            if (!string.IsNullOrEmpty(optionRegionale.SeparateurDate))
                dateTimeFormat.DateSeparator = optionRegionale.SeparateurDate;

            // Only the short date pattern is replaced; the long date and time patterns stay as the
            // culture defines them.
            if (!string.IsNullOrEmpty(optionRegionale.FormatDate))
                dateTimeFormat.ShortDatePattern = optionRegionale.FormatDate;
            
            return dateTimeFormat;
        } 
        
        return null;
    }
    
    public static NumberFormatInfo? GetNumberFormatInfo(this ModeleFichier modele)
    {
        // Null is returned, not culture defaults, when the model, its configuration or its access
        // is missing, or when the access is not an AccesLocal.
        AccesLocal? source = modele?.Configuration?.AccesFichier as AccesLocal;

        if (source is null)
            return null;

        OptionRegionale? optionRegionale = source.OptionRegionale;

        if (optionRegionale is null)
            return null;

        return optionRegionale.GetNumberFormatInfo();
    }
    
    public static DateTimeFormatInfo? GetDateTimeFormatInfo(this ModeleFichier modele)
    {
        AccesLocal? source = modele?.Configuration?.AccesFichier as AccesLocal;

        if (source is null)
            return null;

        OptionRegionale? optionRegionale = source.OptionRegionale;

        if (optionRegionale is null)
            return null;

        return optionRegionale.GetDateTimeFormatInfo();
    }
}
