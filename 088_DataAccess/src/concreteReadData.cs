/*
 * Builds and sends read requests for analytics endpoints. Each handler pulls its inputs from the
 * CacheContext and assembles either a query-string URL or a JSON body in RequestBody. It then
 * passes the result to ExecuteRequest (URL only) or SendRequest (URL plus serialized body).
 * ApiRequestBase supplies path-based helpers that split comma lists into indexed JSON array
 * entries and normalize dates. Several handlers first check a nextlink value and reuse it as the
 * whole URL for the next page. Missing required inputs raise an exception before any request is
 * sent.
 */
namespace DataAccess {
    /// <summary>
    /// Reads properties from the admin endpoint either by id or by parent account, taking both
    /// values from the filter map of the statestore's "attrBuilder" handler.
    /// </summary>
    internal class PropertiesQuery : AnalyticsRequestHandler, CacheHandlerBase {
        private DisposableRegistry StateStore;

        public string GetTableName() {
            return null;
        }

        public void Execute(CacheContext context) {
            string url = AnalyticsRequestHandler.AdminApiUrl;
            bool isSingle = false;
            TextBuffer query = new TextBuffer();

            this.StateStore = (DisposableRegistry) context.dH("statestore");

            KeyValueMap<string, ColumnFilter> filters = ((AnalyticsRequestBuilder) this.StateStore.FindHandler("attrBuilder")).GetFilterMap();

            // Rejects the query when f() on the filter map gives 0, with a message naming Parent
            // or ID. A map holding only other keys passes this check, matches neither branch
            // below, and requests the bare admin URL plus any paging.
            if (filters.f() == 0) {
                throw new ProviderException("", "Attribute 'Parent' or 'ID' are required to query the table.");
            }

            // An id wins over parent when both are present. The id is lower-cased and gets a
            // "properties/" prefix if it lacks "properties", so "123" becomes "properties/123"
            // appended to the base URL.
            if (filters.ContainsKey("id")) {
                string id = filters.J("id").GetValue().ToLower();
                if (!id.Contains("properties")) {
                    id = "properties/" + id;
                }
                url = url + id;
                isSingle = true;
                this.IsSingleEntity = true;
            } else if (filters.ContainsKey("parent")) {
                url = url + "properties";

                // Parent becomes a list filter: "42" is lower-cased and prefixed to "accounts/42",
                // which produces "filter=parent:accounts/42" in the query string.
                string parent = filters.J("parent").GetValue().ToLower();
                if (!parent.Contains("accounts/")) {
                    parent = "accounts/" + parent;
                }
                query.Append("filter=");
                query.Append("parent:").Append(parent);
                this.IsSingleEntity = true;
            }

            // Paging applies only to list requests. Each parameter is preceded by "&" only when
            // the buffer already holds something, so the first one follows "?" directly.
            if (!isSingle) {
                if (!StringUtil.IsNullOrEmpty(context.dN("maxresults"))) {
                    if (query.GetLength() > 0) {
                        query.Append("&");
                    }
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
                url = url + ("?" + query.ToString());
            }

            // The third argument is "properties" for a list and empty for a single id.
            this.ExecuteRequest(context, url, isSingle ? "" : "properties");
        }
    }

    /// <summary>
    /// Sends a realtime report request for one property, as a JSON body built in RequestBody.
    /// </summary>
    internal class RealtimeReportQuery : ApiRequestBase, CacheHandlerBase {
        
        public string GetTableName() {
            return null;
        }

