/*
 * Requests profiles from the Management API. When the nextlink input is set, that address is used
 * as is. Otherwise the url input is used, or an address is built from the account and web property
 * IDs, with ~all for any that are missing.
 */
using DataAccess;
using System.Xml.Serialization;


namespace DataAccess
{
	internal partial class ProfilesRequestHandler : AnalyticsRequestHandler, CacheHandlerBase
	{
		public virtual string GetDefaultSuffix()
		{
			return "";
		}
		public virtual void SendProfilesRequest(CacheContext context)
		{
			string nextLink = context.GetInput("nextlink");
			if (!StringUtil.IsNullOrEmpty(nextLink))
			{
				this.ExecuteRequest(context, nextLink, "");
				return;
			}                ;
			string accountId = context.GetInput("accountid");
			string webPropertyId = context.GetInput("webpropertyid");
			string url = (StringUtil.IsNullOrEmpty(context.GetInput("url")) ? "https://www.googleapis.com/analytics/v3/management/" + "accounts/" + (StringUtil.IsNullOrEmpty(accountId) ? "~all" : accountId) + "/webproperties/" + (StringUtil.IsNullOrEmpty(webPropertyId) ? "~all" : webPropertyId) + "/profiles/" : context.GetInput("url"));
			TextBuffer query = new TextBuffer();
			if (!StringUtil.IsNullOrEmpty(context.GetInput("maxresults")))
			{
				query.Append("max-results=").Append(StringUtil.UrlEncode(context.GetInput("maxresults")));
			}                ;
			// max-results is added only when the address does not already carry it, so a url input
			// with its own max-results keeps it. For example, maxresults 50 appends
			// ?max-results=50.
			if ((query.GetLength() > 0 && !StringUtil.ContainsText(url, "max-results=", true)))
			{
				url = url + "?" + query.ToString();
			}                ;
			this.ExecuteRequest(context, url, "");
		}
		public ProfilesRequestHandler() : base()
		{
		}
	}
}
