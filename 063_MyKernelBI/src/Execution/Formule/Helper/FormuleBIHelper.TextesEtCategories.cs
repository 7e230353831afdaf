/*
 * Maps formula identifiers to display texts, groups them into named families, and maps field types
 * to per-type formula identifiers. GetTexteFormule picks a text source by language, and
 * GetTexteFormuleLangue2 supplies the Excel-flavoured labels, falling back to
 * GetTexteFormuleLangue1 for any formula it does not list. The two GetTexteFormuleToString
 * overloads then turn such an array into a one-line call signature. The Get* family methods are
 * the only source for the membership tests IsFormuleGeneral, IsFormuleSQLAgrege, IsFormuleExcel
 * and IsFormuleGeographique, so adding a value to a list changes the matching test too.
 */
using MyTranslation.FW.MyEnum;
using MyCore.FW.Helper;
using MyKernel.BI.BI;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Formule.Helper;

public static partial class FormuleBIHelper
{
    #region GetTexte(s)

    /// <summary>
    /// Each entry is a single-element array holding only the label with its @ placeholders and no
    /// separate parameter names, so GetTexteFormuleToString renders these without parentheses. Any
    /// formula not matched here gets whatever GetTexteFormuleLangue1 returns.
    /// </summary>
    private static string[] GetTexteFormuleLangue2(this EnumFormule formule)
    {
        return formule switch
               {
                   EnumFormule.CaseWhen => ["Quand @Si est égal au @Condition alors le texte sera @Vrai sinon @Faux"],
                   EnumFormule.Left => ["Retourne la sous chaine de @Texte de gauche à droite ;)"],
                   EnumFormule.Right => ["Retourne la sous chaine de @Texte de droite à gauche (:"],
                   EnumFormule.Correspondance => ["Correspondance"],
                   EnumFormule.UpperCase => ["Transformer en majuscule le @Texte"],
                   EnumFormule.Capitalize => ["Capitaliser le @Texte"],
                   EnumFormule.StrToFloat => ["Convertir le @Nombre (Texte) en Nombre"],
                   EnumFormule.Mid => ["Retourne la sous chaine @Texte du caractère @Position avec une longueur de @Longeur;)"],
                   EnumFormule.FloatToStr => ["Convertir le @Nombre en Texte"],
                   EnumFormule.FloatToTime => ["Convertir le @Nombre en Heure"],
                   EnumFormule.FloatToDate => ["Convertir le @Nombre en Date"],
                   EnumFormule.FloatToDateTime => ["Convertir le @Nombre en Date et heure"],
                   EnumFormule.DateTimeToFloat => ["Convertir le @Date_et_Heure en Nombre"],
                   EnumFormule.StringReplace => ["Remplacer dans le @Texte les @Mots clermont par les @Mots1"],
                   EnumFormule.Concat => ["Concaténer @Paramètres avec le @Séparateur"],
                   EnumFormule.Search => ["Recherche dans le @Texte la chaine de caractère @Correspondance"],
                   EnumFormule.SearchFrom => ["Recherche dans le @Texte la chaine de caractère @Correspondance à partir du caractère @Position"],
                   _ => GetTexteFormuleLangue1(formule)
               };
    }

    public static string[] GetTexteFormule(this EnumFormule formule, EnumLangue langue)
    {
        // Sql, Delphi and Excel are the only accepted languages; any other EnumLangue value throws
        // ArgumentOutOfRangeException instead of returning an empty array. Excel falls through to
        // the Delphi texts for formulas that GetTexteFormuleLangue2 does not override.
        return langue switch
               {
                   EnumLangue.Sql => GetFormuleLabels(formule),
                   EnumLangue.Delphi => GetTexteFormuleLangue1(formule),
                   EnumLangue.Excel => GetTexteFormuleLangue2(formule),
                   _ => throw new ArgumentOutOfRangeException(nameof(langue))
               };
    }

