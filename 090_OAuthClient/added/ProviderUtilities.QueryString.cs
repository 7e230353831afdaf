namespace OAuthClient
{
	// Copy of the query-string builders of src/ProviderUtilities.cs (BuildQueryString .. BuildQueryStringCore, the same
	// code), which is out of the build: OperationParameters calls them. The copy goes when ProviderUtilities.cs builds.
	internal partial class ProviderUtilities
	{
		public static string BuildQueryString(ItemList<NameValuePair> list)
		{
			return BuildEncodedQueryString(list, true);
		}

		public static string BuildEncodedQueryString(ItemList<NameValuePair> list, bool escapeValues)
		{
			return BuildQueryStringWith(list, escapeValues, true);
		}

		public static string BuildQueryStringWith(ItemList<NameValuePair> list, bool escapeValues, bool addQuestionMark)
		{
			return BuildQueryStringCore(list, escapeValues, addQuestionMark, false);
		}

		public static string BuildQueryStringCore(ItemList<NameValuePair> list, bool escapeValues, bool addQuestionMark, bool escapeInLink)
		{
			TextBuilder2 sb = new TextBuilder2("");
			int siz = list.yC();
			if (siz > 0 && addQuestionMark)
			{
				sb.nwd("?");
			}
			for (int i = 0; i < siz; i++)
			{
				sb.nwd(list.bf(i).name + "=");
				if (escapeValues)
				{
					sb.nwd(escapeInLink ? StringUtil2.TZ(list.bf(i).h) : StringUtil2.Tq(list.bf(i).h));
				}
				else
				{
					sb.nwd(list.bf(i).h);
				}
				if (i != siz - 1)
					sb.nwd("&");
			}
			return sb.ToString();
		}
	}
}
