namespace OAuthClient
{
	/// <summary>
	/// The local name of a JSON or XML path, for the key and id columns of the relational readers (JsonStreamIndexed;
	/// following its readable twin, 088's PathNames, which 088's JsonToXmlHandler calls at the same places): the last
	/// step of the path; when that step is the wildcard of an array's items (JsonStreamCore.PercentMarker, "%") and
	/// skipWildcard is set, the step before it, followed by separator + "child" when appendSuffix is set.
	/// </summary>
	internal static partial class ColumnNamer
	{
		/// <summary>GetLocalName.</summary>
		public static string E(string path, string separator, bool skipWildcard)
		{
			return D(path, separator, skipWildcard, false);
		}

		/// <summary>GetLocalNameWithSuffix.</summary>
		public static string D(string path, string separator, bool skipWildcard, bool appendSuffix)
		{
			int position = path.LastIndexOf('/');
			string text = StringHelper.S(path, position + 1);
			if (skipWildcard && text.Equals(JsonStreamCore.PercentMarker))
			{
				path = StringHelper.S(path, 0, position);
				position = path.LastIndexOf('/');
				text = StringHelper.S(path, position + 1);
				if (appendSuffix)
				{
					text = text + separator + "child";
				}
			}
			return text;
		}
	}
}