        public void Execute(CacheContext context) {
            string url = ApiRequestBase.RunRealtimeReportUrl;

            //https://analyticsdata.googleapis.com/v1beta/{property=properties/*}:runRealtimeReport

            if (!StringUtil.IsNullOrEmpty(context.dN("propertyid"))) {
                // The property id is required. It is prefixed with "properties/" and handed to YR
                // together with the URL template, which carries a {0} placeholder.
                url = StringUtil.YR(url, "properties/" + context.dN("propertyid"));
            } else {
                throw LocalizedErrorMessages.CreateException("ReportingListException",
                    "To retrieve data from Google Analytics Reports, either set PropertyId connection property or specify PropertyId in WHERE clause.");
            }

            if (!StringUtil.IsNullOrEmpty(context.dN("sort"))) {
                // The sort value is a kind word followed by fields. sortParts[0], compared with
                // "dimensions" through Iq, decides whether fields go to dimensionName or
                // metricName, and the loop starts at 1. For example, "dimensions,-city" writes
                // orderBys[0] with dimensionName city and desc true.
                string[] sortParts = StringUtil.Yd(context.dN("sort"), ",");
                bool byDimension = StringUtil.Iq(sortParts[0], "dimensions");
                for (int i = 1; i < sortParts.Length; i++) {
                    bool descending = sortParts[i].StartsWith("-");
                    string descText = descending ? "true" : "false";
                    string field = descending ? sortParts[i].Substring(1) : sortParts[i];
                    if (!byDimension) {
                        this.AddParameter(RequestBody, StringUtil.CH("/json/orderBys[*]/metric/metricName", "*", StringUtil.ay(i - 1)), field, "");
                    } else {
                        this.AddParameter(RequestBody, StringUtil.CH("/json/orderBys[*]/dimension/dimensionName", "*", StringUtil.ay(i - 1)), field, "");
                    }
                    // desc is written as the text "true" or "false" with the string value kind
                    // that AddParameter uses.
                    this.AddParameter(RequestBody, StringUtil.CH("/json/orderBys[*]/desc", "*", StringUtil.ay(i - 1)), descText, "");
                }
            }

            // Each filter with a non-empty value becomes a string filter on its column name. index
            // counts only the filters actually written, so skipped empty ones leave no gaps.
            KeyValueMap<string, ColumnFilter> filters = ((AnalyticsRequestBuilder) ((DisposableRegistry) context.dH("statestore")).FindHandler("attrBuilder")).GetFilterMap();
            DictionaryEnumerator keys = filters.R();
            int index = 0;
            while (keys.XtN()) {
                string name = (string) keys.XtX();
                ColumnFilter filter = filters.J(name);
                if (!StringUtil.IsNullOrEmpty(filter.GetValue())) {
                    // If f() on the map is 1, the filter is written as the whole dimensionFilter.
                    // Otherwise each filter goes to andGroup/expressions[index], so two filters
                    // give expressions[0] and expressions[1].
                    string basePath = (filters.f() == 1) ? "/json/dimensionFilter" : "/json/dimensionFilter/andGroup/expressions[" + index + "]";
                    this.AddParameter(RequestBody, basePath + "/filter/fieldName", name, ",");
                    this.AddParameter(RequestBody, basePath + "/filter/stringFilter/value", filter.GetValue(), ",");
                    index++;
                }
            }

            // Metrics are required. The comma list is split by AddParameter into metrics[0],
            // metrics[1] and so on.
            if (!StringUtil.IsNullOrEmpty(context.dN("metrics"))) {
                this.AddParameter(RequestBody, "/json/metrics[*]/name", context.dN("metrics"), ",");
            } else {
                throw new RequiredWhereClauseException("500", "Metrics");
            }

            if (!StringUtil.IsNullOrEmpty(context.dN("dimensions"))) {
                this.AddParameter(RequestBody, "/json/dimensions[*]/name", context.dN("dimensions"), ",");
            }

            if (!StringUtil.IsNullOrEmpty(context.dN("maxresults"))) {
                this.AddParameter(RequestBody, "/json/limit", context.dN("maxresults"), ",");
            }
            
            this.SendRequest(context, url, RequestBody.ToString(), "");
        }
    }

    /// <summary>
    /// Base for JSON-body requests. RequestBody is one tree per handler instance that the Add
    /// helpers write into by path, and the static fields hold the endpoint templates.
    /// </summary>
    internal class ApiRequestBase : AnalyticsRequestHandler {

        protected internal readonly JsonNodeTree RequestBody = new JsonNodeTree();

        /// <summary>
        /// With an empty separator the whole value is written once at the literal path. Otherwise
        /// the value is cut with Yd and each non-empty piece i is written using i for the "*"; an
        /// empty piece is skipped but keeps its index. Paths ending in "date" in any case send
        /// pieces through FormatDateValue, so ".../startDate" with "7daysAgo,today" gives entries 0
        /// and 1.
        /// </summary>
        protected internal void AddSplitParameter(JsonNodeTree node, string path, string value, string separator, int valueKind) {
            if (StringUtil.IsNullOrEmpty(separator)) {
                node.l(path, value, valueKind);
                return;
            }
            string[] parts = StringUtil.Yd(value, separator);
            for (int i = 0; i < parts.Length; i++) {
                bool isDate = path.ToLower().EndsWith("date");
                if (!StringUtil.IsNullOrEmpty(parts[i])) {
                    node.l(StringUtil.CH(path, "*", StringUtil.ay(i)), isDate ? this.FormatDateValue(parts[i]) : parts[i], valueKind);
                }
            }
        }

