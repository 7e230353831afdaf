/*
 * Requests goal definitions from the Management API. When the nextlink input is set, that address
 * is requested as is.
 */
using DataAccess;
using System.Xml.Serialization;


namespace DataAccess
{
	internal partial class GoalsRequestHandler : AnalyticsRequestHandler, CacheHandlerBase
	{
		public virtual string GetDefaultSuffix()
		{
			return "";
		}
		public virtual void SendGoalsRequest(CacheContext context)
		{
			string nextLink = context.GetInput("nextlink");
			if (!StringUtil.IsNullOrEmpty(nextLink))
			{
				this.ExecuteRequest(context, nextLink, "");
				return;
			}                ;
			string accountId = context.GetInput("accountid");
			string webPropertyId = context.GetInput("webpropertyid");
			string profileId = context.GetInput("profileid");
			// Each missing ID becomes ~all, so with no inputs the address covers the goals of all
			// accounts, web properties and profiles.
			string url = AnalyticsRequestHandler.ManagementApiUrl + "accounts/" + (StringUtil.IsNullOrEmpty(accountId) ? "~all" : accountId) + "/webproperties/" + (StringUtil.IsNullOrEmpty(webPropertyId) ? "~all" : webPropertyId) + "/profiles/" + (StringUtil.IsNullOrEmpty(profileId) ? "~all" : profileId) + "/goals/";
			this.ExecuteRequest(context, url, "");
		}
		public GoalsRequestHandler() : base()
		{
		}
	}
}
