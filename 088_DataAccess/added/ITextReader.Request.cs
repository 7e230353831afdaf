namespace DataAccess
{
	/// <summary>
	/// The request of the web host a script runs under, as IDocumentContext.OpenSection gives it: N, a server variable by name
	/// (ServerModeRules reads SERVER_SOFTWARE; 087's FeatureGate and 090's HostRequest read the same). No part implements the
	/// host's request and ContextProvider gives no context, so nothing answers it (090's HostRequest is abstract likewise).
	/// </summary>
	internal partial interface ITextReader
	{
		string N(string name);
	}
}
