/*
 * Turns a parsed SQL query over an analytics schema into the parts of a report request. These
 * parts are the selected dimension and metric columns, filter strings or JSON filter trees, a date
 * range, sort text, an offset, and values read from pseudo-columns such as segments or profile.
 * BuildRequest drives the work and reads schema, statement, report type, table type and table, so
 * SetSchema, SetReportType, SetTableType and SetTable (and optionally SetFilterText) come first.
 * It classifies the schema columns and folds in the extra filter text. It then walks the WHERE
 * tree with AppendCriteria, in a dimension pass and a metric pass that each feed
 * BuildFilterExpressions, for the GoogleAnalytics4Schema report type, and with
 * AppendSimpleCriteria otherwise. Criteria that cannot be put into the request are queued in
 * postFilters for local evaluation, and every step reads and writes shared instance state such as
 * columnMap, dateRange, the counters and groupedFilters.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using EvdeFen;
using EvdeFen.Sql;
namespace DataAccess {
    internal partial class AnalyticsRequestBuilder : ITicket {
        /// <summary>
        /// Pairs a column name with its kind. ResolveColumns creates one entry per schema column
        /// and stores it in columnMap. Later lookups reuse that same object, so the Contains checks
        /// on columns and requestedColumns find it again. ColumnEntry does not override equality,
        /// so an entry built elsewhere for the same name is a distinct object.
        /// </summary>
        public sealed class ColumnEntry
        {
            /// <summary>
            /// For entries built by ResolveColumns this keeps the schema's spelling, e.g. "Country"
            /// even when the query wrote country. Entries created for unknown names listed under
            /// the dimensions or metrics pseudo-column keep the text as written.
            /// </summary>
            public string Name = "";

            /// <summary>
            /// Stays None for pseudo columns, internal columns and columns whose "other:metric"
            /// info is false. GetFilterOperator then accepts only EQUAL on them.
            /// </summary>
            public AnalyticsRequestBuilder.ColumnKind Kind = AnalyticsRequestBuilder.ColumnKind.None;

            public ColumnEntry(string name, AnalyticsRequestBuilder.ColumnKind kind)
            {
                this.Name = name;
                this.Kind = kind;
            }
        }

        /// <summary>
        /// Holds date texts gathered from startdate and enddate criteria. Label and preset come
        /// from filter text. Start and end values come from the first such criterion in the query,
        /// and the range values come from the second. NormalizeDateRange or CollectDateRange fills
        /// or overwrites them afterwards.
        /// </summary>
        public sealed class DateRange
        {
            /// <summary>
            /// Set from a startdate value in the filter text. NormalizeDateRange passes it through
            /// ResolveRelativeDate to derive the start date.
            /// </summary>
            private string label;

            /// <summary>
            /// Set from an enddate value in the filter text. NormalizeDateRange treats null or
            /// "Today" as today, and otherwise passes it through ResolveRelativeDate.
            /// </summary>
            private string preset;

            private string startValue;

            private string endValue;

            /// <summary>
            /// Receives the value of a second startdate criterion; a third or later one is ignored.
            /// </summary>
            private string startRange;

            private string endRange;

            /// <summary>
            /// Label and preset are not checked, so a range that holds only those still counts as
            /// empty. NormalizeDateRange then computes both ends from them.
            /// </summary>
            public bool IsEmpty()
            {
                return StringUtil.IsNullOrEmpty(this.startValue) && StringUtil.IsNullOrEmpty(this.endValue) && StringUtil.IsNullOrEmpty(this.startRange) && StringUtil.IsNullOrEmpty(this.endRange);
            }

            /// <summary>
            /// True when both start and end values are set and neither range value is.
            /// </summary>
            public bool IsEndOnly()
            {
                return !StringUtil.IsNullOrEmpty(this.startValue) && !StringUtil.IsNullOrEmpty(this.endValue) && StringUtil.IsNullOrEmpty(this.startRange) && StringUtil.IsNullOrEmpty(this.endRange);
            }

            /// <summary>
            /// True only when all four of start value, end value, start range and end range are
            /// non-empty.
            /// </summary>
            public bool HasNoRangeValues()
            {
                return !StringUtil.IsNullOrEmpty(this.startValue) && !StringUtil.IsNullOrEmpty(this.endValue) && !StringUtil.IsNullOrEmpty(this.startRange) && !StringUtil.IsNullOrEmpty(this.endRange);
            }

            public string GetLabel()
            {
                return this.label;
            }

            public void SetLabel(string value)
            {
                this.label = value;
            }

            public string GetPreset()
            {
                return this.preset;
            }

            public void SetPreset(string value)
            {
                this.preset = value;
            }

            public string GetStartValue()
            {
                return this.startValue;
            }

            public void SetStartValue(string value)
            {
                this.startValue = value;
            }

            public string GetEndValue()
            {
                return this.endValue;
            }

            public void SetEndValue(string value)
            {
                this.endValue = value;
            }

            public string GetStartRange()
            {
                return this.startRange;
            }

            public void SetStartRange(string value)
            {
                this.startRange = value;
            }

            public string GetEndRange()
            {
                return this.endRange;
            }

            public void SetEndRange(string value)
            {
                this.endRange = value;
            }
        }

        /// <summary>
        /// Leaves statement unset and does not call RegisterAggregates. The aggregate check in
        /// ResolveColumns therefore sees only what earlier instances put into the shared static
        /// map.
        /// </summary>
        public AnalyticsRequestBuilder()
        {
        }

        /// <summary>
        /// Every construction through this overload re-registers the aggregate names into the
        /// static map that all instances share.
        /// </summary>
        public AnalyticsRequestBuilder(SqlQueryStatement statement)
        {
            this.statement = statement;
            RegisterAggregates();
        }

        /// <summary>
        /// Only the keys are read. ResolveColumns lowercases a formula column's full name and looks
        /// it up here, so SUM and Sum both match "sum".
        /// </summary>
        private static void RegisterAggregates()
        {
            AnalyticsRequestBuilder.aggregateFunctions.Put("count", "");
            AnalyticsRequestBuilder.aggregateFunctions.Put("count_big", "");
            AnalyticsRequestBuilder.aggregateFunctions.Put("sum", "");
            AnalyticsRequestBuilder.aggregateFunctions.Put("min", "");
            AnalyticsRequestBuilder.aggregateFunctions.Put("max", "");
            AnalyticsRequestBuilder.aggregateFunctions.Put("avg", "");
        }

        /// <summary>
        /// Joins the criteria filter and the filter-text filter with ';'. For example,
        /// "ga:country==US;" and "ga:browser==Chrome" give "ga:country==US;ga:browser==Chrome".
        /// </summary>
        public string GetFilterExpression()
        {
            if (this.criteriaFilter.Length > 0)
            {
                // Drops one trailing separator left by the OR-split or AND-join building. The
                // trimmed text is written back to the field, so each call removes at most one more
                // trailing ';' or ','.
                if (this.criteriaFilter.EndsWith(";") || this.criteriaFilter.EndsWith(","))
                {
                    this.criteriaFilter = StringSlicer.Substring(this.criteriaFilter, 0, this.criteriaFilter.Length - 1);
                }
            }
            if (this.extraFilter.Length > 0)
            {
                if (this.extraFilter.EndsWith(";") || this.extraFilter.EndsWith(","))
                {
                    this.extraFilter = StringSlicer.Substring(this.extraFilter, 0, this.extraFilter.Length - 1);
                }
            }
            // When either filter is empty, the other is returned alone with no ';'.
            return this.criteriaFilter + ((this.criteriaFilter.Equals("") || this.extraFilter.Equals("") ? "" : ";") + this.extraFilter);
        }

        /// <summary>
        /// Holds JSON text built by BuildFilterExpressions during the dimension pass. It is only
        /// filled on the GoogleAnalytics4Schema path.
        /// </summary>
        public string GetDimensionFilters()
        {
            return this.dimensionFilterJson.ToString();
        }

        /// <summary>
        /// Holds JSON text from the metric pass of BuildRequest. Filters on Date under a new report
        /// view land in neither tree when Date is not a metric.
        /// </summary>
        public string GetMetricFilters()
        {
            return this.metricFilterJson.ToString();
        }

        /// <summary>
        /// Keys are NormalizeKey of the column name. A later criterion or AddFilter call on the
        /// same column replaces the earlier ColumnFilter.
        /// </summary>
        public KeyValueMap<string, ColumnFilter> GetFilterMap()
        {
            return this.filterMap;
        }

        public void SetPending(string value)
        {
            this.pending = value;
        }

        /// <summary>
        /// Read-once: the stored value is returned and cleared, so a second call returns null until
        /// SetPending runs again.
        /// </summary>
        public string TakePending()
        {
            string text = this.pending;
            this.pending = null;
            return text;
        }

        /// <summary>
        /// Without append, or when the column has no filter yet, a new EQUAL filter replaces any
        /// old one. With append, the value is comma-joined to the existing one. For example,
        /// ("Country","US",false) then ("Country","CA",true) leave "US,CA".
        /// </summary>
        public void AddFilter(string column, string value, bool append)
        {
            string key = StringUtil.NormalizeKey(column);
            if (!this.filterMap.ContainsKey(key) || !append)
            {
                this.filterMap.Put(key, new ColumnFilter(column, value, ComparisonType.EQUAL, new ColumnInfo("", "")));
                return;
            }
            string combined = this.filterMap.Get(key).GetValue();
            combined = combined + "," + value;
            this.filterMap.Get(key).SetValue(combined);
        }

        /// <summary>
        /// Reads columns, the SELECT-list entries gathered by ResolveColumns, in select order. A
        /// wildcard query holds only the "*" entry, so it yields none.
        /// </summary>
        public ItemList<string> GetDimensionNames()
        {
            ItemList<string> names = new ItemList<string>();
            foreach (AnalyticsRequestBuilder.ColumnEntry entry in this.columns)
            {
                if (entry.Kind == AnalyticsRequestBuilder.ColumnKind.Dimension)
                {
                    names.AddItem(entry.Name);
                }
            }
            return names;
        }

        /// <summary>
        /// Reads requestedColumns, which the dimensions and metrics pseudo-column criteria fill,
        /// rather than the SELECT list.
        /// </summary>
        public ItemList<string> GetSelectedDimensionNames()
        {
            ItemList<string> names = new ItemList<string>();
            foreach (AnalyticsRequestBuilder.ColumnEntry entry in this.requestedColumns)
            {
                if (entry.Kind == AnalyticsRequestBuilder.ColumnKind.Dimension)
                {
                    names.AddItem(entry.Name);
                }
            }
            return names;
        }

        /// <summary>
        /// SELECT-list metrics come first, then requested metrics not already present. For example,
        /// SELECT sessions with metrics='sessions,users' gives sessions, users.
        /// </summary>
        public ItemList<string> GetMetricNames()
        {
            ItemList<string> names = new ItemList<string>();
            foreach (AnalyticsRequestBuilder.ColumnEntry entry in this.columns)
            {
                if (entry.Kind == AnalyticsRequestBuilder.ColumnKind.Metric)
                {
                    names.AddItem(entry.Name);
                }
            }
            foreach (AnalyticsRequestBuilder.ColumnEntry requested in this.requestedColumns)
            {
                if (requested.Kind == AnalyticsRequestBuilder.ColumnKind.Metric && !names.Contains(requested.Name))
                {
                    names.AddItem(requested.Name);
                }
            }
            return names;
        }

        public AnalyticsRequestBuilder.DateRange GetDateRange()
        {
            return this.dateRange;
        }

        public string GetSegments()
        {
            return this.segments;
        }

        public string GetOrderBy()
        {
            return this.orderBy;
        }

        /// <summary>
        /// Offset is assigned only on the GoogleAnalytics4Schema path of BuildRequest; otherwise it
        /// stays at its default of 0.
        /// </summary>
        public string GetOffset()
        {
            return StringUtil.ToStringValue(this.offset);
        }

        public string GetCohortTypes()
        {
            return this.cohortTypes;
        }

        public string GetCohortStartDates()
        {
            return this.cohortStartDates;
        }

        public string GetCohortEndDates()
        {
            return this.cohortEndDates;
        }

        /// <summary>
        /// Parsed later by ApplyFilterText as a WHERE clause. Its startdate and enddate values
        /// become the label and preset of the date range instead of start and end values.
        /// </summary>
        public void SetFilterText(string value)
        {
            this.filterText = value;
        }

        public void SetSchema(ColumnInfoCollection value)
        {
            this.schema = value;
        }

        /// <summary>
        /// Fills every output of this builder from statement, schema and the table set beforehand.
        /// The getters are meaningful only after this runs.
        /// </summary>
        public void BuildRequest()
        {
            // Must run first: columnMap, dimensionNames and metricNames, which the criteria
            // walkers look up, are filled here.
            this.ResolveColumns();
            // Filter text is processed before the query criteria, so values such as segments taken
            // from the query overwrite those from filter text. The counter resets in the startdate
            // and enddate handling let the query's count start again at 1.
            this.ApplyFilterText();
            // dateRange is created with the builder, so this block also runs without a WHERE
            // clause. The walkers and CollectDateRange return at once for a null expression.
            if (this.statement.GetCriteria() != null || this.dateRange != null)
            {
                this.table = this.GetTable();
                TextBuffer filterBuffer = new TextBuffer();
                TextBuffer metricBuffer = new TextBuffer();
                // The GoogleAnalytics4Schema path walks the same criteria twice. The first pass
                // (isDimension true) produces dimension filters and the second produces metric
                // filters, each turned into a JSON tree by BuildFilterExpressions.
                if (StringUtil.EqualsIgnoreCase(this.reportType, AnalyticsRequestHandler.GoogleAnalytics4Schema))
                {
                    this.AppendCriteria((SqlExpression)this.statement.GetCriteria(), filterBuffer, false, false, true, SqlLogicalOperator.Unknown);
                    // Entries gathered by ApplyFilterText and the dimension pass are discarded
                    // here. requestedColumns therefore ends up holding what the metric pass
                    // collects.
                    this.requestedColumns.Clear();
                    if (this.groupedFilters.Size() > 0)
                    {
                        // Expression indexes restart at 0 for each JSON tree, since dimension and
                        // metric filters go to separate trees.
                        this.expressionIndex = 0;
                        this.BuildFilterExpressions(this.groupedFilters, true);
                    }
                    // The counters are reset so the metric pass counts the AND and OR nodes
                    // afresh. startDateCount and endDateCount are kept because they only grow in
                    // the dimension pass, and BuildFilterExpressions subtracts them again for the
                    // metric pass.
                    this.groupedFilters.Clear();
                    this.orCount = 0;
                    this.andCount = 0;
                    this.dateFilterCount = 0;
                    this.AppendCriteria((SqlExpression)this.statement.GetCriteria(), metricBuffer, false, false, false, SqlLogicalOperator.Unknown);
                    if (this.groupedFilters.Size() > 0)
                    {
                        this.expressionIndex = 0;
                        this.BuildFilterExpressions(this.groupedFilters, false);
                    }
                    this.groupedFilters.Clear();
                }
                else
                {
                    // The other report types get a single ga:-style filter string from
                    // AppendSimpleCriteria, with ';' for AND and ',' for OR.
                    this.AppendSimpleCriteria((SqlExpression)this.statement.GetCriteria(), filterBuffer, false, false, SqlLogicalOperator.Unknown);
                }
                // Under a new report view with a Date comparison, the range comes straight from
                // the Date criteria. Otherwise the gaps in the startdate and enddate values are
                // filled.
                if (this.hasDateFilter && StringUtil.ToBoolean(this.table.GetExtraInfo("other:newreportview"), false))
                {
                    this.CollectDateRange(this.statement.GetCriteria());
                }
                else
                {
                    this.NormalizeDateRange();
                }
                // On the GoogleAnalytics4Schema path AppendCriteria clears the buffer after each
                // side of a compound. For a compound WHERE the filters reach the JSON trees rather
                // than this string.
                this.criteriaFilter = filterBuffer.ToString();
            }
            if (StringUtil.EqualsIgnoreCase(this.reportType, AnalyticsRequestHandler.GoogleAnalytics4Schema))
            {
                // Only this path reads the statement's offset; the other report types leave offset
                // at 0.
                this.orderBy = this.BuildGA4OrderBy(this.statement);
                this.offset = this.ReadOffset(this.statement);
                return;
            }
            this.orderBy = this.BuildOrderBy(this.statement);
        }

        /// <summary>
        /// Fills missing ends of dateRange. When nothing was given, start is one month before today
        /// and end is today. With only an end, start is one month before it; with only a start, end
        /// is today. A label or preset, resolved by ResolveRelativeDate, overrides these defaults
        /// where present.
        /// </summary>
        private void NormalizeDateRange()
        {
            if (this.dateRange.IsEmpty())
            {
                bool useToday = this.dateRange.GetPreset() == null || StringUtil.EqualsIgnoreCase(this.dateRange.GetPreset(), "Today");
                // With preset "7daysAgo" and no label, start is seven days ago and then moves back
                // one month, while end is seven days ago.
                DateTimeValue start = useToday ? DateTimeValue.Today() : DateTimeValue.Parse(this.ResolveRelativeDate(this.dateRange.GetPreset()));
                // A label replaces the computed start outright, so the month step back is skipped.
                if (this.dateRange.GetLabel() != null)
                {
                    start = DateTimeValue.Parse(this.ResolveRelativeDate(this.dateRange.GetLabel()));
                }
                else
                {
                    start.AddMonths(-1);
                }
                string startText = start.Format("yyyy-MM-dd");
                string endText = (useToday ? DateTimeValue.Today() : DateTimeValue.Parse(this.ResolveRelativeDate(this.dateRange.GetPreset()))).Format("yyyy-MM-dd");
                this.dateRange.SetStartValue(startText);
                this.dateRange.SetEndValue(endText);
                return;
            }
            // Only an end is known. The end text is parsed as given, without relative-date
            // resolution, before one month is subtracted.
            if (StringUtil.IsNullOrEmpty(this.dateRange.GetStartValue()) && !StringUtil.IsNullOrEmpty(this.dateRange.GetEndValue()))
            {
                if (!StringUtil.IsNullOrEmpty(this.dateRange.GetLabel()))
                {
                    this.dateRange.SetStartValue(this.ResolveRelativeDate(this.dateRange.GetLabel()));
                    return;
                }
                DateTimeValue end = DateTimeValue.Parse(this.dateRange.GetEndValue());
                end.AddMonths(-1);
                string startText = end.Format("yyyy-MM-dd");
                this.dateRange.SetStartValue(startText);
                return;
            }
            else
            {
                // Only a start is known. When both or neither range value is set, the dates are
                // left as they are.
                if (!StringUtil.IsNullOrEmpty(this.dateRange.GetStartValue()) && StringUtil.IsNullOrEmpty(this.dateRange.GetEndValue()))
                {
                    if (!StringUtil.IsNullOrEmpty(this.dateRange.GetPreset()))
                    {
                        this.dateRange.SetEndValue(this.ResolveRelativeDate(this.dateRange.GetPreset()));
                        return;
                    }
                    string endText = DateTimeValue.Today().Format("yyyy-MM-dd");
                    this.dateRange.SetEndValue(endText);
                }
                return;
            }
        }

        /// <summary>
        /// Walks the criteria tree and sets dateRange from comparisons on the Date column, treating
        /// both sides of every AND or OR node alike. Each NOT node is queued whole in postFilters.
        /// </summary>
        private void CollectDateRange(SqlConditionNode node)
        {
            if (node == null)
            {
                return;
            }
            SqlCondition sqlCondition = node as SqlCondition;
            if (sqlCondition != null)
            {
                // Both branches are always visited, so a later Date criterion overwrites a start
                // or end set by an earlier one.
                this.CollectDateRange((SqlConditionNode)sqlCondition.GetLeft());
                this.CollectDateRange((SqlConditionNode)sqlCondition.GetRight());
                return;
            }
            if (node is SqlConditionNot)
            {
                this.postFilters.Add(new TypedValue2((SqlExpression)node, OperationRank.Where));
                return;
            }
            // Any node that is neither a compound nor a NOT is treated as a single comparison.
            SqlCriteria sqlCriteria = (SqlCriteria)node;
            string operatorText = sqlCriteria.GetOperatorAsString();
            string text = null;
            SqlColumn sqlColumn = null;
            // The literal may sit on either side. A right-hand value uses its parameter value, and
            // a left-hand value is evaluated first.
            if (sqlCriteria.GetLeft() is SqlColumn)
            {
                text = ((SqlValueExpression)sqlCriteria.GetRight()).GetParameterValue().ToString();
                sqlColumn = (SqlColumn)sqlCriteria.GetLeft();
            }
            else
            {
                if (sqlCriteria.GetRight() is SqlColumn)
                {
                    text = ((SqlValueExpression)sqlCriteria.GetLeft()).Evaluate().GetValueAsString(null);
                    sqlColumn = (SqlColumn)sqlCriteria.GetRight();
                }
            }
            if (StringUtil.EqualsIgnoreCase(sqlColumn.GetColumnName(), "Date"))
            {
                this.hasDateFilter = true;
                DateTimeValue startDate = DateTimeValue.Parse(text);
                DateTimeValue endDate = DateTimeValue.Parse(text);
                if (StringUtil.EqualsIgnoreCase(operatorText, ">="))
                {
                    this.dateRange.SetStartValue(startDate.ToString());
                    return;
                }
                if (StringUtil.EqualsIgnoreCase(operatorText, "<="))
                {
                    this.dateRange.SetEndValue(endDate.ToString());
                    return;
                }
                // Strict comparisons become inclusive bounds. Date < X gives end X minus one day,
                // and Date > X gives start X plus one day.
                if (StringUtil.EqualsIgnoreCase(operatorText, "<"))
                {
                    endDate.AddDays(-1);
                    this.dateRange.SetEndValue(endDate.ToString());
                    return;
                }
                if (StringUtil.EqualsIgnoreCase(operatorText, ">"))
                {
                    startDate.AddDays(1);
                    this.dateRange.SetStartValue(startDate.ToString());
                    return;
                }
                // Equality pins both ends to the same day. Other operators such as != set
                // hasDateFilter but leave the range unchanged.
                if (StringUtil.EqualsIgnoreCase(operatorText, "="))
                {
                    this.dateRange.SetStartValue(startDate.ToString());
                    this.dateRange.SetEndValue(startDate.ToString());
                    return;
                }
            }
            else
            {
                // Any non-Date comparison clears the flag, so hasDateFilter reflects the last
                // comparison visited.
                this.hasDateFilter = false;
            }
        }

        /// <summary>
        /// Classifies every schema column into columnMap, dimensionNames and metricNames. It then
        /// resolves the SELECT list into columns, rejecting unknown names and, for Reporting
        /// tables, aggregate functions.
        /// </summary>
        public void ResolveColumns()
        {
            string columnName = "";
            // Schema names in order, used below for a case-insensitive match that maps the query's
            // spelling back to the schema's.
            string[] columnNames = new string[this.schema.GetCount().Length];
            int index = 0;
            ColumnInfo[] schemaColumns = this.schema.GetCount();
            for (int i = 0; i < schemaColumns.Length; i++)
            {
                ColumnInfo columnInfo = schemaColumns[i];
                columnName = columnInfo.GetColumnName();
                bool isDimension = StringUtil.ToBoolean(columnInfo.GetExtraInfo(ProfileResolverBase.DimensionKey), false);
                // A column counts as a metric only when it is not pseudo, not a dimension and not
                // internal, and its "other:metric" info is true or missing.
                bool isMetric = !this.IsPseudoColumn(columnInfo) && !isDimension && !StringUtil.ToBoolean(columnInfo.GetExtraInfo(ProfileResolverBase.InternalColumnKey), false) && StringUtil.ToBoolean(columnInfo.GetExtraInfo("other:metric"), true);
                AnalyticsRequestBuilder.ColumnKind kind = AnalyticsRequestBuilder.ColumnKind.None;
                if (isDimension)
                {
                    kind = AnalyticsRequestBuilder.ColumnKind.Dimension;
                }
                else
                {
                    if (isMetric)
                    {
                        kind = AnalyticsRequestBuilder.ColumnKind.Metric;
                    }
                }
                // Keyed by the schema spelling. Criteria lookups by column.Name later rely on that
                // spelling.
                this.columnMap.Put(columnName, new AnalyticsRequestBuilder.ColumnEntry(columnInfo.GetColumnName(), kind));
                columnNames[index] = columnName;
                index++;
                if (kind == AnalyticsRequestBuilder.ColumnKind.Dimension)
                {
                    this.dimensionNames.Add(columnInfo.GetColumnName());
                }
                if (kind == AnalyticsRequestBuilder.ColumnKind.Metric)
                {
                    this.metricNames.Add(columnInfo.GetColumnName());
                }
            }
            foreach (SqlColumn current in this.statement.GetColumns())
            {
                // A wildcard adds a single "*" entry and stops. Columns after it in the SELECT
                // list are not read, while entries added before it stay.
                if (current is SqlWildcardColumn)
                {
                    this.columns.Add(new AnalyticsRequestBuilder.ColumnEntry("*", AnalyticsRequestBuilder.ColumnKind.Wildcard));
                    return;
                }
                else
                {
                    // Formula columns are never added to columns. Aggregates throw only when the
                    // table type is Reporting.
                    if (current is SqlFormulaColumn)
                    {
                        if (AnalyticsRequestBuilder.aggregateFunctions.ContainsKey(current.GetFullName().ToLower()) && StringUtil.EqualsIgnoreCase(this.tableType, "Reporting"))
                        {
                            throw new ProviderException("500", "Aggregate functions are not supported in reporting tables.");
                        }
                    }
                    else
                    {
                        if (current is SqlGeneralColumn)
                        {
                            // For example, "country" in the query maps to the schema's "Country".
                            // A name with no match falls through unchanged and then fails the
                            // columnMap check.
                            columnName = ((StringUtil.IndexOfIgnoreCase(columnNames, current.GetColumnName()) > -1) ? columnNames[StringUtil.IndexOfIgnoreCase(columnNames, current.GetColumnName())] : current.GetColumnName());
                            if (!this.columnMap.ContainsKey(columnName))
                            {
                                throw LocalizedErrorMessages.CreateException("GetAnalyticsDataException", "Unrecognized column {0}.", new object[]
                                {
                                    current.GetColumnName()
                                });
                            }
                            AnalyticsRequestBuilder.ColumnEntry entry = (AnalyticsRequestBuilder.ColumnEntry)this.columnMap.Get(columnName);
                            // A column selected twice is listed once.
                            if (!this.columns.Contains(entry))
                            {
                                this.columns.Add(entry);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// -1 marks a statement without an offset, which is reported as 0.
        /// </summary>
        private int ReadOffset(SqlQueryStatement query)
        {
            if (query.GetOffset() != -1)
            {
                return query.GetOffset();
            }
            return 0;
        }

        /// <summary>
        /// Builds the sort text for the GoogleAnalytics4Schema request. For example, ORDER BY
        /// Country ASC, City DESC on two dimensions gives "dimensions,Country,-City". Mixing
        /// dimensions and metrics throws.
        /// </summary>
        private string BuildGA4OrderBy(SqlQueryStatement query)
        {
            TextBuffer buffer = new TextBuffer();
            bool byDimension = false;
            SqlCollection<SqlOrderSpec> orderSpecs = query.GetOrderBy();
            for (int i = 0; i < orderSpecs.Size(); i++)
            {
                if (orderSpecs.Get(i).GetExpr() is SqlGeneralColumn)
                {
                    SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)orderSpecs.Get(i).GetExpr();
                    ColumnInfo columnInfo = null;
                    // A sort column missing from the schema is skipped, not reported.
                    try
                    {
                        columnInfo = this.schema.GetColumnByName(sqlGeneralColumn.GetColumnName());
                    }
                    catch (ProviderException)
                    {
                    }
                    if (columnInfo != null)
                    {
                        bool isDimension = StringUtil.ToBoolean(columnInfo.GetExtraInfo(ProfileResolverBase.DimensionKey), false);
                        // The kind is taken from the spec at position 0 only. When that spec is
                        // not a plain column or is skipped, byDimension stays false and later
                        // dimension columns throw.
                        if (i == 0)
                        {
                            byDimension = isDimension;
                        }
                        if (isDimension != byDimension)
                        {
                            throw LocalizedErrorMessages.CreateException("500", "ORDER BY both Dimension(s) and Metric(s) is not supported by Google Analytics. Please specify either all Metric(s) or all Dimension(s).", System.Array.Empty<object>());
                        }
                        string columnName = columnInfo.GetColumnName();
                        if (buffer.GetLength() > 0)
                        {
                            buffer.Append(",");
                        }
                        // Order value 0 is written plain (ascending), and any other value gets a
                        // '-' prefix.
                        buffer.Append((int)orderSpecs.Get(i).GetOrder() == 0 ? columnName : ("-" + columnName));
                    }
                }
            }
            // With no usable sort column this returns null, whereas BuildOrderBy returns an empty
            // string.
            if (!StringUtil.IsNullOrEmpty(buffer.ToString()))
            {
                if (byDimension)
                {
                    return "dimensions," + buffer.ToString();
                }
                return "metrics," + buffer.ToString();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds ga:-prefixed sort text for the other report types. For example, ORDER BY sessions
        /// DESC, date gives "-ga:sessions,ga:date". Columns missing from the schema are skipped.
        /// </summary>
        private string BuildOrderBy(SqlQueryStatement query)
        {
            TextBuffer buffer = new TextBuffer();
            foreach (SqlOrderSpec current in query.GetOrderBy())
            {
                if (current.GetExpr() is SqlGeneralColumn)
                {
                    SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)current.GetExpr();
                    ColumnInfo columnInfo = null;
                    try
                    {
                        columnInfo = this.schema.GetColumnByName(sqlGeneralColumn.GetColumnName());
                    }
                    catch (ProviderException)
                    {
                    }
                    if (columnInfo != null)
                    {
                        string columnName = columnInfo.GetColumnName();
                        if (buffer.GetLength() > 0)
                        {
                            buffer.Append(",");
                        }
                        buffer.Append((int)current.GetOrder() == 0 ? ("ga:" + columnName) : ("-ga:" + columnName));
                    }
                }
            }
            return buffer.ToString();
        }

        /// <summary>
        /// Parses the filter text and stores its ga:-style rendering in extraFilter.
        /// AppendSimpleCriteria is used even for the GoogleAnalytics4Schema report type.
        /// </summary>
        private void ApplyFilterText()
        {
            if (StringUtil.IsNullOrEmpty(this.filterText))
            {
                return;
            }
            // Wrapping the text in a SELECT lets the ordinary SQL parser produce a criteria tree.
            // The table name only satisfies the grammar.
            SqlParser sqlParser = SqlParser.Parse("SELECT * FROM Foo WHERE " + this.filterText);
            TextBuffer buffer = new TextBuffer();
            // isFilterText true makes column-resolution errors non-fatal and routes startdate and
            // enddate to the label and preset.
            this.AppendSimpleCriteria((SqlExpression)sqlParser.GetSelect().GetCriteria(), buffer, true, false, SqlLogicalOperator.Unknown);
            this.extraFilter = buffer.ToString();
        }

        /// <summary>
        /// Turns one pass's groupedFilters into JSON paths and writes each filter into the
        /// dimension or metric tree. The layout depends on whether the WHERE tree had AND nodes, OR
        /// nodes, both or neither, as counted by AppendCriteria.
        /// </summary>
        private void BuildFilterExpressions(KeyValueMap<string, ItemList2<string>> filters, bool isDimension)
        {
            // AND joins that only tie in date pseudo-columns do not count. For example,
            // StartDate='7daysAgo' AND EndDate='today' AND Country='US' gives andCount 2-1-1 = 0,
            // so Country becomes a single top-level filter.
            this.andCount = this.andCount - this.startDateCount - this.endDateCount - this.dateFilterCount;
            if (this.andCount < 0)
            {
                // A negative balance is taken off orCount.
                this.orCount += this.andCount;
            }
            // Both kinds present and more than one column: a top-level andGroup. An OR'd column
            // with several values becomes one andGroup expression wrapping an orGroup.
            if (this.orCount > 0 && this.andCount > 0 && filters.Size() > 1)
            {
                DictionaryEnumerator enumerator = filters.GetCursor();
                while (enumerator.HasNext())
                {
                    string key = (string)enumerator.Next();
                    ItemList2<string> values = filters.Get(key);
                    // For example, with Country=US and Country=CA joined by OR plus
                    // Browser=Chrome, Country fills andGroup/expressions[0]/orGroup/expressions[0]
                    // and [1], and Browser fills andGroup/expressions[1].
                    if (values.Size() > 1 && this.orColumns.Contains(key))
                    {
                        this.groupIndex = 0;
                        while (this.groupIndex < values.Size())
                        {
                            // groupIndex numbers the OR members inside this one andGroup slot.
                            // expressionIndex moves on only after the whole group.
                            this.pathBuffer.Append("/json/andGroup/expressions[").Append((object)this.expressionIndex).Append("]/orGroup/expressions[").Append((object)this.groupIndex).Append("]/");
                            this.WriteFilter(values.GetAt(this.groupIndex), isDimension);
                            this.groupIndex++;
                        }
                        this.expressionIndex++;
                    }
                    else
                    {
                        this.groupIndex = 0;
                        while (this.groupIndex < values.Size())
                        {
                            // Outside an OR column every value takes its own andGroup slot.
                            this.pathBuffer.Append("/json/andGroup/expressions[").Append((object)this.expressionIndex).Append("]/");
                            this.WriteFilter(values.GetAt(this.groupIndex), isDimension);
                            this.expressionIndex++;
                            this.groupIndex++;
                        }
                    }
                }
                return;
            }
            // Only one kind of join present: a single group named after it. For example,
            // Country='US' OR Country='CA' gives orGroup/expressions[0] and [1].
            if (this.orCount > 0 || this.andCount > 0)
            {
                string groupName = (this.orCount > 0) ? "orGroup" : "andGroup";
                DictionaryEnumerator enumerator = filters.GetCursor();
                while (enumerator.HasNext())
                {
                    string key = (string)enumerator.Next();
                    ItemList2<string> values = filters.Get(key);
                    // A column with several values picks orGroup or andGroup by membership in
                    // orColumns, and expressionIndex keeps counting across columns.
                    if (values.Size() > 1 || (filters.Size() == 1 && values.Size() > 1))
                    {
                        groupName = ((StringUtil.ArrayContains(StringUtil.ToArray(this.orColumns), key, true)) ? "orGroup" : "andGroup");
                        ItemEnumerator<string> valueEnumerator = values.GetIterator();
                        using (valueEnumerator)
                        {
                            while (valueEnumerator.MoveNext())
                            {
                                string current = valueEnumerator.Current;
                                this.pathBuffer.Append("/json/").Append(groupName).Append("/expressions[").Append((object)this.expressionIndex).Append("]/");
                                this.WriteFilter(current, isDimension);
                                this.expressionIndex++;
                            }
                            continue;
                        }
                    }
                    if (filters.Size() > 1)
                    {
                        this.pathBuffer.Append("/json/").Append(groupName).Append("/expressions[").Append((object)this.expressionIndex).Append("]/");
                        this.WriteFilter(values.GetAt(0), isDimension);
                        this.expressionIndex++;
                    }
                    else
                    {
                        // A sole column with one value goes at the JSON root with no group. For
                        // example, Country='US' OR Sessions>10 reaches here in the dimension pass,
                        // because Sessions was skipped there.
                        this.pathBuffer.Append("/json/");
                        this.WriteFilter(values.GetAt(0), isDimension);
                        this.expressionIndex++;
                    }
                }
                return;
            }
            // No AND or OR counted: the first value of the first column is written at the root.
            string firstKey = (string)filters.GetCursor().Next();
            ItemList2<string> firstValues = filters.Get(firstKey);
            this.pathBuffer.Append("/json/");
            this.WriteFilter(firstValues.GetAt(0), isDimension);
            this.expressionIndex++;
        }

        /// <summary>
        /// pathBuffer is cleared after each write so the next expression builds its path from
        /// empty.
        /// </summary>
        private void WriteFilter(string filter, bool isDimension)
        {
            if (isDimension)
            {
                this.AddFilterJson(filter, this.pathBuffer.ToString(), this.dimensionFilterJson);
            }
            else
            {
                this.AddFilterJson(filter, this.pathBuffer.ToString(), this.metricFilterJson);
            }
            this.pathBuffer.Truncate(0);
        }

        /// <summary>
        /// Splits "name op value" into name, value and the operation name used in the JSON. For
        /// example, "Sessions&gt;=10" gives Sessions, 10 and GREATER_THAN_OR_EQUAL.
        /// </summary>
        private string[] SplitFilter(string filter)
        {
            string[] parts = new string[3];
            KeyValueMap<string, string> operationNames = new KeyValueMap<string, string>();
            operationNames.Put("=", "EQUAL");
            operationNames.Put(">=", "GREATER_THAN_OR_EQUAL");
            operationNames.Put("<=", "LESS_THAN_OR_EQUAL");
            operationNames.Put("<", "LESS_THAN");
            operationNames.Put(">", "GREATER_THAN");
            operationNames.Put("!=", "NOT_EQUAL");
            // Two-character operators come before their one-character prefixes, so ">=" is not
            // split at ">" and "!=" is not split at "=". The first occurrence of the first
            // matching operator wins.
            string[] operators = new string[]
            {
                ">=",
                "<=",
                "<",
                ">",
                "!=",
                "="
            };
            for (int i = 0; i < operators.Length; i++)
            {
                string key = operators[i];
                if (filter.Contains(key))
                {
                    parts[0] = StringSlicer.Substring(filter, 0, filter.IndexOf(key));
                    parts[1] = StringSlicer.Substring(filter, filter.IndexOf(key) + key.Length);
                    parts[2] = operationNames.Get(key);
                    return parts;
                }
            }
            // When no operator occurs, all three slots stay null.
            return parts;
        }

        /// <summary>
        /// True whenever double.Parse accepts the text under the current culture, which includes
        /// whole numbers such as "10". Only a FormatException yields false; other exception types
        /// are not caught.
        /// </summary>
        private bool IsDecimal(string value)
        {
            bool result;
            try
            {
                double.Parse(value);
                result = true;
            }
            catch (System.FormatException)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Writes one filter under path in tree. Depending on the value it becomes an in-list,
        /// numeric or string filter, and "!=" filters are wrapped in notExpression.
        /// </summary>
        public void AddFilterJson(string filter, string path, JsonNodeTree tree)
        {
            // Any "!=" in the filter text, which ToOperatorText uses for NOT_EQUAL, nests the
            // filter under notExpression. SplitFilter still reports NOT_EQUAL as the operation.
            if (StringUtil.ContainsText(filter, "!=", true))
            {
                path += "notExpression/";
            }
            string[] parts = this.SplitFilter(filter);
            // The list check runs before the numeric check, so "1,2" becomes an in-list of strings
            // rather than a number.
            // A comma written as "\," belongs to the value and does not start a list item.
            if (Regex.IsMatch(parts[1], "(?<!\\\\),"))
            {
                tree.SetValue(path + "filter/fieldName", parts[0], JsonNodeBase<JsonNode>.StringValueKind);
                // For example, "Country=US,CA" writes fieldName Country and inListFilter
                // values[0]=US, values[1]=CA.
                string[] values = StringUtil.Split(parts[1], ",");
                for (int i = 0; i < values.Length; i++)
                {
                    tree.SetValue(string.Concat(new object[]
                    {
                        path,
                        "filter/inListFilter/values[",
                        i,
                        "]"
                    }), values[i], JsonNodeBase<JsonNode>.StringValueKind);
                }
                return;
            }
            // Restores commas that AppendCriteria escaped, so a single value containing a comma is
            // sent intact.
            parts[1] = parts[1].Replace("\\,", ",");
            tree.SetValue(path + "filter/fieldName", parts[0], JsonNodeBase<JsonNode>.StringValueKind);
            // For example, "Sessions>=10" writes numericFilter with operation
            // GREATER_THAN_OR_EQUAL. Since IsDecimal accepts 10, the value goes under doubleValue.
            if (StringUtil.IsNumeric(parts[1]))
            {
                tree.SetValue(path + "filter/numericFilter/operation", parts[2], JsonNodeBase<JsonNode>.StringValueKind);
                string valuePath;
                if (this.IsDecimal(parts[1]))
                {
                    valuePath = "filter/numericFilter/value/doubleValue";
                }
                else
                {
                    valuePath = "filter/numericFilter/value/int64Value";
                }
                tree.SetValue(path + valuePath, parts[1], JsonNodeBase<JsonNode>.StringValueKind);
                return;
            }
            // A leading ^ or trailing $ is how GetFilterOperator marks prefix and suffix LIKE
            // patterns, e.g. "^shoe" for LIKE 'shoe%'.
            if (StringUtil.StartsWithText(parts[1], "^", false) || StringUtil.EndsWithText(parts[1], "$", false))
            {
                tree.SetValue(path + "filter/stringFilter/matchType", "PARTIAL_REGEXP", JsonNodeBase<JsonNode>.StringValueKind);
            }
            else
            {
                // GetFilterOperator appends "=@" to contains-style values. For example,
                // "PageTitle=shoe=@" splits at the first '=' into PageTitle and "shoe=@", which
                // becomes CONTAINS "shoe". Plain values get no matchType.
                if (StringUtil.EndsWithText(parts[1], "=@", false))
                {
                    parts[1] = StringUtil.ReplaceText(parts[1], "=@", "");
                    tree.SetValue(path + "filter/stringFilter/matchType", "CONTAINS", JsonNodeBase<JsonNode>.StringValueKind);
                }
            }
            tree.SetValue(path + "filter/stringFilter/value", parts[1], JsonNodeBase<JsonNode>.StringValueKind);
        }

        /// <summary>
        /// Gives the column a comparison filters on. For CONTAINS(column, 'text') the column is
        /// resolved through the schema, other formula columns give null, and plain comparisons give
        /// the resolved left name. AppendCriteria stores the result in orColumns.
        /// </summary>
        private string GetCriteriaColumnName(SqlCriteria criteria, ColumnBinding binding)
        {
            string result = null;
            if (criteria.GetLeft() is SqlFormulaColumn)
            {
                if (criteria.GetResolvedLeftName().ToUpper().Equals("CONTAINS"))
                {
                    SqlCollection<SqlExpression> parameters = ((SqlFormulaColumn)criteria.GetLeft()).GetParameters();
                    if (parameters.Get(0) is SqlGeneralColumn && parameters.Get(1) is SqlValueExpression)
                    {
                        result = ProviderHelpers.AddColumnToBuilder((SqlGeneralColumn)parameters.Get(0), binding, this.schema, "").GetColumnName();
                    }
                }
            }
            else
            {
                result = criteria.GetResolvedLeftName().ToString();
            }
            return result;
        }

        /// <summary>
        /// Walks one criteria subtree in the given pass and records pushable comparisons in
        /// groupedFilters, filterMap, dateRange and the pseudo-column fields. It returns true when
        /// the expression was not turned into a filter in this pass. AND and OR nodes are counted
        /// for BuildFilterExpressions.
        /// </summary>
        public bool AppendCriteria(SqlExpression expression, TextBuffer buffer, bool isFilterText, bool negated, bool isDimension, SqlLogicalOperator parentOperator)
        {
            bool result = false;
            if (expression is SqlCondition)
            {
                // A compound reached with negated set is treated as not handled. A NOT over a
                // compound is queued before recursion, so this branch is not reached from the NOT
                // case below.
                if (negated)
                {
                    return true;
                }
                SqlCondition sqlCondition = (SqlCondition)expression;
                SqlLogicalOperator logicOp = sqlCondition.GetLogicOp();
                if (logicOp == SqlLogicalOperator.And || logicOp == SqlLogicalOperator.Or)
                {
                    if (logicOp == SqlLogicalOperator.And)
                    {
                        this.andCount++;
                    }
                    else
                    {
                        // Each OR records the column on one of its sides, right side first.
                        // BuildFilterExpressions nests that column's values in an orGroup.
                        this.orCount++;
                        string text = null;
                        ColumnBinding binding = new ColumnBinding();
                        if (sqlCondition.GetRight() is SqlCriteria)
                        {
                            SqlCriteria rightCriteria = (SqlCriteria)sqlCondition.GetRight();
                            text = this.GetCriteriaColumnName(rightCriteria, binding);
                        }
                        else
                        {
                            if (sqlCondition.GetLeft() is SqlCriteria)
                            {
                                SqlCriteria leftCriteria = (SqlCriteria)sqlCondition.GetLeft();
                                text = this.GetCriteriaColumnName(leftCriteria, binding);
                            }
                        }
                        if (!StringUtil.IsNullOrEmpty(text) && !StringUtil.ArrayContains(StringUtil.ToArray(this.orColumns), text, true))
                        {
                            this.orColumns.Add(text);
                        }
                    }
                    // The buffer holds at most one comparison at a time. A leaf records its text
                    // in groupedFilters, and the buffer is then emptied so the next leaf does not
                    // prepend it.
                    bool leftSkipped = this.AppendCriteria(sqlCondition.GetLeft(), buffer, isFilterText, false, isDimension, logicOp);
                    if (!leftSkipped && !StringUtil.IsNullOrEmpty(buffer.ToString()))
                    {
                        buffer.Truncate(0);
                    }
                    bool rightSkipped = this.AppendCriteria(sqlCondition.GetRight(), buffer, isFilterText, false, isDimension, logicOp);
                    if (!leftSkipped && !rightSkipped && !StringUtil.IsNullOrEmpty(buffer.ToString()))
                    {
                        buffer.Truncate(0);
                    }
                    // A compound counts as skipped only when both sides were. A partly pushed
                    // compound returns false.
                    return leftSkipped & rightSkipped;
                }
            }
            else
            {
                if (expression is SqlConditionNot)
                {
                    // NOT over a compound cannot be expressed as a filter. It is queued once, in
                    // the dimension pass, and reported as skipped in both passes.
                    if (((SqlConditionNot)expression).GetCondition() is SqlCondition)
                    {
                        if (isDimension)
                        {
                            this.postFilters.Add(new TypedValue2(expression, OperationRank.Where));
                        }
                        return true;
                    }
                    // A NOT over a single comparison is handled as that comparison with negated
                    // set. Only LIKE survives negation; other negated comparisons are queued in
                    // postFilters.
                    this.AppendCriteria(((SqlConditionNot)expression).GetCondition(), buffer, isFilterText, true, isDimension, SqlLogicalOperator.Unknown);
                }
                else
                {
                    if (expression is SqlCriteria)
                    {
                        SqlCriteria sqlCriteria = (SqlCriteria)expression;
                        ComparisonType comparison = sqlCriteria.GetOperator();
                        if (negated && comparison != ComparisonType.LIKE)
                        {
                            this.postFilters.Add(new TypedValue2(expression, OperationRank.Where));
                            return true;
                        }
                        ColumnBinding column = new ColumnBinding();
                        ColumnBinding value = new ColumnBinding();
                        // For IS, the left side is a two-argument formula (column, value), so
                        // column and value are read from its parameters before TryAddCriteria.
                        if (comparison == ComparisonType.IS)
                        {
                            column.Name = ((SqlGeneralColumn)((SqlFormulaColumn)sqlCriteria.GetLeft()).GetParameters().Get(0)).GetColumnName();
                            value.Name = (string)((SqlValueExpression)((SqlFormulaColumn)sqlCriteria.GetLeft()).GetParameters().Get(1)).GetParameterValue();
                            column.Column = this.schema.GetColumnByName(column.Name);
                        }
                        try
                        {
                            // Comparisons the helper cannot bind are evaluated locally, except IS,
                            // whose column and value were already filled above.
                            if (!ProviderHelpers.TryAddCriteria(sqlCriteria, column, value, this.schema, ref comparison, null) && comparison != ComparisonType.IS)
                            {
                                this.postFilters.Add(new TypedValue2(expression, OperationRank.Where));
                                return true;
                            }
                        }
                        catch (ProviderException)
                        {
                            // Filter text tolerates resolution errors and carries on with whatever
                            // was bound. Query criteria rethrow.
                            if (!isFilterText)
                            {
                                throw;
                            }
                        }
                        this.skipEscaping = false;
                        // IN on a column marked as a dimension filter is sent as one comma list.
                        // The unescaped commas let AddFilterJson emit an inListFilter, and
                        // GetFilterOperator maps it to "==".
                        if (comparison == ComparisonType.IN && StringUtil.ToBoolean(column.Column.GetExtraInfo(ProfileResolverBase.DimensionFilterKey), false))
                        {
                            value.Name = AnalyticsRequestBuilder.JoinValues(value.Arguments);
                            this.skipEscaping = true;
                        }
                        // A comparison with no usable value, such as an IN that is not rewritten
                        // above, is evaluated locally.
                        if (StringUtil.IsNullOrEmpty(value.Name))
                        {
                            this.postFilters.Add(new TypedValue2(expression, OperationRank.Where));
                            return true;
                        }
                        if (column.Column != null && !StringUtil.IsNullOrEmpty(value.Name))
                        {
                            // Mirror columns keep the filtered value so it can be read back
                            // through GetMirrorValues.
                            if (StringUtil.ToBoolean(column.Column.GetExtraInfo("other:mirror"), false))
                            {
                                this.mirrorValues.Put(column.Column.GetColumnName(), value.Name);
                            }
                            AnalyticsRequestBuilder.ColumnEntry entry = (AnalyticsRequestBuilder.ColumnEntry)this.columnMap.Get(column.Name);
                            TextBuffer valueBuffer = new TextBuffer();
                            valueBuffer.Append(value.Name);
                            // Date comparisons under a new report view set hasDateFilter before
                            // GetFilterOperator runs. That lets range operators pass for the Date
                            // dimension, and dateFilterCount discounts the AND joins they add.
                            if (StringUtil.EqualsIgnoreCase(entry.Name, "Date") && StringUtil.ToBoolean(this.table.GetExtraInfo("other:newreportview"), false) && (comparison == ComparisonType.EQUAL || comparison == ComparisonType.BIGGER_EQUAL || comparison == ComparisonType.SMALLER_EQUAL || comparison == ComparisonType.SMALLER || comparison == ComparisonType.BIGGER))
                            {
                                this.hasDateFilter = true;
                                this.dateFilterCount++;
                            }
                            string filterOperator = this.GetFilterOperator(comparison, entry, valueBuffer, negated);
                            // A pattern GetFilterOperator cannot express, such as a % inside the
                            // text, is queued once, in the dimension pass, and marked skipped.
                            if (filterOperator == null)
                            {
                                if (isDimension)
                                {
                                    this.postFilters.Add(new TypedValue2(expression, OperationRank.Where));
                                }
                                result = true;
                            }
                            else
                            {
                                string filterValue = valueBuffer.ToString();
                                // An unfilterable column is marked skipped, but the code below
                                // still runs. The !result checks then keep it out of filterMap and
                                // groupedFilters.
                                if (!StringUtil.ToBoolean(column.Column.GetExtraInfo("other:filterable"), true))
                                {
                                    result = true;
                                }
                                // Internal and pseudo columns never become API filters. They only
                                // accept '=' and set builder state instead.
                                if (StringUtil.ToBoolean(column.Column.GetExtraInfo(ProfileResolverBase.InternalColumnKey), false) || this.IsPseudoColumn(column.Column))
                                {
                                    if (!filterOperator.Equals("=="))
                                    {
                                        throw LocalizedErrorMessages.CreateException("GetAnalyticsDataException", "Invalid filter operator [{0}] for internal column [{1}].  Only '=' is supported for this field.", new object[]
                                        {
                                            filterOperator,
                                            entry.Name
                                        });
                                    }
                                    // For example, dimensions='Country,City' marks those columns
                                    // as requested. Names not in columnMap get new entries whose
                                    // kind follows the pseudo-column used.
                                    if (StringUtil.EqualsIgnoreCase(entry.Name, "dimensions") || StringUtil.EqualsIgnoreCase(entry.Name, "metrics"))
                                    {
                                        this.dimensionsRequested = StringUtil.EqualsIgnoreCase(entry.Name, "dimensions");
                                        string[] names = StringUtil.SplitValues(filterValue, true, ",");
                                        for (int i = 0; i < names.Length; i++)
                                        {
                                            string name = names[i];
                                            AnalyticsRequestBuilder.ColumnEntry requested = (AnalyticsRequestBuilder.ColumnEntry)this.columnMap.Get(name);
                                            if (requested == null)
                                            {
                                                requested = new AnalyticsRequestBuilder.ColumnEntry(name, this.dimensionsRequested ? AnalyticsRequestBuilder.ColumnKind.Dimension : AnalyticsRequestBuilder.ColumnKind.Metric);
                                            }
                                            if (!this.requestedColumns.Contains(requested))
                                            {
                                                this.requestedColumns.AddItem(requested);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Date pseudo-columns are handled only in the dimension
                                        // pass, so the metric pass does not count them twice.
                                        // Query values fill start value first and start range
                                        // second.
                                        if (StringUtil.EqualsIgnoreCase(entry.Name, "startdate") & isDimension)
                                        {
                                            this.startDateCount++;
                                            if (isFilterText)
                                            {
                                                this.dateRange.SetLabel(filterValue);
                                                // The count is reset so the query's own startdate
                                                // criteria still start at 1.
                                                this.startDateCount = 0;
                                            }
                                            else
                                            {
                                                if (this.startDateCount == 1)
                                                {
                                                    this.dateRange.SetStartValue(filterValue);
                                                }
                                                else
                                                {
                                                    if (this.startDateCount == 2)
                                                    {
                                                        this.dateRange.SetStartRange(filterValue);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (StringUtil.EqualsIgnoreCase(entry.Name, "enddate") & isDimension)
                                            {
                                                this.endDateCount++;
                                                if (isFilterText)
                                                {
                                                    this.dateRange.SetPreset(filterValue);
                                                    this.endDateCount = 0;
                                                }
                                                else
                                                {
                                                    if (this.endDateCount == 1)
                                                    {
                                                        this.dateRange.SetEndValue(filterValue);
                                                    }
                                                    else
                                                    {
                                                        if (this.endDateCount == 2)
                                                        {
                                                            this.dateRange.SetEndRange(filterValue);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (StringUtil.EqualsIgnoreCase(entry.Name, "segments"))
                                                {
                                                    // Filter text sets segments only when it is still
                                                    // empty. Query criteria always overwrite, and since
                                                    // ApplyFilterText runs first the query's value wins.
                                                    if (!isFilterText || StringUtil.IsNullOrEmpty(this.segments))
                                                    {
                                                        this.segments = filterValue;
                                                    }
                                                }
                                                else
                                                {
                                                    if (StringUtil.EqualsIgnoreCase(entry.Name, "cohortStartDates"))
                                                    {
                                                        this.cohortStartDates = filterValue;
                                                    }
                                                    else
                                                    {
                                                        if (StringUtil.EqualsIgnoreCase(entry.Name, "cohortEndDates"))
                                                        {
                                                            this.cohortEndDates = filterValue;
                                                        }
                                                        else
                                                        {
                                                            if (StringUtil.EqualsIgnoreCase(entry.Name, "cohortTypes"))
                                                            {
                                                                this.cohortTypes = filterValue;
                                                            }
                                                            else
                                                            {
                                                                if (StringUtil.EqualsIgnoreCase(entry.Name, "profile"))
                                                                {
                                                                    this.profile = filterValue;
                                                                }
                                                                else
                                                                {
                                                                    if (StringUtil.EqualsIgnoreCase(entry.Name, "propertyid"))
                                                                    {
                                                                        this.propertyId = filterValue;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Pseudo-column criteria are consumed here and reported as
                                    // skipped, so no filter is built for them.
                                    result = true;
                                }
                                else
                                {
                                    if (!this.skipEscaping)
                                    {
                                        // Backslashes are doubled first so the added escapes are
                                        // not doubled again. For example, a\b,c becomes a\\b\,c,
                                        // which keeps the comma from starting an in-list.
                                        filterValue = filterValue.Replace("\\", "\\\\").Replace(",", "\\,").Replace(";", "\\;");
                                    }
                                    // Filter text on a column found in requestedColumns is marked
                                    // skipped instead of filtered.
                                    if (!isFilterText || !this.requestedColumns.Contains(entry.Name))
                                    {
                                        if (StringUtil.StartsWithText(filterValue, "filter:", true))
                                        {
                                            filterValue = StringUtil.ReplaceText(filterValue, "filter:", "");
                                        }
                                        // Under a new report view the Date column is checked
                                        // against metricNames. Unless Date is a metric, it is
                                        // skipped in both passes and its range is read by
                                        // CollectDateRange.
                                        if (StringUtil.EqualsIgnoreCase(entry.Name, "Date") && StringUtil.ToBoolean(this.table.GetExtraInfo("other:newreportview"), false))
                                        {
                                            isDimension = false;
                                        }
                                        // Each pass emits only its own kind: the dimension pass
                                        // writes dimension columns and the metric pass writes
                                        // metric columns, and anything else is marked skipped.
                                        if (isDimension && this.dimensionNames.Contains(entry.Name))
                                        {
                                            // Uses ToOperatorText, not filterOperator, so the text
                                            // reads like "Country=US" or "Sessions>=10", the form
                                            // SplitFilter parses.
                                            buffer.Append(entry.Name + this.ToOperatorText(comparison) + filterValue);
                                        }
                                        else
                                        {
                                            if (isDimension && !this.dimensionNames.Contains(entry.Name))
                                            {
                                                result = true;
                                            }
                                            else
                                            {
                                                if (!isDimension && this.metricNames.Contains(entry.Name))
                                                {
                                                    buffer.Append(entry.Name + this.ToOperatorText(comparison) + filterValue);
                                                }
                                                else
                                                {
                                                    if (!isDimension && !this.metricNames.Contains(entry.Name))
                                                    {
                                                        result = true;
                                                    }
                                                }
                                            }
                                        }
                                        if (!result)
                                        {
                                            this.filterMap.Put(StringUtil.NormalizeKey(entry.Name), new ColumnFilter(entry.Name, filterValue, comparison, new ColumnInfo("", "")));
                                        }
                                    }
                                    else
                                    {
                                        result = true;
                                    }
                                }
                            }
                        }
                        // The group key is the text before the first '='. "Country=US" groups
                        // under "Country", while "Sessions>=10" groups under "Sessions>" and
                        // "Country!=US" under "Country!".
                        if (!result && !StringUtil.IsNullOrEmpty(buffer.ToString()))
                        {
                            string filter = buffer.ToString();
                            string key = StringUtil.SplitOn(filter, '=')[0];
                            if (this.groupedFilters.ContainsKey(key))
                            {
                                this.groupedFilters.Get(key).Add(filter);
                            }
                            else
                            {
                                this.groupedFilters.Put(key, new ItemList2<string>());
                                this.groupedFilters.Get(key).Add(buffer.ToString());
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Symbolic form used in the GoogleAnalytics4Schema filter text and in GetFilterOperator
        /// for date ranges. LIKE, IN and other comparisons fall back to "=".
        /// </summary>
        private string ToOperatorText(ComparisonType comparison)
        {
            switch (comparison)
            {
                case ComparisonType.EQUAL:
                    return "=";
                case ComparisonType.BIGGER_EQUAL:
                    return ">=";
                case ComparisonType.SMALLER_EQUAL:
                    return "<=";
                case ComparisonType.SMALLER:
                    return "<";
                case ComparisonType.BIGGER:
                    return ">";
                case ComparisonType.NOT_EQUAL:
                    return "!=";
                default:
                    return "=";
            }
        }

        /// <summary>
        /// Builds a ga:-style filter string for one criteria subtree, with AND as ';' and OR as
        /// ','. It returns true when the expression was not pushed, in which case it has been
        /// queued in postFilters. For example, Country='US' AND Sessions&gt;10 gives
        /// "ga:Country==US;ga:Sessions&gt;10".
        /// </summary>
        public bool AppendSimpleCriteria(SqlExpression expression, TextBuffer buffer, bool isFilterText, bool negated, SqlLogicalOperator parentOperator)
        {
            bool skipped = false;
            if (expression is SqlCondition)
            {
                if (negated)
                {
                    return true;
                }
                SqlCondition sqlCondition = (SqlCondition)expression;
                SqlLogicalOperator logicOp = sqlCondition.GetLogicOp();
                if (logicOp == SqlLogicalOperator.And || logicOp == SqlLogicalOperator.Or)
                {
                    // The separator is always written between the two sides, even when a side adds
                    // nothing. The trimming below relies on that.
                    string separator = (logicOp == SqlLogicalOperator.And) ? ";" : ",";
                    TextBuffer groupBuffer = new TextBuffer();
                    // Each side collects its local filters in a fresh list. A whole OR can then
                    // replace its sides' filters with itself, while an AND passes them up.
                    ItemList2<TypedValue2> outerFilters = this.postFilters;
                    this.postFilters = new ItemList2<TypedValue2>();
                    bool leftSkipped = this.AppendSimpleCriteria(sqlCondition.GetLeft(), groupBuffer, isFilterText, false, logicOp);
                    groupBuffer.Append(separator);
                    bool rightSkipped = this.AppendSimpleCriteria(sqlCondition.GetRight(), groupBuffer, isFilterText, false, logicOp);
                    ItemList2<TypedValue2> sideFilters = this.postFilters;
                    this.postFilters = outerFilters;
                    // For an OR with a skipped side, the whole OR is evaluated locally in place
                    // of the filters of its sides.
                    if (logicOp == SqlLogicalOperator.Or && (leftSkipped || rightSkipped))
                    {
                        this.postFilters.Add(new TypedValue2(expression, OperationRank.Where));
                        return true;
                    }
                    this.postFilters.AddAll(sideFilters);
                    // Both sides pushed: the group text is copied as is.
                    if (!leftSkipped && !rightSkipped)
                    {
                        buffer.Append(groupBuffer);
                    }
                    else
                    {
                        if (groupBuffer.GetLength() > 0)
                        {
                            // Right side skipped: groupBuffer ends with the separator, which is
                            // cut off. For example, "ga:Country==US;" becomes "ga:Country==US".
                            if (!leftSkipped & rightSkipped)
                            {
                                buffer.Append(StringSlicer.Slice(groupBuffer, 0, groupBuffer.GetLength() - 1));
                            }
                            else
                            {
                                // Left side skipped: groupBuffer starts with the separator, which
                                // is cut off.
                                if (leftSkipped && !rightSkipped)
                                {
                                    buffer.Append(StringSlicer.Slice(groupBuffer, 1, groupBuffer.GetLength()));
                                }
                                else
                                {
                                    // Both sides skipped: the buffer holds only the separator, and
                                    // the whole AND is also queued.
                                    this.postFilters.Add(new TypedValue2(expression, OperationRank.Where));
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (expression is SqlConditionNot)
                {
                    // NOT over a compound is never pushed. The skipped flag queues it at the end
                    // of the method.
                    if (((SqlConditionNot)expression).GetCondition() is SqlCondition)
                    {
                        skipped = true;
                    }
                    else
                    {
                        this.AppendSimpleCriteria(((SqlConditionNot)expression).GetCondition(), buffer, isFilterText, true, SqlLogicalOperator.Unknown);
                    }
                }
                else
                {
                    if (expression is SqlCriteria)
                    {
                        SqlCriteria sqlCriteria = (SqlCriteria)expression;
                        ComparisonType comparison = sqlCriteria.GetOperator();
                        if (negated && comparison != ComparisonType.LIKE)
                        {
                            this.postFilters.Add(new TypedValue2(expression, OperationRank.Where));
                            return true;
                        }
                        ColumnBinding column = new ColumnBinding();
                        ColumnBinding value = new ColumnBinding();
                        try
                        {
                            if (!ProviderHelpers.TryAddCriteria(sqlCriteria, column, value, this.schema, ref comparison, null))
                            {
                                this.postFilters.Add(new TypedValue2(expression, OperationRank.Where));
                                return true;
                            }
                        }
                        catch (ProviderException)
                        {
                            if (!isFilterText)
                            {
                                throw;
                            }
                        }
                        this.skipEscaping = false;
                        // IN values are always joined with commas here, and they split back into
                        // OR'd ga: terms below. Escaping is suppressed only for dimension-filter
                        // columns.
                        if (comparison == ComparisonType.IN)
                        {
                            value.Name = AnalyticsRequestBuilder.JoinValues(value.Arguments);
                            if (StringUtil.ToBoolean(column.Column.GetExtraInfo(ProfileResolverBase.DimensionFilterKey), false))
                            {
                                this.skipEscaping = true;
                            }
                        }
                        if (StringUtil.IsNullOrEmpty(value.Name))
                        {
                            this.postFilters.Add(new TypedValue2(expression, OperationRank.Where));
                            return true;
                        }
                        if (column.Column != null && !StringUtil.IsNullOrEmpty(value.Name))
                        {
                            if (StringUtil.ToBoolean(column.Column.GetExtraInfo("other:mirror"), false))
                            {
                                this.mirrorValues.Put(column.Column.GetColumnName(), value.Name);
                            }
                            AnalyticsRequestBuilder.ColumnEntry entry = (AnalyticsRequestBuilder.ColumnEntry)this.columnMap.Get(column.Name);
                            TextBuffer valueBuffer = new TextBuffer();
                            valueBuffer.Append(value.Name);
                            string filterOperator = this.GetFilterOperator(comparison, entry, valueBuffer, negated);
                            // Unlike the dimension pass of AppendCriteria, an inexpressible
                            // operator here is an error rather than a local filter.
                            if (filterOperator == null)
                            {
                                throw LocalizedErrorMessages.CreateException("GetAnalyticsDataException", "Invalid filter operator [{0}] for internal column [{1}].  Only '=' is supported for this field.", new object[]
                                {
                                    comparison.ToString(),
                                    entry.Name
                                });
                            }
                            string filterValue = valueBuffer.ToString();
                            if (!StringUtil.ToBoolean(column.Column.GetExtraInfo("other:filterable"), true))
                            {
                                skipped = true;
                            }
                            // Internal and pseudo columns feed builder state exactly as in
                            // AppendCriteria, with no per-pass restriction. Profile is stored
                            // here, but propertyid is not.
                            if (StringUtil.ToBoolean(column.Column.GetExtraInfo(ProfileResolverBase.InternalColumnKey), false) || this.IsPseudoColumn(column.Column))
                            {
                                if (!filterOperator.Equals("=="))
                                {
                                    throw LocalizedErrorMessages.CreateException("GetAnalyticsDataException", "Invalid filter operator [{0}] for internal column [{1}].  Only '=' is supported for this field.", new object[]
                                    {
                                        filterOperator,
                                        entry.Name
                                    });
                                }
                                if (StringUtil.EqualsIgnoreCase(entry.Name, "dimensions") || StringUtil.EqualsIgnoreCase(entry.Name, "metrics"))
                                {
                                    this.dimensionsRequested = StringUtil.EqualsIgnoreCase(entry.Name, "dimensions");
                                    string[] names = StringUtil.SplitValues(filterValue, true, ",");
                                    for (int i = 0; i < names.Length; i++)
                                    {
                                        string name = names[i];
                                        AnalyticsRequestBuilder.ColumnEntry requested = (AnalyticsRequestBuilder.ColumnEntry)this.columnMap.Get(name);
                                        if (requested == null)
                                        {
                                            requested = new AnalyticsRequestBuilder.ColumnEntry(name, this.dimensionsRequested ? AnalyticsRequestBuilder.ColumnKind.Dimension : AnalyticsRequestBuilder.ColumnKind.Metric);
                                        }
                                        if (!this.requestedColumns.Contains(requested))
                                        {
                                            this.requestedColumns.AddItem(requested);
                                        }
                                    }
                                }
                                else
                                {
                                    if (StringUtil.EqualsIgnoreCase(entry.Name, "startdate"))
                                    {
                                        this.startDateCount++;
                                        if (isFilterText)
                                        {
                                            this.dateRange.SetLabel(filterValue);
                                            this.startDateCount = 0;
                                        }
                                        else
                                        {
                                            if (this.startDateCount == 1)
                                            {
                                                this.dateRange.SetStartValue(filterValue);
                                            }
                                            else
                                            {
                                                if (this.startDateCount == 2)
                                                {
                                                    this.dateRange.SetStartRange(filterValue);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (StringUtil.EqualsIgnoreCase(entry.Name, "enddate"))
                                        {
                                            this.endDateCount++;
                                            if (isFilterText)
                                            {
                                                this.dateRange.SetPreset(filterValue);
                                                this.endDateCount = 0;
                                            }
                                            else
                                            {
                                                if (this.endDateCount == 1)
                                                {
                                                    this.dateRange.SetEndValue(filterValue);
                                                }
                                                else
                                                {
                                                    if (this.endDateCount == 2)
                                                    {
                                                        this.dateRange.SetEndRange(filterValue);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (StringUtil.EqualsIgnoreCase(entry.Name, "segments"))
                                            {
                                                if (!isFilterText || StringUtil.IsNullOrEmpty(this.segments))
                                                {
                                                    this.segments = filterValue;
                                                }
                                            }
                                            else
                                            {
                                                if (StringUtil.EqualsIgnoreCase(entry.Name, "cohortStartDates"))
                                                {
                                                    this.cohortStartDates = filterValue;
                                                }
                                                else
                                                {
                                                    if (StringUtil.EqualsIgnoreCase(entry.Name, "cohortEndDates"))
                                                    {
                                                        this.cohortEndDates = filterValue;
                                                    }
                                                    else
                                                    {
                                                        if (StringUtil.EqualsIgnoreCase(entry.Name, "cohortTypes"))
                                                        {
                                                            this.cohortTypes = filterValue;
                                                        }
                                                        else
                                                        {
                                                            if (StringUtil.EqualsIgnoreCase(entry.Name, "profile"))
                                                            {
                                                                this.profile = filterValue;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Consumed pseudo-column criteria are marked skipped. They are
                                // therefore also queued in postFilters at the end of the method.
                                skipped = true;
                            }
                            else
                            {
                                if (!this.skipEscaping)
                                {
                                    // Commas are left unescaped here because the value is split on
                                    // them below into OR'd terms.
                                    filterValue = filterValue.Replace("\\", "\\\\").Replace(";", "\\;");
                                }
                                // Account and web property ids are captured and, unlike
                                // pseudo-columns, still sent as ordinary filters.
                                if (StringUtil.EqualsIgnoreCase(entry.Name, "accountid"))
                                {
                                    this.accountId = filterValue;
                                }
                                else
                                {
                                    if (StringUtil.EqualsIgnoreCase(entry.Name, "webpropertyid"))
                                    {
                                        this.webPropertyId = filterValue;
                                    }
                                }
                                // Unfilterable columns and filter text on requested columns are
                                // skipped and go to postFilters.
                                if (!skipped && (!isFilterText || !this.requestedColumns.Contains(entry.Name)))
                                {
                                    // A value already carrying the "ga:" prefix is stripped so the
                                    // prefix is not doubled.
                                    if (StringUtil.StartsWithText(filterValue, "ga:", true))
                                    {
                                        filterValue = StringUtil.ReplaceText(filterValue, "ga:", "");
                                    }
                                    // For example, value "US,CA" with "==" gives
                                    // "ga:Country==US,ga:Country==CA", an OR of the two terms.
                                    string[] values = StringSlicer.Split(filterValue, ",");
                                    for (int j = 0; j < values.Length; j++)
                                    {
                                        string item = values[j];
                                        if (j > 0)
                                        {
                                            buffer.Append(",");
                                        }
                                        buffer.Append("ga:" + entry.Name + filterOperator + item);
                                    }
                                    this.filterMap.Put(StringUtil.NormalizeKey(entry.Name), new ColumnFilter(entry.Name, filterValue, comparison, new ColumnInfo("", "")));
                                }
                                else
                                {
                                    skipped = true;
                                }
                            }
                        }
                    }
                }
            }
            // Skips decided without an early return are queued here, so each skipped expression is
            // added to postFilters at this point.
            if (skipped)
            {
                this.postFilters.Add(new TypedValue2(expression, OperationRank.Where));
            }
            return skipped;
        }

        /// <summary>
        /// Comma-joins the values in order, with no escaping. For example, US and CA give "US,CA",
        /// and an empty list gives "".
        /// </summary>
        public static string JoinValues(ItemList2<string> values)
        {
            TextBuffer buffer = new TextBuffer();
            using (ItemEnumerator<string> enumerator = values.GetIterator())
            {
                while (enumerator.MoveNext())
                {
                    string text = enumerator.Current;
                    buffer.Append((buffer.GetLength() == 0) ? "" : ",");
                    buffer.Append(text);
                }
            }
            return buffer.ToString();
        }

        /// <summary>
        /// Maps a comparison to a ga:-style operator for the column's kind, and rewrites
        /// valueBuffer with the value in the form that operator expects. It returns null when the
        /// pattern or comparison cannot be expressed.
        /// </summary>
        private string GetFilterOperator(ComparisonType comparison, AnalyticsRequestBuilder.ColumnEntry entry, TextBuffer valueBuffer, bool negated)
        {
            string text = valueBuffer.ToString();
            string result = null;
            AnalyticsRequestBuilder.ColumnKind kind = entry.Kind;
            // Dimensions take equality, inequality, pattern matches and, under a date filter,
            // range operators.
            if (kind == AnalyticsRequestBuilder.ColumnKind.Dimension)
            {
                // skipEscaping is set only while handling an IN on a dimension-filter column, so
                // that IN is sent as "==".
                if (comparison == ComparisonType.EQUAL || this.skipEscaping)
                {
                    result = "==";
                }
                else if (comparison == ComparisonType.NOT_EQUAL)
                {
                    result = "!=";
                }
                else if (comparison == ComparisonType.LIKE || comparison == ComparisonType.CONTAINS || comparison == ComparisonType.IS)
                {
                    // For example, LIKE '%shoe%' gives "=@" with "shoe=@", LIKE '%shoe' gives "=~"
                    // with "shoe$", LIKE 'shoe%' gives "=~" with "^shoe", and LIKE 'shoe' gives
                    // "==".
                    if (!negated)
                    {
                        if (text.StartsWith("%") && text.EndsWith("%"))
                        {
                            result = "=@";
                            text += "=@";
                        }
                        else
                        {
                            if (text.StartsWith("%"))
                            {
                                result = "=~";
                                text += "$";
                            }
                            else
                            {
                                if (text.EndsWith("%"))
                                {
                                    result = "=~";
                                    text = "^" + text;
                                }
                                else
                                {
                                    // A % left inside the text after the edge checks cannot be
                                    // expressed, so null is returned.
                                    if (StringUtil.ContainsText(StringSlicer.Substring(text, 1, text.Length - 1), "%", false))
                                    {
                                        result = null;
                                    }
                                    else
                                    {
                                        // CONTAINS and IS without wildcards still mean a substring
                                        // match, so they get the "=@" marker.
                                        if (comparison == ComparisonType.CONTAINS || comparison == ComparisonType.IS)
                                        {
                                            result = "=@";
                                            text += "=@";
                                        }
                                        else
                                        {
                                            result = "==";
                                        }
                                    }
                                }
                            }
                        }
                        // All % signs are removed after the edge checks, so the anchors and
                        // markers stay and only the wildcards go.
                        text = text.Replace("%", "");
                    }
                    else
                    {
                        // Negated patterns mirror the positive ones with "!@" and "!~". A negated
                        // contains gets no "=@" marker on its value.
                        if (text.StartsWith("%") && text.EndsWith("%"))
                        {
                            result = "!@";
                        }
                        else
                        {
                            if (text.StartsWith("%"))
                            {
                                result = "!~";
                                text += "$";
                            }
                            else
                            {
                                if (text.EndsWith("%"))
                                {
                                    result = "!~";
                                    text = "^" + text;
                                }
                                else
                                {
                                    result = "!=";
                                }
                            }
                        }
                        text = text.Replace("%", "");
                    }
                }
                else
                {
                    // Range comparisons on a dimension are allowed only for the date case flagged
                    // by AppendCriteria. Any other use throws.
                    if (this.hasDateFilter && StringUtil.ToBoolean(this.table.GetExtraInfo("other:newreportview"), false))
                    {
                        result = this.ToOperatorText(comparison);
                    }
                    else
                    {
                        throw LocalizedErrorMessages.CreateException("GetAnalyticsDataException", "Invalid filter operator for dimension column [{0}].", new object[]
                        {
                            entry.Name
                        });
                    }
                }
            }
            else
            {
                // Metrics accept the six relational comparisons, with IN treated as "==". Anything
                // else throws.
                if (kind == AnalyticsRequestBuilder.ColumnKind.Metric)
                {
                    if (comparison == ComparisonType.EQUAL || comparison == ComparisonType.IN)
                    {
                        result = "==";
                    }
                    else
                    {
                        if (comparison == ComparisonType.NOT_EQUAL)
                        {
                            result = "!=";
                        }
                        else
                        {
                            if (comparison == ComparisonType.BIGGER_EQUAL)
                            {
                                result = ">=";
                            }
                            else
                            {
                                if (comparison == ComparisonType.SMALLER_EQUAL)
                                {
                                    result = "<=";
                                }
                                else
                                {
                                    if (comparison == ComparisonType.SMALLER)
                                    {
                                        result = "<";
                                    }
                                    else
                                    {
                                        if (comparison == ComparisonType.BIGGER)
                                        {
                                            result = ">";
                                        }
                                        else
                                        {
                                            throw LocalizedErrorMessages.CreateException("GetAnalyticsDataException", "Invalid filter operator for metric column [{0}].", new object[]
                                            {
                                                entry.Name
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // None and Wildcard kinds accept only equality; any other comparison returns
                    // null.
                    if (comparison == ComparisonType.EQUAL)
                    {
                        result = "==";
                    }
                }
            }
            // valueBuffer is an in-out parameter: the callers read the rewritten value from it
            // after this returns.
            valueBuffer.Remove(0, valueBuffer.GetLength());
            valueBuffer.Append(text);
            return result;
        }

        /// <summary>
        /// Columns without the "IsPseudoColumn" info count as ordinary columns.
        /// </summary>
        public bool IsPseudoColumn(ColumnInfo column)
        {
            return StringUtil.ToBoolean(column.GetExtraInfo("IsPseudoColumn"), false);
        }

        public string GetProfile()
        {
            return this.profile;
        }

        public string GetPropertyId()
        {
            return this.propertyId;
        }

        public string GetAccountId()
        {
            return this.accountId;
        }

        public string GetWebPropertyId()
        {
            return this.webPropertyId;
        }

        /// <summary>
        /// Gives the "info:default" value of the schema's profile column, or "" when the schema has
        /// no such column.
        /// </summary>
        public string GetProfileInfo()
        {
            string result = "";
            if (this.schema.HasColumn("profile"))
            {
                result = this.schema.GetExtraInfo2("profile", "info:default");
            }
            return result;
        }

        /// <summary>
        /// Expressions the request could not carry, to be evaluated locally over the returned rows.
        /// Compound expressions may appear here together with their own children.
        /// </summary>
        public ItemList2<TypedValue2> GetPostFilters()
        {
            return this.postFilters;
        }

        /// <summary>
        /// Column name to the last filtered value, for columns marked "other:mirror".
        /// </summary>
        public ColumnIndex GetMirrorValues()
        {
            return this.mirrorValues;
        }

        public ColumnInfoCollection GetSchema()
        {
            return this.schema;
        }

        public void SetTableType(string value)
        {
            this.tableType = value;
        }

        public void SetReportType(string value)
        {
            this.reportType = value;
        }

        public void Cancel()
        {
        }

        /// <summary>
        /// Turns relative date words into a date. For example, "7daysAgo" gives today minus 7 days
        /// and "yesterday" gives today minus 1 day. Any other text is returned lowercased but
        /// otherwise unchanged.
        /// </summary>
        private string ResolveRelativeDate(string value)
        {
            value = value.ToLower();
            if (value.Contains("daysago"))
            {
                // Everything before "daysago" must parse as an integer, e.g. "30daysago" gives 30.
                int days = int.Parse(StringUtil.Split(value, "daysago")[0]);
                DateTimeValue date = DateTimeValue.Today();
                date.AddDays(-1 * days);
                return date.ToString();
            }
            if (StringUtil.EqualsIgnoreCase(value, "yesterday"))
            {
                DateTimeValue yesterday = DateTimeValue.Today();
                yesterday.AddDays(-1);
                return yesterday.ToString();
            }
            return value;
        }

        public EvdeFen.Sql.TableInfo GetTable()
        {
            return this.table;
        }

        /// <summary>
        /// Must be called before BuildRequest when the criteria involve Date, because the
        /// new-report-view checks read this table's extra info.
        /// </summary>
        public void SetTable(EvdeFen.Sql.TableInfo value)
        {
            this.table = value;
        }

        /// <summary>
        /// The SELECT-list entries in query order, without duplicates, or a single "*" entry for a
        /// wildcard query.
        /// </summary>
        public ItemList<AnalyticsRequestBuilder.ColumnEntry> columns = new ItemList<AnalyticsRequestBuilder.ColumnEntry>();

        /// <summary>
        /// Schema column name, in schema spelling, to its ColumnEntry. Criteria handling and
        /// requested-column lookups read it.
        /// </summary>
        public ColumnIndex columnMap = new ColumnIndex();

        public bool IncludeZeroRows;

        /// <summary>
        /// Set from the statement only on the GoogleAnalytics4Schema path.
        /// </summary>
        private int offset;

        /// <summary>
        /// ga:-style text built from the query criteria, trimmed by GetFilterExpression.
        /// </summary>
        private string criteriaFilter = "";

        /// <summary>
        /// ga:-style text built from SetFilterText by ApplyFilterText.
        /// </summary>
        private string extraFilter = "";

        /// <summary>
        /// Starts empty so the filter text may set it once; query criteria always overwrite it.
        /// </summary>
        private string segments = "";

        private string orderBy = "";

        private string cohortTypes = "";

        private string cohortStartDates = "";

        private string cohortEndDates = "";

        private string filterText = "";

        /// <summary>
        /// Per-column filters keyed by NormalizeKey, written by AddFilter and by pushed criteria.
        /// </summary>
        private KeyValueMap<string, ColumnFilter> filterMap = new KeyValueMap<string, ColumnFilter>();

        /// <summary>
        /// Static and shared by every instance; only its keys are read.
        /// </summary>
        private static ColumnIndex aggregateFunctions = new ColumnIndex();

        private SqlQueryStatement statement;

        private bool dimensionsRequested;

        private string tableType;

        private string reportType;

        private string profile;

        private string propertyId;

        private string webPropertyId;

        private string accountId;

        private string pending;

        /// <summary>
        /// Schema dimension names, from ResolveColumns. The dimension pass emits filters only for
        /// columns listed here.
        /// </summary>
        private ItemList2<string> dimensionNames = new ItemList2<string>();

        /// <summary>
        /// Schema metric names, from ResolveColumns. The metric pass emits filters only for columns
        /// listed here.
        /// </summary>
        private ItemList2<string> metricNames = new ItemList2<string>();

        private ItemList2<AnalyticsRequestBuilder.DateRange> dateRanges = new ItemList2<AnalyticsRequestBuilder.DateRange>();

        /// <summary>
        /// The single range that NormalizeDateRange or CollectDateRange completes and GetDateRange
        /// returns.
        /// </summary>
        private AnalyticsRequestBuilder.DateRange dateRange = new AnalyticsRequestBuilder.DateRange();

        /// <summary>
        /// Columns named through the dimensions and metrics pseudo-columns. It is cleared between
        /// the two GoogleAnalytics4Schema passes.
        /// </summary>
        private ItemList<AnalyticsRequestBuilder.ColumnEntry> requestedColumns = new ItemList<AnalyticsRequestBuilder.ColumnEntry>();

        private ColumnInfoCollection schema = new ColumnInfoCollection();

        /// <summary>
        /// AppendSimpleCriteria swaps this list out while it handles each AND or OR. It must be
        /// restored before any other code adds to it.
        /// </summary>
        private ItemList2<TypedValue2> postFilters = new ItemList2<TypedValue2>();

        /// <summary>
        /// Set per comparison while handling an IN on a dimension-filter column. GetFilterOperator
        /// reads it before it is reset for the next comparison.
        /// </summary>
        private bool skipEscaping;

        /// <summary>
        /// Counts startdate criteria in the dimension pass: 1 writes the start value and 2 writes
        /// the start range. BuildFilterExpressions subtracts it from andCount.
        /// </summary>
        private int startDateCount;

        private int endDateCount;

        /// <summary>
        /// Set by Date comparisons under a new report view. It gates both CollectDateRange and
        /// range operators on the Date dimension.
        /// </summary>
        protected internal bool hasDateFilter;

        private ColumnIndex mirrorValues = new ColumnIndex();

        protected internal EvdeFen.Sql.TableInfo table;

        /// <summary>
        /// JSON tree for the dimension pass; its text is returned by GetDimensionFilters.
        /// </summary>
        private JsonNodeTree dimensionFilterJson = new JsonNodeTree();

        private JsonNodeTree metricFilterJson = new JsonNodeTree();

        /// <summary>
        /// Next slot index in the current JSON tree. It is reset to 0 before each
        /// BuildFilterExpressions call.
        /// </summary>
        private int expressionIndex;

        /// <summary>
        /// Position of a value inside an orGroup nested in one andGroup slot.
        /// </summary>
        private int groupIndex;

        /// <summary>
        /// AND nodes counted in the current pass, reduced by the date counts in
        /// BuildFilterExpressions.
        /// </summary>
        private int andCount;

        /// <summary>
        /// OR nodes counted in the current pass. It can be lowered by a negative AND balance.
        /// </summary>
        private int orCount;

        /// <summary>
        /// Date comparisons counted in the current pass. It is subtracted from andCount because the
        /// JSON filter does not carry them.
        /// </summary>
        private int dateFilterCount;

        /// <summary>
        /// Filter texts of the current pass grouped by the text before their first '='. It is
        /// cleared after each pass.
        /// </summary>
        private KeyValueMap<string, ItemList2<string>> groupedFilters = new KeyValueMap<string, ItemList2<string>>();

        /// <summary>
        /// Columns seen on a side of an OR, matched case-insensitively when added. A column listed
        /// here puts its repeated values in an orGroup.
        /// </summary>
        private ItemList2<string> orColumns = new ItemList2<string>();

        /// <summary>
        /// JSON path built up for one expression, emptied by WriteFilter after each write.
        /// </summary>
        private TextBuffer pathBuffer = new TextBuffer();
    }
}