        /// <summary>
        /// Same as AddSplitParameter, plus one step: when the lower-cased piece is a key of
        /// aliases, the mapped value is written at aliasPath with the same index, so a name and its
        /// alias share one array entry. The alias check also runs for an empty piece.
        /// </summary>
        protected internal void AddSplitParameterWithAliases(JsonNodeTree node, string path, string aliasPath, string value, string separator, int valueKind, KeyValueMap<string, string> aliases) {
            if (StringUtil.IsNullOrEmpty(separator)) {
                node.l(path, value, valueKind);
                return;
            }
            string[] parts = StringUtil.Yd(value, separator);

            for (int i = 0; i < parts.Length; i++) {
                bool isDate = path.ToLower().EndsWith("date");

                if (!StringUtil.IsNullOrEmpty(parts[i])) {
                    node.l(StringUtil.CH(path, "*", StringUtil.ay(i)), isDate ? this.FormatDateValue(parts[i]) : parts[i], valueKind);
                }

                if (aliases.ContainsKey(parts[i].ToLower())) {
                    node.l(StringUtil.CH(aliasPath, "*", StringUtil.ay(i)), aliases.J(parts[i].ToLower()), valueKind);
                }
            }
        }

        /// <summary>
        /// Plain parameters use the string value kind; AddSplitParameter is called directly where
        /// another kind is needed.
        /// </summary>
        protected internal void AddParameter(JsonNodeTree node, string path, string value, string separator) {
            AddSplitParameter(node, path, value, separator, JsonNodeBase<JsonNode>.StringValueKind);
        }

        protected internal void AddAliasedParameter(JsonNodeTree node, string path, string aliasPath, string value, string separator, KeyValueMap<string, string> aliases) {
            AddSplitParameterWithAliases(node, path, aliasPath, value, separator, JsonNodeBase<JsonNode>.StringValueKind, aliases);
        }

        /// <summary>
        /// Relative dates pass through unchanged: "today" and "yesterday" (matched with Iq), and
        /// anything containing "daysago" once lower-cased, such as "30daysAgo". Every other value
        /// goes through DateTimeValue.Y and is rendered as yyyy-MM-dd.
        /// </summary>
        protected internal string FormatDateValue(string value) {
            if (StringUtil.Iq(value, "today") || StringUtil.Iq(value, "yesterday") || value.ToLower().Contains("daysago")) {
                return value;
            }
            return DateTimeValue.Y(value).XOr("yyyy-MM-dd");
        }

        /// <summary>
        /// RunReportUrl and RunRealtimeReportUrl hold a {0} slot, which callers pair with
        /// "properties/" plus the property id.
        /// </summary>
        public static string ApiBaseUrl = "https://www.googleapis.com/analytics/v3/data/ga";
        public static string BatchGetUrl = "https://analyticsreporting.googleapis.com/v4/reports:batchGet";
        public static string UserActivityUrl = "https://analyticsreporting.googleapis.com/v4/userActivity:search";
        public static string RunReportUrl = "https://analyticsdata.googleapis.com/v1beta/{0}:runReport";
        public static string RunRealtimeReportUrl = "https://analyticsdata.googleapis.com/v1beta/{0}:runRealtimeReport";
    }

    internal class ReportQuery : ApiRequestBase, CacheHandlerBase {
        private KeyValueMap<string, string> metricAliases;

        public string GetTableName() {
            return "";
        }

        public void Execute(CacheContext context) {

            string apiVersion = context.dN("ApiVersion");

            // Schema is checked before ApiVersion. A GoogleAnalytics4Schema match always takes the
            // Data API path, whatever ApiVersion says. Otherwise "v3" selects the query-string
            // builder, and anything else, including an empty value, selects the batchGet builder.
            if (StringUtil.Iq(context.dN("schema"), AnalyticsRequestHandler.GoogleAnalytics4Schema)) {
                // metricAliases has to be filled before BuildDataApiRequest, which passes it to
                // AddAliasedParameter; the other two builders do not read it.
                this.InitializeMetricAliases();
                this.BuildDataApiRequest(context);
                return;
            }

            if (StringUtil.Iq(apiVersion, "v3")) {
                this.BuildV3Request(context);
                return;
            }

            this.BuildV4Request(context);
        }

