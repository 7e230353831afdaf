namespace ODataProvider
{
    /// <summary>
    /// SYSUTCDATETIME (registered by FunctionRegistry, called by GETUTCDATE and the formula context):
    /// no arguments, the current date and time in UTC, like CURRENT_TIMESTAMP.
    /// </summary>
    internal class SysUtcDateTimeFunction : SqlFunctionBase
    {
        public SysUtcDateTimeFunction() : base("SYSUTCDATETIME", 6, 0, 0)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            return DateTimeParts.Now().ToUniversalTime();
        }
    }
}
