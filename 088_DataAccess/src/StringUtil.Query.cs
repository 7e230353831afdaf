namespace DataAccess
{
	internal static partial class StringUtil
	{
		/// <summary>The name/value pairs of a query: OAuthRedirectHandler reads the callback's query with
		/// V(query, keys, values, 1, {"&amp;", "="}, true), as 087's OAuthCallbackListener splits it at '&amp;' and each pair
		/// at its first '=': the pairs split at separators[0] (empty ones left out when skipEmpty), each at its first
		/// separators[1] (count 1: a value may hold '='), the name into keys and the value (empty without one) into values.</summary>
		public static void V(string text, ObjectList keys, ObjectList values, int count, string[] separators, bool skipEmpty)
		{
			string[] pairs = (text ?? "").Split(separators[0]);
			for (int i = 0; i < pairs.Length; i++)
			{
				if (skipEmpty && pairs[i].Length == 0)
				{
					continue;
				}
				string[] parts = pairs[i].Split(separators[1], count + 1);
				keys.Add(parts[0]);
				values.Add(parts.Length > 1 ? parts[1] : "");
			}
		}

		/// <summary>A value URL-decoded once more: with "&amp;melmetro=true" the callback's values come encoded twice, so
		/// OAuthRedirectHandler decodes them a second time (087's OAuthCallbackListener: decodeTwice).</summary>
		public static string My(string text) { return UrlDecode(text); }
	}
}
