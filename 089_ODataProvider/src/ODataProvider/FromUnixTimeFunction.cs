/*
 * Implements FROM_UNIXTIME, which converts a Unix timestamp to DateTimeParts by adding it to the
 * UTC epoch. The optional second argument, true by default, says the timestamp is in seconds
 * rather than milliseconds.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {
    internal class FromUnixTimeFunction : SqlFunctionBase {
        public FromUnixTimeFunction()
            : base("FROM_UNIXTIME", 6, 1, 2) {
        } // FromUnixTimeFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            long timestamp = SqlFunctionBase.converter.GetValueAsLong(args[0], -1);
            bool inSeconds = true;
            if (args.Length > 1) {
                inSeconds = SqlFunctionBase.converter.GetValueAsBoolean(args[1], true);
            }
            // Seconds are scaled to milliseconds, so 86400 becomes 86400000, which lands one day
            // after the epoch.
            if (inSeconds) {
                timestamp *= 1000;
            }
            return FromUnixMilliseconds(timestamp);
        } // Evaluate

        private DateTimeParts FromUnixMilliseconds(long milliseconds) {
            try {
                DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                return new DateTimeParts(epoch.AddMilliseconds((double) milliseconds));
            } catch (Exception ex) {
                // AddMilliseconds throws when the result falls outside DateTime's range, and that
                // message is rethrown as a ConnectorException.
                throw ErrorMessages.CreateException("Function", ex.Message, new object[] {
                });
            }
        } // FromUnixMilliseconds
    } // FromUnixTimeFunction
}
