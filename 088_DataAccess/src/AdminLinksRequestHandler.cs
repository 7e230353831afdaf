/*
 * Builds an Admin API request address for a property's links or for a single named item, then
 * hands it to the shared request path in AnalyticsRequestHandler. The operation input, shortened
 * by a fixed prefix length, becomes the last path segment. The parent or name filter comes from
 * the AnalyticsRequestBuilder stored under attrBuilder in the context's state store. A name filter
 * addresses one item and skips paging, while a parent or propertyid filter lists a collection and
 * may add pageSize and pageToken parameters.
 */
using DataAccess;
using System;
using System.Xml.Serialization;


namespace DataAccess
{
	internal partial class AdminLinksRequestHandler : AnalyticsRequestHandler, CacheHandlerBase
	{
		private DisposableRegistry stateStore = null;
		public virtual string GetDefaultSuffix()
		{
			return null;
		}
		public virtual void SendAdminRequest(CacheContext context)
		{
			string url = AnalyticsRequestHandler.AdminApiUrl;
			bool isSingleItem = false;
			string operation = context.GetInput("operation");
			// Drops as many leading characters as "googleanalytics" has (15), and keeps the rest
			// as the path segment and the element name.
			operation = StringSlicer.Substring(operation, "googleanalytics".Length);
			TextBuffer path = new TextBuffer();
			this.stateStore = (DisposableRegistry)context.GetObject("statestore");
			KeyValueMap<string, ColumnFilter> filters = ((AnalyticsRequestBuilder)this.stateStore.FindHandler("attrBuilder")).GetFilterMap();
			if ((filters.GetCount() == 0))
			{
				if (StringUtil.EqualsIgnoreCase(operation, "GoogleAdsLinks") || StringUtil.EqualsIgnoreCase(operation, "FirebaseLinks"))
				{
					throw new ProviderException("", "Attribute \'Parent\' is required to query the table.");
				}
				throw new ProviderException("", "Attribute \'Parent\' or \'Name\' are required to query the table.");
			}                ;
			if ((filters.ContainsKey("name")))
			{
				url += filters.Get("name").GetValue();
				isSingleItem = true;
				// Set in both filter branches, so a 404 from the server is raised by SendRequest
				// as KeyNotFoundException.
				this.IsSingleEntity = true;
			}
			else if ((filters.ContainsKey("parent") || filters.ContainsKey("propertyid")))
			{
				string parent = "";
				// propertyid wins when both propertyid and parent are set. A bare ID such as 123
				// becomes properties/123.
				if (filters.ContainsKey("propertyid"))
				{
					parent = filters.Get("propertyid").GetValue();
				}
				else
				{
					parent = filters.Get("parent").GetValue();
				}                    ;
				if (!parent.Contains("properties/"))
				{
					parent = "properties/" + parent;
				}                    ;
				if (StringUtil.ContainsText(parent, "accounts/", true))
				{
					parent = StringUtil.ReplaceText(parent, "accounts/", "");
				}                    ;
				path.Append(parent);
				path.Append("/").Append(operation);
				this.IsSingleEntity = true;
			}                ;
			if (!isSingleItem)
			{
				if (!StringUtil.IsNullOrEmpty(context.GetInput("maxresults")))
				{
					if (path.GetLength() > 0)
					{
						path.Append("?");
					}                    ;
					path.Append("pageSize=").Append(StringUtil.UrlEncode(context.GetInput("maxresults")));
				}                ;
				if (!StringUtil.IsNullOrEmpty(context.GetInput("nextPageToken")))
				{
					if (path.GetLength() > 0)
					{
						// With both inputs set, the query reads ?pageSize=50&pageToken=T. With
						// only a token set, the query starts with ?pageToken=.
						path.Append(StringUtil.IsNullOrEmpty(context.GetInput("maxresults")) ? "?" : "&");
					}                    ;
					path.Append("pageToken=").Append(StringUtil.UrlEncode(context.GetInput("nextPageToken")));
				}                ;
			}                ;
			if (path.GetLength() > 0)
			{
				url += path.ToString();
			}                ;
			// A single item passes an empty element name, so the parser is not pointed at a
			// collection array.
			this.ExecuteRequest(context, url, isSingleItem ? "" : operation);
		}
		public AdminLinksRequestHandler() : base()
		{
		}
	}
}