        /// <summary>
        /// A nextlink value is used as the complete URL and skips every other input. Otherwise a
        /// query string is built, with camel-case names (startDate) when isyoutubeanalytics is set
        /// and hyphenated names (start-date) when it is not.
        /// </summary>
        private void BuildV3Request(CacheContext context) {
            string nextLink = context.dN("nextlink");
            bool isYoutube = !StringUtil.IsNullOrEmpty(context.dN("isyoutubeanalytics"));
            if (!StringUtil.IsNullOrEmpty(nextLink)) {
                this.ExecuteRequest(context, nextLink, "");
                return;
            }

            string url = ApiRequestBase.ApiBaseUrl;
            TextBuffer query = new TextBuffer();

            // Required inputs are checked in this order: profile id, start date, end date,
            // metrics. The first missing one is the one reported.
            if (!StringUtil.IsNullOrEmpty(context.dN("profileid"))) {
                query.Append("ids=" + StringUtil.aQ(context.dN("profileid")));
            } else {
                throw new RequiredWhereClauseException("500", "ProfileID");
            }

            if (!StringUtil.IsNullOrEmpty(context.dN("startdate"))) {
                if (isYoutube) {
                    query.Append("&startDate=" + context.dN("startdate"));
                } else {
                    query.Append("&start-date=" + context.dN("startdate"));
                }
            } else {
                throw new RequiredWhereClauseException("500", "StartDate");
            }
            if (!StringUtil.IsNullOrEmpty(context.dN("enddate"))) {
                if (isYoutube) {
                    query.Append("&endDate=" + context.dN("enddate"));
                } else {
                    query.Append("&end-date=" + context.dN("enddate"));
                }
            } else {
                throw new RequiredWhereClauseException("500", "EndDate");
            }
            // The profile id, metrics, dimensions, filter and segment go through aQ before they
            // are appended; dates, sort, samplingLevel, max results and start index are appended
            // as given.
            if (!StringUtil.IsNullOrEmpty(context.dN("metrics"))) {
                query.Append("&metrics=" + StringUtil.aQ(context.dN("metrics")));
            } else {
                throw new RequiredWhereClauseException("500", "Metrics");
            }
            if (!StringUtil.IsNullOrEmpty(context.dN("dimensions"))) {
                query.Append("&dimensions=" + StringUtil.aQ(context.dN("dimensions")));
            }
            if (!StringUtil.IsNullOrEmpty(context.dN("sort"))) {
                query.Append("&sort=" + context.dN("sort"));
            }
            if (!StringUtil.IsNullOrEmpty(context.dN("filter"))) {
                query.Append("&filters=" + StringUtil.aQ(context.dN("filter")));
            }
            if (!StringUtil.IsNullOrEmpty(context.dN("segment"))) {
                query.Append("&segment=" + StringUtil.aQ(context.dN("segment")));
            }
            if (!StringUtil.IsNullOrEmpty(context.dN("samplingLevel"))) {
                query.Append("&samplingLevel=" + context.dN("samplingLevel"));
            }
            if (!StringUtil.IsNullOrEmpty(context.dN("maxresults"))) {
                if (isYoutube) {
                    query.Append("&maxResults=" + context.dN("maxresults"));
                } else {
                    query.Append("&max-results=" + context.dN("maxresults"));
                }
            }
            if (!StringUtil.IsNullOrEmpty(context.dN("startindex"))) {
                if (isYoutube) {
                    query.Append("&startIndex=" + context.dN("startindex"));
                } else {
                    query.Append("&start-index=" + context.dN("startindex"));
                }
            }

            // Reaching this point means "ids=" was appended, so the URL always gets "?".
            if (query.GetLength() > 0) {
                url = url + ("?" + query.ToString());
            }
            this.ExecuteRequest(context, url, "");
        }