    /// <summary>
    /// Element 0 is the formula text and elements 1 onward are parameter labels joined with " , "
    /// inside " ( " and " ) ". For example, ["Max","a","b"] gives "Max ( a , b ) ", and ["Pi"]
    /// gives just "Pi". An empty array throws IndexOutOfRangeException when element 0 is read.
    /// </summary>
    public static string GetTexteFormuleToString(string[] formule)
    {
        var texte = formule[0];
        var parametre = string.Empty;
        if (formule.Length > 1)
        {
            parametre = " ( ";
            for (var i = 1; i < formule.Length; i++)
            {
                // Only the first label (i == 1) is written without a leading separator, so the
                // separator count is always one less than the label count.
                parametre += i == 1 ? formule[1] : " , " + formule[i];
            }

            parametre += " ) ";
        }

        return texte + parametre;
    }

    public static string GetTexteFormuleToString(string[] formule, string[] parametres)
    {
        var texte = formule[0];
        var parametre = string.Empty;
        if (formule.Length > 1)
        {
            parametre = " ( ";
            for (var i = 0; i < parametres.Length; i++)
            {
                parametre += i == 0 ? parametres[i] : " , " + parametres[i];
            }

            // formule[k] is the label for parameter k, so labels already covered by parametres
            // occupy indexes 1 to parametres.Length and the remainder starts one past that. With
            // two parametres and a four-element formule, only formule[3] is appended.
            for (var i = parametres.Length + 1; i < formule.Length; i++)
            {
                // i == 1 is reachable only when parametres is empty, and in that case no separator
                // must precede the first label. Otherwise every label follows at least one
                // supplied value and needs " , ".
                parametre += i == 1 ? formule[i] : " , " + formule[i];
            }

            parametre += " ) ";
        }

        return texte + parametre;
    }

    public static EnumFormule GetTypeFormuleZone(EnumChamp type)
    {
        return type switch
               {
                   EnumChamp.Texte => EnumFormule.ZoneString,
                   EnumChamp.Entier => EnumFormule.ZoneInteger,
                   EnumChamp.Decimal => EnumFormule.ZoneFloat,
                   EnumChamp.Date => EnumFormule.ZoneDate,
                   EnumChamp.Heure => EnumFormule.ZoneTime,
                   EnumChamp.DateHeure => EnumFormule.ZoneDateTime,
                   EnumChamp.Booleen => EnumFormule.ZoneBoolean,
                   _ => throw new ArgumentOutOfRangeException(nameof(type))
               };
    }

    public static EnumFormule GetTypeFormuleSQL(EnumChamp type)
    {
        return type switch
               {
                   EnumChamp.Texte => EnumFormule.SQLString,
                   EnumChamp.Entier => EnumFormule.SQLInteger,
                   EnumChamp.Decimal => EnumFormule.SQLFloat,
                   EnumChamp.Date => EnumFormule.SQLDate,
                   EnumChamp.Heure => EnumFormule.SQLTime,
                   EnumChamp.DateHeure => EnumFormule.SQLDateTime,
                   EnumChamp.Booleen => EnumFormule.SQLBoolean,
                   _ => throw new ArgumentOutOfRangeException(nameof(type))
               };
    }

    /// <summary>
    /// Returns the aggregated SQL variants, the same seven identifiers listed in
    /// GetFormulesSQLAgreges, so IsFormuleSQLAgrege is true for every result of this mapper.
    /// </summary>
    public static EnumFormule GetTypeFormuleSQLAgreged(EnumChamp type)
    {
        return type switch
               {
                   EnumChamp.Texte => EnumFormule.SQLStringAgrege,
                   EnumChamp.Entier => EnumFormule.SQLIntegerAgrege,
                   EnumChamp.Decimal => EnumFormule.SQLFloatAgrege,
                   EnumChamp.Date => EnumFormule.SQLDateAgrege,
                   EnumChamp.Heure => EnumFormule.SQLTimeAgrege,
                   EnumChamp.DateHeure => EnumFormule.SQLDateTimeAgrege,
                   EnumChamp.Booleen => EnumFormule.SQLBooleanAgrege,
                   _ => throw new ArgumentOutOfRangeException(nameof(type))
               };
    }

