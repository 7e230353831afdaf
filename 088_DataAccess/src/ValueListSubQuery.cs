/*
 * Evaluates a single-column subquery into a ValueSet for IN conditions and can read it in pages.
 * When fetch-all is off, each read takes at most fetchLimit rows. The unfinished result is then
 * held in openResult, so the next execution resumes from it instead of running the subquery again.
 * The pending and exhausted flags record that a read happened and whether a fresh result ran out,
 * and they drive IsCacheStale. ResetPending and Refresh clear this state, and Refresh also closes
 * the held result. The values can be rendered as IN text with quoted literals or as one-column
 * rows of literal expressions.
 */
using EvdeFen.Sql;
using System;

namespace DataAccess
{
    ///
    /// Processes a sub query results.
    /// 
    internal class ValueListSubQuery : SubQueryValueExpression
    {
        ///
        /// Constructor.
        ///
        /// the sub query
        /// the alias
        /// the query execution container
        /// the query as a cache result
        /// the query plan processor
        /// the query evaluation query
        internal ValueListSubQuery(SqlSubQueryExpression subQuery, String alias, ColumnProvider provider, bool cached, EvaluationContext evaluationContext, IQueryContext queryContext) : base(subQuery, alias, provider, cached, true, evaluationContext, queryContext)
        {
            // Registers this expression with the query context under its subquery.
            queryContext.AddSubQuery(subQuery, this);
            // A limit of -2 is resolved later in ValidateResult. fetchAll starts true, so no limit
            // applies until DisableFetchAll is called.
            fetchLimit = evaluationContext.GetOptions().GetFetchLimit();
            fetchAll = true;
        }

        protected override QueryExpressionBase CreateSubQueryCopy(SqlSubQueryExpression subQuery, String alias, ColumnProvider provider, bool cached, EvaluationContext evaluationContext, IQueryContext queryContext) { return new ValueListSubQuery(subQuery, alias, provider, cached, evaluationContext, queryContext); }

        protected override bool ValidateResult(IResultSet result)
        {
            // For -2 with a paged result, the PageSize connection setting is used (default -1).
            // Any non-positive value is stored as -1, meaning no limit, so this lookup runs only
            // once.
            if (fetchLimit == -2 && result is IPageResult)
            {
                fetchLimit = GetContext().GetConnectionHost().GetIntSetting("PageSize", -1);
                if (fetchLimit <= 0) fetchLimit = -1;
            }
            return result.GetColumnCount() == 1;
        }

        /// <summary>
        /// Returns true only when cacheable, with no read pending and no fresh result run out.
        /// </summary>
        protected override bool IsCacheStale(bool cacheable) { return cacheable && !pending && !exhausted; }

        /// <summary>
        /// A held result is resumed instead of running the subquery again.
        /// </summary>
        protected override IResultSet ExecuteSubQuery(bool refresh) { return (openResult != null) ? openResult : base.ExecuteSubQuery(refresh); }

        /// <summary>
        /// A held result is already positioned on an unread row, so Next is not called; a fresh
        /// result needs Next to reach its first row.
        /// </summary>
        protected bool HasRows(IResultSet result) { return (openResult != null) ? true : result.Next(); }

        /// <summary>
        /// Example: with fetchAll false and fetchLimit 100, counts 0 to 99 pass; a limit of 0 or -1
        /// never stops the loop.
        /// </summary>
        protected bool SetIndex(int count) { return fetchAll || fetchLimit <= 0 || count < fetchLimit; }

        protected void SetPending(bool hasMore, IResultSet result)
        {
            // Exhausted is set only when the read started on a fresh result and it ran out; a
            // resumed result that ends leaves it false.
            exhausted = openResult == null && !hasMore;
            openResult = hasMore ? result : null;
            pending = true;
        }

