/*
 * Reports with 1 or 0 whether the first argument's text contains the second's, ignoring case under
 * the current culture.
 */
namespace ODataProvider
{
    internal class ContainsFunction : SqlFunctionBase
    {
        public ContainsFunction() : base("CONTAINS", 11, 1, 3)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            // A null subject counts as no match and returns 0, while a null search value is
            // rejected with an exception.
            if (IsNullArgument(args[0]))
            {
                return 0;
            }
            if (IsNullArgument(args[1]))
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The parameter is not a valid value."));
            }
            string text = SqlFunctionBase.converter.GetValueAsString(args[0], null);
            string searchText = SqlFunctionBase.converter.GetValueAsString(args[1], null);
            return ContainsIgnoreCase(text, searchText) ? 1 : 0;
        }

        private static bool ContainsIgnoreCase(string text, string searchText)
        {
            // The converter may hand back null text; that case counts as not found instead of
            // reaching IndexOf.
            if (text == null)
            {
                return false;
            }
            return text.IndexOf(searchText, System.StringComparison.CurrentCultureIgnoreCase) > -1;
        }
    }
}
