/*
 * Turns a BI formula kind into an SQL expression template for the database connection type
 * reported by an ISyntaxeSQLOwner. The templates mark operand positions with @@param1 to @@param4
 * tokens. GetFormuleSqlForConnection first answers the operators whose text is shared across
 * connections, then hands the remaining formulas to one per-dialect builder chosen by
 * ConnexionType. The builders keep no state and read only the owner's connection type and its
 * syntax table of text delimiters. An unknown connection type yields an error result, while a
 * builder given a formula it lacks throws, and that exception passes out of the public entry point
 * uncaught.
 */
using MyCore.FW.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;
using System;
using MyCore.FW.Classe;

namespace MyKernel.BI.Execution.Formule.Helper
{
    public static partial class FormuleBIHelper
    {
        /// <summary>
        /// Builds the template in two passes: the first switch returns early for formulas with one
        /// common translation, and any formula it does not return for, including If on SQL Server,
        /// reaches the second switch keyed on connection type.
        /// </summary>
        internal static RetourAvecErreur<string> GetFormuleSqlForConnection(EnumFormule formule, ISyntaxeSQLOwner sqlOwner)
        {
            // Formulas missing from this switch simply leave it, since C# allows a switch with no
            // matching case and no default, and control moves on to the connection-type switch
            // below.
            switch (formule)
            {
                case EnumFormule.And:
                    return RetourAvecErreurHelper.Create("@@param1 and @@param2");
                case EnumFormule.Or:
                    return RetourAvecErreurHelper.Create("@@param1 or @@param2");
                case EnumFormule.Not:
                    return RetourAvecErreurHelper.Create("not (@@param1)");
                case EnumFormule.Equals:
                    return RetourAvecErreurHelper.Create("@@param1 = @@param2");
                case EnumFormule.NotEquals:
                    return RetourAvecErreurHelper.Create("@@param1 <> @@param2");
                case EnumFormule.Between:
                    return RetourAvecErreurHelper.Create("@@param1 between @@param2 and @@param3");
                case EnumFormule.NotBetween:
                    return RetourAvecErreurHelper.Create("not (@@param1 between @@param2 and @@param3)");
                case EnumFormule.GreaterThan:
                    return RetourAvecErreurHelper.Create("@@param1 > @@param2");
                case EnumFormule.GreaterOrEqualsThan:
                    return RetourAvecErreurHelper.Create("@@param1 >= @@param2");
                case EnumFormule.LessThan:
                    return RetourAvecErreurHelper.Create("@@param1 < @@param2");
                case EnumFormule.LessOrEqualsThan:
                    return RetourAvecErreurHelper.Create("@@param1 <= @@param2");
                case EnumFormule.IsNull:
                    return RetourAvecErreurHelper.Create("@@param1 is null");
                case EnumFormule.UpperCase:
                    return RetourAvecErreurHelper.Create("upper(@@param1)");
                case EnumFormule.LowerCase:
                    return RetourAvecErreurHelper.Create("lower(@@param1)");
                case EnumFormule.Abs:
                    return RetourAvecErreurHelper.Create("abs(@@param1)");
                case EnumFormule.Exp:
                    return RetourAvecErreurHelper.Create("exp(@@param1)");
                case EnumFormule.Floor:
                    return RetourAvecErreurHelper.Create("floor(@@param1)");
                case EnumFormule.Power:
                    return RetourAvecErreurHelper.Create("power(@@param1, @@param2)");
                case EnumFormule.Sqrt:
                    return RetourAvecErreurHelper.Create("sqrt(@@param1)");
                case EnumFormule.Sign:
                    return RetourAvecErreurHelper.Create("sign(@@param1)");
                case EnumFormule.CaseWhen:
                    return RetourAvecErreurHelper.Create("case when @@param1 then @@param2 else @@param3 end");
                // Only non-SQL Server connections get iif here; for SQL Server the break sends If
                // on to the second switch, whose SQLServer branch calls GetIfFormuleSql and gets
                // the case-when form.
                case EnumFormule.If:
                    if (sqlOwner.ConnexionType != EnumConnexion.SQLServer)
                        return RetourAvecErreurHelper.Create("iif(@@param1, @@param2, @@param3)");
                    break;
                case EnumFormule.IfNullZero:
                    return RetourAvecErreurHelper.Create("isnull(@@param1, @@param2)");
                case EnumFormule.IfZeroNull:
                    return RetourAvecErreurHelper.Create("nullif(@@param1, @@param2)");
                // The three pattern formulas share one template, and none of them adds wildcards,
                // so whatever separates begins, contains and ends has to be already present in
                // @@param2.
                case EnumFormule.BeginsWith:
                case EnumFormule.Contains:
                case EnumFormule.EndsWith:
                    // PostgreSQL connections take the lower()-on-both-sides form from
                    // GetOtherVariantFormuleSql instead; the negated forms are not in this switch
                    // and reach GetVariantFormuleSql, which returns plain not like.
                    if (EnumConnexionHelper.IsPostgreSQL(sqlOwner.ConnexionType))
                        return RetourAvecErreurHelper.Create(FormuleBIHelper.GetOtherVariantFormuleSql(formule, sqlOwner));
                    // Uses an explicit conversion from string to RetourAvecErreur<string> rather
                    // than RetourAvecErreurHelper.Create, unlike every other branch of this
                    // method.
                    return (RetourAvecErreur<string>)"@@param1 like @@param2";
            }
            // Every builder below throws for a formula it does not list, so the error-result
            // default here only covers connection types absent from this switch.
            switch (sqlOwner.ConnexionType)
            {
                case EnumConnexion.AccessOleDB:
                    // Access connections get no dialect table here; their text comes straight from
                    // GetFormuleLabel.
                    return RetourAvecErreurHelper.Create(FormuleBIHelper.GetFormuleLabel(formule));
                case EnumConnexion.MySQL:
                case EnumConnexion.ODBCMySQL:
                case EnumConnexion.MariaDB:
                case EnumConnexion.ODBCMariaDB:
                    // All MySQL and MariaDB variants, native or ODBC, share the one builder.
                    return RetourAvecErreurHelper.Create(FormuleBIHelper.GetLegacyFormuleSql(formule));
                case EnumConnexion.PostgreSQL:
                case EnumConnexion.ODBCPostgreSQL:
                    return RetourAvecErreurHelper.Create(FormuleBIHelper.GetVariantFormuleSql(formule, sqlOwner));
                case EnumConnexion.SQLite:
                    // SQLite uses the same builder that PostgreSQL uses for the positive
                    // pattern-matching formulas.
                    return RetourAvecErreurHelper.Create(FormuleBIHelper.GetOtherVariantFormuleSql(formule, sqlOwner));
                case EnumConnexion.Oracle:
                case EnumConnexion.ODBCOracle:
                    return RetourAvecErreurHelper.Create(FormuleBIHelper.GetStandardFormuleSql(formule, sqlOwner));
                case EnumConnexion.OracleClient:
                    // OracleClient goes through its own method, which forwards to
                    // GetStandardFormuleSql, so it currently receives the same templates as the
                    // other Oracle connections.
                    return RetourAvecErreurHelper.Create(FormuleBIHelper.GetStandardFormuleSqlVariant(formule, sqlOwner));
                case EnumConnexion.SQLServer:
                    // For SQL Server every formula not returned by the first switch lands here,
                    // and GetIfFormuleSql throws for anything but If.
                    return RetourAvecErreurHelper.Create(FormuleBIHelper.GetIfFormuleSql(formule));
                default:
                    // Returns a null value with a French message naming the formula rather than
                    // throwing.
                    return RetourAvecErreurHelper.CreateAvecErreur<string>(null, string.Format("La fonction {0} n'est pas prise en compte.", (object)formule), null);
            }
        }

