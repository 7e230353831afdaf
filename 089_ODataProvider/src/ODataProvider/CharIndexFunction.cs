/*
 * Finds where the first argument occurs inside the second, optionally starting from a third
 * argument. A null on either side gives null, and an empty string on either side gives -1.
 */
namespace ODataProvider
{
    internal class CharIndexFunction : SqlFunctionBase
    {
        public CharIndexFunction() : base("CHARINDEX", 11, 2, 3)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1]))
            {
                return null;
            }
            string text = SqlFunctionBase.converter.GetValueAsString(args[1], null);
            string searchText = SqlFunctionBase.converter.GetValueAsString(args[0], null);
            if (text.Length == 0 || searchText.Length == 0)
            {
                return -1;
            }
            // The optional start index is parsed from its text form with 0 as default, then
            // clamped into 0..text.Length-1. For a 5-character text, 9 becomes 4 and -3 becomes 0.
            int startIndex = 0;
            if (args.Length > 2)
            {
                startIndex = StringUtil.ParseInt(SqlFunctionBase.converter.GetValueAsString(args[2], null), 0);
                startIndex = System.Math.Min(startIndex, text.Length - 1);
                startIndex = System.Math.Max(startIndex, 0);
            }
            return IndexOfFunction.FindIndex(text, searchText, startIndex);
        }
    }
}
