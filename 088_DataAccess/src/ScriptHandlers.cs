namespace DataAccess
{
	/// <summary>The compiled form of a keyword's children, first, last or finally part, run in the place of the parsed
	/// children (ScriptElement, EnumerateNode: the execFirst/execChildren/execLast methods that the emitted code passes as
	/// delegates).</summary>
	internal delegate void ExecuteHandler(ExecutionContext context);

	/// <summary>The compiled form of a script's exception processors: whether the error was handled.</summary>
	internal delegate bool ExceptionHandler(ProviderException error, ExecutionContext context);
}
