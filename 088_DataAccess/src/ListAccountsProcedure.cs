/*
 * Builds and sends an accounts request whose form depends on the schema. Under the universal
 * analytics schema, a supplied nextlink is requested as is; otherwise the management accounts URL
 * gets an optional max-results parameter. Under any other schema, the same name-filter and paging
 * rules as ListAccountSummariesProcedure apply against the admin URL.
 */
using EvdeFen.Sql;

namespace DataAccess {
internal class ListAccountsProcedure : AnalyticsRequestHandler, CacheHandlerBase {
	private DisposableRegistry stateStore;

	public string GetDescription() {
		return "";
	}

	public void Execute(CacheContext context) {
		bool hasName = false;
		TextBuffer query = new TextBuffer();
		string url = null;

		if (StringUtil.Iq(context.dN("schema"), AnalyticsRequestHandler.UniversalAnalyticsSchema)) {
			string nextLink = context.dN("nextlink");
			if (!StringUtil.IsNullOrEmpty(nextLink)) {
				// The nextlink is used as the whole request URL, so max-results is not added to
				// it.
				this.ExecuteRequest(context, nextLink, "");
				return;
			}

			url = AnalyticsRequestHandler.ManagementApiUrl + "accounts";

			if (!StringUtil.IsNullOrEmpty(context.dN("maxresults"))) {
				query.Append("max-results=").Append(StringUtil.aQ(context.dN("maxresults")));
			}
		} else {
			stateStore = (DisposableRegistry) context.dH("statestore");

			AnalyticsRequestBuilder builder = (AnalyticsRequestBuilder)(object) stateStore.FindHandler("attrBuilder");

			if (builder != null) {
				KeyValueMap<string, ColumnFilter> filters = builder.GetFilterMap();

				if (filters != null && filters.ContainsKey((object) "name")) {
					url = AnalyticsRequestHandler.AdminApiUrl + filters.J("name").GetValue();
					hasName = true;
				}
			}

			if (!hasName) {
				url = AnalyticsRequestHandler.AdminApiUrl + "accounts";

				if (!StringUtil.IsNullOrEmpty(context.dN("maxresults"))) {
					query.Append("pageSize=").Append(StringUtil.aQ(context.dN("maxresults")));
				}

				if (!StringUtil.IsNullOrEmpty(context.dN("nextPageToken"))) {
					if (query.GetLength() > 0) {
						query.Append("&");
					}

					query.Append("pageToken=").Append(StringUtil.aQ(context.dN("nextPageToken")));
				}
			}
		}

		// Both branches share this step. The query string is attached only when some parameter was
		// added, giving for example accounts?pageSize=10.
		if (query.GetLength() > 0) {
			url = url + "?" + query.ToString();
		}

		this.ExecuteRequest(context, url, hasName ? "" : "accounts");
	}
}

}