        /// <summary>
        /// Extension method that is true when the formula is one of the four regular-expression
        /// kinds listed and false for every other value.
        /// </summary>
        public static bool IsFormuleRegEx(this EnumFormule enumFormule)
        {
            return enumFormule.IsIn(EnumFormule.RegExp, EnumFormule.RegExpExtract, EnumFormule.RegExpExtract3Params, EnumFormule.RegExpReplace);
        }

        /// <summary>
        /// Only knows If; it maps it to a searched case expression equivalent to the iif form used
        /// by other connections.
        /// </summary>
        private static string GetIfFormuleSql(EnumFormule formule)
        {
            switch (formule)
            {
                case EnumFormule.If:
                    return "case when @@param1 then @@param2 else @@param3 end";
                default:
                    throw new ArgumentException(string.Format("La fonction {0} n'est pas prise en compte.", (object)formule));
            }
        }

        /// <summary>
        /// Adds nothing of its own, so a change here is the place for OracleClient output to
        /// diverge from the other Oracle connections.
        /// </summary>
        private static string GetStandardFormuleSqlVariant(EnumFormule formule, ISyntaxeSQLOwner sqlOwner)
        {
            return FormuleBIHelper.GetStandardFormuleSql(formule, sqlOwner);
        }

        /// <summary>
        /// Builder for the Oracle connection types, using functions such as sysdate, trunc, substr,
        /// instr, add_months and to_char; it throws ArgumentException for any formula it does not
        /// list.
        /// </summary>
        private static string GetStandardFormuleSql(EnumFormule formule, ISyntaxeSQLOwner sqlOwner)
        {
            switch (formule)
            {
                case EnumFormule.Now:
                    return "sysdate";
                case EnumFormule.Date:
                    // Truncating to 'dd' drops the time of day and keeps the date.
                    return "trunc(@@param1, 'dd')";
                case EnumFormule.Random:
                    return "random()";
                case EnumFormule.DayOf:
                    return "extract(day from @@param1)";
                case EnumFormule.DayOfTheWeek:
                    // to_char with the 'd' mask yields a text day number, which to_number turns
                    // back into a number; the day-of-year and minute cases below follow the same
                    // pattern.
                    return "to_number(to_char(@@param1, 'd'))";
                case EnumFormule.DayOfTheYear:
                    return "to_number(to_char(@@param1, 'ddd'))";
                case EnumFormule.MinuteOf:
                    return "to_number(to_char(@@param1, 'mi'))";
                case EnumFormule.MonthOf:
                    return "extract(month from @@param1)";
                case EnumFormule.SecondOf:
                    return "extract(second from @@param1)";
                case EnumFormule.YearOf:
                    return "extract(year from @@param1)";
                case EnumFormule.HourOf:
                    return "extract(hour from @@param1)";
                // Builds substr bounds from clamped SQL expressions so out-of-range start or count
                // values do not reach substr unchecked; start and count are the @@param2 and
                // @@param3 operands.
                case EnumFormule.Mid:
                    string length = "length(@@param1)";
                    string start = "@@param2";
                    string count = "@@param3";
                    string maxFormat = "greatest({0}, {1})";
                    string minFormat = "least({0}, {1})";
                    // Start becomes least(greatest(start, 1), length): for a 10-character string,
                    // start 0 gives 1, start 4 stays 4, and start 15 gives 10.
                    string startSql = string.Format(minFormat, (object)string.Format(maxFormat, (object)start, (object)"1"), (object)length);
                    // Count becomes greatest(least(least(count, count + start - 1), length -
                    // greatest(start - 1, 0)), 0). Example with length 10: start 0 and count 5
                    // give least(5, 4) = 4, then least(4, 10) = 4, so four characters; start 8 and
                    // count 5 give least(5, 12) = 5, then least(5, 3) = 3, so the last three
                    // characters. The outer greatest keeps the count from going below 0.
                    string countSql = string.Format(maxFormat, (object)string.Format(minFormat, (object)string.Format(minFormat, (object)count, (object)(count + " + " + start + " - 1")), (object)(length + " - " + string.Format(maxFormat, (object)(start + " - 1"), (object)0))), (object)0);
                    return "substr(@@param1, " + startSql + ", " + countSql + ")";
                case EnumFormule.Trim:
                    return "trim(@@param1)";
                case EnumFormule.Length:
                    return "length(@@param1)";
                case EnumFormule.Concat:
                    return "concat(@@param1, @@param2)";
                case EnumFormule.Ceil:
                    return "ceil(@@param1)";
                case EnumFormule.Mod:
                    return "mod(@@param1, @@param2)";
                case EnumFormule.Round:
                    return "round(@@param1)";
                case EnumFormule.RoundTo:
                    return "round(@@param1, @@param2)";
                case EnumFormule.Trunc:
                    return "trunc(@@param1)";
                case EnumFormule.TruncTo:
                    return "trunc(@@param1, @@param2)";
                case EnumFormule.IncDay:
                    // Adds @@param2 directly to the date value with +.
                    return "(@@param1 + @@param2)";
                case EnumFormule.IncMonth:
                    return "add_months(@@param1, @@param2)";
                case EnumFormule.Left:
                    return "substr(@@param1, 1, @@param2)";
                case EnumFormule.Right:
                    // Starting at length - n + 1 makes substr return the last n characters, for
                    // example position 8 of a 10-character string when n is 3.
                    return "substr(@@param1, length(@@param1) - @@param2 + 1)";
                case EnumFormule.Search:
                    // Appends the same delimited "0" literal to both the searched text (@@param3)
                    // and the sought text (@@param2) before instr, with @@param4 passed as instr's
                    // start position.
                    return "instr(@@param3 || " + FormuleBIHelper.GetDelimitedTextSql(sqlOwner) + ", @@param2 || " + FormuleBIHelper.GetDelimitedTextSql(sqlOwner) + ", @@param4)";
                case EnumFormule.NotBeginsWith:
                case EnumFormule.NotContains:
                case EnumFormule.NotEndsWith:
                    return "@@param1 not like @@param2";
                case EnumFormule.False:
                    // Booleans are rendered as the numbers 0 and 1 here, while the SQLite and
                    // MySQL builders emit FALSE and TRUE.
                    return "0";
                case EnumFormule.True:
                    return "1";
                default:
                    throw new ArgumentException(string.Format("La fonction {0} n'est pas prise en compte.", (object)formule));
            }
        }

