/*
 * Implements FORMAT, which renders a value with a format string, trying date formatting first and
 * number formatting second. With three arguments, the middle one is the input pattern used to
 * parse a date string. With two, the second argument is the output format. A value that neither
 * route can handle is returned unchanged.
 */
using System;
using System.Globalization;

using EvdeFen.Sql;

namespace ODataProvider {
    internal class FormatFunction : SqlFunctionBase {
        public FormatFunction()
            : base("FORMAT", 16, 2, 3) {
        } // FormatFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            object value = args[0];
            if (IsNullArgument(value)) {
                return null;
            }
            string format = null;
            string inputFormat = null;
            if (args.Length > 2) {
                inputFormat = SqlFunctionBase.converter.GetValueAsString(args[1], null);
                format = SqlFunctionBase.converter.GetValueAsString(args[2], null);
            } else {
                format = SqlFunctionBase.converter.GetValueAsString(args[1], null);
            }
            // A string that fails to parse as a date is not an error here: the empty catch lets it
            // fall through to the numeric attempt.
            if (value is string) {
                try {
                    DateTimeParts date;
                    if (inputFormat != null) {
                        date = DateTimeParts.ParseExact((string) value, inputFormat);
                    } else {
                        date = DateTimeParts.Parse((string) value);
                    }
                    return date.FormatAs(format);
                } catch (Exception) {
                }
            } else {
                if (value is DateTimeParts) {
                    return ((DateTimeParts) value).FormatAs(format);
                }
            }
            decimal number;
            // Parsing uses the invariant culture with NumberStyles.Any, so the decimal point is
            // always '.', while the formatted output follows the current culture.
            if (decimal.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out number)) {
                return number.ToString(format);
            }
            return value;
        } // Evaluate
    } // FormatFunction
}
