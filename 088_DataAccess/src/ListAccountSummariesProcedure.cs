/*
 * Requests account summaries from AnalyticsRequestHandler.AdminApiUrl. When the query filters
 * include a name column, its value is appended to the base URL to fetch that one resource, with no
 * paging. Otherwise the accountSummaries collection is requested with optional pageSize and
 * pageToken parameters.
 */
using EvdeFen.Sql;

namespace DataAccess {
internal class ListAccountSummariesProcedure : AnalyticsRequestHandler, CacheHandlerBase {
	private DisposableRegistry stateStore;

	public string GetDescription() {
		return "";
	}

	public void Execute(CacheContext context) {
		bool hasName = false;
		TextBuffer query = new TextBuffer();
		string url = null;
		stateStore = (DisposableRegistry) context.dH("statestore");

		// As in ListAccountsProcedure, an attribute builder may be absent; the unfiltered list is then requested.
		AnalyticsRequestBuilder attrBuilder = (AnalyticsRequestBuilder)(object) stateStore.FindHandler("attrBuilder");
		KeyValueMap<string, ColumnFilter> filters = attrBuilder != null ? attrBuilder.GetFilterMap() : null;

		if (filters != null && filters.ContainsKey((object) "name")) {
			url = AnalyticsRequestHandler.AdminApiUrl + filters.J("name").GetValue();
			hasName = true;
		}

		if (!hasName) {
			url = AnalyticsRequestHandler.AdminApiUrl + "accountSummaries";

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

		if (query.GetLength() > 0) {
			url = url + "?" + query.ToString();
		}

		// An empty last argument is passed for a single named resource, and "accountSummaries" for
		// the list.
		this.ExecuteRequest(context, url, hasName ? "" : "accountSummaries");
	}
}

}
