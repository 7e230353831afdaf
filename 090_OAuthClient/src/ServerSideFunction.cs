/*
 * A function the engine leaves to the server: Evaluate always returns null, IsServerSideFunction
 * is true, and the aggregate flag comes from the constructor and is false by default.
 */
using EvdeFen.Sql;

namespace OAuthClient
{
	internal sealed class ServerSideFunction: SqlFunctionBase
	{
		private bool isAggregate;

		public ServerSideFunction(string name, int returnDataType, int minArgs, int maxArgs)
			: this(name, returnDataType, minArgs, maxArgs, false)
		{
		}

		public ServerSideFunction(string name, int returnDataType, int minArgs, int maxArgs, bool isAggregate)
			: base(name, returnDataType, minArgs, maxArgs)
		{
			this.isAggregate = isAggregate;
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			return null;
		}

		public override bool IsServerSideFunction()
		{
			return true;
		}

		public override bool IsAggregateFunction()
		{
			return isAggregate;
		}
	}
}
