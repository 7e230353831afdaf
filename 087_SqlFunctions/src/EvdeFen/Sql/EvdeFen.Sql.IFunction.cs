namespace EvdeFen.Sql
{
	/// <summary>
	/// IFunction interface for all builtin and dynamically added functions.
	/// </summary>
	public interface IFunction
	{
		/// <summary>
		/// Do the function calc.
		/// </summary>
		/// <param name="ctx">function context</param>
		/// <param name="parameters">function parameter</param>
		object Evaluate(FunctionEvaluationContext ctx, object[] parameters);
		/// <summary>
		/// validate function arguments, also return the function place holder of the function portion
		/// </summary>
		/// <param name="args">arguments</param>
		/// <returns>the function argument placeholder of the function portion</returns>
		IFunctionArg Prepare(IFunctionArg[] args);
		/// <summary>
		/// Get the name of the function
		/// </summary>
		/// <returns>the name of the function</returns>
		string GetName();
		/// <summary>
		/// Get the return type of the function
		/// </summary>
		/// <returns>the return type of the function</returns>
		int GetReturnDataType();
		/// <summary>
		/// Get the max parameters count of the function
		/// </summary>
		/// <returns>the max parameters count of the function</returns>
		int GetMaxArgs();
		/// <summary>
		/// Get the min parameters count of the function
		/// </summary>
		/// <returns>the min parameters count of the function</returns>
		int GetMinArgs();
		/// <summary>
		/// Check where this function should run
		/// </summary>
		/// <returns>true if this function is a server side function, false is a client side function</returns>
		bool IsServerSideFunction();
		/// <summary>
		/// check where this function is a aggregate function
		/// </summary>
		/// <returns>true if this function is a aggregate function, false if not</returns>
		bool IsAggregateFunction();
		/// <summary>
		/// check where this function is pre evaluatable, if function is pre evaluatable, function
		/// will be pre evaluated when compile stage.
		/// </summary>
		/// <returns> true if this function is pre evaluatable, false if not</returns>
		bool IsPreEvaluatable();
	}
}