        /// <summary>
        /// Null values are skipped, so the set holds only non-null values, and duplicates fold
        /// together in AddValue.
        /// </summary>
        protected override IRowItem ReadResult(IResultSet result)
        {
            if (result == null) { return null; }
            int dataType = result.GetMetadata()[0].GetDataType();
            ValueSet values = new ValueSet(dataType, GetContext());
            int count = 0;
            bool hasRow = HasRows(result);
            for (; hasRow && SetIndex(count); hasRow = result.Next())
            {
                count++;
                Object value = result.GetValue(0);
                if (value != null)
                {
                    IRowItem item = new TypedValue(value, dataType, GetContext().IsCorrelated());
                    values.AddValue(item);
                }
            }
            SetPending(hasRow, result);
            return values;
        }

        public override bool KeepsResultOpen() { return openResult != null; }

        /// <summary>
        /// Clears pending. With release the held result is dropped and true is returned; otherwise
        /// the result tells whether one is still held.
        /// </summary>
        public bool ResetPending(bool release)
        {
            pending = false;
            if (release)
            {
                openResult = null;
                return true;
            }
            return KeepsResultOpen();
        }

        public String GetInListText(bool refresh) { return BuildInList(refresh); }

        public ItemList2<ItemList2<SqlExpression>> GetValueRows(bool refresh) { return BuildValueRows(refresh); }

        protected virtual ItemList2<ItemList2<SqlExpression>> BuildValueRows(bool refresh)
        {
            ValueSet values = (ValueSet)EvaluateValue(refresh);
            // An empty or missing set yields null, and null items are left out of the rows.
            if (values == null || values.GetCount() == 0) { return null; }
            ItemList2<ItemList2<SqlExpression>> rows = new ItemList2<ItemList2<SqlExpression>>();
            foreach (IRowItem item in values.Keys)
            {
                if (!item.IsNull())
                {
                    String text = GetContext().GetEvaluator(false).FormatValue(item.GetValue());
                    ItemList2<SqlExpression> row = new ItemList2<SqlExpression>();
                    row.Add(new SqlValueExpression(new SqlValue(SqlValueType.STRING, text)));
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// Builds text such as IN ('a', 'b'), doubling single quotes so O'Brien becomes 'O''Brien'.
        /// It returns null when the set is empty or holds only nulls.
        /// </summary>
        protected virtual String BuildInList(bool refresh)
        {
            ValueSet values = (ValueSet)EvaluateValue(refresh);
            if (values == null || values.GetCount() == 0) { return null; }
            TextBuffer text = new TextBuffer();
            text.Append("IN (");
            bool hasValue = false;
            foreach (IRowItem item in values.Keys)
            {
                if (!item.IsNull())
                {
                    if (hasValue) { text.Append(", "); }
                    String value = GetContext().GetEvaluator(false).FormatValue(item.GetValue());
                    if (value != null)
                    {
                        text.Append("'").Append(value.Replace("'", "''")).Append("'");
                    }
                    hasValue = true;
                }
            }
            if (!hasValue) return null;
            text.Append(")");
            return text.ToString();
        }

        public override bool Contains2(Object value)
        {
            // Compares references: true for the main expression itself or, when that is a subquery
            // expression, for its inner query.
            return GetMainExpression() == value || GetMainExpression() is SqlSubQueryExpression && ((SqlSubQueryExpression)GetMainExpression()).GetQuery() == value;
        }

        /// 
        /// Fetches all rows.
        /// 
        public void EnableFetchAll() { fetchAll = true; }

        /// 
        /// Limits the fetched rows to the page size.
        /// 
        public void DisableFetchAll() { fetchAll = false; }

        ///
        /// Closes the resources to release.
        /// 
        public override void Refresh()
        {
            // The base refresh runs first, and the finally clause drops the held result even if
            // Close throws.
            base.Refresh();
            if (openResult != null)
            {
                try
                {
                    openResult.Close();
                }
                finally
                {
                    openResult = null;
                }
            }
        }

        private EvdeFen.Sql.IResultSet openResult;

        private int fetchLimit;

        private bool pending;

        private bool exhausted;

        private bool fetchAll;
    }
}
