/*
 * Helpers for field data types: translated labels, reading a type from stored text, listing all
 * types, grouping them as numeric or date/time, deciding whether two types may be used together,
 * and mapping each to a .NET type.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

/// <summary>
/// Helper sur l'enumération <see cref="EnumChamp"/>.
/// </summary>
public static partial class EnumChampHelper
{
    public static string GetLibelle(this EnumChamp champ)
    {
        return champ switch
        {
            EnumChamp.Texte => Traduction.rs_Texte,
            EnumChamp.Booleen => Traduction.rs_Booleen,
            EnumChamp.Entier => Traduction.rs_Entier,
            EnumChamp.Decimal => Traduction.rs_Decimal,
            EnumChamp.Date => Traduction.rs_Date,
            EnumChamp.Heure => Traduction.rs_Heure,
            EnumChamp.DateHeure => Traduction.rs_DateHeure,
            _ => throw new InterneException("Autre cas non prévu"),
        };
    }

    /// <summary>
    /// Accepts a type name or a numeric code. If RegexHelper.TryCleanStringChampType yields
    /// non-empty text, three aliases are mapped and any other name goes to Enum.Parse; otherwise
    /// the raw text is read as a code 0 to 6, e.g. "3" gives DateHeure, and anything else goes to
    /// Enum.Parse, which throws on text that is neither a member name nor a number.
    /// </summary>
    public static EnumChamp ConvertirStringChampTypeGray(string delphi)
    {
        if (RegexHelper.TryCleanStringChampType(delphi, out string result) && !string.IsNullOrEmpty(result))
        {
            return result switch
            {
                "Double" => EnumChamp.Decimal,
                "DateTime" => EnumChamp.DateHeure,
                "Time" => EnumChamp.Heure,
                _ => (EnumChamp)Enum.Parse(typeof(EnumChamp), result),
            };
        }

        return delphi switch
        {
            "0" => EnumChamp.Texte,
            "1" => EnumChamp.Booleen,
            "2" => EnumChamp.Decimal,
            "3" => EnumChamp.DateHeure,
            "4" => EnumChamp.Date,
            "5" => EnumChamp.Heure,
            "6" => EnumChamp.Entier,
            _ => (EnumChamp)Enum.Parse(typeof(EnumChamp), delphi),
        };
    }

    /// <summary>
    /// Yields every declared EnumChamp lazily in Enum.GetValues order, which is sorted by
    /// underlying value.
    /// </summary>
    public static IEnumerable<EnumChamp> GetAllEnumChamp()
    {
        foreach (EnumChamp item in Enum.GetValues(typeof(EnumChamp)))
        {
            yield return item;
        }
    }

    public static bool IsNumerique(this EnumChamp type)
    {
        return type.IsIn(EnumChamp.Decimal, EnumChamp.Entier);
    }

    /// <summary>
    /// Type date ou heure
    /// </summary>
    public static bool IsDateOuHeure(this EnumChamp type)
    {
        return type.IsIn(EnumChamp.Date, EnumChamp.DateHeure, EnumChamp.Heure);
    }

    /// <summary>
    /// Vérifie que 2 types soient compatibles
    /// </summary>
    public static bool IsTypesCompatible(EnumChamp type1, EnumChamp type2)
    {
        // Date and DateHeure match each other, but Heure matches only Heure and Texte only Texte,
        // e.g. Entier with Decimal is true while Date with Heure is false.
        if (type1 == type2)
        {
            return true;
        }

        if (IsNumerique(type1) && IsNumerique(type2))
        {
            return true;
        }

        if (type1.IsIn(EnumChamp.Date, EnumChamp.DateHeure) && type2.IsIn(EnumChamp.Date, EnumChamp.DateHeure))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Vérifie que 2 types soient compatible dans le cadre d'une condition
    /// </summary>
    public static bool IsTypesCompatibleCondition(EnumChamp type1, EnumChamp type2)
    {
        if (type1 == type2)
        {
            return true;
        }

        if (IsNumerique(type1) && IsNumerique(type2))
        {
            return true;
        }

        if (type1.IsIn(EnumChamp.Date, EnumChamp.DateHeure) && type2.IsIn(EnumChamp.Date, EnumChamp.DateHeure))
        {
            return true;
        }

        // Beyond the IsTypesCompatible rules, Texte is accepted against Booleen, Entier or Decimal
        // in either order; Texte with Date stays false.
        if (type1.IsIn(EnumChamp.Booleen, EnumChamp.Entier, EnumChamp.Decimal) && type2 == EnumChamp.Texte)
        {
            return true;
        }

        if (type1 == EnumChamp.Texte && type2.IsIn(EnumChamp.Booleen, EnumChamp.Entier, EnumChamp.Decimal))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Entier maps to long, Date and DateHeure both to DateTime and Heure to TimeSpan; an
    /// undeclared value throws ArgumentOutOfRangeException.
    /// </summary>
    public static Type ConvertirEnTypeDotNet(EnumChamp type)
    {
        return type switch
        {
            EnumChamp.Texte => typeof(string),
            EnumChamp.Entier => typeof(long),
            EnumChamp.Decimal => typeof(decimal),
            EnumChamp.Date or EnumChamp.DateHeure => typeof(DateTime),
            EnumChamp.Heure => typeof(TimeSpan),
            EnumChamp.Booleen => typeof(bool),
            _ => throw new ArgumentOutOfRangeException("EnumDeType", type, null),
        };
    }
}
