/*
 * Classifies `EnumFormule` values for translation and gives their function-name strings.
 * `IsCompatibleSQL` puts each formula into one of three groups. The first group is always
 * translatable to SQL. The second group is translatable only when the caller's flag allows
 * function translation. The third group is never translatable. `IsOutsideReservedRange` tests a
 * formula's integer value against a fixed band, and `IsContextualFormula` flags date, now, random
 * and the zone and attribut accessors. `FormatConvertionExcel` maps a subset of formulas to a
 * function-name string and throws for the rest. The methods are stateless extension methods on a
 * partial static class, so they can be called in any order and share no data.
 */
using System;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Formule.Helper;

public static partial class FormuleBIHelper
{
    /// <summary>
    /// The result depends only on which case group the value falls into. The flag is read only in
    /// the middle group. Any value with no case label reaches `default` and throws
    /// `ArgumentOutOfRangeException`, so a new enum member needs a label in one of the groups.
    /// </summary>
    public static bool IsCompatibleSQL(this EnumFormule formule, bool isTraductionFonctionSQLPossible)
    {
        // Stacked empty case labels fall through to the single return that ends their group. C#
        // rejects duplicate case labels, so each value can belong to only one group.
        switch (formule)
        {
            // ✅ Fonctions traduisibles directement en SQL : comparaisons, booléens, opérateurs, texte
            case EnumFormule.Equals:
            case EnumFormule.NotEquals:
            case EnumFormule.GreaterThan:
            case EnumFormule.GreaterOrEqualsThan:
            case EnumFormule.LessThan:
            case EnumFormule.LessOrEqualsThan:
            case EnumFormule.Between:
            case EnumFormule.NotBetween:
            // The positive text matches `BeginsWith`, `Contains` and `EndsWith` are always
            // compatible. Their negated forms `NotBeginsWith`, `NotContains` and `NotEndsWith` sit
            // in the flag-dependent group further down.
            case EnumFormule.BeginsWith:
            case EnumFormule.Contains:
            case EnumFormule.EndsWith:
            // Conversions vers Datetime
            case EnumFormule.DateTime:
            // Opérateurs
            case EnumFormule.Abs:
            case EnumFormule.Addition:
            case EnumFormule.And:
            case EnumFormule.CaseWhen:
            case EnumFormule.Decimal:
            case EnumFormule.Entier:
            case EnumFormule.Exp:
            case EnumFormule.Floor:
            // `FormuleChamp` and the control forms `If`, `CaseWhen` and `Test` are grouped with
            // the plain operators, so they report compatible without reading the flag.
            case EnumFormule.FormuleChamp:
            case EnumFormule.If:
            case EnumFormule.IfNullZero:
            case EnumFormule.IfZeroNull:
            case EnumFormule.IsNull:
            case EnumFormule.LowerCase:
            case EnumFormule.Multiplication:
            case EnumFormule.Not:
            case EnumFormule.Null:
            case EnumFormule.NullString:
            case EnumFormule.NullDate:
            case EnumFormule.Or:
            case EnumFormule.Power:
            case EnumFormule.Sign:
            case EnumFormule.Sqrt:
            case EnumFormule.Test:
            case EnumFormule.Texte:
            case EnumFormule.UpperCase:
            // Valeurs hardcodées
            case EnumFormule.False:
            case EnumFormule.True:
            // Fonctions SQL explicites
            case EnumFormule.SQLString:
            // The explicit SQL value kinds and their aggregated counterparts each cover the same
            // seven types: string, integer, float, date, datetime, time and boolean.
            case EnumFormule.SQLInteger:
            case EnumFormule.SQLFloat:
            case EnumFormule.SQLDate:
            case EnumFormule.SQLDateTime:
            case EnumFormule.SQLTime:
            case EnumFormule.SQLBoolean:
            // Aggrégations ciblées
            case EnumFormule.SQLStringAgrege:
            case EnumFormule.SQLIntegerAgrege:
            case EnumFormule.SQLFloatAgrege:
            case EnumFormule.SQLDateAgrege:
            case EnumFormule.SQLDateTimeAgrege:
            case EnumFormule.SQLTimeAgrege:
            case EnumFormule.SQLBooleanAgrege:            
            // Accès direct à la donnée : zone, attribut, variable
            case EnumFormule.ZoneString:
            case EnumFormule.ZoneInteger:
            case EnumFormule.ZoneFloat:
            case EnumFormule.ZoneDate:
            case EnumFormule.ZoneDateTime:
            case EnumFormule.ZoneTime:
            case EnumFormule.ZoneBoolean:
            // `ZoneFile` is the only file-typed accessor in this group; the attribut and variable
            // accessors stop at the seven scalar types.
            case EnumFormule.ZoneFile:       
            case EnumFormule.AttributString:
            case EnumFormule.AttributInteger:
            case EnumFormule.AttributFloat:
            case EnumFormule.AttributDate:
            case EnumFormule.AttributDateTime:
            case EnumFormule.AttributTime:
            case EnumFormule.AttributBoolean:
            case EnumFormule.VariableString:
            case EnumFormule.VariableInteger:
            case EnumFormule.VariableFloat:
            case EnumFormule.VariableDate:
            case EnumFormule.VariableDateTime:
            case EnumFormule.VariableTime:
            case EnumFormule.VariableBoolean:
                // This is the shared exit for every label from `Equals` down to `VariableBoolean`.
                // They return true even when `isTraductionFonctionSQLPossible` is false.
                return true;
            
            // 🟡 Traduction dépend de isTraductionFonctionSQLPossible
            case EnumFormule.NotBeginsWith:
            case EnumFormule.NotContains:
            case EnumFormule.NotEndsWith:
            // `Date` here, with `Random` and `Now` in the same group, is also one of the values
            // `IsContextualFormula` reports as true.
            case EnumFormule.Date:
            case EnumFormule.Ceil:
            case EnumFormule.Concat:
            case EnumFormule.DayOf:
            case EnumFormule.DayOfTheWeek:
            case EnumFormule.DayOfTheYear:
            case EnumFormule.HourOf:
            case EnumFormule.IncDay:
            case EnumFormule.IncMonth:
            case EnumFormule.Left:
            case EnumFormule.Length:
            case EnumFormule.Mid:
            case EnumFormule.MinuteOf:
            case EnumFormule.Mod:
            case EnumFormule.MonthOf:
            case EnumFormule.Random:
            case EnumFormule.Right:
            case EnumFormule.Round:
            case EnumFormule.RoundTo:
            case EnumFormule.Search:
            case EnumFormule.SecondOf:
            case EnumFormule.Trim:
            case EnumFormule.Trunc:
            case EnumFormule.TruncTo:
            case EnumFormule.YearOf:
            case EnumFormule.Now:
                // For this group the answer is exactly the caller's flag. For example, `Round`
                // with `true` returns true and `Round` with `false` returns false.
                return isTraductionFonctionSQLPossible;
            
            // Start of the group that returns false whatever the flag is. It runs through the
            // conversions, SQL-function, regex and region labels down to `TelbeZa`.
            case EnumFormule.BoolToStr:
            case EnumFormule.BoolToFloat:
            case EnumFormule.BoolToInt:
            case EnumFormule.Capitalize:
            case EnumFormule.Char:
            case EnumFormule.Correspondance2Param:
            case EnumFormule.Correspondance3Param:
            case EnumFormule.Correspondance:
            case EnumFormule.DateOf:
            case EnumFormule.DateSAPToDate:
            case EnumFormule.DateTimeToFloat:
            case EnumFormule.DateTimeToStr:
            case EnumFormule.DateToDateSAP:
            case EnumFormule.DateToStr:
            case EnumFormule.DaysInAMonth:
            case EnumFormule.DaysInAYear:
            case EnumFormule.DaysInMonth:
            case EnumFormule.DaysInYear:
            case EnumFormule.DaySpan:
            case EnumFormule.Delete:
            case EnumFormule.EncodeDate:
            case EnumFormule.EncodeDateHeure:
            case EnumFormule.EtlTag:
            case EnumFormule.Extract:
            case EnumFormule.FloatToDateTime:
            case EnumFormule.FloatToDate:
            case EnumFormule.FloatToTime:
            case EnumFormule.FloatToStr:
            case EnumFormule.FloatToBool:
            case EnumFormule.IntToStr:
            case EnumFormule.IntToBool:
            case EnumFormule.HourSpan:
            case EnumFormule.Inc:
            case EnumFormule.IncHour:
            case EnumFormule.IncMinute:
            case EnumFormule.IncSecond:
            case EnumFormule.IncWeek:
            case EnumFormule.IncYear:
            case EnumFormule.Insert:
            // `Min` and `Max` are never SQL-compatible here, yet `FormatConvertionExcel` gives
            // them names.
            case EnumFormule.Max:
            case EnumFormule.Min:
            case EnumFormule.MinuteOfTheDay:
            case EnumFormule.MinuteSpan:
            case EnumFormule.MonthSpan:
            case EnumFormule.PreviousRecord:
            case EnumFormule.Quote:
            case EnumFormule.Bracket1:
            case EnumFormule.Bracket2:
            case EnumFormule.ReEncodeDate:
            case EnumFormule.RepeatLeft:
            case EnumFormule.RepeatRight:
            case EnumFormule.SearchFrom:
            case EnumFormule.MilliSecondOf:
            case EnumFormule.SecondOfTheHour:
            case EnumFormule.SecondSpan:
            case EnumFormule.Sqr:
            case EnumFormule.StringReplace:
            case EnumFormule.StrToBool:
            case EnumFormule.StrToDate:
            case EnumFormule.StrToDateTime:
            case EnumFormule.StrToFloat:
            case EnumFormule.StrToInt:
            case EnumFormule.StrToTime:
            case EnumFormule.Time:
            case EnumFormule.TimeOf:
            case EnumFormule.TimeToStr:
            case EnumFormule.TimeToNum:
            case EnumFormule.TrimLeft:
            case EnumFormule.TrimRight:
            case EnumFormule.WeekOf:
            case EnumFormule.WeekOfTheMonth:
            case EnumFormule.WeekSpan:
            case EnumFormule.YearSpan:
            // SQLFONCTION
            case EnumFormule.ConnexionName:
            // `ConnexionName`, `DatabaseName`, the ETL date values and the model names return
            // false like the other labels here.
            case EnumFormule.DatabaseName:
            case EnumFormule.ETLDate:
            case EnumFormule.ETLDateOK:
            case EnumFormule.ModelFullName:
            case EnumFormule.ModelName:
            case EnumFormule.ExcelString:
            case EnumFormule.ExcelInteger:
            case EnumFormule.ExcelFloat:
            case EnumFormule.ExcelDate:
            case EnumFormule.ExcelDateTime:
            case EnumFormule.ExcelTime:
            case EnumFormule.ExcelBoolean:
            case EnumFormule.IsDateTime:
            case EnumFormule.IsFloat:
            case EnumFormule.IsInterger:
            case EnumFormule.RegExp:
            case EnumFormule.RegExpExtract:
            case EnumFormule.RegExpExtract3Params:
            case EnumFormule.RegExpReplace:
            // Fonctions region
            case EnumFormule.MunicipalityNameExist:
            // The region labels cover municipality, postal-code, department, region and country
            // checks and normalisations. All of them share the false return below.
            case EnumFormule.PostalCodeExist:
            case EnumFormule.MunicipalityExist:
            case EnumFormule.DepartmentNumberOfMunicipality:
            case EnumFormule.DepartmentNameExist1Param:
            case EnumFormule.DepartmentNameExist:
            case EnumFormule.DepartmentNumberExist:
            case EnumFormule.DepartmentNameFromNumber:
            case EnumFormule.DepartmentNumberFromName:
            case EnumFormule.PrefectureOfDepartment:
            case EnumFormule.RegionNameExist1Param:
            case EnumFormule.RegionNameExist:
            case EnumFormule.RegionOfDepartment:
            case EnumFormule.CountryNameExist:
            case EnumFormule.CapitalOfCountry:
            case EnumFormule.NormalizeCountry:
            case EnumFormule.NormalizeRegion1Param:
            case EnumFormule.NormalizeRegion:
            case EnumFormule.NormalizeDepartment1Param:
            case EnumFormule.NormalizeDepartment:
            case EnumFormule.NormalizeMunicipality3Param:
            case EnumFormule.NormalizeMunicipality:
            case EnumFormule.MunicipalityNameFromPostalCode:
            
            case EnumFormule.TelbeZa:
                // ❌ Ces fonctions ne sont pas compatibles avec une traduction en SQL
                return false;
            
            // Reached by any enum value with no case label above, including values cast from
            // integers that match no member.
            default:
                throw new ArgumentOutOfRangeException("formule is not supported.");
        }
    }

