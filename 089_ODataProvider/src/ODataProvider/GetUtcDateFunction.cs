/*
 * Implements GETUTCDATE. With no argument it returns SysUtcDateTimeFunction's result; with one, it
 * converts a date string or DateTimeParts value to universal time.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {
    internal class GetUtcDateFunction : SqlFunctionBase {
        public GetUtcDateFunction()
            : base("GETUTCDATE", 6, 0, 1) {
        } // GetUtcDateFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (args != null && args.Length > 0) {
                object value = args[0];
                DateTimeParts date = null;
                if (value is string) {
                    // A string that cannot be parsed is swallowed here, leaving date null.
                    try {
                        date = DateTimeParts.Parse((string) value);
                    } catch (Exception) {
                    }
                } else {
                    if (value is DateTimeParts) {
                        date = (DateTimeParts) value;
                    }
                }
                if (date != null) {
                    return date.ToUniversalTime();
                }
            } else {
                return new SysUtcDateTimeFunction().Evaluate(context, args);
            }
            // Reached when the argument could not be read as a date or was of another type, so the
            // function returns null rather than throwing.
            return null;
        } // Evaluate
    } // GetUtcDateFunction
}