        /// <summary>
        /// Builds one reportRequests[0] entry in RequestBody for batchGet; every option goes into
        /// the JSON body.
        /// </summary>
        private void BuildV4Request(CacheContext context) {
            string url = ApiRequestBase.BatchGetUrl;
            TextBuffer query = new TextBuffer();

            if (!StringUtil.IsNullOrEmpty(context.dN("profileid"))) {
                this.AddParameter(this.RequestBody,
                    "/json/reportRequests[0]/viewId",
                    context.dN("profileId"), "");
            } else {
                throw LocalizedErrorMessages.CreateException("ReportingListException",
                    "You must specify a profile Id to retrieve data from a Google Analytics profile.");
            }

            // Date ranges are skipped when Id on _offlineTest returns true. Otherwise the i-th
            // startdate value and the i-th enddate value both target dateRanges[i], so they pair
            // by position, and each goes through FormatDateValue.
            if (!StringUtil.Id(context.dN("_offlineTest"), false)) {
                int startCount = context.dX("startdate");
                for (int i = 0; i < startCount; i++) {
                    if (!StringUtil.IsNullOrEmpty(context.WF("startdate", i)) && !StringUtil.IsNullOrEmpty(context.WF("startdate", i))) {
                        this.AddParameter(this.RequestBody, "/json/reportRequests[0]/dateRanges[" + i + "]/startDate",
                            this.FormatDateValue(context.WF("startdate", i)), "");
                    }
                }
                int endCount = context.dX("enddate");
                for (int i = 0; i < endCount; i++) {
                    if (!StringUtil.IsNullOrEmpty(context.WF("enddate", i))) {
                        this.AddParameter(this.RequestBody, "/json/reportRequests[0]/dateRanges[" + i + "]/endDate",
                            this.FormatDateValue(context.WF("endDate", i)), "");
                    }
                }
            }

            if (!StringUtil.IsNullOrEmpty(context.dN("metrics"))) {
                this.AddParameter(this.RequestBody, "/json/reportRequests[0]/metrics[*]/expression", context.dN("metrics"), ",");
            } else {
                throw new RequiredWhereClauseException("500", "Metrics");
            }

            if (!StringUtil.IsNullOrEmpty(context.dN("dimensions"))) {
                this.AddParameter(this.RequestBody, "/json/reportRequests[0]/dimensions[*]/name", context.dN("dimensions"), ",");
            }

            // Each sort term maps to orderBys[i]; a leading "-" is stripped and means DESCENDING.
            // For example, "-sessions,date" gives sessions DESCENDING at 0 and date ASCENDING at
            // 1. Unlike the Data API sort, there is no leading kind word.
            if (!StringUtil.IsNullOrEmpty(context.dN("sort"))) {
                string[] sortParts = StringUtil.Yd(context.dN("sort"), ",");
                for (int i = 0; i < sortParts.Length; i++) {
                    bool descending = sortParts[i].StartsWith("-");
                    string sortOrder = descending ? "DESCENDING" : "ASCENDING";
                    string field = descending ? sortParts[i].Substring(1) : sortParts[i];

                    this.AddParameter(this.RequestBody,
                        StringUtil.CH("/json/reportRequests[0]/orderBys[*]/fieldName", "*", StringUtil.ay(i)),
                        field, "");

                    this.AddParameter(this.RequestBody,
                        StringUtil.CH("/json/reportRequests[0]/orderBys[*]/sortOrder", "*", StringUtil.ay(i)),
                        sortOrder, "");
                }
            }

            // Cohort types, start dates and end dates are comma lists that fill cohorts[*] by
            // position. The two date paths end in "Date", so their pieces go through
            // FormatDateValue; the types do not.
            if (!StringUtil.IsNullOrEmpty(context.dN("cohorttypes"))) {
                this.AddParameter(this.RequestBody,
                    "/json/reportRequests[0]//cohortGroup/cohorts[*]/type",
                    context.dN("cohorttypes"), ",");
            }

            if (!StringUtil.IsNullOrEmpty(context.dN("cohortStartDates"))) {
                this.AddParameter(this.RequestBody,
                    "/json/reportRequests[0]//cohortGroup/cohorts[*]/dateRange/startDate",
                    context.dN("cohortStartDates"), ",");
            }

            if (!StringUtil.IsNullOrEmpty(context.dN("cohortEndDates"))) {
                this.AddParameter(this.RequestBody,
                    "/json/reportRequests[0]//cohortGroup/cohorts[*]/dateRange/endDate",
                    context.dN("cohortEndDates"), ",");
            }

            // The filter expression is written whole, without splitting, while segments below are
            // split on commas.
            if (!StringUtil.IsNullOrEmpty(context.dN("filter"))) {
                this.AddParameter(this.RequestBody,
                    "/json/reportRequests[0]/filtersExpression",
                    context.dN("filter"), "");
            }

            if (!StringUtil.IsNullOrEmpty(context.dN("segment"))) {
                this.AddParameter(this.RequestBody,
                    "/json/reportRequests[0]/segments[*]/segmentId",
                    context.dN("segment"), ",");
            }

            if (!StringUtil.IsNullOrEmpty(context.dN("samplingLevel"))) {
                this.AddParameter(this.RequestBody,
                    "/json/reportRequests[0]/samplingLevel",
                    context.dN("samplingLevel"), "");
            }

            // includeEmptyRows is written only when Id on it returns true, so a false value is
            // never sent.
            if (StringUtil.Id(context.dN("includeEmptyRows"), false)) {
                this.AddParameter(this.RequestBody,
                    "/json/reportRequests[0]/includeEmptyRows",
                    context.dN("includeEmptyRows"), "");
            }

            if (!StringUtil.IsNullOrEmpty(context.dN("maxresults"))) {
                this.AddParameter(this.RequestBody, "/json/reportRequests[0]/pageSize", context.dN("maxresults"), "");
            }

            if (!StringUtil.IsNullOrEmpty(context.dN("nextLink"))) {
                this.AddParameter(this.RequestBody, "/json/reportRequests[0]/pageToken", context.dN("nextLink"), "");
            }

            // useResourceQuotas is written with the boolean value kind, not the string kind that
            // AddParameter uses.
            if (StringUtil.Id(context.dN("useresourcequotas"), false)) {
                this.AddSplitParameter(this.RequestBody,
                    "/json/useResourceQuotas",
                    context.dN("UseResourceQuotas"), "", JsonNodeBase<JsonNode>.BooleanValueKind);
            }

            if (query.GetLength() > 0) {
                url = url + ("?" + query.ToString());
            }

            this.SendRequest(context, url, this.RequestBody.ToString(), "");
        }