    /// <summary>
    /// Returns true when the underlying integer is below 148 or above 168, with both bounds counted
    /// as inside the range.
    /// </summary>
    internal static bool IsOutsideReservedRange(this EnumFormule a)
    {
        int value = (int)a;
        // Worked bounds: a value of 147 gives true, 148 gives false, 168 gives false and 169 gives
        // true.
        return value < 148 || value > 168;
    }

    /// <summary>
    /// True for `Date`, `Random`, `Now`, every `Zone*` accessor including `ZoneFile`, and every
    /// `Attribut*` accessor. All other values give false, including the `Variable*` accessors.
    /// </summary>
    internal static bool IsContextualFormula(this EnumFormule a)
    {
        // Each arm returns a constant. The only way to change the set is to add or remove a
        // pattern before the discard arm.
        return a switch
        {
            EnumFormule.Date => true,
            EnumFormule.Random => true,
            EnumFormule.Now => true,
            EnumFormule.ZoneString or EnumFormule.ZoneInteger or EnumFormule.ZoneFloat or EnumFormule.ZoneDate or EnumFormule.ZoneDateTime or EnumFormule.ZoneTime or EnumFormule.ZoneBoolean or EnumFormule.ZoneFile => true,
            EnumFormule.AttributString or EnumFormule.AttributInteger or EnumFormule.AttributFloat or EnumFormule.AttributDate or EnumFormule.AttributDateTime or EnumFormule.AttributTime or EnumFormule.AttributBoolean => true,
            _ => false
        };
    }

