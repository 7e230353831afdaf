/*
 * Builds a lookup from each formula kind to a string array. Entry 0 is the formula's name as a
 * literal string, and any later entries are parameter labels taken from Traduction members,
 * sometimes with fixed text appended. The method is private, so only members of the partial
 * FormuleBIHelper class can call it. The result is never null: a value with no case yields a
 * one-element array holding an empty string. Several enum values share one name and differ only in
 * how many labels follow it.
 */
using System;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;

namespace MyKernel.BI.Execution.Formule.Helper
{
    public static partial class FormuleBIHelper
    {
        /// <summary>
        /// Extension method on EnumFormule that returns the name-plus-labels array for one formula
        /// kind. The array length is one plus the number of labels listed for that case. For
        /// example, GreaterThan gives three entries: "&gt;", the rs_Champ label and the rs_Valeur
        /// label. A caller can read index 0 for the name and indices 1 onward for labels. Every
        /// case builds a fresh array, so a caller that changes the result does not affect later
        /// calls.
        /// </summary>
        private static String[] GetFormuleLabels(this EnumFormule value)
        {
            // Starts as null so that a value matched by no case can be detected at the return and
            // replaced there.
            String[] rslt = null;

            // Each case assigns rslt and breaks. There is no default branch; the null check at the
            // return handles unmatched values.
            switch (value)
            {
                // Equals and NotEquals share a five-entry shape: name, field label, value label
                // plus ",", value label plus ";", and a bare ";". The same trailing "label,",
                // "label;", ";" pattern recurs in Concat, Max, Min, And and Or.
                case EnumFormule.Equals: rslt = new[] { "=", Traduction.rs_Champ, Traduction.rs_Valeur + ",", Traduction.rs_Valeur + ";", ";" }; break;
                case EnumFormule.NotEquals: rslt = new[] { "<>", Traduction.rs_Champ, Traduction.rs_Valeur + ",", Traduction.rs_Valeur + ";", ";" }; break;
                // The comparison operators from here to LessOrEqualsThan use the symbol itself as
                // entry 0, not a word, and list exactly two labels: field, then value.
                case EnumFormule.GreaterThan: rslt = new[] { ">", Traduction.rs_Champ, Traduction.rs_Valeur }; break;
                case EnumFormule.GreaterOrEqualsThan: rslt = new[] { ">=", Traduction.rs_Champ, Traduction.rs_Valeur }; break;
                case EnumFormule.LessThan: rslt = new[] { "<", Traduction.rs_Champ, Traduction.rs_Valeur }; break;
                case EnumFormule.LessOrEqualsThan: rslt = new[] { "<=", Traduction.rs_Champ, Traduction.rs_Valeur }; break;
                // Between and NotBetween end after the value label plus ";" with no separate ";"
                // entry, which sets them apart from Equals. Both have four entries.
                case EnumFormule.Between: rslt = new[] { "Between", Traduction.rs_Champ, Traduction.rs_Valeur + ",", Traduction.rs_Valeur + ";" }; break;
                case EnumFormule.NotBetween: rslt = new[] { "NotBetween", Traduction.rs_Champ, Traduction.rs_Valeur + ",", Traduction.rs_Valeur + ";" }; break;
                // The text-matching kinds up to NotEndsWith all use the same two labels, field
                // then text, and differ only in the name at index 0.
                case EnumFormule.BeginsWith: rslt = new[] { "BeginsWith", Traduction.rs_Champ, Traduction.rs_Texte }; break;
                case EnumFormule.NotBeginsWith: rslt = new[] { "NotBeginsWith", Traduction.rs_Champ, Traduction.rs_Texte }; break;
                case EnumFormule.Contains: rslt = new[] { "Contains", Traduction.rs_Champ, Traduction.rs_Texte }; break;
                case EnumFormule.NotContains: rslt = new[] { "NotContains", Traduction.rs_Champ, Traduction.rs_Texte }; break;
                case EnumFormule.EndsWith: rslt = new[] { "EndsWith", Traduction.rs_Champ, Traduction.rs_Texte }; break;
                case EnumFormule.NotEndsWith: rslt = new[] { "NotEndsWith", Traduction.rs_Champ, Traduction.rs_Texte }; break;
                // Mid and Delete list the same three labels in the same order: text, index, then
                // character count. Left and Right below drop the index label.
                case EnumFormule.Mid: rslt = new[] { "Mid", Traduction.rs_Texte, Traduction.rs_Index, Traduction.rs_Nb_Car }; break;
                case EnumFormule.Left: rslt = new[] { "Left", Traduction.rs_Texte, Traduction.rs_Nb_Car }; break;
                case EnumFormule.Right: rslt = new[] { "Right", Traduction.rs_Texte, Traduction.rs_Nb_Car }; break;
                // Extract takes text, a delimiter label and a position label. The position label
                // is a different member from the index label used by Mid.
                case EnumFormule.Extract: rslt = new[] { "Extract", Traduction.rs_Texte, Traduction.rs_Delimiteur, Traduction.rs_Position }; break;
                case EnumFormule.Delete: rslt = new[] { "Delete", Traduction.rs_Texte, Traduction.rs_Index, Traduction.rs_Nb_Car }; break;
                // Insert lists the source label first and the text label second. This is the
                // reverse of most text kinds, where the text label comes first.
                case EnumFormule.Insert: rslt = new[] { "Insert", Traduction.rs_Source, Traduction.rs_Texte, Traduction.rs_Index }; break;
                case EnumFormule.StringReplace: rslt = new[] { "StringReplace", Traduction.rs_Texte, Traduction.rs_Ancien, Traduction.rs_Nouveau }; break;
                // Concat has no fixed-count labels. It uses the same "label,", "label;", ";" tail
                // as Equals, built from the text label.
                case EnumFormule.Concat: rslt = new[] { "Concat", Traduction.rs_Texte + ",", Traduction.rs_Texte + ";", ";" }; break;
                case EnumFormule.Capitalize: rslt = new[] { "Capitalize", Traduction.rs_Texte }; break;
                // Correspondance2Param, Correspondance3Param and Correspondance all produce
                // "Correspondance" at index 0. Only the array length tells them apart: three, four
                // and five entries.
                case EnumFormule.Correspondance2Param: rslt = new[] { "Correspondance", Traduction.rs_Texte, Traduction.rs_Table_Correspondance }; break;
                // The column-number label has ",1" appended, so the entry reads as that label
                // followed by a comma and the digit 1.
                case EnumFormule.Correspondance3Param: rslt = new[] { "Correspondance", Traduction.rs_Texte, Traduction.rs_Table_Correspondance, Traduction.rs_NumeroColonne + ",1" }; break;
                // Adds a fifth entry: the label from rs_ValeurParDefaut followed by ",''", a comma
                // and two single quotes.
                case EnumFormule.Correspondance: rslt = new[] { "Correspondance", Traduction.rs_Texte, Traduction.rs_Table_Correspondance, Traduction.rs_NumeroColonne + ",1", Traduction.rs_ValeurParDefaut + ",''" }; break;
                case EnumFormule.LowerCase: rslt = new[] { "LowerCase", Traduction.rs_Texte }; break;
                // RepeatLeft and RepeatRight take text, a character label and a number label, in
                // that order.
                case EnumFormule.RepeatLeft: rslt = new[] { "RepeatLeft", Traduction.rs_Texte, Traduction.rs_Caractere, Traduction.rs_Nombre }; break;
                case EnumFormule.RepeatRight: rslt = new[] { "RepeatRight", Traduction.rs_Texte, Traduction.rs_Caractere, Traduction.rs_Nombre }; break;
                case EnumFormule.Trim: rslt = new[] { "Trim", Traduction.rs_Texte }; break;
                case EnumFormule.TrimLeft: rslt = new[] { "TrimLeft", Traduction.rs_Texte }; break;
                case EnumFormule.TrimRight: rslt = new[] { "TrimRight", Traduction.rs_Texte }; break;
                case EnumFormule.UpperCase: rslt = new[] { "UpperCase", Traduction.rs_Texte }; break;
                case EnumFormule.Length: rslt = new[] { "Length", Traduction.rs_Texte }; break;
                // Search lists the sub-text label before the text label, the reverse of the
                // text-first order used by most text kinds above.
                case EnumFormule.Search: rslt = new[] { "Search", Traduction.rs_SousTexte, Traduction.rs_Texte }; break;
                // SearchFrom reuses the name "Search" and adds an index label, so index 0 alone
                // cannot tell it apart from Search; the array length can (four entries against
                // three).
                case EnumFormule.SearchFrom: rslt = new[] { "Search", Traduction.rs_SousTexte, Traduction.rs_Texte, Traduction.rs_Index }; break;
                // The StrTo conversions up to StrToTime each take only the text label and differ
                // only in the name.
                case EnumFormule.StrToBool: rslt = new[] { "StrToBool", Traduction.rs_Texte }; break;
                case EnumFormule.StrToFloat: rslt = new[] { "StrToFloat", Traduction.rs_Texte }; break;
                case EnumFormule.StrToInt: rslt = new[] { "StrToInt", Traduction.rs_Texte }; break;
                case EnumFormule.StrToDate: rslt = new[] { "StrToDate", Traduction.rs_Texte }; break;
                case EnumFormule.StrToDateTime: rslt = new[] { "StrToDateTime", Traduction.rs_Texte }; break;
                case EnumFormule.StrToTime: rslt = new[] { "StrToTime", Traduction.rs_Texte }; break;
                // Numeric functions from Abs onward mostly take one number label. Mod and Power
                // add a second label, for divisor and power.
                case EnumFormule.Abs: rslt = new[] { "Abs", Traduction.rs_Nombre }; break;
                case EnumFormule.Ceil: rslt = new[] { "Ceil", Traduction.rs_Nombre }; break;
                case EnumFormule.Exp: rslt = new[] { "Exp", Traduction.rs_Nombre }; break;
                case EnumFormule.Floor: rslt = new[] { "Floor", Traduction.rs_Nombre }; break;
                case EnumFormule.Mod: rslt = new[] { "Mod", Traduction.rs_Nombre, Traduction.rs_Diviseur }; break;
                case EnumFormule.Power: rslt = new[] { "Power", Traduction.rs_Nombre, Traduction.rs_Puissance }; break;
                // Random takes no labels, so its array has a single entry, its name. False, True,
                // Null and the environment-style kinds further down share this shape.
                case EnumFormule.Random: rslt = new[] { "Random" }; break;
                case EnumFormule.Sqr: rslt = new[] { "Sqr", Traduction.rs_Nombre }; break;
                case EnumFormule.Sqrt: rslt = new[] { "Sqrt", Traduction.rs_Nombre }; break;
                // Max and Min follow the Equals/Concat tail pattern, built from the number label.
                case EnumFormule.Max: rslt = new[] { "Max", Traduction.rs_Nombre + ",", Traduction.rs_Nombre + ";", ";" }; break;
                case EnumFormule.Min: rslt = new[] { "Min", Traduction.rs_Nombre + ",", Traduction.rs_Nombre + ";", ";" }; break;
                case EnumFormule.Sign: rslt = new[] { "Sign", Traduction.rs_Nombre }; break;
                case EnumFormule.IfNullZero: rslt = new[] { "IfNullZero", Traduction.rs_Nombre }; break;
                case EnumFormule.IfZeroNull: rslt = new[] { "IfZeroNull", Traduction.rs_Nombre }; break;
                case EnumFormule.Round: rslt = new[] { "Round", Traduction.rs_Nombre }; break;
                // RoundTo and TruncTo add a decimal-count label after the number label. Round and
                // Trunc take only the number.
                case EnumFormule.RoundTo: rslt = new[] { "RoundTo", Traduction.rs_Nombre, Traduction.rs_Nb_Decimale }; break;
                case EnumFormule.Trunc: rslt = new[] { "Trunc", Traduction.rs_Nombre }; break;
                case EnumFormule.TruncTo: rslt = new[] { "TruncTo", Traduction.rs_Nombre, Traduction.rs_Nb_Decimale }; break;
                // The Float and Int conversions through IntToBool each take one number label.
                case EnumFormule.Char: rslt = new[] { "Char", Traduction.rs_Nombre }; break;
                case EnumFormule.FloatToDateTime: rslt = new[] { "FloatToDateTime", Traduction.rs_Nombre }; break;
                case EnumFormule.FloatToDate: rslt = new[] { "FloatToDate", Traduction.rs_Nombre }; break;
                case EnumFormule.FloatToTime: rslt = new[] { "FloatToTime", Traduction.rs_Nombre }; break;
                case EnumFormule.FloatToStr: rslt = new[] { "FloatToStr", Traduction.rs_Nombre }; break;
                case EnumFormule.FloatToBool: rslt = new[] { "FloatToBool", Traduction.rs_Nombre }; break;
                case EnumFormule.IntToStr: rslt = new[] { "IntToStr", Traduction.rs_Nombre }; break;
                case EnumFormule.IntToBool: rslt = new[] { "IntToBool", Traduction.rs_Nombre }; break;
                // Most date kinds from here take a single date-time label. DaysInAMonth and
                // DaysInAYear instead take year (and month) labels, while DaysInMonth and
                // DaysInYear take a date-time.
                case EnumFormule.DateOf: rslt = new[] { "DateOf", Traduction.rs_Date_Heure }; break;
                case EnumFormule.DayOf: rslt = new[] { "DayOf", Traduction.rs_Date_Heure }; break;
                case EnumFormule.DayOfTheYear: rslt = new[] { "DayOfTheYear", Traduction.rs_Date_Heure }; break;
                case EnumFormule.DayOfTheWeek: rslt = new[] { "DayOfTheWeek", Traduction.rs_Date_Heure }; break;
                case EnumFormule.DaysInAMonth: rslt = new[] { "DaysInAMonth", Traduction.rs_Annee, Traduction.rs_Mois }; break;
                case EnumFormule.DaysInAYear: rslt = new[] { "DaysInAYear", Traduction.rs_Annee }; break;
                case EnumFormule.DaysInMonth: rslt = new[] { "DaysInMonth", Traduction.rs_Date_Heure }; break;
                case EnumFormule.DaysInYear: rslt = new[] { "DaysInYear", Traduction.rs_Date_Heure }; break;
                case EnumFormule.MonthOf: rslt = new[] { "MonthOf", Traduction.rs_Date_Heure }; break;
                case EnumFormule.YearOf: rslt = new[] { "YearOf", Traduction.rs_Date_Heure }; break;
                case EnumFormule.WeekOf: rslt = new[] { "WeekOf", Traduction.rs_Date_Heure }; break;
                case EnumFormule.WeekOfTheMonth: rslt = new[] { "WeekOfTheMonth", Traduction.rs_Date_Heure }; break;
                // The Span kinds use a two-entry tail, date label plus ",", then date label plus
                // ";", with no bare ";" after them. Each array has three entries.
                case EnumFormule.DaySpan: rslt = new[] { "DaySpan", Traduction.rs_Date + ",", Traduction.rs_Date + ";" }; break;
                case EnumFormule.MonthSpan: rslt = new[] { "MonthSpan", Traduction.rs_Date + ",", Traduction.rs_Date + ";" }; break;
                case EnumFormule.YearSpan: rslt = new[] { "YearSpan", Traduction.rs_Date + ",", Traduction.rs_Date + ";" }; break;
                case EnumFormule.WeekSpan: rslt = new[] { "WeekSpan", Traduction.rs_Date + ",", Traduction.rs_Date + ";" }; break;
                // The Inc kinds take a date-time label plus one count label for the unit being
                // added: days, weeks, months or years.
                case EnumFormule.IncDay: rslt = new[] { "IncDay", Traduction.rs_Date_Heure, Traduction.rs_Nb_Jour }; break;
                case EnumFormule.IncWeek: rslt = new[] { "IncWeek", Traduction.rs_Date_Heure, Traduction.rs_Nb_Semaine }; break;
                case EnumFormule.IncMonth: rslt = new[] { "IncMonth", Traduction.rs_Date_Heure, Traduction.rs_Nb_Mois }; break;
                case EnumFormule.IncYear: rslt = new[] { "IncYear", Traduction.rs_Date_Heure, Traduction.rs_Nb_Annee }; break;
                // DateSAPToDate takes the rs_DateSAP label, and DateToDateSAP takes the plain date
                // label.
                case EnumFormule.DateSAPToDate: rslt = new[] { "DateSAPToDate", Traduction.rs_DateSAP }; break;
                case EnumFormule.DateToDateSAP: rslt = new[] { "DateToDateSAP", Traduction.rs_Date }; break;
                case EnumFormule.DateTimeToFloat: rslt = new[] { "DateTimeToFloat", Traduction.rs_Date_Heure }; break;
                case EnumFormule.DateTimeToStr: rslt = new[] { "DateTimeToStr", Traduction.rs_Date_Heure }; break;
                case EnumFormule.DateToStr: rslt = new[] { "DateToStr", Traduction.rs_Date }; break;
                // EncodeDate lists year, month and day labels in that order.
                case EnumFormule.EncodeDate: rslt = new[] { "EncodeDate", Traduction.rs_Annee, Traduction.rs_Mois, Traduction.rs_Jour }; break;
                // Each of the last three labels is built as position label, " 1 ", then a part
                // label. With a position label "P" and a year label "Y", the fourth entry is "P 1
                // Y". The resulting array has six entries.
                case EnumFormule.ReEncodeDate: rslt = new[] { "ReEncodeDate", Traduction.rs_Texte, Traduction.rs_Separateur, Traduction.rs_Position + " 1 " + Traduction.rs_Annee, Traduction.rs_Position + " 1 " + Traduction.rs_Mois, Traduction.rs_Position + " 1 " + Traduction.rs_Jour }; break;
                // EncodeDateHeure has seven entries: the name, then year, month, day, hours,
                // minutes and seconds labels.
                case EnumFormule.EncodeDateHeure: rslt = new[] { "EncodeDateHeure", Traduction.rs_Annee, Traduction.rs_Mois, Traduction.rs_Jour, Traduction.rs_Heures, Traduction.rs_Minutes, Traduction.rs_Secondes }; break;
                case EnumFormule.TimeOf: rslt = new[] { "TimeOf", Traduction.rs_Date_Heure }; break;
                case EnumFormule.HourOf: rslt = new[] { "HourOf", Traduction.rs_Date_Heure }; break;
                case EnumFormule.MinuteOf: rslt = new[] { "MinuteOf", Traduction.rs_Date_Heure }; break;
                case EnumFormule.MinuteOfTheDay: rslt = new[] { "MinuteOfTheDay", Traduction.rs_Date_Heure }; break;
                case EnumFormule.SecondOf: rslt = new[] { "SecondOf", Traduction.rs_Date_Heure }; break;
                case EnumFormule.MilliSecondOf: rslt = new[] { "MilliSecondOf", Traduction.rs_Date_Heure }; break;
                case EnumFormule.SecondOfTheHour: rslt = new[] { "SecondOfTheHour", Traduction.rs_Date_Heure }; break;
                // HourSpan, MinuteSpan and SecondSpan repeat the Span tail shape with date-time
                // labels instead of date labels.
                case EnumFormule.HourSpan: rslt = new[] { "HourSpan", Traduction.rs_Date_Heure + ",", Traduction.rs_Date_Heure + ";" }; break;
                case EnumFormule.MinuteSpan: rslt = new[] { "MinuteSpan", Traduction.rs_Date_Heure + ",", Traduction.rs_Date_Heure + ";" }; break;
                case EnumFormule.SecondSpan: rslt = new[] { "SecondSpan", Traduction.rs_Date_Heure + ",", Traduction.rs_Date_Heure + ";" }; break;
                // IncHour, IncMinute and IncSecond mirror the date Inc kinds, each with its own
                // count label.
                case EnumFormule.IncHour: rslt = new[] { "IncHour", Traduction.rs_Date_Heure, Traduction.rs_Nb_Heure }; break;
                case EnumFormule.IncMinute: rslt = new[] { "IncMinute", Traduction.rs_Date_Heure, Traduction.rs_Nb_Minute }; break;
                case EnumFormule.IncSecond: rslt = new[] { "IncSecond", Traduction.rs_Date_Heure, Traduction.rs_Nb_Seconde }; break;
                // TimeToStr and TimeToNum take the time label, a different member from the
                // date-time label used by TimeOf and its siblings.
                case EnumFormule.TimeToStr: rslt = new[] { "TimeToStr", Traduction.rs_Heure }; break;
                case EnumFormule.TimeToNum: rslt = new[] { "TimeToNum", Traduction.rs_Heure }; break;
                // And and Or use the three-entry tail built from the test label, the same shape as
                // Concat.
                case EnumFormule.And: rslt = new[] { "And", Traduction.rs_Test + ",", Traduction.rs_Test + ";", ";" }; break;
                // The BoolTo conversions each take only the boolean label.
                case EnumFormule.BoolToStr: rslt = new[] { "BoolToStr", Traduction.rs_Booleen }; break;
                case EnumFormule.BoolToFloat: rslt = new[] { "BoolToFloat", Traduction.rs_Booleen }; break;
                case EnumFormule.BoolToInt: rslt = new[] { "BoolToInt", Traduction.rs_Booleen }; break;
                // CaseWhen has seven entries: test and value labels with ",", test and value
                // labels with ";", a bare ";", then a default-value label with nothing appended.
                // It is the only kind here with an entry after the ";" tail.
                case EnumFormule.CaseWhen: rslt = new[] { "CaseWhen", Traduction.rs_Test + ",", Traduction.rs_Valeur + ",", Traduction.rs_Test + ";", Traduction.rs_Valeur + ";", ";", Traduction.rs_ValeurParDefaut }; break;
                case EnumFormule.False: rslt = new[] { "False" }; break;
                // If takes a test label with no suffix, then two value labels ending in "," and
                // ";".
                case EnumFormule.If: rslt = new[] { "If", Traduction.rs_Test, Traduction.rs_Valeur + ",", Traduction.rs_Valeur + ";" }; break;
                case EnumFormule.IsNull: rslt = new[] { "IsNull", Traduction.rs_Valeur }; break;
                case EnumFormule.Not: rslt = new[] { "Not", Traduction.rs_Test }; break;
                // Null is the only kind whose name is all lowercase: "null", not "Null". Code that
                // compares names case-sensitively must use that exact text.
                case EnumFormule.Null: rslt = new[] { "null" }; break;
                case EnumFormule.NullString: rslt = new[] { "NullString" }; break;
                case EnumFormule.NullDate: rslt = new[] { "NullDate" }; break;
                case EnumFormule.Or: rslt = new[] { "Or", Traduction.rs_Test + ",", Traduction.rs_Test + ";", ";" }; break;
                case EnumFormule.True: rslt = new[] { "True" }; break;
                // The kinds from ConnexionName through Bracket2 take no labels, so each array has
                // just the name.
                case EnumFormule.ConnexionName: rslt = new[] { "ConnexionName" }; break;
                case EnumFormule.DatabaseName: rslt = new[] { "DatabaseName" }; break;
                case EnumFormule.Date: rslt = new[] { "Date" }; break;
                case EnumFormule.ETLDate: rslt = new[] { "ETLDate" }; break;
                case EnumFormule.ETLDateOK: rslt = new[] { "ETLDateOK" }; break;
                case EnumFormule.Inc: rslt = new[] { "Inc" }; break;
                case EnumFormule.ModelFullName: rslt = new[] { "ModelFullName" }; break;
                case EnumFormule.ModelName: rslt = new[] { "ModelName" }; break;
                case EnumFormule.Now: rslt = new[] { "Now" }; break;
                case EnumFormule.Quote: rslt = new[] { "Quote" }; break;
                case EnumFormule.Bracket1: rslt = new[] { "Bracket1" }; break;
                case EnumFormule.Bracket2: rslt = new[] { "Bracket2" }; break;
                // PreviousRecord takes a single field label.
                case EnumFormule.PreviousRecord: rslt = new[] { "PreviousRecord", Traduction.rs_Champ }; break;
                // The SQL kinds, with and without the Agrege suffix, all share the one
                // rs_TexteFormuleSql label and differ only in the name.
                case EnumFormule.SQLString: rslt = new[] { "SQLString", Traduction.rs_TexteFormuleSql }; break;
                case EnumFormule.SQLInteger: rslt = new[] { "SQLInteger", Traduction.rs_TexteFormuleSql }; break;
                case EnumFormule.SQLFloat: rslt = new[] { "SQLFloat", Traduction.rs_TexteFormuleSql }; break;
                case EnumFormule.SQLDate: rslt = new[] { "SQLDate", Traduction.rs_TexteFormuleSql }; break;
                case EnumFormule.SQLDateTime: rslt = new[] { "SQLDateTime", Traduction.rs_TexteFormuleSql }; break;
                case EnumFormule.SQLTime: rslt = new[] { "SQLTime", Traduction.rs_TexteFormuleSql }; break;
                case EnumFormule.SQLBoolean: rslt = new[] { "SQLBoolean", Traduction.rs_TexteFormuleSql }; break;
                case EnumFormule.SQLStringAgrege: rslt = new[] { "SQLStringAgrege", Traduction.rs_TexteFormuleSql }; break;
                case EnumFormule.SQLIntegerAgrege: rslt = new[] { "SQLIntegerAgrege", Traduction.rs_TexteFormuleSql }; break;
                case EnumFormule.SQLFloatAgrege: rslt = new[] { "SQLFloatAgrege", Traduction.rs_TexteFormuleSql }; break;
                case EnumFormule.SQLDateAgrege: rslt = new[] { "SQLDateAgrege", Traduction.rs_TexteFormuleSql }; break;
                case EnumFormule.SQLDateTimeAgrege: rslt = new[] { "SQLDateTimeAgrege", Traduction.rs_TexteFormuleSql }; break;
                case EnumFormule.SQLTimeAgrege: rslt = new[] { "SQLTimeAgrege", Traduction.rs_TexteFormuleSql }; break;
                case EnumFormule.SQLBooleanAgrege: rslt = new[] { "SQLBooleanAgrege", Traduction.rs_TexteFormuleSql }; break;
                // Unlike the SQL kinds, each Excel kind uses its own label matched to its type:
                // text, integer, decimal, date, date-time, time or boolean.
                case EnumFormule.ExcelString: rslt = new[] { "ExcelString", Traduction.rs_TexteFormuleExcel }; break;
                case EnumFormule.ExcelInteger: rslt = new[] { "ExcelInteger", Traduction.rs_EntierFormuleExcel }; break;
                case EnumFormule.ExcelFloat: rslt = new[] { "ExcelFloat", Traduction.rs_DecimalFormuleExcel }; break;
                case EnumFormule.ExcelDate: rslt = new[] { "ExcelDate", Traduction.rs_DateFormuleExcel }; break;
                case EnumFormule.ExcelDateTime: rslt = new[] { "ExcelDateTime", Traduction.rs_DateHeureFormuleExcel }; break;
                case EnumFormule.ExcelTime: rslt = new[] { "ExcelTime", Traduction.rs_HeureFormuleExcel }; break;
                case EnumFormule.ExcelBoolean: rslt = new[] { "ExcelBoolean", Traduction.rs_BooleenFormuleExcel }; break;
                // The Zone kinds follow the Excel scheme, with a separate label for each type.
                case EnumFormule.ZoneString: rslt = new[] { "ZoneString", Traduction.rs_TexteZone }; break;
                case EnumFormule.ZoneInteger: rslt = new[] { "ZoneInteger", Traduction.rs_EntierZone }; break;
                case EnumFormule.ZoneFloat: rslt = new[] { "ZoneFloat", Traduction.rs_DecimalZone }; break;
                case EnumFormule.ZoneDate: rslt = new[] { "ZoneDate", Traduction.rs_DateZone }; break;
                case EnumFormule.ZoneDateTime: rslt = new[] { "ZoneDateTime", Traduction.rs_DateHeureZone }; break;
                case EnumFormule.ZoneTime: rslt = new[] { "ZoneTime", Traduction.rs_HeureZone }; break;
                case EnumFormule.ZoneBoolean: rslt = new[] { "ZoneBoolean", Traduction.rs_BooleenZone }; break;
                // All seven Attribut kinds share the rs_Attribut label, so only the name shows the
                // type.
                case EnumFormule.AttributString: rslt = new[] { "AttributString", Traduction.rs_Attribut }; break;
                case EnumFormule.AttributInteger: rslt = new[] { "AttributInteger", Traduction.rs_Attribut }; break;
                case EnumFormule.AttributFloat: rslt = new[] { "AttributFloat", Traduction.rs_Attribut }; break;
                case EnumFormule.AttributDate: rslt = new[] { "AttributDate", Traduction.rs_Attribut }; break;
                case EnumFormule.AttributDateTime: rslt = new[] { "AttributDateTime", Traduction.rs_Attribut }; break;
                case EnumFormule.AttributTime: rslt = new[] { "AttributTime", Traduction.rs_Attribut }; break;
                case EnumFormule.AttributBoolean: rslt = new[] { "AttributBoolean", Traduction.rs_Attribut }; break;
                // All seven Variable kinds share the rs_Variable label, the same way as the
                // Attribut kinds.
                case EnumFormule.VariableString: rslt = new[] { "VariableString", Traduction.rs_Variable }; break;
                case EnumFormule.VariableInteger: rslt = new[] { "VariableInteger", Traduction.rs_Variable }; break;
                case EnumFormule.VariableFloat: rslt = new[] { "VariableFloat", Traduction.rs_Variable }; break;
                case EnumFormule.VariableDate: rslt = new[] { "VariableDate", Traduction.rs_Variable }; break;
                case EnumFormule.VariableDateTime: rslt = new[] { "VariableDateTime", Traduction.rs_Variable }; break;
                case EnumFormule.VariableTime: rslt = new[] { "VariableTime", Traduction.rs_Variable }; break;
                case EnumFormule.VariableBoolean: rslt = new[] { "VariableBoolean", Traduction.rs_Variable }; break;
                // IsDateTime, IsFloat and IsInterger each take the text label. The names are
                // written exactly as they appear in the enum.
                case EnumFormule.IsDateTime: rslt = new[] { "IsDateTime", Traduction.rs_Texte }; break;
                case EnumFormule.IsFloat: rslt = new[] { "IsFloat", Traduction.rs_Texte }; break;
                case EnumFormule.IsInterger: rslt = new[] { "IsInterger", Traduction.rs_Texte }; break;
                // RegExp takes text and pattern labels. The extract and replace variants below add
                // a third label.
                case EnumFormule.RegExp: rslt = new[] { "RegExp", Traduction.rs_Texte, Traduction.rs_RegExp }; break;
                // RegExpExtract and RegExpExtract3Params both produce "RegExpExtract" with four
                // entries. They differ only in the third label: rs_IndexOptionnel here, rs_Index
                // below. Name and length alone cannot tell them apart.
                case EnumFormule.RegExpExtract: rslt = new[] { "RegExpExtract", Traduction.rs_Texte, Traduction.rs_RegExp, Traduction.rs_IndexOptionnel }; break;
                case EnumFormule.RegExpExtract3Params: rslt = new[] { "RegExpExtract", Traduction.rs_Texte, Traduction.rs_RegExp, Traduction.rs_Index }; break;
                case EnumFormule.RegExpReplace: rslt = new[] { "RegExpReplace", Traduction.rs_Texte, Traduction.rs_RegExp, Traduction.rs_TexteAlternatif }; break;
                // MunicipalityNameExist and PostalCodeExist each take one label. MunicipalityExist
                // and DepartmentNumberOfMunicipality take municipality name then postal code.
                case EnumFormule.MunicipalityNameExist: rslt = new[] { "MunicipalityNameExist", Traduction.rs_NomCommune }; break;
                case EnumFormule.PostalCodeExist: rslt = new[] { "PostalCodeExist", Traduction.rs_CodePostal }; break;
                case EnumFormule.MunicipalityExist: rslt = new[] { "MunicipalityExist", Traduction.rs_NomCommune, Traduction.rs_CodePostal }; break;
                case EnumFormule.DepartmentNumberOfMunicipality: rslt = new[] { "DepartmentNumberOfMunicipality", Traduction.rs_NomCommune, Traduction.rs_CodePostal }; break;
                // DepartmentNameExist1Param and DepartmentNameExist share the name
                // "DepartmentNameExist". The hint shown depends on which enum value is passed in:
                // the second adds a country label with ",France" appended to it.
                case EnumFormule.DepartmentNameExist1Param: rslt = new[] { "DepartmentNameExist", Traduction.rs_NomDepartement }; break;
                case EnumFormule.DepartmentNameExist: rslt = new[] { "DepartmentNameExist", Traduction.rs_NomDepartement, Traduction.rs_NomPays + ",France" }; break;
                // The department lookups here take a single label, either a department number or a
                // name.
                case EnumFormule.DepartmentNumberExist: rslt = new[] { "DepartmentNumberExist", Traduction.rs_NumeroDepartement }; break;
                case EnumFormule.DepartmentNameFromNumber: rslt = new[] { "DepartmentNameFromNumber", Traduction.rs_NumeroDepartement }; break;
                case EnumFormule.DepartmentNumberFromName: rslt = new[] { "DepartmentNumberFromName", Traduction.rs_NomDepartement }; break;
                case EnumFormule.PrefectureOfDepartment: rslt = new[] { "PrefectureOfDepartment", Traduction.rs_NumeroDepartement }; break;
                // RegionNameExist1Param and RegionNameExist follow the same pair pattern as the
                // department kinds: one shared name, and the longer form adds a country label with
                // ",France" appended.
                case EnumFormule.RegionNameExist1Param: rslt = new[] { "RegionNameExist", Traduction.rs_NomRegion }; break;
                case EnumFormule.RegionNameExist: rslt = new[] { "RegionNameExist", Traduction.rs_NomRegion, Traduction.rs_NomPays + ",France" }; break;
                case EnumFormule.RegionOfDepartment: rslt = new[] { "RegionOfDepartment", Traduction.rs_NumeroDepartement }; break;
                // The country kinds each take only the country-name label.
                case EnumFormule.CountryNameExist: rslt = new[] { "CountryNameExist", Traduction.rs_NomPays }; break;
                case EnumFormule.CapitalOfCountry: rslt = new[] { "CapitalOfCountry", Traduction.rs_NomPays }; break;
                case EnumFormule.NormalizeCountry: rslt = new[] { "NormalizeCountry", Traduction.rs_NomPays }; break;
                // NormalizeRegion and NormalizeDepartment each come in a one-label form and a form
                // that adds the country label with ",France". Both forms share the same name.
                case EnumFormule.NormalizeRegion1Param: rslt = new[] { "NormalizeRegion", Traduction.rs_NomRegion }; break;
                case EnumFormule.NormalizeRegion: rslt = new[] { "NormalizeRegion", Traduction.rs_NomRegion, Traduction.rs_NomPays + ",France" }; break;
                case EnumFormule.NormalizeDepartment1Param: rslt = new[] { "NormalizeDepartment", Traduction.rs_NomDepartement }; break;
                case EnumFormule.NormalizeDepartment: rslt = new[] { "NormalizeDepartment", Traduction.rs_NomDepartement, Traduction.rs_NomPays + ",France" }; break;
                // NormalizeMunicipality3Param has four entries and NormalizeMunicipality has five,
                // the extra one being the country label with ",France". Both produce the name
                // "NormalizeMunicipality".
                case EnumFormule.NormalizeMunicipality3Param: rslt = new[] { "NormalizeMunicipality", Traduction.rs_NomCommune, Traduction.rs_CodePostal, Traduction.rs_ForcerCorrection }; break;
                case EnumFormule.NormalizeMunicipality: rslt = new[] { "NormalizeMunicipality", Traduction.rs_NomCommune, Traduction.rs_CodePostal, Traduction.rs_ForcerCorrection, Traduction.rs_NomPays + ",France" }; break;
                case EnumFormule.MunicipalityNameFromPostalCode: rslt = new[] { "MunicipalityNameFromPostalCode", Traduction.rs_CodePostal }; break;
                // TelbeZa takes the text label. The two Latlon kinds below take only the field
                // label.
                case EnumFormule.TelbeZa: rslt = new[] { "TelbeZa", Traduction.rs_Texte }; break;
                case EnumFormule.LatlonVersPays: rslt = new[] { "LatlonVersPays", Traduction.rs_Champ }; break;
                case EnumFormule.LatlonVersVille: rslt = new[] { "LatlonVersVille", Traduction.rs_Champ }; break;
                case EnumFormule.VilleVersPays: rslt = new[] { "VilleVersPays", Traduction.rs_NomCommune }; break;
                // VilleVersCpDansPays lists the field label before the municipality-name label.
                // VilleVersPays above takes only the municipality-name label.
                case EnumFormule.VilleVersCpDansPays: rslt = new[] { "VilleVersCpDansPays", Traduction.rs_Champ, Traduction.rs_NomCommune }; break;
            }
            // If no case matched, rslt is still null and a one-element array with an empty string
            // is returned instead. Callers can therefore read index 0 without a null or length
            // check, but they get "" as the name for such values.
            return rslt ?? new[] { string.Empty };
        }
    }
}