    public static EnumFormule GetTypeFormuleExcel(EnumChamp type)
    {
        return type switch
               {
                   EnumChamp.Texte => EnumFormule.ExcelString,
                   EnumChamp.Entier => EnumFormule.ExcelInteger,
                   EnumChamp.Decimal => EnumFormule.ExcelFloat,
                   EnumChamp.Date => EnumFormule.ExcelDate,
                   EnumChamp.Heure => EnumFormule.ExcelTime,
                   EnumChamp.DateHeure => EnumFormule.ExcelDateTime,
                   EnumChamp.Booleen => EnumFormule.ExcelBoolean,
                   _ => throw new ArgumentOutOfRangeException(nameof(type))
               };
    }

    /// <summary>
    /// Returns the same seven identifiers tested by IsFormuleAttribut and yielded by
    /// GetFormulesAttributs.
    /// </summary>
    internal static EnumFormule GetFormuleForAttribut(EnumChamp type)
    {
        return type switch
               {
                   EnumChamp.Texte => EnumFormule.AttributString,
                   EnumChamp.Entier => EnumFormule.AttributInteger,
                   EnumChamp.Decimal => EnumFormule.AttributFloat,
                   EnumChamp.Date => EnumFormule.AttributDate,
                   EnumChamp.Heure => EnumFormule.AttributTime,
                   EnumChamp.DateHeure => EnumFormule.AttributDateTime,
                   EnumChamp.Booleen => EnumFormule.AttributBoolean,
                   _ => throw new ArgumentOutOfRangeException(nameof(type))
               };
    }

    /// <summary>
    /// Returns the same seven identifiers tested by IsFormuleVariable and yielded by
    /// GetFormulesGeneral, so IsFormuleGeneral is also true for each result.
    /// </summary>
    internal static EnumFormule GetFormuleForVariable(EnumChamp type)
    {
        return type switch
               {
                   EnumChamp.Texte => EnumFormule.VariableString,
                   EnumChamp.Entier => EnumFormule.VariableInteger,
                   EnumChamp.Decimal => EnumFormule.VariableFloat,
                   EnumChamp.Date => EnumFormule.VariableDate,
                   EnumChamp.Heure => EnumFormule.VariableTime,
                   EnumChamp.DateHeure => EnumFormule.VariableDateTime,
                   EnumChamp.Booleen => EnumFormule.VariableBoolean,
                   _ => throw new ArgumentOutOfRangeException(nameof(type))
               };
    }

    #endregion

    #region Formules

    /// <summary>
    /// Like the other iterator lists, this is re-evaluated lazily on each enumeration, so callers
    /// receive a fresh sequence each time and cannot alter the set.
    /// </summary>
    public static IEnumerable<EnumFormule> GetFormulesSansParametre()
    {
        yield return EnumFormule.Pi;
        yield return EnumFormule.Aujourdhui;
        yield return EnumFormule.Maintenant;
        yield return EnumFormule.Guid;
    }

    public static IEnumerable<EnumFormule> GetFormules1Element()
    {
        //Trigo
        yield return EnumFormule.Cos; // Cosinus
        yield return EnumFormule.Acos; // Arccosinus
        yield return EnumFormule.Cosh; // Cosinus Hyperbolique
        yield return EnumFormule.Sin; // Sinus
        yield return EnumFormule.Asin; // Arcsinus
        yield return EnumFormule.Sinh; // Sinus Hyperbolique
        yield return EnumFormule.Tan; // Tangeante
        yield return EnumFormule.Tanh; // Tangeante Hyperbolique
        yield return EnumFormule.Atan; // Arctangeante
        yield return EnumFormule.ToDeg; // To Degré
        yield return EnumFormule.ToRad; // To Radian
        yield return EnumFormule.Exp;
        yield return EnumFormule.Ln;
    }

    public static IEnumerable<EnumFormule> GetFormules2Element()
    {
        yield return EnumFormule.Atan2;
        yield return EnumFormule.Log;
        yield return EnumFormule.Max;
        yield return EnumFormule.Min;
        yield return EnumFormule.Montant;
        yield return EnumFormule.Frac;
        yield return EnumFormule.Puissance;
    }

    public static IEnumerable<EnumFormule> GetFormules3Element()
    {
        yield return EnumFormule.Partie;
        yield return EnumFormule.Age;
        yield return EnumFormule.DateTimeToTicks;
    }

