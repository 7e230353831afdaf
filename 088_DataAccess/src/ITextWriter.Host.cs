namespace DataAccess
{
	/// <summary>
	/// The web host's response as IDocumentContext.GetCursor gives it (ScriptElement.Run, AllowDirective.R; 087's HostResponse,
	/// which is abstract likewise): no part implements the host and ContextProvider gives no context.
	/// </summary>
	internal partial interface ITextWriter
	{
		/// <summary>The status code (087's HostResponse.d; ScriptElement.Run keeps a status of 400 and above but 401).</summary>
		int m();

		/// <summary>Sets the status and its text (087's HostResponse.p).</summary>
		void y(int status, string text);

		/// <summary>Ends the response (087's HostResponse.f; ScriptElement.Run after a 401 for a direct request of a local script).</summary>
		void o();
	}

	internal partial interface ITextReader
	{
		/// <summary>The request's path (087's HostRequest.i; ScriptElement.Run names the file requested by it).</summary>
		string V();
	}
}
