/*
 * Builds a date from year, month and day arguments. Any null part returns null, and out-of-range
 * parts throw before the DateTimeParts constructor runs.
 */
namespace ODataProvider
{
    internal class DateFromPartsFunction : SqlFunctionBase
    {
        public DateFromPartsFunction() : base("DATEFROMPARTS", 5, 3, 3)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1]) || IsNullArgument(args[2]))
            {
                return null;
            }
            // Each part falls back to 0 when the converter uses its default. That value fails the
            // month and day checks but passes the year check.
            int year = SqlFunctionBase.converter.GetValueAsInt(args[0], 0);
            int month = SqlFunctionBase.converter.GetValueAsInt(args[1], 0);
            int day = SqlFunctionBase.converter.GetValueAsInt(args[2], 0);
            if (year < 0)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Year is not a valid value."), new object[0]);
            }
            if (month < 1 || month > 12)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Month is not a valid value."), new object[0]);
            }
            // Day is checked only against 1 through 31 here, independently of month, so (2023, 2,
            // 30) passes these checks.
            if (day < 1 || day > 31)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Day is not a valid value."), new object[0]);
            }
            return new DateTimeParts(year, month, day);
        }
    }
}