    /// <summary>
    /// Yields the same seven Attribut identifiers that IsFormuleAttribut checks, in a different
    /// order; the tests do not depend on this order.
    /// </summary>
    internal static IEnumerable<EnumFormule> GetFormulesAttributs()
    {
        yield return EnumFormule.AttributBoolean;
        yield return EnumFormule.AttributDate;
        yield return EnumFormule.AttributDateTime;
        yield return EnumFormule.AttributFloat;
        yield return EnumFormule.AttributInteger;
        yield return EnumFormule.AttributString;
        yield return EnumFormule.AttributTime;
    }

    /// <summary>
    /// Despite the name, this yields the seven Variable identifiers, so IsFormuleGeneral and
    /// IsFormuleVariable answer the same for every formula.
    /// </summary>
    internal static IEnumerable<EnumFormule> GetFormulesGeneral()
    {
        yield return EnumFormule.VariableBoolean;
        yield return EnumFormule.VariableDate;
        yield return EnumFormule.VariableDateTime;
        yield return EnumFormule.VariableFloat;
        yield return EnumFormule.VariableInteger;
        yield return EnumFormule.VariableString;
        yield return EnumFormule.VariableTime;
    }

    /// <summary>
    /// Unlike the iterator lists, this builds and returns a new array on each call, so a caller
    /// modifying the result does not affect later calls or IsFormuleSQLAgrege.
    /// </summary>
    internal static EnumFormule[] GetFormulesSQLAgreges()
    {
        return
        [
            EnumFormule.SQLStringAgrege,
            EnumFormule.SQLIntegerAgrege,
            EnumFormule.SQLFloatAgrege,
            EnumFormule.SQLDateAgrege,
            EnumFormule.SQLDateTimeAgrege,
            EnumFormule.SQLTimeAgrege,
            EnumFormule.SQLBooleanAgrege
        ];
    }

    /// <summary>
    /// IsFormuleExcel tests membership against this sequence with Contains, so the order and any
    /// repeated entries do not change its result. Because the seven Zone identifiers are included
    /// at the end, IsFormuleExcel is true for Zone formulas as well.
    /// </summary>
    internal static IEnumerable<EnumFormule> GetFormulesExcel()
    {
        yield return EnumFormule.Carre;
        yield return EnumFormule.Cubique;
        yield return EnumFormule.Racine;
        yield return EnumFormule.RacineCubique;
        yield return EnumFormule.Mid;
        yield return EnumFormule.Left;
        yield return EnumFormule.UpperCase;
        yield return EnumFormule.Capitalize;
        yield return EnumFormule.Right;
        yield return EnumFormule.Capitalize;
        yield return EnumFormule.Left;
        yield return EnumFormule.Right;
        yield return EnumFormule.Mid;
        yield return EnumFormule.Valeur;
        yield return EnumFormule.Length;
        yield return EnumFormule.StringReplace;
        yield return EnumFormule.CaseWhen;
        yield return EnumFormule.Correspondance;
        yield return EnumFormule.UpperCase;
        yield return EnumFormule.Capitalize;
        yield return EnumFormule.LowerCase;
        yield return EnumFormule.StrToFloat;
        yield return EnumFormule.FloatToStr;
        yield return EnumFormule.FloatToStr2;
        yield return EnumFormule.FloatToTime;
        yield return EnumFormule.FloatToDate;
        yield return EnumFormule.StrToFloat3;
        yield return EnumFormule.FloatToDateTime;
        yield return EnumFormule.DateTimeToFloat;
        yield return EnumFormule.Modulo;
        yield return EnumFormule.Mid;
        yield return EnumFormule.Concat;
        yield return EnumFormule.Search;
        yield return EnumFormule.SearchFrom;
        yield return EnumFormule.Trunc;
        yield return EnumFormule.Arrondi;
        yield return EnumFormule.Euclice;
        yield return EnumFormule.Diviser;
        yield return EnumFormule.Multiplier;
        yield return EnumFormule.Concat;
        yield return EnumFormule.ZoneString;
        yield return EnumFormule.ZoneInteger;
        yield return EnumFormule.ZoneFloat;
        yield return EnumFormule.ZoneTime;
        yield return EnumFormule.ZoneDate;
        yield return EnumFormule.ZoneDateTime;
        yield return EnumFormule.ZoneBoolean;
    }

