namespace DataAccess
{
	internal partial class ConnectionWrapper
	{
		// A setting asked by its text ("HasXPath=" + path), QueryValue (SetConfig's): NavigatorWrapper.HasXPath reads the answer as a bool,
		// as 087's navigator asks tk("HasXPath=" + xpath).
		public string Query(string setting) { return QueryValue(setting); }
	}
}
