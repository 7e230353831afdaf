/*
 * Groups EnumFormule values into fixed, named lists, with one static iterator method per group
 * that yields its members in a set order. None of the methods takes input or keeps state, so every
 * call starts a fresh lazy sequence with the same values in the same order, and nothing is cached
 * between calls. The lists overlap: the geographic list repeats values from the 3-element,
 * parameterless and 2-element lists. Code that checks a value against several lists in turn
 * therefore matches it in whichever list it checks first. The zone, SQL and Excel lists each hold
 * seven members in the same type order.
 */
using System.Collections.Generic;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Formule.Helper
{
    /// <summary>
    /// Helper pour les formules BI
    /// </summary>
    public static partial class FormuleBIHelper
    {
        /// <summary>
        /// Yields 13 values, from Between to NormalizeMunicipality3Param. Because the method is an
        /// iterator, a Contains or Any call on its result walks these yields from the top each
        /// time, so a membership test takes up to 13 steps and stops early on a match.
        /// </summary>
        public static IEnumerable<EnumFormule> GetAllFormule3Element()
        {
            yield return EnumFormule.Between;
            yield return EnumFormule.NotBetween;
            yield return EnumFormule.Mid;
            yield return EnumFormule.EncodeDate;
            yield return EnumFormule.Extract;
            yield return EnumFormule.If;
            yield return EnumFormule.Insert;
            yield return EnumFormule.SearchFrom;
            yield return EnumFormule.RepeatLeft;
            yield return EnumFormule.RepeatRight;
            yield return EnumFormule.StringReplace;
            yield return EnumFormule.Delete;
            yield return EnumFormule.NormalizeMunicipality3Param;
        }

        /// <summary>
        /// Yields 23 values. The first 14, plus MunicipalityNameFromPostalCode, also appear in
        /// GetAllFormuleWithoutParam. The six from DepartmentNameExist to
        /// DepartmentNumberOfMunicipality also appear in GetAllFormule2Element, and
        /// NormalizeMunicipality3Param also appears in GetAllFormule3Element.
        /// </summary>
        public static IEnumerable<EnumFormule> GetAllFormuleGeographique()
        {
            yield return EnumFormule.MunicipalityNameExist;
            yield return EnumFormule.PostalCodeExist;
            yield return EnumFormule.DepartmentNameExist1Param;
            yield return EnumFormule.DepartmentNumberExist;
            yield return EnumFormule.DepartmentNameFromNumber;
            yield return EnumFormule.DepartmentNumberFromName;
            yield return EnumFormule.PrefectureOfDepartment;
            yield return EnumFormule.RegionNameExist1Param;
            yield return EnumFormule.RegionOfDepartment;
            yield return EnumFormule.CountryNameExist;
            yield return EnumFormule.CapitalOfCountry;
            yield return EnumFormule.NormalizeCountry;
            yield return EnumFormule.NormalizeRegion1Param;
            yield return EnumFormule.NormalizeDepartment1Param;
            // Also yielded by GetAllFormule3Element, so this value belongs to both groups.
            yield return EnumFormule.NormalizeMunicipality3Param;
            yield return EnumFormule.MunicipalityNameFromPostalCode;
            // From here to DepartmentNumberOfMunicipality, the values match the last six of
            // GetAllFormule2Element, except that RegionNameExist and DepartmentNameExist are
            // swapped.
            yield return EnumFormule.DepartmentNameExist;
            yield return EnumFormule.RegionNameExist;
            yield return EnumFormule.MunicipalityExist;
            yield return EnumFormule.NormalizeRegion;
            yield return EnumFormule.NormalizeDepartment;
            yield return EnumFormule.DepartmentNumberOfMunicipality;
            // The only member of this list that no other method in this class yields.
            yield return EnumFormule.NormalizeMunicipality;
        }

        /// <summary>
        /// Yields 81 values, the longest list here, so a membership test on its result may walk all
        /// 81 yields before it answers false.
        /// </summary>
        public static IEnumerable<EnumFormule> GetAllFormuleWithoutParam()
        {
            yield return EnumFormule.Abs;
            yield return EnumFormule.BoolToStr;
            yield return EnumFormule.BoolToFloat;
            yield return EnumFormule.BoolToInt;
            yield return EnumFormule.Capitalize;
            yield return EnumFormule.Ceil;
            yield return EnumFormule.Char;
            yield return EnumFormule.FloatToDateTime;
            yield return EnumFormule.FloatToDate;
            yield return EnumFormule.FloatToTime;
            yield return EnumFormule.FloatToStr;
            yield return EnumFormule.FloatToBool;
            yield return EnumFormule.IntToStr;
            yield return EnumFormule.IntToBool;
            yield return EnumFormule.DateOf;
            yield return EnumFormule.DateSAPToDate;
            yield return EnumFormule.DateTimeToFloat;
            yield return EnumFormule.DateTimeToStr;
            yield return EnumFormule.DateToDateSAP;
            yield return EnumFormule.DateToStr;
            yield return EnumFormule.DayOf;
            yield return EnumFormule.DayOfTheWeek;
            yield return EnumFormule.DayOfTheYear;
            yield return EnumFormule.DaysInAYear;
            yield return EnumFormule.DaysInMonth;
            yield return EnumFormule.DaysInYear;
            yield return EnumFormule.Exp;
            yield return EnumFormule.Floor;
            yield return EnumFormule.IfNullZero;
            yield return EnumFormule.IfZeroNull;
            yield return EnumFormule.HourOf;
            yield return EnumFormule.IsNull;
            yield return EnumFormule.Length;
            yield return EnumFormule.LowerCase;
            yield return EnumFormule.MinuteOf;
            yield return EnumFormule.MinuteOfTheDay;
            yield return EnumFormule.MonthOf;
            yield return EnumFormule.Not;
            yield return EnumFormule.Round;
            yield return EnumFormule.SecondOf;
            yield return EnumFormule.MilliSecondOf;
            yield return EnumFormule.SecondOfTheHour;
            yield return EnumFormule.Sign;
            yield return EnumFormule.Sqr;
            yield return EnumFormule.Sqrt;
            yield return EnumFormule.StrToBool;
            yield return EnumFormule.StrToFloat;
            yield return EnumFormule.StrToInt;
            yield return EnumFormule.StrToDate;
            yield return EnumFormule.StrToDateTime;
            yield return EnumFormule.StrToTime;
            yield return EnumFormule.TimeOf;
            yield return EnumFormule.TimeToStr;
            yield return EnumFormule.TimeToNum;
            yield return EnumFormule.Trim;
            yield return EnumFormule.TrimLeft;
            yield return EnumFormule.TrimRight;
            yield return EnumFormule.Trunc;
            yield return EnumFormule.UpperCase;
            yield return EnumFormule.WeekOf;
            yield return EnumFormule.WeekOfTheMonth;
            yield return EnumFormule.YearOf;
            yield return EnumFormule.IsDateTime;
            yield return EnumFormule.IsFloat;
            yield return EnumFormule.IsInterger;
            // The run from MunicipalityNameExist to MunicipalityNameFromPostalCode repeats the
            // first fifteen values of GetAllFormuleGeographique in the same order. It leaves out
            // NormalizeMunicipality3Param, which that list places just before
            // MunicipalityNameFromPostalCode.
            yield return EnumFormule.MunicipalityNameExist;
            yield return EnumFormule.PostalCodeExist;
            yield return EnumFormule.DepartmentNameExist1Param;
            yield return EnumFormule.DepartmentNumberExist;
            yield return EnumFormule.DepartmentNameFromNumber;
            yield return EnumFormule.DepartmentNumberFromName;
            yield return EnumFormule.PrefectureOfDepartment;
            yield return EnumFormule.RegionNameExist1Param;
            yield return EnumFormule.RegionOfDepartment;
            yield return EnumFormule.CountryNameExist;
            yield return EnumFormule.CapitalOfCountry;
            yield return EnumFormule.NormalizeCountry;
            yield return EnumFormule.NormalizeRegion1Param;
            yield return EnumFormule.NormalizeDepartment1Param;
            yield return EnumFormule.MunicipalityNameFromPostalCode;
            // The last value yielded, and one that appears in no other list here.
            yield return EnumFormule.TelbeZa;
        }

        /// <summary>
        /// Yields 10 values, and none of them appears in any other list in this class;
        /// EncodeDateHeure, for example, is a separate value from the EncodeDate in
        /// GetAllFormule3Element.
        /// </summary>
        public static IEnumerable<EnumFormule> GetAllFormuleAttribut()
        {
            yield return EnumFormule.Equals;
            yield return EnumFormule.NotEquals;
            yield return EnumFormule.And;
            yield return EnumFormule.CaseWhen;
            yield return EnumFormule.Concat;
            yield return EnumFormule.Max;
            yield return EnumFormule.Min;
            yield return EnumFormule.Or;
            yield return EnumFormule.ReEncodeDate;
            yield return EnumFormule.EncodeDateHeure;
        }

        /// <summary>
        /// Yields 38 values, from GreaterThan to DepartmentNumberOfMunicipality, and ends with the
        /// six values it shares with GetAllFormuleGeographique.
        /// </summary>
        public static IEnumerable<EnumFormule> GetAllFormule2Element()
        {
            yield return EnumFormule.GreaterThan;
            yield return EnumFormule.GreaterOrEqualsThan;
            yield return EnumFormule.LessThan;
            yield return EnumFormule.LessOrEqualsThan;
            yield return EnumFormule.BeginsWith;
            yield return EnumFormule.NotBeginsWith;
            yield return EnumFormule.Contains;
            yield return EnumFormule.NotContains;
            yield return EnumFormule.EndsWith;
            yield return EnumFormule.NotEndsWith;
            // DaysInAMonth is a separate value from DaysInMonth and DaysInAYear in
            // GetAllFormuleWithoutParam, and each list keeps only its own one.
            yield return EnumFormule.DaysInAMonth;
            yield return EnumFormule.DaySpan;
            yield return EnumFormule.HourSpan;
            yield return EnumFormule.IncDay;
            yield return EnumFormule.IncHour;
            yield return EnumFormule.IncMinute;
            yield return EnumFormule.IncMonth;
            yield return EnumFormule.IncSecond;
            yield return EnumFormule.IncWeek;
            yield return EnumFormule.IncYear;
            yield return EnumFormule.Left;
            yield return EnumFormule.MinuteSpan;
            yield return EnumFormule.Mod;
            yield return EnumFormule.MonthSpan;
            yield return EnumFormule.Search;
            yield return EnumFormule.Power;
            yield return EnumFormule.Right;
            yield return EnumFormule.RoundTo;
            yield return EnumFormule.SecondSpan;
            yield return EnumFormule.TruncTo;
            yield return EnumFormule.WeekSpan;
            yield return EnumFormule.YearSpan;
            yield return EnumFormule.RegionNameExist;
            yield return EnumFormule.DepartmentNameExist;
            yield return EnumFormule.MunicipalityExist;
            yield return EnumFormule.NormalizeRegion;
            yield return EnumFormule.NormalizeDepartment;
            yield return EnumFormule.DepartmentNumberOfMunicipality;
        }

        /// <summary>
        /// Yields seven Zone values in the order String, Integer, Float, Date, DateTime, Time,
        /// Boolean. GetAllSQLLiaison and GetAllExcelLiaison use the same order, so the members at a
        /// given position share a type suffix; index 3, for example, is ZoneDate, SQLDate and
        /// ExcelDate.
        /// </summary>
        public static IEnumerable<EnumFormule> GetAllZone()
        {
            yield return EnumFormule.ZoneString;
            yield return EnumFormule.ZoneInteger;
            yield return EnumFormule.ZoneFloat;
            yield return EnumFormule.ZoneDate;
            yield return EnumFormule.ZoneDateTime;
            yield return EnumFormule.ZoneTime;
            yield return EnumFormule.ZoneBoolean;
        }

        /// <summary>
        /// Follows the same seven-step type order as GetAllZone, with the SQL prefix.
        /// </summary>
        public static IEnumerable<EnumFormule> GetAllSQLLiaison()
        {
            yield return EnumFormule.SQLString;
            yield return EnumFormule.SQLInteger;
            yield return EnumFormule.SQLFloat;
            yield return EnumFormule.SQLDate;
            yield return EnumFormule.SQLDateTime;
            yield return EnumFormule.SQLTime;
            yield return EnumFormule.SQLBoolean;
        }

        /// <summary>
        /// Follows the same order again, with the Excel prefix; a caller that pairs these three
        /// lists by position depends on all of them keeping this order.
        /// </summary>
        public static IEnumerable<EnumFormule> GetAllExcelLiaison()
        {
            yield return EnumFormule.ExcelString;
            yield return EnumFormule.ExcelInteger;
            yield return EnumFormule.ExcelFloat;
            yield return EnumFormule.ExcelDate;
            yield return EnumFormule.ExcelDateTime;
            yield return EnumFormule.ExcelTime;
            yield return EnumFormule.ExcelBoolean;
        }

        /// <summary>
        /// Yields 18 values, none shared with the other lists here. The list mixes constants such
        /// as True, False, Quote and the null values with values such as Now, ETLDate, ModelName
        /// and Random.
        /// </summary>
        public static IEnumerable<EnumFormule> GetAllVariable()
        {
            yield return EnumFormule.ConnexionName;
            yield return EnumFormule.DatabaseName;
            yield return EnumFormule.Date;
            yield return EnumFormule.ETLDate;
            yield return EnumFormule.ETLDateOK;
            yield return EnumFormule.False;
            yield return EnumFormule.Inc;
            yield return EnumFormule.ModelFullName;
            yield return EnumFormule.ModelName;
            yield return EnumFormule.Now;
            yield return EnumFormule.Quote;
            yield return EnumFormule.Bracket1;
            yield return EnumFormule.Bracket2;
            yield return EnumFormule.True;
            yield return EnumFormule.Random;
            // Null, NullString and NullDate are three separate values, so a check for one of them
            // does not match the others.
            yield return EnumFormule.Null;
            yield return EnumFormule.NullString;
            yield return EnumFormule.NullDate;
        }
    }
}