        /// <summary>
        /// Builds a runReport body for one property: date ranges, the empty-row flag, sort, aliased
        /// metrics, dimensions, raw filter values and paging.
        /// </summary>
        private void BuildDataApiRequest(CacheContext context) {
            string url = ApiRequestBase.RunReportUrl;

            if (!StringUtil.IsNullOrEmpty(context.dN("propertyid"))) {
                url = StringUtil.YR(url, "properties/" + context.dN("propertyid"));
            } else {
                throw LocalizedErrorMessages.CreateException("ReportingListException",
                    "To retrieve data from Google Analytics Reports, either set PropertyId connection property or specify PropertyId in WHERE clause.");
            }

            // As in the batchGet builder, start and end dates pair by index in dateRanges[i]. Each
            // range with an end date also gets a name from ay(i). This builder does not consult
            // _offlineTest.
            int startCount = context.dX("startdate");
            for (int i = 0; i < startCount; i++) {
                if (!StringUtil.IsNullOrEmpty(context.WF("startdate", i)) && !StringUtil.IsNullOrEmpty(context.WF("startdate", i))) {
                    this.AddParameter(this.RequestBody, "/json/dateRanges[" + i + "]/startDate",
                        this.FormatDateValue(context.WF("startdate", i)), "");
                }
            }
            int endCount = context.dX("enddate");
            for (int i = 0; i < endCount; i++) {
                if (!StringUtil.IsNullOrEmpty(context.WF("enddate", i))) {
                    this.AddParameter(this.RequestBody, "/json/dateRanges[" + i + "]/endDate",
                        this.FormatDateValue(context.WF("endDate", i)), "");
                    this.AddParameter(this.RequestBody,
                        "/json/dateRanges[" + i + "]/name", StringUtil.ay(i), "");
                }
            }

            if (StringUtil.Id(context.dN("includeEmptyRows"), false)) {
                this.AddParameter(this.RequestBody, "/json/keepEmptyRows",
                    context.dN("includeEmptyRows"), "");
            }

            // Uses the same kind-word convention as the realtime request, so "metrics,-sessions"
            // writes orderBys[0] with metricName sessions and desc "true".
            if (!StringUtil.IsNullOrEmpty(context.dN("sort"))) {
                string[] sortParts = StringUtil.Yd(context.dN("sort"), ",");
                bool byDimension = StringUtil.Iq(sortParts[0], "dimensions");
                for (int i = 1; i < sortParts.Length; i++) {
                    bool descending = sortParts[i].StartsWith("-");
                    string descText = descending ? "true" : "false";
                    string field = descending ? sortParts[i].Substring(1) : sortParts[i];
                    if (byDimension) {
                        this.AddParameter(this.RequestBody, StringUtil.CH("/json/orderBys[*]/dimension/dimensionName", "*",
                            StringUtil.ay(i - 1)), field, "");
                    } else {
                        this.AddParameter(this.RequestBody,
                            StringUtil.CH("/json/orderBys[*]/metric/metricName", "*", StringUtil.ay(i - 1)), field,
                            "");
                    }
                    this.AddParameter(this.RequestBody,
                        StringUtil.CH("/json/orderBys[*]/desc", "*", StringUtil.ay(i - 1)), descText, "");
                }
            }

            // Metrics are required. With the aliases, "viewsperuser,sessions" gives metrics[0]
            // with name viewsperuser and expression screenPageViews/totalUsers, and metrics[1]
            // with name sessions and no expression.
            if (!StringUtil.IsNullOrEmpty(context.dN("metrics"))) {
                this.AddAliasedParameter(this.RequestBody, "/json/metrics[*]/name",
                    "/json/metrics[*]/expression", context.dN("metrics"), ",", this.metricAliases);
            } else {
                throw new RequiredWhereClauseException("500", "Metrics");
            }

            if (!StringUtil.IsNullOrEmpty(context.dN("dimensions"))) {
                this.AddParameter(this.RequestBody,
                    "/json/dimensions[*]/name", context.dN("dimensions"), ",");
            }

            // Both filters are written as single raw values with DefaultValueKind, not split into
            // indexed paths.
            if (!StringUtil.IsNullOrEmpty(context.dN("dimensionFilter"))) {
                this.RequestBody.l("/json/dimensionFilter", context.dN("dimensionFilter"), JsonNodeBase<JsonNode>.DefaultValueKind);
            }

            if (!StringUtil.IsNullOrEmpty(context.dN("metricFilter"))) {
                this.RequestBody.l("/json/metricFilter", context.dN("metricFilter"), JsonNodeBase<JsonNode>.DefaultValueKind);
            }

            // offset is written only when the caller supplies one. The first "|" piece of
            // rows@next replaces it when aM ranks it higher: offset "0" with rows@next "100|x"
            // sends 100 if aM yields 0 and 100.
            if (!StringUtil.IsNullOrEmpty(context.dN("offset"))) {
                string offset = context.dN("offset");
                string nextOffset = context.dN("rows@next");

                if (!StringUtil.IsNullOrEmpty(nextOffset)) {
                    nextOffset = StringUtil.Yd(nextOffset, "|")[0];
                }

                if (!StringUtil.IsNullOrEmpty(nextOffset)) {
                    if (StringUtil.aM(offset) < StringUtil.aM(nextOffset)) {
                        offset = nextOffset;
                    }
                }
                
                this.AddParameter(this.RequestBody, "/json/offset", offset, ",");
            }

            if (!StringUtil.IsNullOrEmpty(context.dN("maxresults"))) {
                this.AddParameter(this.RequestBody, "/json/limit", context.dN("maxresults"), ",");
            }

            this.SendRequest(context, url, this.RequestBody.ToString(), "");
        }