    /// <summary>
    /// Yields both the Zone and the Attribut identifiers. IsFormuleZone does not read this list and
    /// accepts only the seven Zone values.
    /// </summary>
    public static IEnumerable<EnumFormule> GetFormulesZone()
    {
        yield return EnumFormule.ZoneString;
        yield return EnumFormule.ZoneInteger;
        yield return EnumFormule.ZoneFloat;
        yield return EnumFormule.ZoneTime;
        yield return EnumFormule.ZoneDate;
        yield return EnumFormule.ZoneDateTime;
        yield return EnumFormule.ZoneBoolean;
        yield return EnumFormule.AttributString;
        yield return EnumFormule.AttributInteger;
        yield return EnumFormule.AttributFloat;
        yield return EnumFormule.AttributTime;
        yield return EnumFormule.AttributDate;
        yield return EnumFormule.AttributDateTime;
        yield return EnumFormule.AttributBoolean;
    }

    public static IEnumerable<EnumFormule> GetFormulesGeographique()
    {
        yield return EnumFormule.CodePostalInfo;
        yield return EnumFormule.CodePostalVille;
        yield return EnumFormule.AdresseBAN;
        yield return EnumFormule.CarreauInsee1km;
        yield return EnumFormule.CommuneByCodePostal;
        yield return EnumFormule.CodeCommuneInsee;
    }

    #endregion

    #region IsDiscussable

    /// <summary>
    /// Enumerates GetFormulesGeneral on each call and stops at the first match; the cost is linear
    /// in the list length.
    /// </summary>
    internal static bool IsFormuleGeneral(this EnumFormule formule)
    {
        return GetFormulesGeneral()
            .Contains(formule);
    }

    /// <summary>
    /// Builds a fresh array through GetFormulesSQLAgreges on every call before passing it to IsIn.
    /// </summary>
    internal static bool IsFormuleSQLAgrege(this EnumFormule formule)
    {
        return formule.IsIn(GetFormulesSQLAgreges());
    }

    /// <summary>
    /// Walks the whole GetFormulesExcel iterator when the formula is absent, so a miss costs one
    /// pass over the full Excel list.
    /// </summary>
    public static bool IsFormuleExcel(this EnumFormule formule)
    {
        return GetFormulesExcel()
            .Contains(formule);
    }

    internal static bool IsFormuleGeographique(this EnumFormule formule)
    {
        return GetFormulesGeographique()
            .Contains(formule);
    }

    /// <summary>
    /// Uses an inline set rather than GetFormulesZone, so the Attribut identifiers that
    /// GetFormulesZone also yields are not accepted here.
    /// </summary>
    public static bool IsFormuleZone(this EnumFormule formule)
    {
        return formule.IsIn(
            EnumFormule.ZoneString, EnumFormule.ZoneInteger, EnumFormule.ZoneFloat, EnumFormule.ZoneDate,
            EnumFormule.ZoneDateTime, EnumFormule.ZoneTime, EnumFormule.ZoneBoolean);
    }

    /// <summary>
    /// The inline list matches the values produced by GetFormuleForAttribut, so a new attribute
    /// type must be added in both places.
    /// </summary>
    public static bool IsFormuleAttribut(this EnumFormule formule)
    {
        return formule.IsIn(EnumFormule.AttributBoolean, EnumFormule.AttributDate, EnumFormule.AttributDateTime,
                            EnumFormule.AttributFloat, EnumFormule.AttributInteger, EnumFormule.AttributString,
                            EnumFormule.AttributTime);
    }

    /// <summary>
    /// The inline list matches GetFormulesGeneral and the values produced by GetFormuleForVariable,
    /// so the three must be kept in step when a type is added.
    /// </summary>
    internal static bool IsFormuleVariable(this EnumFormule formule)
    {
        return formule.IsIn(EnumFormule.VariableBoolean, EnumFormule.VariableDate, EnumFormule.VariableDateTime,
                            EnumFormule.VariableFloat, EnumFormule.VariableInteger, EnumFormule.VariableString,
                            EnumFormule.VariableTime);
    }

    #endregion
}
