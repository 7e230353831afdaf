namespace DataAccess
{
	internal partial class ConnectionWrapper
	{
		// The attribute count beside a(i) and w(i) (ga12a): XmlStreamBase and XmlStreamAggregate loop a step's attributes to n().
		public int n() { return GetAttributeCount(); }

		// A setting asked by its text ("HasXPath=" + path), QueryValue (SetConfig's): NavigatorWrapper.HasXPath reads the answer as a bool,
		// as 087's navigator asks tk("HasXPath=" + xpath).
		public string Query(string setting) { return QueryValue(setting); }
	}
}