        /// <summary>
        /// Keys are looked up with the lower-cased metric name in AddSplitParameterWithAliases, and
        /// each value is written as that metric's expression.
        /// </summary>
        private void InitializeMetricAliases() {
            metricAliases = new KeyValueMap<string, string>();
            metricAliases.x("engagedsessionsperuser", "engagedSessions/totalUsers");
            metricAliases.x("firsttimebuyerspernewusers", "firstTimePurchasers/newUsers");
            metricAliases.x("viewsperuser", "screenPageViews/totalUsers");
            metricAliases.x("PageviewsPerSession", "screenPageViews/sessions");
            metricAliases.x("RevenuePerTransaction", "purchaseRevenue/transactions");
        }
    }

    /// <summary>
    /// Lists segments from the management endpoint, or follows nextlink as the full URL for the
    /// next page.
    /// </summary>
    internal class SegmentsQuery : AnalyticsRequestHandler, CacheHandlerBase {

        public string GetTableName() {
            return "";
        }

        public void Execute(CacheContext context) {
            string nextLink = context.dN("nextlink");
            if (!StringUtil.IsNullOrEmpty(nextLink)) {
                this.ExecuteRequest(context, nextLink, "");
                return;
            }
            string url = AnalyticsRequestHandler.ManagementApiUrl + "segments";
            this.ExecuteRequest(context, url, "");
        }
    }

