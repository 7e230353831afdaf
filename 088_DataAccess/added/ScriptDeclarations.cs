namespace DataAccess
{
	// Types of the script engine and the session layer that no part holds, declared for the interfaces of DataAccess.StructsAndInterfaces.cs and
	// DataAccess.DelegatesAndInterfaces.cs that name them (IDocumentContext, IQueryHandler, IResultApplier, ISessionOperations, ...): no file in the
	// build calls a member of them, so they hold none (each is partial). Without
	// the first, the callers' ExecutionContext bound to System.Threading.ExecutionContext.

	/// <summary>The run context of a script (the items, inputs and outputs of an operation being run).</summary>
	internal partial class ExecutionContext
	{
	}

	/// <summary>The code writer of the script compiler (IQueryHandler.HandleCommand).</summary>
	internal partial class CodeEmitter
	{
	}

	/// <summary>The context of a change session (the session callbacks of DataAccess.DelegatesAndInterfaces.cs).</summary>
	internal partial class SessionContext
	{
	}

	/// <summary>The state of a change session (ISessionState.GetState).</summary>
	internal partial class SessionState
	{
	}
}
