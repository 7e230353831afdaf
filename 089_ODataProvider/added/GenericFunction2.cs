namespace ODataProvider
{
    /// <summary>
    /// OCTET_LENGTH (registered by FunctionRegistry; CHAR_LENGTH passes it what is not a string): the
    /// number of bytes of its argument, a binary's length or the UTF-8 length of the value's text.
    /// </summary>
    internal class GenericFunction2 : SqlFunctionBase
    {
        public GenericFunction2() : base("OCTET_LENGTH", 11, 1, 1)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsNullArgument(args[0]))
            {
                return null;
            }
            if (args[0] is byte[])
            {
                return ((byte[])args[0]).Length;
            }
            return System.Text.Encoding.UTF8.GetByteCount(SqlFunctionBase.converter.GetValueAsString(args[0], ""));
        }
    }
}
