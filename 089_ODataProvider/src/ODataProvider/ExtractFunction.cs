/*
 * Implements EXTRACT, which returns one calendar or clock component of a date-time value. The part
 * name is checked, lowercased and looked up in a static map. The date argument is taken as
 * DateTimeParts directly or converted from its string form, and the matching getter supplies the
 * number.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {
    internal class ExtractFunction : SqlFunctionBase {
        /// <summary>
        /// Maps lowercase part names to DatePart values and is filled once by the static
        /// constructor. Supporting a new part needs an entry here and a case in the switch below.
        /// </summary>
        private static KeyValueMap<string, DatePart> datePartMap;

        public ExtractFunction()
            : base("EXTRACT", 11, 2, 2) {
        } // ExtractFunction

        static ExtractFunction() {
            datePartMap = new KeyValueMap<string, DatePart>();
            datePartMap.Put("year", DatePart.Year);
            datePartMap.Put("month", DatePart.Month);
            datePartMap.Put("day", DatePart.Day);
            datePartMap.Put("hour", DatePart.Hour);
            datePartMap.Put("minute", DatePart.Minute);
            datePartMap.Put("second", DatePart.Second);
        } // ExtractFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            // A null or empty part name throws before the date is examined.
            if (IsNullArgument(args[0]) || SqlFunctionBase.converter.GetValueAsString(args[0], null).Length <= 0) {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The date part cannot be null.", new object[] {
                }), new object[] {
                });
            }
            // Lowercasing lets "YEAR" or "Year" match the "year" key.
            string partName = SqlFunctionBase.converter.GetValueAsString(args[0], null).ToLower();
            // A null or empty date returns null before the name is looked up, so a part of "week"
            // with a null date yields null rather than an error.
            if (IsNullArgument(args[1])) {
                return null;
            }
            DateTimeParts date;
            if (args[1] is DateTimeParts) {
                date = (DateTimeParts) args[1];
            } else {
                string text = SqlFunctionBase.converter.GetValueAsString(args[1], null);
                if (StringUtil.IsNullOrEmpty(text)) {
                    return null;
                }
                date = SqlFunctionBase.converter.GetValueAsMIRORELDateTime(text, new DateTimeParts());
            }
            DatePart part;
            if (datePartMap.ContainsKey(partName)) {
                part = datePartMap.Get(partName);
            } else {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The parameter '{0}' is not supported!", new object[] {
                    partName
                }), new object[] {
                });
            }
            switch (part) {
                case DatePart.Year:
                    return date.GetYear();
                case DatePart.Month:
                    return date.GetMonth();
                case DatePart.Day:
                    return date.GetDay();
                case DatePart.Hour:
                    return date.GetHour();
                case DatePart.Minute:
                    return date.GetMinute();
                case DatePart.Second:
                    return date.GetSecond();
                // Every value the map holds has a case above, so this branch is reached only if
                // the map gains a part without one.
                default:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Invalid date-part string.", new object[] {
                    }), new object[] {
                    });
            }
        } // Evaluate
    } // ExtractFunction
}
