using EvdeFen.Sql;

namespace SqlFunctions
{
	// RequestExecutor's members as OAuthSession2.cs calls them.
	internal partial class RequestExecutor
	{
		public void SetUrl(string value) { body = value; }

		public string GetContentType() { return contentType; }

		public void Reset() { body = null; contentType = ""; }
	}

	internal partial class JsonNavigator
	{
		private static readonly string[] TypeNames = { "OBJECT", "ARRAY", "STRING", "NUMBER", "BOOLEAN", "NULL" };

		// OAuthSession2 skips a token answer's JSON nulls by r() == "NULL" (088's OAuthClient, jsonReader.q() at the same
		// place): the current node's kind by name, as s() gives it (0 object ... 5 null)
		public string r()
		{
			int kind = this.s();
			return kind >= 0 && kind < TypeNames.Length ? TypeNames[kind] : "";
		}
	}

	/// <summary>OAuthSession2's three StringUtil2 helpers, static extensions of EvdeFen.Sql's StringUtil2.</summary>
	internal static class StringUtil2Session
	{
		extension(StringUtil2)
		{
			// 090's StringUtil2.Ji (CopyItem): an item's values copied into another, over values it holds only if overwrite is set
			public static void oy(DataRow2 source, DataRow2 target, bool overwrite)
			{
				if (source == null || target == null)
				{
					return;
				}
				foreach (string name in source.GetNames())
				{
					if (overwrite || target.GetCount(name) == 0 || string.IsNullOrEmpty(target.GetString(name)))
					{
						target.SetText(name, source.GetString(name));
					}
				}
			}

			// 088's StringUtil.IR: a part of the OAuth 1.0 signature key percent-encoded (RFC 5849 3.6), as gD does
			public static string cP(string value, bool oauth)
			{
				return StringUtil2.gD(value);
			}

			// 088's StringUtil.at: OAuth 1.0's percent-encoding of a value (RFC 5849 3.6), as gD does
			public static string gB(string value)
			{
				return StringUtil2.gD(value);
			}
		}
	}
}
