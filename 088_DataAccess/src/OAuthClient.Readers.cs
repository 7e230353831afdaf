namespace DataAccess
{
	/// <summary>The JSON reader under the names OAuthClient's token answer parser calls, one line each.</summary>
	internal partial class JsonDocument
	{
		// Cleared before the next answer is read (087's OAuthSession2 clears its navigator at the same step).
		public void a() { Reset(); }

		// The current node's kind as a name: OAuthClient skips the members whose value is JSON null ("NULL"); the kinds are U()'s.
		public string q()
		{
			switch (U())
			{
				case 0: return "OBJECT";
				case 1: return "ARRAY";
				case 2: return "STRING";
				case 3: return "NUMBER";
				case 4: return "BOOLEAN";
				default: return "NULL";
			}
		}
	}

	/// <summary>The XML reader (ConnectionWrapper) under the names OAuthClient's token answer parser calls, one line each.</summary>
	internal partial class ConnectionWrapper
	{
		// The state of the last document ended before the next answer is read, as XmlTextParser.ParseFragmentCore ends it (FinishParsing) before a new fragment.
		public void q() { Finish(); }

		// The selected element's children (count, name, value): 087's twin reads xmlNavigator.P(), f(i), ta(i) at the same place.
		public int V() { return GetChildCount(); }
		public string J(int index) { return GetChildName(index); }
		public string Lf(int index) { return GetChildValue(index); }
	}
}
