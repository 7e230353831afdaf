namespace EvdeFen.Sql
{
	/// <summary>
	/// The result type that the planner fixed for a function call (the later form of the context, which
	/// 088 holds and 089's EXPR reads): the last value set, or null when none was.
	/// </summary>
	public abstract partial class FunctionEvaluationContext
	{
		private ResultDataType resultDataType;

		public ResultDataType GetFunctionResultDataType()
		{
			return resultDataType;
		}

		public void SetFunctionResultDataType(ResultDataType dataType)
		{
			resultDataType = dataType;
		}
	}
}
