/*
 * Returns a string argument's character count directly. Any other argument, null included, is
 * handed to a fresh GenericFunction2 with the same context and arguments.
 */
namespace ODataProvider
{
    internal class CharLengthFunction : SqlFunctionBase
    {
        public CharLengthFunction() : base("CHAR_LENGTH", 11, 1, 1)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            if (args[0] is string)
            {
                return ((string)args[0]).Length;
            }
            return new GenericFunction2().Evaluate(context, args);
        }
    }
}