    /// <summary>
    /// Returns a name string for each mapped formula and throws `InterneException` for the rest.
    /// The mapped set differs from the SQL groups above. For example, `Min`, `Max` and `EncodeDate`
    /// are named here although `IsCompatibleSQL` returns false for them.
    /// </summary>
    public static string FormatConvertionExcel(this EnumFormule formule)
    {
        switch (formule)
        {
            // SOURCE
            case EnumFormule.Date:
                // Only the three source values `Date`, `Now` and `Random` return text with empty
                // parentheses. `True` and `False` return literals, and every other case returns a
                // bare function name.
                return "DateToday()";
            case EnumFormule.Now:
                    return "DateTimeNow()";
            case EnumFormule.Random:
                return "RandomNumber()";
            // BOOLEEN
            case EnumFormule.True:
                return "true";
            case EnumFormule.False:
                return "false";

            // CONVERSION
            case EnumFormule.BoolToStr:
            // Five to-string conversions collapse to one name, so the returned string does not
            // tell which source type was converted.
            case EnumFormule.DateTimeToStr:
            case EnumFormule.FloatToStr:
            case EnumFormule.IntToStr:
            case EnumFormule.TimeToStr:
                 return "CastToString";
            case EnumFormule.FloatToDateTime:
            // The three float-to-date and float-to-time conversions share one name, regardless of
            // whether the target is a date, a datetime or a time.
            case EnumFormule.FloatToDate:
            case EnumFormule.FloatToTime:
                return "CastNumericToDate";
            // `DateTimeToFloat`, `StrToFloat` and `StrToInt` all return `"CastToNumeric"`, so
            // integer and float targets are not told apart.
            case EnumFormule.DateTimeToFloat:
            case EnumFormule.StrToFloat:
            case EnumFormule.StrToInt:
                return "CastToNumeric";

            // MATH
            case EnumFormule.Abs:
                return "Abs";
            case EnumFormule.Not:
                // `Not` is the only math entry whose name is returned in upper case.
                return "NOT";
            case EnumFormule.Exp:
                return "Exp";
            case EnumFormule.Sqrt:
                return "Sqrt";
            case EnumFormule.Sign:
                return "Sign";
            case EnumFormule.Mod:
                return "Modulus";
            case EnumFormule.Power:
                return "Power";
            case EnumFormule.Round:
                return "Round";
            case EnumFormule.RoundTo:
                // `RoundTo` and `TruncTo` map to names ending in `10`, while `Round` and `Trunc`
                // map to plain `"Round"` and `"Truncate"`.
                return "RoundTo10";
            case EnumFormule.Ceil:
                return "Ceiling";
            case EnumFormule.Floor:
                return "Floor";
            case EnumFormule.Trunc:
                return "Truncate";
            case EnumFormule.TruncTo:
                return "TruncateTo10";

            // MANIPULATION STRING
            case EnumFormule.UpperCase:
                return "Upper";
            case EnumFormule.LowerCase:
                return "Lower";
            case EnumFormule.Capitalize:
                return "InitCap";
            case EnumFormule.Trim:
                return "Trim";
            case EnumFormule.Char:
                // `Char` maps to `"AscFunction"` and `Length` maps to `"StrLength"` rather than to
                // their own enum names.
                return "AscFunction";
            case EnumFormule.Length:
                return "StrLength";
            // The date-part extractors `DayOf`, `MinuteOf`, `YearOf`, `MonthOf`, `SecondOf` and
            // `HourOf` map to `Get*` names. `DayOfTheWeek`, `WeekOf` and `DayOfTheYear` map to
            // names without that prefix.
            case EnumFormule.DayOf:
                return "GetDay";
            case EnumFormule.MinuteOf:
                return "GetMinute";
            case EnumFormule.YearOf:
                return "GetYear";
            case EnumFormule.MonthOf:
                return "GetMonth";
            case EnumFormule.SecondOf:
                return "GetSecond";
            case EnumFormule.HourOf:
                return "GetHour";
            case EnumFormule.DayOfTheWeek:
                return "DayOfWeek";
            case EnumFormule.WeekOf:
                return "WeekOfYear";
            case EnumFormule.DayOfTheYear:
                return "DayOfYear";
            case EnumFormule.IncMonth:
                return "<unreadable>";
            case EnumFormule.TimeOf:
                return "<unreadable>";
            // MANIPULATION CHAINE
            case EnumFormule.Mid:
                return "SubStr";
            case EnumFormule.Left:
                return "LeftStr";
            case EnumFormule.Right:
                return "RightStr";
            case EnumFormule.Search:
                return "Position";
            case EnumFormule.SearchFrom:
                // `SearchFrom` maps to the three-parameter variant of the name used for `Search`.
                return "Position3Param";
            case EnumFormule.StringReplace:
                return "Replace";

            // COMPARATEUR
            case EnumFormule.GreaterThan:
                // Only the four ordering comparisons plus `Contains` and `NotContains` are mapped.
                // `Equals`, `NotEquals`, `Between` and the begins/ends matches reach `default`.
                return "GreaterThan";
            case EnumFormule.GreaterOrEqualsThan:
                return "GreaterOrEqualsThan";
            case EnumFormule.LessThan:
                return "LessThan";
            case EnumFormule.LessOrEqualsThan:
                return "LessOrEqualsThan";
            case EnumFormule.Contains:
                return "Contains";
            case EnumFormule.NotContains:
                return "NotContains";

            // OPERATEUR
            case EnumFormule.If:
                // `If` is mapped, but `CaseWhen` and `Test` have no case here and reach `default`.
                return "If";
            case EnumFormule.EncodeDate:
                return "EncodeDate";
            case EnumFormule.EncodeDateHeure:
                return "EncodeDateTime";
            case EnumFormule.Concat:
                return "Concat";
            case EnumFormule.And:
                return "And";
            case EnumFormule.Or:
                return "Or";
            case EnumFormule.Min:
                return "Min";
            case EnumFormule.Max:
                return "Max";
            // `IfZeroNull` and `IfNullZero` return their enum names unchanged.
            case EnumFormule.IfZeroNull:
                return "IfZeroNull";
            case EnumFormule.IfNullZero:
                return "IfNullZero";
            // REGEXP
            case EnumFormule.RegExp:
                // The four regex formulas are mapped here, while `IsCompatibleSQL` returns false
                // for all of them.
                return "RegExp";
            case EnumFormule.RegExpReplace:
                return "RegExpReplace";
            case EnumFormule.RegExpExtract:
                return "RegExpExtract";
            case EnumFormule.RegExpExtract3Params:
                return "RegExpExtract3Param";
            default:
                // Any value without a case ends here, for example `Equals`, `Between` or `Entier`,
                // and it throws instead of returning a name.
                throw new MyCore.FW.Classe.InterneException(string.Format("MARCHE PAS", formule));
        }
    }
}
