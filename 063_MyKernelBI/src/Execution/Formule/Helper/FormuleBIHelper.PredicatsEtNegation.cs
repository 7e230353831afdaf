/*
 * Translates formula and comparison enums into the text labels and symbols used when writing
 * formulas, and supplies small predicates over those enums. GetFormuleLabel and
 * FormatOperationConvertion are pure lookups that throw for any value without a case.
 * FormulePositive maps each negated text predicate back to the predicate it negates, and
 * ApplyNegation wraps a built formula in a Not formula only when the filter is marked IsNot. None
 * of these members share state, so they can be called in any order.
 */
using System;
using MyCore.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Formule.Helper
{
    public static partial class FormuleBIHelper
    {
        /// <summary>
        /// Marks of a predicate's text: a lambda parameter written without content.
        /// </summary>
        public static class FormulePredicat
        {
            public const string LAMBDA_PARAMETRE_SANS_CONTENU = "_";
        }

        /// <summary>
        /// Gives the label of a formula: for most values a single upper-case name, but Mid yields a
        /// whole expression. Values without a case, including every conversion formula that
        /// IsConversionFormule accepts, reach the default and throw InterneException.
        /// </summary>
        static string GetFormuleLabel (EnumFormule formule)
        {
            switch(formule){
            case EnumFormule.Now :
                return "NOW";
            case EnumFormule.Date :
                return "DATE";
            case EnumFormule.Random :
                return "RANDOM";
            case EnumFormule.DayOf :
                return "DAY_OF";
            case EnumFormule.DayOfTheWeek :
                return "DAY_OF_WEEK";
            case EnumFormule.DayOfTheYear :
                return "DAY_OF_YEAR";
            case EnumFormule.MinuteOf :
                return "MINUTE_OF";
            case EnumFormule.MonthOf :
                return "MONTH_OF";
            case EnumFormule.SecondOf :
                return "SECOND_OF";
            case EnumFormule.YearOf :
                return "YEAR_OF";
            case EnumFormule.HourOf :
                return "HOUR_OF";
            case EnumFormule.Mid :
                // Mid gets no single name: its result is a composite IF template built from
                // LENGTH, Substr and Left, holding the positional placeholders {0}, {1} and {2},
                // so unlike every other case the returned string is a template rather than a
                // function name.
                string lengthFunction = "LENGTH";
                string substrFunction = "Substr";
                string leftFunction = "Left";
                string absExpression = "IABS("+substrFunction+"({0},{1}-1,"+lengthFunction+"))";
                string ifExpression = "IF({1}<IDEC({2})|" +leftFunction+ "="+leftFunction+"({0},1),1,0),"+ substrFunction + ",Str({0}*0+2,1),"+ lengthFunction + "," + substrFunction + "({0},IDEC({2}),IDEC({1}))";
                return "IF("+absExpression+","+ifExpression+")";
            case EnumFormule.Trim :
                return "TRIM";
            case EnumFormule.Length :
                return "LENGTH";
            case EnumFormule.Concat :
                return "CONCAT";
            case EnumFormule.Ceil :
                return "CEIL";
            case EnumFormule.Mod :
                return "MOD";
            case EnumFormule.Round :
                return "ROUND";
            case EnumFormule.RoundTo :
                return "ROUNDTO";
            case EnumFormule.Trunc :
                return "TRUNC";
            case EnumFormule.TruncTo :
                return "TRUNCTO";
            case EnumFormule.IncDay :
                return "INCDAY";
            case EnumFormule.IncMonth :
                return "INCMONTH";
            case EnumFormule.Left :
                return "LEFT";
            case EnumFormule.Right :
                return "RIGHT";
            case EnumFormule.Search :
                return "SEARCH";
            // The three negated text predicates share the label NOT; FormulePositive gives back
            // the positive predicate each one negates.
            case EnumFormule.NotBeginsWith :
            case EnumFormule.NotContains :
            case EnumFormule.NotEndsWith :
                return "NOT";
            case EnumFormule.False:
                return "FALSE";
            case EnumFormule.True:
                return "TRUE";
            default :
                throw new InterneException($"FormuleBIHelper.GetFormuleLabel:{formule} non géré.");
            }
        }
        
        /// <summary>
        /// Maps the six comparison operators to their symbols, with DifferentDe written as
        /// &lt;&gt;; any other operator throws ArgumentOutOfRangeException rather than yielding a
        /// symbol.
        /// </summary>
        public static string FormatOperationConvertion (EnumOperateur operateur)
        {
            switch (operateur)
            {
                case EnumOperateur.EgalA:
                    return "=";
                case EnumOperateur.DifferentDe:
                    return "<>";
                case EnumOperateur.SuperieurStrictA:
                    return ">";
                case EnumOperateur.SuperieurEgalA:
                    return ">=";
                case EnumOperateur.InferieurStrictA:
                    return "<";
                case EnumOperateur.InferieurEgalA:
                    return "<=";
                default:
                    throw new ArgumentOutOfRangeException();
            }            
        }

        /// <summary>
        /// True only for the listed conversions between the Bool, Int, Float, Str, Date, DateTime,
        /// DateSAP and Time kinds; every other formula, including the negated predicates, gives
        /// false.
        /// </summary>
        internal static bool IsConversionFormule (this EnumFormule formule)
        {
            switch(formule){
            case EnumFormule.BoolToStr:
                case EnumFormule.BoolToFloat:
                case EnumFormule.BoolToInt:
                case EnumFormule.DateSAPToDate:
                case EnumFormule.DateTimeToFloat:
                case EnumFormule.DateTimeToStr:
                case EnumFormule.DateToDateSAP:
                case EnumFormule.DateToStr:
                case EnumFormule.FloatToDateTime:
                case EnumFormule.FloatToDate:
                case EnumFormule.FloatToTime:
                case EnumFormule.FloatToStr:
                case EnumFormule.FloatToBool:
                case EnumFormule.IntToStr:
                case EnumFormule.IntToBool:
                case EnumFormule.StrToBool:
                case EnumFormule.StrToDate:
                case EnumFormule.StrToDateTime:
                case EnumFormule.StrToFloat:
                case EnumFormule.StrToInt:
                case EnumFormule.StrToTime:
                case EnumFormule.TimeToStr:
                case EnumFormule.TimeToNum:
                return true;
                default:
                return false;
            }
        }

        /// <summary>
        /// Strips negation from the text and equality predicates: BeginsWith and NotBeginsWith both
        /// give BeginsWith, and likewise for Contains, EndsWith and Equals. Any other value comes
        /// back unchanged, so applying it twice gives the same result as applying it once.
        /// </summary>
        public static EnumFormule FormulePositive( this EnumFormule formule)
        {
            switch (formule)
            {
                case EnumFormule.BeginsWith:
                case EnumFormule.NotBeginsWith:
                    return EnumFormule.BeginsWith;
                case EnumFormule.Contains:
                case EnumFormule.NotContains:
                    return EnumFormule.Contains;
                case EnumFormule.EndsWith:
                case EnumFormule.NotEndsWith:
                    return EnumFormule.EndsWith;
                case EnumFormule.Equals:
                case EnumFormule.NotEquals:
                    return EnumFormule.Equals;
                default:
                    return formule;
            }
        }
                
        /// <summary>
        /// Returns the given formula instance untouched when the filter is not negated; otherwise
        /// returns a new one-parameter Not formula whose operand is that formula, so each call adds
        /// at most one wrapping level.
        /// </summary>
        internal static FormuleBase ApplyNegation (this IFiltreExecutionBase filtre, FormuleBase formule)
        {
            if (!filtre.IsNot){
            return formule;
            }
            return new Formule1Parametre(EnumFormule.Not, formule, null, null);
        }
    }
}
