/*
 * Evaluates SYSTEM_VARIABLE with exactly one argument. For "@@ROWCOUNT" it returns the evaluation
 * context's row index, or null when there is no context or the index is -1 or lower. Any other
 * name gives null.
 */
using EvdeFen.Sql;

namespace OAuthClient
{
	internal sealed class SystemVariableFunction: SqlFunctionBase
	{
		public SystemVariableFunction()
			: base("SYSTEM_VARIABLE", 11, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			if (args != null && args.Length != 0)
			{
				QueryResultState resultState = null;
				if (context != null)
				{
					IDataSession session = (IDataSession)context.GetConnection();
					if (session != null)
					{
						resultState = session.GetEvaluationContext();
					}
				}
				if (StringHelper.i((string)args[0], "@@ROWCOUNT"))
				{
					int rowCount = (resultState != null) ? resultState.GetRowIndex() : (-1);
					if (rowCount <= -1)
					{
						return null;
					}
					return rowCount;
				}
			}
			return null;
		}
	}
}
