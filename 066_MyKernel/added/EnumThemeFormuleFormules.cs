using System.Globalization;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule.Helper;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele.MyEnum
{
    /// <summary>
    /// The name of a formula theme, its translation resource (rs_ and the theme), translated when it is shown.
    /// </summary>
    public readonly struct NomTraduisibleThemeFormule
    {
        private readonly EnumThemeFormule _Theme;

        public NomTraduisibleThemeFormule(EnumThemeFormule theme) => _Theme = theme;

        public string GetTextTranslated() => Traduction.GetRessource(_Theme == EnumThemeFormule.Sql ? "rs_SQL" : "rs_" + _Theme, CultureInfo.CurrentUICulture);
    }

    /// <summary>
    /// The formulas that the formula editor lists under each theme. The link, zone, attribute, variable and
    /// geographic themes take the kernel's lists; the other formulas are sorted by what they work on. The workbook
    /// zones and the correspondence values are listed by the editor itself.
    /// </summary>
    public static class EnumThemeFormuleFormules
    {
        private static readonly EnumFormule[] _Texte =
        {
            EnumFormule.Capitalize, EnumFormule.Char, EnumFormule.Concat, EnumFormule.Delete, EnumFormule.Insert, EnumFormule.Left,
            EnumFormule.Length, EnumFormule.LowerCase, EnumFormule.Mid, EnumFormule.RepeatLeft, EnumFormule.RepeatRight, EnumFormule.Right,
            EnumFormule.Search, EnumFormule.SearchFrom, EnumFormule.StringReplace, EnumFormule.Texte, EnumFormule.Trim, EnumFormule.TrimLeft,
            EnumFormule.TrimRight, EnumFormule.UpperCase, EnumFormule.Extract, EnumFormule.BoolToStr, EnumFormule.FloatToStr, EnumFormule.FloatToStr2,
            EnumFormule.IntToStr, EnumFormule.RegExp, EnumFormule.RegExpExtract, EnumFormule.RegExpExtract3Params, EnumFormule.RegExpReplace,
        };

        private static readonly EnumFormule[] _Mathematiques =
        {
            EnumFormule.Abs, EnumFormule.Addition, EnumFormule.Ceil, EnumFormule.Decimal, EnumFormule.Entier, EnumFormule.Exp, EnumFormule.Floor,
            EnumFormule.Max, EnumFormule.Min, EnumFormule.Mod, EnumFormule.Multiplication, EnumFormule.Power, EnumFormule.Round, EnumFormule.RoundTo,
            EnumFormule.Sign, EnumFormule.Sqr, EnumFormule.Sqrt, EnumFormule.Trunc, EnumFormule.TruncTo, EnumFormule.IfNullZero, EnumFormule.IfZeroNull,
            EnumFormule.StrToFloat, EnumFormule.StrToFloat3, EnumFormule.StrToInt, EnumFormule.BoolToFloat, EnumFormule.BoolToInt, EnumFormule.Pi,
            EnumFormule.Cos, EnumFormule.Acos, EnumFormule.Cosh, EnumFormule.Sin, EnumFormule.Asin, EnumFormule.Sinh, EnumFormule.Tan, EnumFormule.Atan,
            EnumFormule.Tanh, EnumFormule.Atan2, EnumFormule.ToDeg, EnumFormule.ToRad, EnumFormule.Ln, EnumFormule.Log, EnumFormule.Carre,
            EnumFormule.Cubique, EnumFormule.Racine, EnumFormule.RacineCubique, EnumFormule.Puissance, EnumFormule.Arrondi, EnumFormule.Frac,
            EnumFormule.Partie, EnumFormule.Modulo, EnumFormule.Multiplier, EnumFormule.Diviser, EnumFormule.Euclice, EnumFormule.Valeur, EnumFormule.Montant,
        };

        private static readonly EnumFormule[] _Date =
        {
            EnumFormule.DateOf, EnumFormule.DateSAPToDate, EnumFormule.DateTimeToFloat, EnumFormule.DateTimeToStr, EnumFormule.DateToDateSAP,
            EnumFormule.DateToStr, EnumFormule.DayOf, EnumFormule.DayOfTheWeek, EnumFormule.DayOfTheYear, EnumFormule.DaysInAMonth, EnumFormule.DaysInAYear,
            EnumFormule.DaysInMonth, EnumFormule.DaysInYear, EnumFormule.DaySpan, EnumFormule.EncodeDate, EnumFormule.EncodeDateHeure, EnumFormule.FloatToDate,
            EnumFormule.FloatToDateTime, EnumFormule.IncDay, EnumFormule.IncMonth, EnumFormule.IncWeek, EnumFormule.IncYear, EnumFormule.MonthOf,
            EnumFormule.MonthSpan, EnumFormule.ReEncodeDate, EnumFormule.StrToDate, EnumFormule.StrToDateTime, EnumFormule.WeekOf, EnumFormule.WeekOfTheMonth,
            EnumFormule.WeekSpan, EnumFormule.YearOf, EnumFormule.YearSpan, EnumFormule.Aujourdhui, EnumFormule.Age, EnumFormule.DateTimeToTicks,
        };

        private static readonly EnumFormule[] _Heure =
        {
            EnumFormule.FloatToTime, EnumFormule.HourOf, EnumFormule.HourSpan, EnumFormule.IncHour, EnumFormule.IncMinute, EnumFormule.IncSecond,
            EnumFormule.MilliSecondOf, EnumFormule.MinuteOf, EnumFormule.MinuteOfTheDay, EnumFormule.MinuteSpan, EnumFormule.SecondOf,
            EnumFormule.SecondOfTheHour, EnumFormule.SecondSpan, EnumFormule.StrToTime, EnumFormule.Time, EnumFormule.TimeOf, EnumFormule.TimeToNum,
            EnumFormule.TimeToStr, EnumFormule.Maintenant,
        };

        private static readonly EnumFormule[] _Logique =
        {
            EnumFormule.And, EnumFormule.Or, EnumFormule.Not, EnumFormule.If, EnumFormule.CaseWhen, EnumFormule.Test, EnumFormule.IsNull,
            EnumFormule.IsDateTime, EnumFormule.IsFloat, EnumFormule.IsInterger, EnumFormule.StrToBool, EnumFormule.FloatToBool, EnumFormule.IntToBool,
            EnumFormule.Equals, EnumFormule.NotEquals, EnumFormule.GreaterThan, EnumFormule.GreaterOrEqualsThan, EnumFormule.LessThan,
            EnumFormule.LessOrEqualsThan, EnumFormule.Between, EnumFormule.NotBetween, EnumFormule.BeginsWith, EnumFormule.NotBeginsWith,
            EnumFormule.Contains, EnumFormule.NotContains, EnumFormule.EndsWith, EnumFormule.NotEndsWith,
        };

        private static readonly EnumFormule[] _Divers =
        {
            EnumFormule.PreviousRecord, EnumFormule.Guid, EnumFormule.EtlTag, EnumFormule.TelbeZa, EnumFormule.IncrustationSqlRequeteSql,
        };

        private static readonly EnumFormule[] _VariablesTypees =
        {
            EnumFormule.VariableString, EnumFormule.VariableInteger, EnumFormule.VariableFloat, EnumFormule.VariableDate,
            EnumFormule.VariableDateTime, EnumFormule.VariableTime, EnumFormule.VariableBoolean,
        };

        public static NomTraduisibleThemeFormule ToNomTraduisible(this EnumThemeFormule theme) => new(theme);

        public static IEnumerable<EnumFormule> ToListEnumFormule(this EnumThemeFormule theme) => theme switch
        {
            EnumThemeFormule.Toutes => EnumThemeFormuleHelper.EnumererThemesFormules().ToArray().ToListEnumFormule(),
            EnumThemeFormule.Texte => _Texte,
            EnumThemeFormule.Mathematiques => _Mathematiques,
            EnumThemeFormule.Date => _Date,
            EnumThemeFormule.Heure => _Heure,
            EnumThemeFormule.Logique => _Logique,
            EnumThemeFormule.Variable => FormuleBIHelper.GetAllVariable().Concat(_VariablesTypees),
            EnumThemeFormule.Divers => _Divers,
            EnumThemeFormule.Sql => FormuleBIHelper.GetAllSQLLiaison(),
            EnumThemeFormule.Excel => FormuleBIHelper.GetAllExcelLiaison(),
            EnumThemeFormule.Attribut => FormuleBIHelper.GetAllFormuleAttribut(),
            EnumThemeFormule.Zones => FormuleBIHelper.GetAllZone(),
            EnumThemeFormule.Geographie => FormuleBIHelper.GetAllFormuleGeographique(),
            _ => Enumerable.Empty<EnumFormule>(),
        };

        /// <summary>The formulas of several themes, each once, in the themes' order.</summary>
        public static IEnumerable<EnumFormule> ToListEnumFormule(this EnumThemeFormule[] themes)
            => themes.Where(t => t != EnumThemeFormule.Toutes).SelectMany(t => t.ToListEnumFormule()).Distinct();
    }
}

namespace MyKernel.RUI.VueModele
{
    public static class FormuleCalculHelper
    {
        /// <summary>
        /// A formula that the workbook calculates: a link to a workbook cell or a zone of the workbook. A product
        /// without a workbook (the Data product) does not offer them.
        /// </summary>
        public static bool IsFormuleCalcul(this EnumFormule formule)
            => FormuleBIHelper.GetAllExcelLiaison().Contains(formule) || FormuleBIHelper.GetAllZone().Contains(formule);
    }
}
