namespace EvdeFen.Sql
{
	/// <summary>
	/// This interface wraps the built in functions on the toolkit engine as well as ones that are provided as
	/// extensions and allows them to registered with the system.
	/// 
	/// Normally you should not need to worry about this as everything is dynamically built up from the classes
	/// in the runtime.
	/// </summary>
	public interface IFunctionResolver
	{
		/// <summary>
		/// resolve a formula
		/// </summary>
		/// <param name="formula" >the formula</param>
		/// <returns> the function</returns>
		IFunction ResolveFunction(SqlFormulaColumn formula);
		/// <summary>
		/// lookup a function 
		/// </summary>
		/// <param name="name"> functionName</param>
		/// <param name="searchOption"> searchOption</param>
		/// <param name="resolvesFunctionBehavior">resolvesFunctionBehavior</param>
		/// <returns> function</returns>
		IFunction Lookup(string name, int searchOption, string resolvesFunctionBehavior);
		/// <summary>
		/// Register a function
		/// </summary>
		/// <param name="function">function</param>
		void Register(IFunction function);
		/// <summary>
		/// Check where to evaluate a formula
		/// </summary>
		/// <param name="table">the table the formula attached to</param>
		/// <param name="formula">formula</param>
		/// <returns> true if server side, false if client side</returns>
		bool IsServerSideFunction(SqlTable table, SqlFormulaColumn formula);
	}
}
