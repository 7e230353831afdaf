using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// A function that the driver does not evaluate itself (FunctionResolver's built-in aggregates and, in the
    /// UnregisteredFunction mode, a function the source knows): it runs on the server. The engine folds an aggregate
    /// before it calls it, so an aggregate gives back the value it is handed; any other call is refused.
    /// </summary>
    internal sealed class DummyFunction : SqlFunctionBase
    {
        private readonly bool aggregate;

        public DummyFunction(string name, int returnDataType, int minArgs, int maxArgs) : this(name, returnDataType, minArgs, maxArgs, false)
        {
        }

        public DummyFunction(string name, int returnDataType, int minArgs, int maxArgs, bool aggregate) : base(name, returnDataType, minArgs, maxArgs)
        {
            this.aggregate = aggregate;
        }

        public override bool IsServerSideFunction()
        {
            return true;
        }

        public override bool IsAggregateFunction()
        {
            return aggregate;
        }

        public override bool IsPreEvaluatable()
        {
            return false;
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
        {
            if (aggregate)
            {
                return parameters != null && parameters.Length > 0 ? parameters[0] : null;
            }
            throw new ProviderException("", "The function " + GetName() + " is evaluated by the server, not by the driver.");
        }
    }
}
