namespace DataAccess
{
	/// <summary>
	/// A catch keyword of a script or try block (ScriptElement and TryElement keep them among their children): x hands it
	/// the error, running it (HandleQuery, under TryElement's name XtB) handles the error when its code matches, D tells
	/// whether it did. 090's twin is CatchNode (SetPendingException, Execute, IsCaught).
	/// </summary>
	internal interface IExceptionProcessor : IQueryHandler
	{
		void x(ProviderException error);

		void XtB(ExecutionContext context);

		bool D();
	}
}
