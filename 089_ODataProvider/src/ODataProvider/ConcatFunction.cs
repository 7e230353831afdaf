/*
 * Joins all arguments as text, in order, through a SqlStringBuilder.
 */
namespace ODataProvider
{
    internal class ConcatFunction : SqlFunctionBase
    {
        public ConcatFunction() : base("CONCAT", 16, 1, -1)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            SqlStringBuilder builder = new SqlStringBuilder();
            for (int i = 0; i < args.Length; i++)
            {
                object value = args[i];
                // One null argument makes the whole result null, so CONCAT('a', NULL, 'b') returns
                // null rather than 'ab', and nothing after it is appended.
                if (IsNullArgument(value))
                {
                    return null;
                }
                builder.Append(SqlFunctionBase.converter.GetValueAsString(value, ""));
            }
            return builder.ToString();
        }
    }
}
