/*
 * Implements ISDATE, which reports 1 when the text parses as a date and 0 when it does not. It
 * uses an exact pattern when a non-empty second argument supplies one.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {
    internal class IsDateFunction : SqlFunctionBase {
        public IsDateFunction()
            : base("ISDATE", 11, 1, 2) {
        } // IsDateFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return 0;
            }
            string text = SqlFunctionBase.converter.GetValueAsString(args[0], null);
            string format = "";
            if (args.Length > 1) {
                format = SqlFunctionBase.converter.GetValueAsString(args[1], null);
            }
            if (text == null || text.Length <= 0) {
                return "0";
            }
            int result;
            // Only whether the parse throws matters: the parsed value is discarded, and any
            // exception, not only a format error, counts as not a date.
            try {
                if (format != null && format.Length > 0) {
                    DateTimeParts.ParseExact(text, format);
                } else {
                    DateTimeParts.Parse(text);
                }
                result = 1;
            } catch (Exception) {
                result = 0;
            }
            return result;
        } // Evaluate
    } // IsDateFunction
}
