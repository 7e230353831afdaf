/*
 * Implements FROM_DAYS, which turns a day count into a date by offsetting from the start date
 * built in Evaluate. Counts below that start date's own count are rejected.
 */
using EvdeFen.Sql;

namespace ODataProvider {
    internal class FromDaysFunction : SqlFunctionBase {
        public FromDaysFunction()
            : base("FROM_DAYS", 5, 1, 1) {
        } // FromDaysFunction

        /// <summary>
        /// The day count that the code pairs with the start date built in Evaluate. A count equal
        /// to it maps to that date itself, and 578102 maps to the day after.
        /// </summary>
        private static int gregorianStartDays = 578101;

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            int days = SqlFunctionBase.converter.GetValueAsInt(args[0], 0);
            DateTimeParts date = new DateTimeParts(1582, 10, 15, 0, 0, 0);
            if (days >= gregorianStartDays) {
                date.AddDays(days - gregorianStartDays);
                date.SetKind(1);
                return date;
            }
            // Smaller counts throw. This text has no entry in the ErrorMessages table.
            throw ErrorMessages.CreateException("Function", "The date should not be earlier than 1582-10-15, since the FROM_DAYS function is not reliable for date earlier than 1582-10-15.", new object[] {
            });
        } // Evaluate
    } // FromDaysFunction
}