    /// <summary>
    /// Searches one user's activity in a view. The view id and the client id are required; dates
    /// and paging are optional.
    /// </summary>
    internal class UserActivityQuery : ApiRequestBase, CacheHandlerBase {
        
        public void Execute(CacheContext context) {
            string url = ApiRequestBase.UserActivityUrl;

            if (!StringUtil.IsNullOrEmpty(context.dN("profileid"))) {
                this.AddParameter(this.RequestBody, "/json/viewId",
                    context.dN("profileId"), "");
            } else {
                throw LocalizedErrorMessages.CreateException("UserActivityListException",
                    "You must specify a profile Id to retrieve data from a Google Analytics profile.");
            }

            // clientId goes to user/userId; if it is missing, a RequiredWhereClauseException is
            // raised after the profile check.
            if (!StringUtil.IsNullOrEmpty(context.dN("clientId"))) {
                this.AddParameter(this.RequestBody, "/json/user/userId",
                    context.dN("clientId"), "");
            } else {
                throw new RequiredWhereClauseException("500", "ClientID");
            }

            // Dates here are single values, not indexed lists, and they are skipped when Id on
            // _offlineTest returns true.
            if (!StringUtil.Id(context.dN("_offlineTest"), false)) {
                if (!StringUtil.IsNullOrEmpty(context.dN("startdate"))) {
                    this.AddParameter(this.RequestBody, "/json/dateRange/startDate",
                        this.FormatDateValue(context.dN("startdate")), "");
                }
                if (!StringUtil.IsNullOrEmpty(context.dN("enddate"))) {
                    this.AddParameter(this.RequestBody, "/json/dateRange/endDate",
                        this.FormatDateValue(context.dN("endDate")), "");
                }
            }

            if (!StringUtil.IsNullOrEmpty(context.dN("maxresults"))) {
                this.AddParameter(this.RequestBody, "/json/pageSize", context.dN("maxresults"), "");
            }

            if (!StringUtil.IsNullOrEmpty(context.dN("nextLink"))) {
                this.AddParameter(this.RequestBody, "/json/pageToken", context.dN("nextLink"), "");
            }

            // A ProviderException whose message starts with "CLIENT_ID:" and ends with "not
            // found." is swallowed, so an unknown client id ends the call without an error. Any
            // other ProviderException is rethrown.
            try {
                this.SendRequest(context, url, this.RequestBody.ToString(), "");
            } catch (ProviderException exc)
            {
                if (!exc.GetMessageText().StartsWith("CLIENT_ID:") || !exc.GetMessageText().EndsWith("not found.")) {
                    throw;
                }
            }
        }

        public string GetTableName() {
            return "";
        }
    }

    /// <summary>
    /// Lists web properties for one account, or for "~all" when accountid is empty, and follows
    /// nextlink when it is present.
    /// </summary>
    internal class WebPropertiesQuery : AnalyticsRequestHandler, CacheHandlerBase {

        public string GetTableName() {
            return "";
        }

        public void Execute(CacheContext context) {
            string nextLink = context.dN("nextlink");
            if (!StringUtil.IsNullOrEmpty(nextLink)) {
                this.ExecuteRequest(context, nextLink, "");
                return;
            }

            string accountId = context.dN("accountid");
            
            string url = AnalyticsRequestHandler.ManagementApiUrl + "accounts/" + (StringUtil.IsNullOrEmpty(accountId) ? "~all" : accountId) + "/webproperties/";
            TextBuffer query = new TextBuffer();
            // max-results is the only query option, and its value goes through aQ.
            if (!StringUtil.IsNullOrEmpty(context.dN("maxresults"))) {
                query.Append("max-results=" + StringUtil.aQ(context.dN("maxresults")));
            }

            if (query.GetLength() > 0) {
                url = url + ("?" + query.ToString());
            }
            
            this.ExecuteRequest(context, url, "");
        }
    }
}