        /// <summary>
        /// Wraps the character 0 in the owner's left and right text delimiters to form a text
        /// literal in that connection's syntax.
        /// </summary>
        private static string GetDelimitedTextSql(ISyntaxeSQLOwner sqlOwner)
        {
            return sqlOwner.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimTexteG] + "0" + sqlOwner.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimTexteD];
        }

        /// <summary>
        /// Builder for PostgreSQL connections, using date_trunc, date_part, extract, to_char and
        /// substring; unlike the Oracle builder it throws InterneException for formulas it does not
        /// list.
        /// </summary>
        private static string GetVariantFormuleSql(EnumFormule formule, ISyntaxeSQLOwner sqlOwner)
        {
            switch (formule)
            {
                case EnumFormule.Now:
                    return "sysdate";
                case EnumFormule.Date:
                    return "date_trunc('day', @@param1)";
                case EnumFormule.Random:
                    return "random()";
                case EnumFormule.DayOf:
                    return "date_part('day', @@param1)";
                case EnumFormule.DayOfTheWeek:
                    // The to_char format mask is quoted with the owner's own text delimiters
                    // rather than a hard-coded quote; the day-of-year case does the same.
                    return "to_char(@@param1, " + sqlOwner.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimTexteG] + "D" + sqlOwner.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimTexteD] + ")";
                case EnumFormule.DayOfTheYear:
                    return "to_char(@@param1, " + sqlOwner.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimTexteG] + "DDD" + sqlOwner.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimTexteD] + ")";
                case EnumFormule.MinuteOf:
                    return "extract(minute from @@param1)";
                case EnumFormule.MonthOf:
                    return "date_part('month', @@param1)";
                case EnumFormule.SecondOf:
                    return "extract(second from @@param1)";
                case EnumFormule.YearOf:
                    return "date_part('year', @@param1)";
                case EnumFormule.HourOf:
                    return "extract(hour from @@param1)";
                case EnumFormule.Mid:
                    string length = "length(@@param1)";
                    string start = "@@param2";
                    string count = "@@param3";
                    string startSql = "least(greatest(" + start + ", 1), " + length + ")";
                    // Count becomes greatest(least(count, count + start - 1, length) - start + 1,
                    // 0); for a 10-character string with start 1 and count 5 this is least(5, 5,
                    // 10) - 1 + 1 = 5, and greatest stops it from going below 0.
                    string countSql = "greatest(least(" + count + ", " + count + " + " + start + " - 1, " + length + ") - " + start + " + 1, 0)";
                    return "substring(@@param1, " + startSql + ", " + countSql + ")";
                case EnumFormule.Trim:
                    return "trim(@@param1)";
                case EnumFormule.Length:
                    return "length(@@param1)";
                case EnumFormule.Concat:
                    return "concat(@@param1, @@param2)";
                case EnumFormule.Ceil:
                    return "ceil(@@param1)";
                case EnumFormule.Mod:
                    return "mod(@@param1, @@param2)";
                case EnumFormule.Round:
                    return "round(@@param1)";
                case EnumFormule.RoundTo:
                    return "round(@@param1, @@param2)";
                case EnumFormule.Trunc:
                    return "trunc(@@param1)";
                case EnumFormule.TruncTo:
                    return "trunc(@@param1, @@param2)";
                case EnumFormule.IncDay:
                    return "(@@param1 + @@param2)";
                case EnumFormule.IncMonth:
                    return "date_trunc((' ' || @@param2 || ' ' || 'month'), @@param1)";
                case EnumFormule.Left:
                    // PostgreSQL counts positions from 1, so starting at 0 with length n + 1 still
                    // returns the first n characters.
                    return "substring(@@param1, 0, @@param2 + 1)";
                case EnumFormule.Right:
                    return "substring(@@param1, length(@@param1) - @@param2 + 1)";
                case EnumFormule.Search:
                    // Searches @@param2 only within the first @@param4 characters of @@param3, so
                    // a match beyond that prefix is not found.
                    return "position(@@param2 in (substring(@@param3, 1, @@param4)))";
                case EnumFormule.NotBeginsWith:
                case EnumFormule.NotContains:
                case EnumFormule.NotEndsWith:
                    return "@@param1 not like @@param2";
                case EnumFormule.False:
                    return "0";
                case EnumFormule.True:
                    return "1";
                default:
                    throw new InterneException(string.Format("La fonction {0} n'est pas prise en compte.", (object)formule));
            }
        }

        /// <summary>
        /// Builder for SQLite, also used for PostgreSQL's positive pattern formulas; it uses
        /// strftime, datetime, substr and instr, and throws InterneException for unknown formulas.
        /// </summary>
        private static string GetOtherVariantFormuleSql(EnumFormule formule, ISyntaxeSQLOwner sqlOwner)
        {
            switch (formule)
            {
                case EnumFormule.Now:
                    return "current_timestamp";
                case EnumFormule.Date:
                    // Formats the value as year-month-day text, which removes any time part.
                    return "strftime('%Y-%m-%d', @@param1)";
                case EnumFormule.Random:
                    return "ABS(RANDOM())";
                case EnumFormule.DayOf:
                    return "date_part('day', @@param1)";
                case EnumFormule.DayOfTheWeek:
                    // strftime '%w' gives the weekday counting from 0 for Sunday, and @@param2 is
                    // added to that number; the day-of-year case adds @@param2 to the '%j' number
                    // in the same way.
                    return "strftime('%w', @@param1) + @@param2";
                case EnumFormule.DayOfTheYear:
                    return "strftime('%j', @@param1) + @@param2";
                case EnumFormule.MinuteOf:
                    return "extract(minute from @@param1)";
                case EnumFormule.MonthOf:
                    return "date_part('month', @@param1)";
                case EnumFormule.SecondOf:
                    return "extract(second from @@param1)";
                case EnumFormule.YearOf:
                    return "date_part('year', @@param1)";
                case EnumFormule.HourOf:
                    return "extract(hour from @@param1)";
                case EnumFormule.Mid:
                    string length = "length(@@param1)";
                    string start = "@@param2";
                    string count = "@@param3";
                    string startSql = "least(greatest(" + start + ", 1), " + length + ")";
                    string countSql = "greatest(least(" + count + ", " + count + " + " + start + " - 1, " + length + ") - " + start + " + 1, 0)";
                    // Same start and count clamping as the PostgreSQL builder, but passed to
                    // SUBSTR.
                    return "SUBSTR(@@param1, " + startSql + "," + countSql + ")";
                case EnumFormule.Trim:
                    return "trim(@@param1)";
                case EnumFormule.Length:
                    return "length(@@param1)";
                case EnumFormule.Concat:
                    return "concat(@@param1, @@param2)";
                case EnumFormule.Ceil:
                    return "ceil(@@param1)";
                case EnumFormule.Mod:
                    return "mod(@@param1, @@param2)";
                case EnumFormule.Round:
                    return "round(@@param1)";
                case EnumFormule.RoundTo:
                    return "round(@@param1, @@param2)";
                case EnumFormule.Trunc:
                    return "trunc(@@param1)";
                case EnumFormule.TruncTo:
                    return "trunc(@@param1, @@param2)";
                case EnumFormule.IncDay:
                    return "datetime(@@param1, '+' || @@param2 || " + sqlOwner.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimTexteG] + " day" + sqlOwner.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimTexteD];
                case EnumFormule.IncMonth:
                    return "datetime(@@param1, '+' || @@param2 || " + sqlOwner.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimTexteG] + " month" + sqlOwner.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimTexteD];
                case EnumFormule.Left:
                    // SQLite substr starting at 0 yields one character fewer than the length
                    // given, so @@param2 + 1 returns the first @@param2 characters.
                    return "substr(@@param1, 0, @@param2 + 1)";
                case EnumFormule.Right:
                    // A negative start in SQLite substr counts from the end, giving the last
                    // @@param2 characters.
                    return "substr(@@param1, -@@param2)";
                case EnumFormule.Search:
                    return "instr(@@param3, @@param2)";
                // Applying lower to both sides makes these like comparisons ignore letter case;
                // the negated forms below do the same.
                case EnumFormule.BeginsWith:
                case EnumFormule.Contains:
                case EnumFormule.EndsWith:
                    return "lower(@@param1) like lower(@@param2)";
                case EnumFormule.NotBeginsWith:
                case EnumFormule.NotContains:
                case EnumFormule.NotEndsWith:
                    return "lower(@@param1) not like lower(@@param2)";
                case EnumFormule.False:
                    return "FALSE";
                case EnumFormule.True:
                    return "TRUE";
                default:
                    throw new InterneException(string.Format("La fonction {0} n'est pas prise en compte.", (object)formule));
            }
        }

        /// <summary>
        /// Builder for MySQL and MariaDB connections, whether native or ODBC; it uses dayofweek,
        /// dayofyear, truncate, date_add with interval and right, and throws InterneException for
        /// unknown formulas.
        /// </summary>
        private static string GetLegacyFormuleSql(EnumFormule formule)
        {
            switch (formule)
            {
                case EnumFormule.Now:
                    return "current_timestamp";
                case EnumFormule.Date:
                    return "date(@@param1)";
                case EnumFormule.Random:
                    return "random()";
                case EnumFormule.DayOf:
                    return "date_part('day', @@param1)";
                case EnumFormule.DayOfTheWeek:
                    return "dayofweek(@@param1)";
                case EnumFormule.DayOfTheYear:
                    return "dayofyear(@@param1)";
                case EnumFormule.MinuteOf:
                    return "extract(minute from @@param1)";
                case EnumFormule.MonthOf:
                    return "date_part('month', @@param1)";
                case EnumFormule.SecondOf:
                    return "extract(second from @@param1)";
                case EnumFormule.YearOf:
                    return "date_part('year', @@param1)";
                case EnumFormule.HourOf:
                    return "extract(hour from @@param1)";
                case EnumFormule.Mid:
                    string length = "length(@@param1)";
                    string start = "@@param2";
                    string count = "@@param3";
                    string startSql = "least(greatest(" + start + ", 1), " + length + ")";
                    string countSql = "greatest(least(" + count + ", " + count + " + " + start + " - 1, " + length + ") - " + start + " + 1, 0)";
                    return "substr(@@param1, " + startSql + ", " + countSql + ")";
                case EnumFormule.Trim:
                    return "trim(@@param1)";
                case EnumFormule.Length:
                    return "length(@@param1)";
                case EnumFormule.Concat:
                    return "concat(@@param1, @@param2)";
                case EnumFormule.Ceil:
                    return "ceil(@@param1)";
                case EnumFormule.Mod:
                    return "mod(@@param1, @@param2)";
                case EnumFormule.Round:
                    return "round(@@param1)";
                case EnumFormule.RoundTo:
                    return "round(@@param1, @@param2)";
                case EnumFormule.Trunc:
                    // The truncating function is named truncate in this dialect rather than trunc.
                    return "truncate(@@param1)";
                case EnumFormule.TruncTo:
                    return "truncate(@@param1, @@param2)";
                case EnumFormule.IncDay:
                    // The interval keyword takes @@param2 as its amount, so day and month steps
                    // are both expressed through date_add.
                    return "date_add(@@param1, interval @@param2 day)";
                case EnumFormule.IncMonth:
                    return "date_add(@@param1, interval @@param2 month)";
                case EnumFormule.Left:
                    return "substr(@@param1, 1, @@param2)";
                case EnumFormule.Right:
                    // The dialect's right function returns the last @@param2 characters directly,
                    // with no position arithmetic.
                    return "right(@@param1, @@param2)";
                case EnumFormule.Search:
                    // Operands are swapped relative to the formula: instr takes the searched text
                    // (@@param3) first and the sought text (@@param2) second, and no start
                    // position is used.
                    return "instr(@@param3, @@param2)";
                case EnumFormule.NotBeginsWith:
                case EnumFormule.NotContains:
                case EnumFormule.NotEndsWith:
                    return "@@param1 not like @@param2";
                case EnumFormule.False:
                    return "FALSE";
                case EnumFormule.True:
                    return "TRUE";
                default:
                    // Raises the same French message as the other builders, here as an
                    // InterneException.
                    throw new InterneException(string.Format("La fonction {0} n'est pas prise en compte.", (object)formule));
            }
        }
    }
}
