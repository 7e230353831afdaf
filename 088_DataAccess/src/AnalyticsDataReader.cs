/*
 * Turns a parsed SQL SELECT against an analytics table into connection settings for a reporting or
 * admin request, runs it through a processor chosen by operation name, and emits each returned
 * row. ExecuteQuery must run first: it builds the AnalyticsRequestBuilder from the statement and
 * checks the token, page size, profile or property. It also writes dates, filters, metrics and
 * dimensions into ConnectionSettings. RunOperation hands the chosen processor, the settings and
 * this object to RequestContext.HandleRequest, and ProcessPage counts each row against the LIMIT,
 * stores a resume value in rows@next and renames columns. Looping helpers rerun the operation once
 * per parent, id, profile or page.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
	internal partial class AnalyticsDataReader : ProfileResolverBase, CacheHandlerBase, IPageHandler
	{
		/// <summary>
		/// Parsed statement taken from the context's query option; ExecuteQuery rejects anything
		/// that is not a SELECT.
		/// </summary>
		private SqlParser parser;
		/// <summary>
		/// Request builder made from the SELECT; it supplies filters, dates, ids and the kinds of
		/// the selected columns, and is registered in the state store as attrBuilder.
		/// </summary>
		private AnalyticsRequestBuilder gas;
		/// <summary>
		/// Connection from the context's connection option; its properties such as pagesize,
		/// DefaultFilter and usedefaultmetrics tune the request.
		/// </summary>
		private ProviderConnection gac;
		/// <summary>
		/// Column metadata for the queried table; its extra info (internal name, default metric and
		/// dimension flags) drives the default lists and the renaming of values.
		/// </summary>
		private ColumnInfoCollection tableColumns;
		/// <summary>
		/// Replaced in ExecuteQuery by the builder's mirror values, which ProcessPage writes into
		/// the response for every row.
		/// </summary>
		private ColumnIndex mirrorValues = new ColumnIndex();
		/// <summary>
		/// Maps a column's internal name to its visible name, filled only for columns whose two
		/// names differ; used on the non-V3 path to copy each value under the visible name.
		/// </summary>
		private ColumnIndex internalNames = new ColumnIndex();
		/// <summary>
		/// Comma-separated dimension names built by ProcessDimenssionMetricColumns; on the V3 path
		/// ProcessPage pairs them by position with the row's dimensions value.
		/// </summary>
		private TextBuffer dimensionColumns = new TextBuffer();
		/// <summary>
		/// Comma-separated metric names, paired by position in the same way with the row's metrics
		/// value.
		/// </summary>
		private TextBuffer metricColumns = new TextBuffer();
        /// <summary>
        /// Both default flags start true, are cleared for Global_Access_Object and are then settled
        /// by ProcessBasicColumns; they pick the branch taken by GetMetrics, GetDimensionsArray and
        /// ProcessDimenssionMetricColumns.
        /// </summary>
        private bool useDefaultMetrics = true;
        private bool useDefaultDimensions = true;
        private DisposableRegistry stor;
        private string tableName;
        /// <summary>
        /// True when the apiversion setting equals V3 in any case; it selects positional mapping in
        /// ProcessPage.
        /// </summary>
        private bool isApiV3;
		/// <summary>
		/// Last token seen by ProcessPage; GetAccountProperty keeps rerunning while it is non-empty
		/// and clears it before each rerun.
		/// </summary>
		private string nextPageToken = null;
        /// <summary>
        /// Rows emitted so far, seeded from the count stored in rows@next when a query resumes.
        /// </summary>
        private int returnedRows = 0;
        /// <summary>
        /// LIMIT of the SELECT; every check tests for a positive value, so zero or less means no
        /// cap.
        /// </summary>
        private int limit = 0;
        private TableInfo tableInfo;
        /// <summary>
        /// Set only by the last branch of GetDimensionsArray; ProcessPage uses these names as
        /// dimension keys when their count matches the row's values.
        /// </summary>
        private string[] ordergroupbyitems = new string[0];

		public AnalyticsDataReader() : base() {
		}

		public string GetCaption() {
			return "";
		}

		/// <summary>
		/// Validates the statement and connection, fills ConnectionSettings step by step, then runs
		/// the operation; later steps read settings written by earlier ones, so the order of the
		/// steps matters.
		/// </summary>
		public void ExecuteQuery(CacheContext context) {
            // Runs before any use of ConnectionSettings or RequestContext below.
            Initialize(context);
            this.isApiV3 = StringUtil.EqualsIgnoreCase(ConnectionSettings.GetProperty("apiversion"), "V3");
            parser = (SqlParser)context.GetOption("query");

            // A missing query option is reported with code 500 before any other work is done.
            if (parser == null) {
                throw LocalizedErrorMessages.CreateException("500", "The SQL statement must not be empty.");
            }
            if (parser.GetStatementType() != StatementType.SELECT) {
                throw LocalizedErrorMessages.CreateException("500", "The SQL statement '{0}' is not supported.", parser.GetOriginal());
            }
            tableName = parser.GetSelect().GetTableName();
            // This table turns off both default lists, and ProcessBasicColumns also ignores the
            // connection's default overrides for it.
            if (StringUtil.EqualsIgnoreCase(tableName, "Global_Access_Object")) {
                this.useDefaultDimensions = false;
                this.useDefaultMetrics = false;
            }
            this.gas = new AnalyticsRequestBuilder(parser.GetSelect());
            this.gac = (ProviderConnection)context.GetOption("connection");
            // The table info's extra entries (service, operation, other:newreportview) decide the
            // service, the operation name and the date handling below.
            this.tableInfo = ProviderHelpers.GetTableInfo(this.gac, tableName, true);
            this.gas.SetTable(this.tableInfo);
            this.tableColumns = ProviderHelpers.GetTableColumns(context, parser.GetStatement().GetTableName());

            // The table's own service wins; the request property is only the fallback.
            string serviceValue = StringUtil.ValueOrDefault(tableInfo.GetExtraInfo("service"), RequestContext.GetProperty("service"));
           
            string propertyID = context.GetProperty("property");
            // A non-empty property value from the context overrides the propertyid connection
            // setting.
            if(!StringUtil.IsNullOrEmpty(StringUtil.NullToEmpty(propertyID)))
            {
                ConnectionSettings.SetProperty("propertyid", propertyID);
            }

            this.gas.SetTableType(serviceValue);
            this.gas.SetReportType(ConnectionSettings.GetProperty("schema"));
            this.gas.SetSchema(this.tableColumns);
            this.gas.SetFilterText(gac.GetConnectionProperty("DefaultFilter"));

            // Called after every setter above; mirror values, ids, filters and the date range are
            // read from the builder only after this call.
            this.gas.BuildRequest();
            this.mirrorValues = this.gas.GetMirrorValues();
            // Same fallback as the service: the table's operation first, then the request
            // property; an empty result stops the query below.
            string op = StringUtil.ValueOrDefault(tableInfo.GetExtraInfo("operation"), RequestContext.GetProperty("operation"));
            ConnectionSettings.SetProperty("service", serviceValue);

            this.stor = (DisposableRegistry)context.GetOption("statestore");
            if (StringUtil.IsNullOrEmpty(op))
            {
                throw LocalizedErrorMessages.CreateException("GetAnalyticsDataException", "No operation specified");
            }
            if (StringUtil.IsNullOrEmpty(ConnectionSettings.GetProperty("oauthaccesstoken")))
            {
                throw LocalizedErrorMessages.CreateException("GetAnalyticsDataException", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
            }

            // Sets handlePrpDeniedEx for the events table under the GA4 schema, for the other
            // listed tables under any schema, and for GamesReporting only when the WHERE clause
            // holds an equality on propertyid.
            if ((StringUtil.EqualsIgnoreCase(ConnectionSettings.GetProperty("schema"), "googleanalytics4") && StringUtil.EqualsIgnoreCase(tableName, "events")) || (StringUtil.EqualsIgnoreCase(tableName, "Acquisitions") ||
               StringUtil.EqualsIgnoreCase(tableName, "Tech") || StringUtil.EqualsIgnoreCase(tableName, "Monetization") || StringUtil.EqualsIgnoreCase(tableName, "ActiveUsers") ||
               StringUtil.EqualsIgnoreCase(tableName, "Demographics") || StringUtil.EqualsIgnoreCase(tableName, "Engagement") ||
             (StringUtil.EqualsIgnoreCase(tableName, "GamesReporting") && parser.GetStatement().GetCriteria() != null && !StringUtil.IsNullOrEmpty(ProviderHelpers.FindEqualityValue(parser.GetStatement().GetCriteria(), "propertyid")))))
            {
                ConnectionSettings.SetProperty("handlePrpDeniedEx", "true");
            }

            // Builds internalNames from the table columns: the id column whose internal name is
            // name is skipped, and every other column with a distinct internal name is recorded.
            foreach (ColumnInfo column in this.tableColumns.GetCount())
            {
                if (StringUtil.EqualsIgnoreCase(column.GetColumnName(), "id") && StringUtil.EqualsIgnoreCase(column.GetExtraInfo("other:internalname"), "name"))
                {
                    continue;
                }
                else if (!StringUtil.IsNullOrEmpty(column.GetExtraInfo("other:internalname")) && !StringUtil.EqualsIgnoreCase(column.GetColumnName(), column.GetExtraInfo("other:internalname")))
                {
                    this.internalNames.Put(column.GetExtraInfo("other:internalname"), column.GetColumnName());
                }
            }

            int pageSize = 0;
            // The page size defaults to 10000; an unparsable pagesize is reported as a connection
            // error with its own message.
            try
            {
                pageSize = StringUtil.ToInteger(gac.GetConnectionProperty("pagesize"), 10000);
            }
            catch (ProviderException)
            {
                throw LocalizedErrorMessages.CreateException("GetAnalyticsDataException", "The PageSize specified in the connection is not set to a valid integer.");
            }
            this.limit = parser.GetSelect().GetLimit();
            // A smaller positive LIMIT shrinks the page: LIMIT 50 with pagesize 10000 asks for 50
            // rows, while LIMIT 20000 keeps 10000.
            if (this.limit > 0 && this.limit < pageSize)
            {
                pageSize = this.limit;
            }

            // Under GA4 a page size above 250000 is rejected; this check runs before the fallback
            // for non-positive sizes below.
            if (StringUtil.EqualsIgnoreCase(ConnectionSettings.GetProperty("schema"), AnalyticsRequestHandler.GoogleAnalytics4Schema))
            {
                if (pageSize > 250000)
                {
                    throw LocalizedErrorMessages.CreateException("GetAnalyticsDataException", "The maximum PageSize supported is 2,50,000.");
                }
            }

            // A zero or negative page size falls back to 1000 for the Universal Analytics schema
            // and to 10000 otherwise.
            if (pageSize <= 0)
            {
                pageSize = StringUtil.EqualsIgnoreCase(ConnectionSettings.GetProperty("schema"), AnalyticsRequestHandler.UniversalAnalyticsSchema) ? 1000 : 10000;
            }

            ConnectionSettings.SetProperty("maxresults", pageSize + "");

			// Only a positive OFFSET becomes startindex.
			if (parser.GetSelect().GetOffset() > 0) {
				ConnectionSettings.SetProperty("startindex", parser.GetSelect().GetOffset() + "");
			}

			this.stor.RegisterHandler("attrBuilder", gas);

            // ProcessBasicColumns settles the default flags, so it must run before the column
            // lists are built on the next lines.
            ProcessBasicColumns();

            this.dimensionColumns = new TextBuffer();
            this.metricColumns = new TextBuffer();
            ProcessDimenssionMetricColumns(dimensionColumns, metricColumns);

            ConnectionSettings.SetProperty("selectdimensioncolumns", dimensionColumns.ToString());
            ConnectionSettings.SetProperty("selectmetriccolumns", metricColumns.ToString());

            // Resuming: rows@next holds token|count, so a value like abc|500 sets both nextLink
            // and nextPageToken to abc and returnedRows to 500.
            if (!StringUtil.IsNullOrEmpty(RequestContext.GetProperty("rows@next"))) {
                string[] next = StringUtil.SplitTokens(RequestContext.GetProperty("rows@next"), true, "|");
                ConnectionSettings.SetProperty("nextLink", next[0]);
                ConnectionSettings.SetProperty("nextPageToken", next[0]);
                this.returnedRows = StringUtil.ToInteger(next[1], 0);
            }

			// A resumed query that has already returned LIMIT rows stops here without a request,
			// e.g. LIMIT 500 with 500 rows returned.
			if (limit > 0 && this.returnedRows >= limit) {
				return;
			}
			
			// Stays empty unless the Universal Analytics branch resolves a profile; it is split on
			// commas further down.
			string reqProfID="";

            ConnectionSettings.SetProperty("accountid", gas.GetAccountId());
            ConnectionSettings.SetProperty("webpropertyid", gas.GetWebPropertyId());

			if (serviceValue != null && StringUtil.EqualsIgnoreCase(serviceValue, "reporting"))
			{
                // GA4 property id order: the builder's value from the query, then the propertyid
                // setting, then ResolvePropertyId; a value found in the query is written back to
                // the settings.
                if (StringUtil.EqualsIgnoreCase(ConnectionSettings.GetProperty("schema"), AnalyticsRequestHandler.GoogleAnalytics4Schema))
                {
                    string propertyId = null;
                    propertyId = gas.GetPropertyId();
                    if(StringUtil.IsNullOrEmpty(propertyId))
                        propertyId = ConnectionSettings.GetProperty("propertyid");
                    else
                        ConnectionSettings.SetProperty("propertyid",propertyId);
                    if (StringUtil.IsNullOrEmpty(propertyId))
                    {
                        propertyId = ResolvePropertyId(RequestContext, ConnectionSettings);

                        ConnectionSettings.SetProperty("propertyid", propertyId);
                        ConnectionSettings.SetProperty("service", "reporting");
                    }
					if (StringUtil.IsNullOrEmpty(propertyId))
					{
						throw LocalizedErrorMessages.CreateException("GetAnalyticsDataException", "To retrieve data from Google Analytics Reports, either set PropertyId connection property or specify PropertyId in WHERE clause.");
					}
				}
				else
				{
					// Universal Analytics needs a profile; the builder's profile values are stored
					// before ResolveProfile runs.
					ConnectionSettings.SetProperty("Profile", gas.GetProfile());
                    ConnectionSettings.SetProperty("Default_Profile", gas.GetProfileInfo());
                    // ResolveProfile sees the configured page size without the LIMIT adjustment,
                    // and maxresults is restored right after, e.g. pagesize 10000 with LIMIT 50
                    // gives 10000 during resolution and 50 for the query.
                    ConnectionSettings.SetProperty("maxresults", StringUtil.ToInteger(gac.GetConnectionProperty("pagesize"), 10000) + "");
                    reqProfID = this.ResolveProfile(RequestContext, ConnectionSettings);
                    ConnectionSettings.SetProperty("maxresults", pageSize + "");
                    if (StringUtil.IsNullOrEmpty(reqProfID))
					{
						throw LocalizedErrorMessages.CreateException("GetAnalyticsDataException", "You must specify a profile Id to retrieve data from a Google Analytics profile.");
					}
					// The profile id is sent with the ga: prefix; a comma-separated list of
					// profiles is handled further down.
					ConnectionSettings.SetProperty("profileid", "ga:" + reqProfID);
				}

                // Operations whose name does not contain UserActivity get filters, sort, metrics,
                // dimensions and cohort settings; UserActivity only needs the ClientID equality
                // from the WHERE clause.
                if (!StringUtil.Contains(op, "UserActivity", false))
                {
                    if (StringUtil.EqualsIgnoreCase(ConnectionSettings.GetProperty("schema"), AnalyticsRequestHandler.GoogleAnalytics4Schema))
                    {
                        // GA4 takes dimension and metric filters separately, plus an offset from
                        // the builder.
                        ConnectionSettings.SetProperty("dimensionfilter", gas.GetDimensionFilters());
                        ConnectionSettings.SetProperty("metricfilter", gas.GetMetricFilters());
                        ConnectionSettings.SetProperty("offset", gas.GetOffset());
                    }
                    else
                    {
                        String filter = gas.GetFilterExpression();
                        // One trailing ; or , is dropped, so x==1; becomes x==1; only the last
                        // character is ever removed.
                        if (filter.Length > 0)
                        {
                            if (filter.EndsWith(";") || filter.EndsWith(","))
                            {
                                filter = StringSlicer.Substring(filter, 0, filter.Length - 1);
                            }
                        }
                        ConnectionSettings.SetProperty("filter", filter);
                        ConnectionSettings.SetProperty("segment", gas.GetSegments());
                        ConnectionSettings.SetProperty("samplinglevel", gac.GetConnectionProperty("samplinglevel"));
                    }

                    ConnectionSettings.SetProperty("sort", gas.GetOrderBy());
                    // GetMetrics and GetDimensionsArray throw when their counts are out of range;
                    // when segments exist, a segment dimension may be added under Universal
                    // Analytics v4.
                    ConnectionSettings.SetProperty("metrics", GetMetrics(op));
                    ConnectionSettings.SetProperty("dimensions", GetDimensionsArray(!StringUtil.IsNullOrEmpty(gas.GetSegments())));
                    ConnectionSettings.SetProperty("cohorttypes", gas.GetCohortTypes());
                    ConnectionSettings.SetProperty("cohortstartdates", gas.GetCohortStartDates());
                    ConnectionSettings.SetProperty("cohortenddates", gas.GetCohortEndDates());
                }
                else
                {
                    ConnectionSettings.SetProperty("clientId", ProviderHelpers.FindEqualityValue(parser.GetStatement().GetCriteria(), "ClientID"));
                }

                // The new report view date handling applies only when the builder saw a date
                // filter and the table enables it; otherwise SetDates runs.
                if (gas.hasDateFilter && StringUtil.ToBoolean(tableInfo.GetExtraInfo("other:newreportview"), false))
                {
                        SetDatesWhenNewReportViewEnabled();                    
                }
                else
                    SetDates();
            }

            // Properties list: a parent IN list runs once per parent, an id IN list once per id,
            // and no WHERE clause first lists accounts to find parents; a WHERE clause with
            // neither list falls through to the single run at the end.
            if (StringUtil.EqualsIgnoreCase(op, "googleanalyticsPropertiesList"))
            {
                if (parser.GetSelect().GetCriteria() != null)
                {
                    string[] reqParent = GetParameterValues(parser.GetSelect().GetCriteria(), "parent");
                    if (reqParent != null)
                    {
                        GetAccountProperty(op, reqParent);
                        return;
                    }
                    else
                    {
                        reqParent = GetParameterValues(parser.GetSelect().GetCriteria(), "id");
                        if (reqParent != null)
                        {
                            GetAccountPropertyById(op, reqParent);
                            return;
                        }
                    }
                }
                else
                {
                    if (((SqlSelectStatement)parser.GetSelect()).GetCriteria() == null)
                    {
                        GetAccountProperty(op, null);
                        return;
                    }
                }
            }
            else
            {
                // Several comma-separated profiles: the reporting list runs once per profile, and
                // any other operation uses only the first one.
                if (StringUtil.SplitString(reqProfID, ",").Length > 1)
                {
                    if (StringUtil.EqualsIgnoreCase(op, "googleanalyticsReportingList"))
                    {
                        GetMultiProfileReporting(op, StringUtil.SplitString(reqProfID, ","));
                        return;
                    }
                    else
                    {
                        ConnectionSettings.SetProperty("profileid", "ga:" + StringUtil.SplitString(reqProfID, ",")[0]);
                    }
                }
            }

            // With the GA4 schema and the Reports report type, a realtime operation is served by
            // the reporting processor instead.
            if (StringUtil.EqualsIgnoreCase(gac.GetConnectionProperty("Schema"), "GoogleAnalytics4") && StringUtil.EqualsIgnoreCase(gac.GetConnectionProperty("ReportType"), "Reports") && StringUtil.EqualsIgnoreCase(op, "googleanalyticsRealTimeReportingList"))
            {
                op = "googleanalyticsReportingList";

            }
            
               // Single run for every case that did not return above.
               RunOperation(op, ConnectionSettings);
		}

        /// <summary>
        /// Sets startdate and enddate as yyyy-MM-dd. When IsEndOnly holds, both given values are
        /// formatted; with only an end, the start comes from the end value after AddDays(-1); with
        /// only a start, the end is today; with neither, the end is today and the start comes from
        /// today after AddDays(-1).
        /// </summary>
        private void SetDatesWhenNewReportViewEnabled()
        {
            AnalyticsRequestBuilder.DateRange SmartDate = gas.GetDateRange();
            if (SmartDate.IsEndOnly())
            {
                string start = SmartDate.GetStartValue();
                string end = SmartDate.GetEndValue();

                start = StringUtil.FormatDate(start, "yyyy-MM-dd");
                end = StringUtil.FormatDate(end, "yyyy-MM-dd");

                ConnectionSettings.SetProperty("startdate", start);
                ConnectionSettings.SetProperty("enddate", end);
            }
            else if (StringUtil.IsNullOrEmpty(SmartDate.GetStartValue()) && !StringUtil.IsNullOrEmpty(SmartDate.GetEndValue()))
            {
                string end = SmartDate.GetEndValue();
                end = StringUtil.FormatDate(end, "yyyy-MM-dd");
                ConnectionSettings.SetProperty("enddate", end);
                DateTimeValue enddate = DateTimeValue.Parse(SmartDate.GetEndValue());
                enddate.AddDays(-1);
                string end1 = StringUtil.FormatDate(enddate.ToString(), "yyyy-MM-dd");

                ConnectionSettings.SetProperty("startdate", end1);
            }
            else if (!StringUtil.IsNullOrEmpty(SmartDate.GetStartValue()) && StringUtil.IsNullOrEmpty(SmartDate.GetEndValue()))
            {
                string start = SmartDate.GetStartValue();
                start = StringUtil.FormatDate(start, "yyyy-MM-dd");
                ConnectionSettings.SetProperty("startdate", start);
                string end1 = StringUtil.FormatDate(DateTimeValue.GetNow().ToString(), "yyyy-MM-dd");
                ConnectionSettings.SetProperty("enddate", end1);
            }
            else if (StringUtil.IsNullOrEmpty(SmartDate.GetEndValue()) && StringUtil.IsNullOrEmpty(SmartDate.GetStartValue()))
            {
                DateTimeValue today = DateTimeValue.GetNow();
                string end = StringUtil.FormatDate(today.ToString(), "yyyy-MM-dd");
                ConnectionSettings.SetProperty("enddate", end);
                today.AddDays(-1);
                string start = StringUtil.FormatDate(today.ToString(), "yyyy-MM-dd");
                ConnectionSettings.SetProperty("startdate", start);
            }
        }
        /// <summary>
        /// Sets indexed startdate and enddate. A value FormatDate rejects is kept unchanged, and
        /// after NormalizeName any daysago in any case becomes daysAgo. Index 0 holds the start and
        /// end values; if neither case holds, no dates are set.
        /// </summary>
        private void SetDates()
        {
            AnalyticsRequestBuilder.DateRange SmartDate = gas.GetDateRange();
            if (SmartDate.IsEndOnly())
            {
                string start = SmartDate.GetStartValue();
                string end = SmartDate.GetEndValue();

                try
                {
                    start = StringUtil.FormatDate(start, "yyyy-MM-dd");
                }
                catch (Exception)
                {
                }

                try
                {
                    end = StringUtil.FormatDate(end, "yyyy-MM-dd");
                }
                catch (Exception)
                {
                }
                ConnectionSettings.SetIndexedProperty("startdate", StringUtil.ReplaceIgnoreCase(StringUtil.NormalizeName(start), "daysago", "daysAgo"), 0);
                ConnectionSettings.SetIndexedProperty("enddate", StringUtil.ReplaceIgnoreCase(StringUtil.NormalizeName(end), "daysago", "daysAgo"), 0);
            }
            else if (SmartDate.HasNoRangeValues())
            {
                string start = SmartDate.GetStartValue();
                string end = SmartDate.GetEndValue();
                try
                {
                    start = StringUtil.FormatDate(start, "yyyy-MM-dd");
                }
                catch (Exception)
                {
                }

                try
                {
                    end = StringUtil.FormatDate(end, "yyyy-MM-dd");
                }
                catch (Exception)
                {
                }
                ConnectionSettings.SetIndexedProperty("startdate", StringUtil.ReplaceIgnoreCase(StringUtil.NormalizeName(start), "daysago", "daysAgo"), 0);
                ConnectionSettings.SetIndexedProperty("enddate", StringUtil.ReplaceIgnoreCase(StringUtil.NormalizeName(end), "daysago", "daysAgo"), 0);

                // The HasNoRangeValues case adds a second pair from the range values, stored at
                // index 1.
                string start1 = SmartDate.GetStartRange();
                string end1 = SmartDate.GetEndRange();
                try
                {
                    start1 = StringUtil.FormatDate(start1, "yyyy-MM-dd");
                }
                catch (Exception)
                {
                }

                try
                {
                    end1 = StringUtil.FormatDate(end1, "yyyy-MM-dd");
                }
                catch (Exception)
                {//Do nothing 
                }

                ConnectionSettings.SetIndexedProperty("startdate", StringUtil.ReplaceIgnoreCase(StringUtil.NormalizeName(start1), "daysago", "daysAgo"), 1);
                ConnectionSettings.SetIndexedProperty("enddate", StringUtil.ReplaceIgnoreCase(StringUtil.NormalizeName(end1), "daysago", "daysAgo"), 1);
            }
        }

        /// <summary>
        /// Does nothing once the limit is reached; otherwise passes the chosen processor, the
        /// settings and this object as page handler to RequestContext.HandleRequest.
        /// </summary>
        protected internal void RunOperation(String operation, ConnectionProperties2 parameters) 
        {
            if (limit > 0 && this.returnedRows >= limit)
            {
                return;
            }
            RequestContext.HandleRequest(getProcessor(operation), parameters, this);	
        }

        /// <summary>
        /// Searches the condition tree for column IN (list) and returns the list values as strings.
        /// For a combined condition the left side is searched first and its result wins; the right
        /// side is used only when the left gives null. Any other comparison, another column or a
        /// right side that is not a list yields null.
        /// </summary>
        private string[] GetParameterValues(SqlConditionNode obj, String column)
        {
            if (obj is SqlCriteria)
            {
                if (((SqlCriteria)obj).GetOperator() == ComparisonType.IN)
                {
                    if (!(((SqlCriteria)obj).GetLeft() is SqlGeneralColumn) || !StringUtil.EqualsIgnoreCase(((SqlGeneralColumn)((SqlCriteria)obj).GetLeft()).GetColumnName(), column)) {
                        return null;
                    }
                    if (((SqlCriteria)obj).GetRight() is SqlExpressionList)
                    {
                        SqlExpression[] expr = ((SqlExpressionList)((SqlCriteria)obj).GetRight()).GetExprList();
                        String[] ret = new String[expr.Length];
                        for (int i = 0; i < expr.Length; i++)
                        {
                            ret[i] = ((SqlValueExpression)expr[i]).GetParameterValueAsString();
                        }
                        return ret;
                    }
                }
            }
            else if (obj is SqlCondition)
            {
                string[] params0 = GetParameterValues((SqlConditionNode)((SqlCondition)obj).GetLeft(), column);
                string[] params1 = GetParameterValues((SqlConditionNode)((SqlCondition)obj).GetRight(), column);
                if (params0 == null)
                {
                    return params1;
                }
                return params0;
            }
            return null;
        }

        /// <summary>
        /// Runs the reporting list once per profile, resuming from the profile stored as
        /// currentprofileId in the state store: with ids a,b,c and b stored, the runs start at b.
        /// The stored id is updated before each run, so a later call resumes at the profile in
        /// progress.
        /// </summary>
        private void GetMultiProfileReporting(String operation, String[] reqProfIDs)
        {
            int profilepointer = 0;
            string currentprofileId = (string)ProviderHelpers.GetStateValue(ProviderHelpers.GetStateStore(RequestContext), "currentprofileId");
             if(!StringUtil.IsNullOrEmpty(currentprofileId))
                profilepointer = StringUtil.IndexOf(reqProfIDs,currentprofileId);
            for (int i = profilepointer; i < reqProfIDs.Length; i+=1)
            {
                ConnectionSettings.SetProperty("profileid", "ga:" + reqProfIDs[i]);
                ProviderHelpers.SetStateValue(ProviderHelpers.GetStateStore(RequestContext), "currentprofileId", reqProfIDs[i]);
                RunOperation(operation, ConnectionSettings);
            }
        }
        

        /// <summary>
        /// Adds an id filter for each value and runs the operation once after each addition.
        /// </summary>
        private void GetAccountPropertyById(String operation, String[] reqParents)
        {
            foreach (String reqParent in reqParents) {
                this.gas.AddFilter("id", reqParent, false);
                RunOperation(operation, ConnectionSettings);
            }
        }

        /// <summary>
        /// Lists properties for each parent. With no parents, the accounts list runs first with
        /// zero rows included, and the builder's name filter entry, read as a comma-separated list,
        /// becomes the parents before the filter map is cleared.
        /// </summary>
        private void GetAccountProperty(String operation, String[] reqParents)
        {
            if ((null == reqParents) || reqParents.Length == 0)
            {
                gas.IncludeZeroRows = true;
                RunOperation("googleanalyticsAccountsList", ConnectionSettings);
                if (gas.GetFilterMap().ContainsKey("name"))
                {
                    reqParents = StringUtil.SplitString(gas.GetFilterMap().GetEntry("name").GetText(), ",");
                    gas.GetFilterMap().Clear();
                    gas.IncludeZeroRows = false;
                }
            }

			if (null != reqParents) {
				foreach (String reqParent in reqParents) {
                    this.gas.AddFilter("parent", reqParent, false);
                    // The token setting is cleared before the first page of each parent; the loop
                    // then follows tokens recorded by ProcessPage, clearing the field before each
                    // rerun so it stops on a page without one.
                    ConnectionSettings.SetProperty("nextPageToken", null);
					RunOperation(operation, ConnectionSettings);
					while (!StringUtil.IsNullOrEmpty(nextPageToken))
					{
                        ConnectionSettings.SetProperty("nextPageToken", nextPageToken);
						nextPageToken = null;
						RunOperation(operation, ConnectionSettings);
					}
                    ConnectionSettings.SetProperty("nextPageToken", null);
				}
				// A pending value from the builder means more accounts remain; the method calls
				// itself with no parents to list them with that token, then clears it.
				String npt = gas.TakePending();
				if (!StringUtil.IsNullOrEmpty(npt))
				{
                    ConnectionSettings.SetProperty("nextPageToken", npt);
					GetAccountProperty(operation, null);
                    ConnectionSettings.SetProperty("nextPageToken", null);
				}
			}
        }
		

        /// <summary>
        /// Builds the comma-separated metric list in one of three ways: default metrics from the
        /// table; all non-dimension table columns plus the builder's metrics when defaults are off
        /// and the first selected column is a calendar column; or the builder's metrics mapped to
        /// internal names. The result must hold 1 to 10 metrics, e.g. eleven flagged defaults raise
        /// the at-most-ten error.
        /// </summary>
        private string GetMetrics(String operation)
        {
            TextBuffer sb = new TextBuffer();
            short metricCount = 0;
            bool isMixTimeCalMetrics = gas.columns.Get(0).Kind == AnalyticsRequestBuilder.ColumnKind.Calendar;
            if (useDefaultMetrics)
            {
                for (int i = 0; i < ((SearchableCollection<ColumnInfo>)tableColumns).GetCount(); i++)
                {
                    if (StringUtil.ToBoolean(tableColumns.GetExtraInfo3(i, "other:defaultmetric"), false))
                    {
                        append(sb, StringUtil.ValueOrDefault(tableColumns.GetColumn(i).GetExtraInfo("other:internalname"), tableColumns.GetColumnName(i)));
                        metricCount++;
                    }
                }
            }
            else if (!useDefaultMetrics && isMixTimeCalMetrics)
            {
                for (int i = 0; i < ((SearchableCollection<ColumnInfo>)tableColumns).GetCount(); i++)
                {
                    if (!StringUtil.ToBoolean(tableColumns.GetExtraInfo3(i, ProfileResolverBase.DimensionKey), false))
                    {
                        append(sb, StringUtil.ValueOrDefault(tableColumns.GetColumn(i).GetExtraInfo("other:internalname"), tableColumns.GetColumnName(i)));
                        metricCount++;
                    }
                }
                foreach (string key in gas.GetMetricNames())
                {
                    append(sb, key);
                    metricCount++;
                }
            }
            else
            {
                string key = null;
                foreach (string column in gas.GetMetricNames())
                {
                    try
                    {
                        // A name that is not a table column is used as written; any other lookup
                        // error propagates.
                        key = StringUtil.ValueOrDefault(tableColumns.GetColumnByName(column).GetExtraInfo("other:internalname"), column);
                    }
                    catch (ProviderException ce)
                    {
                        if (StringUtil.Contains(StringUtil.GetErrorMessage(ce), "Invalid column name", true))
                            key = column;
                        else
                            throw;
                    }
                    append(sb, key);
                    metricCount++;
                }
            }
            if (metricCount == 0)
            {
                throw LocalizedErrorMessages.CreateException("GetAnalyticsDataException", "At least one metric must be specified in the query.");
            }
            if (metricCount > 10)
            {
                throw LocalizedErrorMessages.CreateException("GetAnalyticsDataException", "At most ten metrics can be specified in the query.");
            }
            return sb.ToString();
        }
		
		/// <summary>
		/// Appends with a comma separator and, under the Universal Analytics schema only, a ga:
		/// prefix unless one is already present in any case: sessions becomes ga:sessions there and
		/// stays sessions elsewhere.
		/// </summary>
		private void append(TextBuffer sb,String str){
			if (sb.GetLength() > 0) {
				sb.Append(",");
			}
            if (!StringUtil.StartsWith(str, "ga:", true) && StringUtil.EqualsIgnoreCase(ConnectionSettings.GetProperty("schema"), AnalyticsRequestHandler.UniversalAnalyticsSchema))
            {
                sb.Append("ga:");
            }
			sb.Append(str);			
		}

        /// <summary>
        /// Builds the dimension list: selected dimensions; else default table dimensions; else,
        /// with a calendar first column, all flagged table dimensions plus the selected ones; else
        /// the builder's dimensions mapped to internal names plus the selected ones. The cap is 7
        /// for Universal Analytics v3, 9 for its other versions, 4 for the realtime operation and 9
        /// otherwise; e.g. eight dimensions under v3 throw.
        /// </summary>
        private string GetDimensionsArray(bool addsegmentAsDimension)
        {
            TextBuffer sb = new TextBuffer();
            int dimensionCount = 0;
            bool isMixTimeCalMetrics = gas.columns.Get(0).Kind == AnalyticsRequestBuilder.ColumnKind.Calendar;

            if (useDefaultDimensions && gas.GetSelectedDimensionNames().GetCount() > 0)
            {
                foreach (string str in gas.GetSelectedDimensionNames())
                {
                    append(sb, str);
                    dimensionCount++;
                }
            }
            else if (useDefaultDimensions && gas.GetSelectedDimensionNames().GetCount() == 0)
            {
                for (int i = 0; i < ((SearchableCollection<ColumnInfo>)tableColumns).GetCount(); i++)
                {
                    if (StringUtil.ToBoolean(tableColumns.GetExtraInfo3(i, "other:defaultdimension"), false))
                    {
                        append(sb, StringUtil.ValueOrDefault(tableColumns.GetColumn(i).GetExtraInfo("other:internalname"), tableColumns.GetColumnName(i)));
                        dimensionCount++;
                    }
                }
            }
            else if (!useDefaultDimensions && isMixTimeCalMetrics)
            {
                for (int i = 0; i < ((SearchableCollection<ColumnInfo>)tableColumns).GetCount(); i++)
                {
                    if (StringUtil.ToBoolean(tableColumns.GetExtraInfo3(i, "other:dimension"),false))
                    {
                        append(sb, StringUtil.ValueOrDefault(tableColumns.GetColumn(i).GetExtraInfo("other:internalname"), tableColumns.GetColumnName(i)));
                        dimensionCount++;
                    }
                }
                foreach (string key in gas.GetSelectedDimensionNames())
                {
                    append(sb, key);
                    dimensionCount++;
                }
            }
            else
            {
                ItemList<string> selecteddimensions = gas.GetDimensionNames();
                if (selecteddimensions != null)
                    foreach (string column in selecteddimensions)
                    {
                        append(sb, StringUtil.ValueOrDefault(tableColumns.GetColumnByName(column).GetExtraInfo("other:internalname"), column));
                        dimensionCount++;
                    }
                foreach (string key in gas.GetSelectedDimensionNames())
                {
                    append(sb, key);
                    dimensionCount++;
                }
                ordergroupbyitems = StringUtil.ToStringArray(gas.GetSelectedDimensionNames());
            }
            // A segment dimension is added only when segments exist, ApiVersion is v4 and the
            // schema is Universal Analytics; it counts toward the cap.
            if (addsegmentAsDimension && StringUtil.EqualsIgnoreCase(ConnectionSettings.GetProperty("ApiVersion"), "v4") && StringUtil.EqualsIgnoreCase(ConnectionSettings.GetProperty("schema"), AnalyticsRequestHandler.UniversalAnalyticsSchema)) {
				append(sb, "segment");
				dimensionCount++;
			} 
            int t;
            if (StringUtil.EqualsIgnoreCase(ConnectionSettings.GetProperty("schema"), AnalyticsRequestHandler.UniversalAnalyticsSchema))
            {
                if (StringUtil.EqualsIgnoreCase(ConnectionSettings.GetProperty("ApiVersion"), "v3"))
                    t = 7;
                else
                    t = 9;
            }
            else if (StringUtil.EqualsIgnoreCase(ConnectionSettings.GetProperty("operation"), "googleanalyticsRealTimeReportingList"))
            {
                t = 4;
            }
            else
                t = 9;
			if (dimensionCount > t) {
				throw LocalizedErrorMessages.CreateException("GetAnalyticsDataException", "At most {0} dimensions can be specified in the query.", t);
			}
			return sb.ToString();
        }

		/// <summary>
		/// Settles the default flags. A calendar first column turns both on. Otherwise a non-pseudo
		/// table column missing from the selection turns both off, and a selection without any
		/// dimension turns default dimensions back on. Outside Global_Access_Object the connection
		/// then overrides: usedefaultmetrics when set, and usedefaultdimensions only when
		/// usedefaultmetrics is empty.
		/// </summary>
		private void ProcessBasicColumns()
		{
			// Without a connection or statement both defaults are off and nothing else is checked.
			if (gac == null || parser == null) {
				useDefaultMetrics = false;
				useDefaultDimensions = false;
				return;
			}
            if (this.gas.columns.GetCount() > 0 && this.gas.columns.Get(0).Kind == AnalyticsRequestBuilder.ColumnKind.Calendar) {
				useDefaultMetrics = true;
				useDefaultDimensions = true;
			} else {
				foreach (ColumnInfo column in this.tableColumns.GetCount())
				{
					bool IsPresent = false;
							String columnName = column.GetColumnName();
                            if (columnName != null && !StringUtil.ToBoolean(column.GetExtraInfo("IsPseudoColumn"), false))
							{
								columnName = columnName.ToLower();
                                for (int j = 0; j < this.gas.columns.GetCount(); j++)
								{
                                    if(StringUtil.EqualsIgnoreCase(this.gas.columns.Get(j).Name, columnName)){
                                        IsPresent = true;
                                        break;
                                    }
								}
								if (!IsPresent) {
									useDefaultMetrics = false;
									useDefaultDimensions = false;
									break;
								}
								
							}
				  }
				bool isListContainsDimension = false;
                for (int i = 0; i < this.gas.columns.GetCount(); i++)
                {
                    if (this.gas.columns.Get(i).Kind == AnalyticsRequestBuilder.ColumnKind.Dimension && !isListContainsDimension)
					{
						isListContainsDimension = true;
						break;
					}
				}
				if(!isListContainsDimension) {
					useDefaultDimensions = true;
				}
			}
			if (!StringUtil.EqualsIgnoreCase(tableName, "Global_Access_Object"))
			{
				if (!StringUtil.IsNullOrEmpty(gac.GetConnectionProperty("usedefaultmetrics")))
				{
					try
					{
						useDefaultMetrics = StringUtil.ToBoolean(gac.GetConnectionProperty("usedefaultmetrics"), false);
					}
					catch (ProviderException)
					{
						throw LocalizedErrorMessages.CreateException("GetAnalyticsDataException", "Value for UseDefaultMetrics connection property is not set to a valid boolean.");
					}
				}
				else if (!StringUtil.IsNullOrEmpty(gac.GetConnectionProperty("usedefaultdimensions")))
				{
					try
					{
						useDefaultDimensions = StringUtil.ToBoolean(gac.GetConnectionProperty("usedefaultdimensions"), false);
					}
					catch (ProviderException)
					{
						throw LocalizedErrorMessages.CreateException("GetAnalyticsDataException", "Value for UseDefaultDimensions connection property is not set to a valid boolean.");
					}
				}
			}
		}

        /// <summary>
        /// Fills the two name lists. If either default is off, they come from the selected builder
        /// columns by kind, skipping time columns. Otherwise every table column that is neither
        /// pseudo nor internal goes to dimensions or metrics by its dimension flag. Names
        /// containing custom keep their form; others pass through NormalizeName.
        /// </summary>
        private void ProcessDimenssionMetricColumns(TextBuffer dimensions, TextBuffer metrics)
        {
			if (!useDefaultMetrics || !useDefaultDimensions) {
                for (int i = 0; i < this.gas.columns.GetCount(); i++)
                {
                    AnalyticsRequestBuilder.ColumnEntry col = this.gas.columns.Get(i);
                    string colName = StringUtil.Contains(col.Name, "custom", true) ? col.Name : StringUtil.NormalizeName(col.Name);
                    if (col.Kind != AnalyticsRequestBuilder.ColumnKind.Time)
                    {
                        if (col.Kind == AnalyticsRequestBuilder.ColumnKind.Dimension)
                        {
                            if (dimensions.GetLength() > 0)
                            {
                                dimensions.Append(",");
                            }
                            dimensions.Append(colName);
                        }
                        else if (col.Kind == AnalyticsRequestBuilder.ColumnKind.Metric)
                        {
                            if (metrics.GetLength() > 0)
                            {
                                metrics.Append(",");
                            }
                            metrics.Append(colName);
                        }
                    }
                }
            }
            else
            {
                foreach (ColumnInfo col in this.tableColumns.GetCount())
                {
                    // Here the custom check is case-sensitive, unlike the case-insensitive check
                    // in the branch above.
                    String colName = col.GetColumnName().Contains("custom") ? col.GetColumnName() : StringUtil.NormalizeName(col.GetColumnName());
                    if (!gas.IsPseudoColumn(col) && !StringUtil.ToBoolean(col.GetExtraInfo(ProfileResolverBase.InternalColumnKey), false))
                    {
                        if (StringUtil.ToBoolean(col.GetExtraInfo(ProfileResolverBase.DimensionKey), false))
                        {
                            if (dimensions.GetLength() > 0)
                            {
                                dimensions.Append(",");
                            }

                            dimensions.Append(colName);
                        }
                        else
                        {
                            if (metrics.GetLength() > 0)
                            {
                                metrics.Append(",");
                            }

                            metrics.Append(colName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps an operation name to a new processor by case-insensitive substring match, tested in
        /// this order so the first match wins; an unmatched name throws Unknown operation. The
        /// reporting list and the global access object both use ReportQuery.
        /// </summary>
        private CacheHandlerBase getProcessor(string operation)
		{
            CacheHandlerBase dataprocessor = null;
			if (StringUtil.ContainsIgnoreCase(operation, "googleanalyticsReportingList")){
				dataprocessor = new ReportQuery();
            }else if (StringUtil.ContainsIgnoreCase(operation, "googleanalyticsGlobalAccessObject"))
            {
                dataprocessor = new ReportQuery();
            } else if (StringUtil.ContainsIgnoreCase(operation, "googleanalyticsRealTimeReportingList")) {
                dataprocessor = new RealtimeReportQuery();
			} else if (StringUtil.ContainsIgnoreCase(operation, "googleanalyticsAccountsList")){
				dataprocessor = new ListAccountsProcedure();
			} else if (StringUtil.ContainsIgnoreCase(operation, "googleanalyticsAccountSummariesList")) {
                dataprocessor = new ListAccountSummariesProcedure();
			} 
			else if (StringUtil.ContainsIgnoreCase(operation, "googleanalyticsPropertiesList")){
				dataprocessor = new PropertiesQuery();
            } else if (StringUtil.ContainsIgnoreCase(operation, "googleanalyticsMetadataList")) {
                dataprocessor = new MetadataRequestHandler();  
            }
            else if  (StringUtil.ContainsIgnoreCase(operation, "googleanalyticsuserLinks") || 
                StringUtil.ContainsIgnoreCase(operation, "googleanalyticsgoogleAdsLinks") || 
                StringUtil.ContainsIgnoreCase(operation, "googleanalyticsfirebaseLinks") || 
                StringUtil.ContainsIgnoreCase(operation, "googleanalyticsdataStreams"))
            {
                dataprocessor = new AdminLinksRequestHandler();
            }
            else if (StringUtil.ContainsIgnoreCase(operation, "googleanalyticsProfilesList")){
				dataprocessor = new ProfilesRequestHandler();
			} else if (StringUtil.ContainsIgnoreCase(operation, "googleanalyticsSegmentsList")) {
				dataprocessor = new SegmentsQuery();
			} else if (StringUtil.ContainsIgnoreCase(operation, "googleanalyticsWebPropertiesList")){
				dataprocessor = new WebPropertiesQuery();
			} else if (StringUtil.ContainsIgnoreCase(operation, "googleanalyticsUserActivityList")){
				dataprocessor = new UserActivityQuery();
			} else if (StringUtil.ContainsIgnoreCase(operation, "googleanalyticsGoalsList")){
				dataprocessor = new GoalsRequestHandler();
			}  else{
                throw LocalizedErrorMessages.CreateException("GetAnalyticsDataException", "Unknown operation: {0}", operation);
            }
			return dataprocessor;
		}
		/// <summary>
		/// Handles one row per call: once the limit is reached it returns without ending a row, so
		/// LIMIT 100 emits rows 1 to 100 and ignores the 101st call. Otherwise it counts the row,
		/// stores the resume value and names the values before ending the row.
		/// </summary>
		public void ProcessPage(ConnectionProperties2 row)
		{
			if (limit > 0 && returnedRows >= limit) {
				return;
			}
			returnedRows += 1;
			// rows@next becomes token|count; when both nextLink and nextPageToken are present the
			// page token is written last and wins, e.g. token t after 300 rows gives t|300.
			string next = row.GetProperty("nextLink");
			nextPageToken = row.GetProperty("nextPageToken");
			if (!StringUtil.IsNullOrEmpty(next)) {
				row.SetProperty("rows@next", next + "|" + returnedRows);
			}
			if (!StringUtil.IsNullOrEmpty(nextPageToken))
			{
				row.SetProperty("rows@next", nextPageToken + "|" + returnedRows);
			}
			
			if (this.isApiV3)
			{
				string[] dimensionKeys = StringUtil.SplitString(dimensionColumns.ToString(), ",");
				string[] dimensionValues = StringUtil.SplitString(row.GetProperty("dimensions"), ",");

                // When the row has as many dimension values as the recorded selected names, those
                // names replace the list from dimensionColumns.
                if(dimensionValues!=null && (dimensionValues.Length == ordergroupbyitems.Length))
                    dimensionKeys = ordergroupbyitems;

                // Positional pairing: keys a,b with values x,y set a=x and b=y, but only where the
                // row has no value yet; a count mismatch skips the dimensions entirely.
                if (dimensionValues!=null && dimensionKeys.Length == dimensionValues.Length)
				{
					for (var field = 0; field < dimensionKeys.Length; field += 1)
					{
						if (StringUtil.IsNullOrEmpty(row.GetProperty(dimensionKeys[field])))
						{
							row.SetProperty(dimensionKeys[field], dimensionValues[field]);
						}
					}
				}

                // Metric values overwrite by position and expect at least as many values as metric
                // names.
                dimensionKeys = StringUtil.SplitString(metricColumns.ToString(), ",");
                dimensionValues = StringUtil.SplitString(row.GetProperty("metrics"), ",");
                if (dimensionValues != null)
                {
                    for (var field = 0; field < dimensionKeys.Length; field += 1)
                    {
                        row.SetProperty(dimensionKeys[field], dimensionValues[field]);
                    }
                }
            }
			else
			{
				// Copies each value stored under an internal name to the column's visible name.
				DictionaryEnumerator temp6 = this.internalNames.GetKeyEnumerator();
				while (temp6.HasNext())
				{
                    string key = (string)temp6.Next();
                    row.SetProperty((string)internalNames.Get(key), row.GetProperty(key));
				}
			}

			// Mirror values are written to the response for every row before it is ended.
			foreach (string key in StringUtil.GetKeys(this.mirrorValues))
			{
                RequestContext.SetResponseProperty(key, (string)this.mirrorValues.Get(key));
			}
            RequestContext.EndRow();
		}
    }
}
