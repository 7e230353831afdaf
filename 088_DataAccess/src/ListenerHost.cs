namespace DataAccess
{
	/// <summary>
	/// The script engine's side of an operation's context, 087's OperationContext (SqlFunctions.ScriptOperations.cs), which wraps
	/// the engine's RequestContext: the engine casts the CacheContext it hands out to it and reads its execution context
	/// (Y: MirorelIterator clones it for a query, EngineContext sets its objects, DirectPageResult adds a row listener to
	/// it). 088 holds no maker of a context (its script engine factory JsonKeywordSetFactory is not written), so only the
	/// member its callers call is declared.
	/// </summary>
	internal interface ListenerHost
	{
		ExecutionContext Y();
	}
}
