/*
 * Sorts the parts of a SQL statement that an evaluation reports as unsupported into buckets keyed
 * by OperationRank. From those buckets it tracks the lowest rank present as overallRank, and
 * answers whether WHERE, ORDER BY, LIMIT and OFFSET can still be pushed to the data source.
 * Analyze fills rankedItems, resultInfo and executionTips, so the Can* queries, GetMatchLevel and
 * CreateResultSet return defaults until it has run. CreateResultSet tries a fixed chain of
 * resolvers and returns the first non-null result. Its last fallback builds a PushdownStrategy
 * from this analyzer's overall rank.
 */
namespace ODataProvider
{
    using EvdeFen.Sql;
    using System;

    internal partial class PushdownAnalyzer
    {
        private SqlStatement statement;
        private bool hasUnsupported;
        /// <summary>
        /// Comes from the evaluation and may be null, so CanPushSlice and GetExecutionTip check for
        /// null before reading it.
        /// </summary>
        private KeyValueMap<object, object> executionTips;
        private PlanContext resolverCache;
        private QueryOptions options;
        /// <summary>
        /// Starts at Full and is assigned only in UpdateOverallRank, which only ever lowers it, so
        /// repeated Analyze calls keep the lowest rank seen so far.
        /// </summary>
        private OperationRank overallRank = OperationRank.Full;
        /// <summary>
        /// Analyze replaces this map with the evaluation's map, or with a fresh one when the
        /// evaluation returns null.
        /// </summary>
        private KeyValueMap<OperationRank, ItemList2<object>> rankedItems = new KeyValueMap<OperationRank, ItemList2<object>>();
        private ResultInfo resultInfo = ResultInfo.None;
        private IDataConnection2 connection;

        public PushdownAnalyzer(SqlStatement statement, IDataConnection2 connection, QueryOptions options)
        {
            this.statement = statement;
            // Built once here from the connection and only handed out through GetResolverCache.
            this.resolverCache = new PlanContext(connection);
            this.options = options;
            this.connection = connection;
        }

        /// <summary>
        /// Must run before the push-down queries. The order of steps matters: forced WHERE first,
        /// then classification of unsupported elements, then promotion of select-list and HAVING
        /// items, then constant columns, and only then the overall rank, which needs every bucket
        /// in place.
        /// </summary>
        internal void Analyze(IQueryEvaluationResult evaluation, bool forceWhere)
        {
            // A null map from the evaluation is how "nothing unsupported" is signalled, and
            // hasUnsupported is derived from exactly that.
            this.rankedItems = evaluation.GetUnsupportedOperations();
            ItemList2<object> elements = evaluation.GetUnsupportedElements();
            this.resultInfo = evaluation.GetResultInfo();
            this.executionTips = evaluation.GetExecutionTips();
            this.hasUnsupported = this.rankedItems != null;
            if (!this.hasUnsupported)
            {
                this.rankedItems = new KeyValueMap<OperationRank, ItemList2<object>>();
                // With nothing unsupported, a result info of None, or Partial without an element
                // list, forces a WHERE entry. Example: resultInfo Partial and elements non-null go
                // to the else branch instead.
                if ((this.resultInfo == ResultInfo.None) || ((this.resultInfo == ResultInfo.Partial) && (elements == null)))
                {
                    forceWhere = true;
                }
                else
                {
                    // An empty Offset list is passed to N here. It holds no items, so in
                    // GetMatchLevel and CanPushSlice it counts like an empty bucket.
                    this.rankedItems.N(OperationRank.Offset, new ItemList2<object>());
                }
            }
            // An existing WHERE bucket is left untouched. The forced entry is only added when no
            // WHERE key exists yet.
            if (forceWhere && !this.rankedItems.ContainsKey(OperationRank.Where))
            {
                ItemList2<object> item = new ItemList2<object>();
                item.Add(QueryExecutorBase.a);
                this.rankedItems.N(OperationRank.Where, item);
            }
            this.AddUnsupportedElements(elements);
            // Only done when the evaluation reported unsupported operations, since otherwise those
            // buckets come only from the steps above.
            if (this.hasUnsupported)
            {
                this.PromoteRankedItems(OperationRank.SelectListItem);
                this.PromoteRankedItems(OperationRank.Having);
            }
            // The columns of the statement are scanned even when nothing is unsupported, so
            // constant columns always reach the NoTableSelectListItem bucket.
            this.ProcessSelectColumns(this.statement.GetColumns());
            this.UpdateOverallRank();
        }

        /// <summary>
        /// Each element is ranked by GetOperationRank and appended. A null list adds nothing.
        /// </summary>
        private void AddUnsupportedElements(ItemList2<object> elements)
        {
            if (elements != null)
            {
                using (ItemEnumerator<object> enumerator = elements.A())
                {
                    while (enumerator.MoveNext())
                    {
                        object element = enumerator.get_Current();
                        OperationRank rank = this.GetOperationRank(element);
                        this.AddRankedItem(element, rank);
                    }
                }
            }
        }

        /// <summary>
        /// Constant select-list columns are moved to their own rank. The SelectListItem bucket is
        /// then rebuilt without them.
        /// </summary>
        private void ProcessSelectColumns(SqlCollection<SqlColumn> columns)
        {
            foreach (SqlColumn column in columns)
            {
                if (column is SqlConstantColumn)
                {
                    this.AddRankedItem(column, OperationRank.NoTableSelectListItem);
                }
            }
            ItemList2<object> selectItems = this.rankedItems.N(OperationRank.SelectListItem);
            if (selectItems != null)
            {
                ItemList2<object> item = new ItemList2<object>();
                using (ItemEnumerator<object> enumerator = selectItems.A())
                {
                    while (enumerator.MoveNext())
                    {
                        object current = enumerator.get_Current();
                        if (!(current is SqlConstantColumn))
                        {
                            item.Add(current);
                        }
                    }
                }
                // The filtered list is passed to N only when non-empty. So if every SelectListItem
                // entry was a constant column, that entry is left as it was.
                if (item.Ux() > 0)
                {
                    this.rankedItems.N(OperationRank.SelectListItem, item);
                }
            }
        }

        /// <summary>
        /// Creates the bucket on first use. Duplicates are not checked, so adding the same element
        /// twice leaves two entries.
        /// </summary>
        protected void AddRankedItem(object element, OperationRank rank)
        {
            ItemList2<object> items = this.GetRankedItems(rank);
            if (items == null)
            {
                items = new ItemList2<object>();
                this.rankedItems.N(rank, items);
            }
            items.Add(element);
        }

        /// <summary>
        /// Picks the smallest rank that has a key in rankedItems, empty buckets included, starting
        /// from Full. It then lowers overallRank only if that rank is below the current one.
        /// Example: keys Where and OrderBy give the lower of the two in the enum's order.
        /// </summary>
        private void UpdateOverallRank()
        {
            OperationRank lowest = OperationRank.Full;
            foreach (OperationRank rank in this.rankedItems.u())
            {
                if (lowest.CompareTo(rank) > 0)
                {
                    lowest = rank;
                }
            }
            if (this.overallRank.CompareTo(lowest) > 0)
            {
                this.overallRank = lowest;
            }
        }

        /// <summary>
        /// The checks run in a fixed order and the first hit wins. An element used both in WHERE
        /// and in ORDER BY is therefore ranked Where. All comparisons with statement parts are by
        /// reference, not by value.
        /// </summary>
        private OperationRank GetOperationRank(object element)
        {
            if (element == QueryExecutorBase.a)
            {
                return OperationRank.Where;
            }
            if (element == QueryExecutorBase.S)
            {
                return OperationRank.Grouping;
            }
            if (FindReferenceMatch(this.statement.GetCriteria(), element) != MatchResult.None)
            {
                return OperationRank.Where;
            }
            if (this.statement is SqlSelectStatement)
            {
                // In HAVING, a Direct reference ranks as Having. Any other match, such as a use
                // inside an aggregate, ranks as Grouping instead.
                MatchResult havingMatch = FindReferenceMatch(((SqlSelectStatement) this.statement).GetHavingClause(), element);
                if (havingMatch == MatchResult.Direct)
                {
                    return OperationRank.Having;
                }
                if (havingMatch != MatchResult.None)
                {
                    return OperationRank.Grouping;
                }
            }
            if (((element is SqlSubQueryExpression) || (element is SqlConditionExists)) || (element is SqlConditionInSelect))
            {
                return OperationRank.SubSelect;
            }
            if (element is SqlJoin)
            {
                return OperationRank.Join;
            }
            SqlTable table = this.statement.GetTable();
            // Walks the join chain: each pass moves table to the joined table and tests that
            // join's condition. The loop ends when a table has no further join.
            for (SqlJoin join = table.GetJoin(); join != null; join = table.GetJoin())
            {
                table = join.GetTable();
                if (FindReferenceMatch(join.GetCondition(), element) != MatchResult.None)
                {
                    return OperationRank.Join;
                }
            }
            // Operation expressions not found in WHERE, HAVING or joins get rank None before the
            // select list is even searched.
            if (element is SqlOperationExpression)
            {
                return OperationRank.None;
            }
            if (element is SqlExpression)
            {
                // Only the first select column that references the element decides the result:
                // Direct gives SelectListItem and any other match gives Grouping. Columns with no
                // match are skipped, and with no match at all the later checks apply.
                foreach (SqlColumn column in this.statement.GetColumns())
                {
                    switch (FindReferenceMatch(column, element))
                    {
                        case MatchResult.None:
                            continue;

                        case MatchResult.Direct:
                            return OperationRank.SelectListItem;
                    }
                    return OperationRank.Grouping;
                }
            }
            if (element is SqlOrderSpec)
            {
                return OperationRank.OrderBy;
            }
            if (this.statement is SqlSelectStatement)
            {
                // LIMIT and OFFSET are matched by reference against the statement's own limit and
                // offset expressions.
                if (((SqlSelectStatement) this.statement).GetLimitExpr() == element)
                {
                    return OperationRank.Limit;
                }
                if (((SqlSelectStatement) this.statement).GetOffsetExpr() == element)
                {
                    return OperationRank.Offset;
                }
                switch (this.FindInOrderBy(((SqlSelectStatement) this.statement).GetOrderBy(), element))
                {
                    case MatchResult.Direct:
                        return OperationRank.OrderBy;

                    // An element absent from ORDER BY is looked up in GROUP BY. A non-Direct ORDER
                    // BY match, handled by the default case, also ranks as Grouping.
                    case MatchResult.None:
                    {
                        SqlCollection<SqlExpression> groupBy = ((SqlSelectStatement) this.statement).GetGroupBy();
                        if (groupBy != null)
                        {
                            foreach (SqlExpression expression in groupBy)
                            {
                                if (FindReferenceMatch(expression, element) != MatchResult.None)
                                {
                                    return OperationRank.Grouping;
                                }
                            }
                        }
                        break;
                    }
                    default:
                        return OperationRank.Grouping;
                }
            }
            // Union statements get the same LIMIT, OFFSET and ORDER BY checks but have no GROUP BY
            // step.
            if (this.statement is SqlSelectUnionStatement)
            {
                if (((SqlSelectUnionStatement) this.statement).GetLimitExpr() == element)
                {
                    return OperationRank.Limit;
                }
                if (((SqlSelectUnionStatement) this.statement).GetOffsetExpr() == element)
                {
                    return OperationRank.Offset;
                }
                switch (this.FindInOrderBy(((SqlSelectUnionStatement) this.statement).GetOrderBy(), element))
                {
                    case MatchResult.None:
                        break;

                    case MatchResult.Direct:
                        return OperationRank.OrderBy;

                    default:
                        return OperationRank.Grouping;
                }
            }
            return OperationRank.None;
        }

        /// <summary>
        /// Re-ranks each item of the bucket and also adds it to a lower bucket when the new rank is
        /// lower. It is not removed from its current bucket. The lower-rank condition also
        /// guarantees the list being enumerated is never the one added to.
        /// </summary>
        private void PromoteRankedItems(OperationRank rank)
        {
            ItemList2<object> items = this.rankedItems.N(rank);
            if (items != null)
            {
                using (ItemEnumerator<object> enumerator = items.A())
                {
                    while (enumerator.MoveNext())
                    {
                        object current = enumerator.get_Current();
                        OperationRank newRank = this.GetOperationRank(current);
                        if (rank.CompareTo(newRank) > 0)
                        {
                            this.AddRankedItem(current, newRank);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the match from the first ORDER BY expression that references the element. A null
        /// ORDER BY gives None.
        /// </summary>
        private MatchResult FindInOrderBy(SqlCollection<SqlOrderSpec> orderBy, object element)
        {
            if (orderBy != null)
            {
                foreach (SqlOrderSpec spec in orderBy)
                {
                    MatchResult match = FindReferenceMatch(spec.GetExpr(), element);
                    if (match != MatchResult.None)
                    {
                        return match;
                    }
                }
            }
            return MatchResult.None;
        }

        private QueryResult ExecuteResolver(AggregateResolverBase resolver, ExecutionScope scope)
        {
            return resolver.Execute(scope);
        }

        private void ReleaseResult(QueryResult result)
        {
        }

        /// <summary>
        /// Full when overallRank lies above the requested rank, None when below. At equal rank it
        /// is Partial only for a non-empty bucket other than Limit or Offset, and None otherwise,
        /// including when the bucket is missing.
        /// </summary>
        private MatchLevel GetMatchLevel(OperationRank rank)
        {
            if (this.overallRank.CompareTo(rank) == 0)
            {
                ItemList2<object> items = this.GetRankedItems(rank);
                if (items == null)
                {
                    return MatchLevel.None;
                }
                if ((items.Ux() > 0) && ((rank != OperationRank.Limit) && (rank != OperationRank.Offset)))
                {
                    return MatchLevel.Partial;
                }
                return MatchLevel.None;
            }
            if (this.overallRank.CompareTo(rank) <= 0)
            {
                return MatchLevel.None;
            }
            return MatchLevel.Full;
        }

        /// <summary>
        /// Only Offset and Limit can be sliced, and it is always allowed when overallRank is above
        /// them. Otherwise it needs an empty slice bucket, overallRank exactly Where, and a
        /// non-empty WHERE bucket whose every item qualifies.
        /// </summary>
        private bool CanPushSlice(OperationRank rank)
        {
            if ((rank != OperationRank.Offset) && (rank != OperationRank.Limit))
            {
                return false;
            }
            if (this.overallRank.CompareTo(rank) > 0)
            {
                return true;
            }
            ItemList2<object> sliceItems = this.GetRankedItems(rank);
            if ((sliceItems != null) && (sliceItems.Ux() > 0))
            {
                return false;
            }
            if (this.overallRank.CompareTo(OperationRank.Where) != 0)
            {
                return false;
            }
            ItemList2<object> whereItems = this.GetRankedItems(OperationRank.Where);
            if ((whereItems == null) || (whereItems.Ux() == 0))
            {
                return false;
            }
            using (ItemEnumerator<object> enumerator = whereItems.A())
            {
                while (enumerator.MoveNext())
                {
                    object current = enumerator.get_Current();
                    // Subqueries qualify directly. An expression list qualifies only if some
                    // SqlCriteria key in executionTips has it as its right side and maps to a
                    // SlicingSpec; any other item type fails the whole check.
                    if (!(current is SqlSubQueryExpression))
                    {
                        if (!(current is SqlExpressionList))
                        {
                            return false;
                        }
                        if (this.executionTips == null)
                        {
                            return false;
                        }
                        bool found = false;
                        foreach (object key in this.executionTips.A())
                        {
                            if (((key is SqlCriteria) && (this.executionTips.N(key) is SlicingSpec)) && (((SqlCriteria) key).GetRight() == current))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Searches the expression tree for the target by reference. Conditions, criteria and
        /// operations try the left side before the right, and the first non-None result is
        /// returned. Expression types not handled here give None.
        /// </summary>
        public static MatchResult FindReferenceMatch(SqlExpression expression, object target)
        {
            if (expression == null)
            {
                return MatchResult.None;
            }
            if (target == expression)
            {
                // The expression itself is the target. When it is a formula column whose name
                // ColumnResolver.B accepts, the match is reported as InAggregate instead of
                // Direct.
                if ((expression is SqlFormulaColumn) && ColumnResolver.B(((SqlFormulaColumn) expression).GetColumnName()))
                {
                    return MatchResult.InAggregate;
                }
                return MatchResult.Direct;
            }
            if (expression is SqlCondition)
            {
                SqlCondition condition = (SqlCondition) expression;
                MatchResult leftMatch = FindReferenceMatch(condition.GetLeft(), target);
                if (leftMatch != MatchResult.None)
                {
                    return leftMatch;
                }
                return FindReferenceMatch(condition.GetRight(), target);
            }
            if (expression is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria) expression;
                MatchResult criteriaMatch = FindReferenceMatch(criteria.GetLeft(), target);
                if (criteriaMatch != MatchResult.None)
                {
                    return criteriaMatch;
                }
                return FindReferenceMatch(criteria.GetRight(), target);
            }
            if (expression is SqlConditionNot)
            {
                return FindReferenceMatch(((SqlConditionNot) expression).GetCondition(), target);
            }
            // For a subquery only its query object is compared. The inside of the subquery is not
            // searched.
            if ((expression is SqlSubQueryExpression) && (((SqlSubQueryExpression) expression).GetQuery() == target))
            {
                return MatchResult.Direct;
            }
            if (expression is SqlFormulaColumn)
            {
                SqlFormulaColumn column = (SqlFormulaColumn) expression;
                bool isAggregate = ColumnResolver.B(column.GetColumnName());
                foreach (SqlExpression parameter in column.GetParameters())
                {
                    MatchResult parameterMatch = FindReferenceMatch(parameter, target);
                    if (parameterMatch != MatchResult.None)
                    {
                        // Any match inside the parameters of a formula that ColumnResolver.B
                        // accepts is reported as InAggregate, whatever the inner result was.
                        if (isAggregate)
                        {
                            return MatchResult.InAggregate;
                        }
                        return parameterMatch;
                    }
                }
            }
            else if (expression is SqlOperationExpression)
            {
                SqlOperationExpression operation = (SqlOperationExpression) expression;
                MatchResult leftOperandMatch = FindReferenceMatch(operation.GetLeft(), target);
                if (leftOperandMatch != MatchResult.None)
                {
                    return leftOperandMatch;
                }
                MatchResult rightOperandMatch = FindReferenceMatch(operation.GetRight(), target);
                if (rightOperandMatch != MatchResult.None)
                {
                    return rightOperandMatch;
                }
            }
            return MatchResult.None;
        }

        public bool HasUnsupportedOperations()
        {
            return this.hasUnsupported;
        }

        /// <summary>
        /// With nothing unsupported it is true only when the Limit bucket is missing or empty,
        /// resultInfo is Partial and the limit is zero or negative. Otherwise CanPushSlice decides.
        /// </summary>
        public bool CanPushLimit(int limit)
        {
            if (!this.hasUnsupported)
            {
                ItemList2<object> limitItems = this.GetRankedItems(OperationRank.Limit);
                return (((limitItems == null) || (limitItems.Ux() == 0)) && ((this.resultInfo == ResultInfo.Partial) && (limit <= 0)));
            }
            return this.CanPushSlice(OperationRank.Limit);
        }

        /// <summary>
        /// Offset is never pushed when the evaluation reported nothing unsupported.
        /// </summary>
        public bool CanPushOffset()
        {
            if (!this.hasUnsupported)
            {
                return false;
            }
            return this.CanPushSlice(OperationRank.Offset);
        }

        /// <summary>
        /// A Full match level for OrderBy settles it at once. Otherwise every later check must
        /// pass: a known result, some WHERE level, and empty ORDER BY, grouping, HAVING and join
        /// buckets.
        /// </summary>
        public bool CanPushOrderBy()
        {
            if (this.GetMatchLevel(OperationRank.OrderBy) == MatchLevel.Full)
            {
                return true;
            }
            if (this.resultInfo == ResultInfo.None)
            {
                return false;
            }
            if (this.GetMatchLevel(OperationRank.Where) == MatchLevel.None)
            {
                return false;
            }
            ItemList2<object> items = this.GetRankedItems(OperationRank.OrderBy);
            if ((items != null) && (items.Ux() > 0))
            {
                return false;
            }
            items = this.GetRankedItems(OperationRank.Grouping);
            if ((items != null) && (items.Ux() > 0))
            {
                return false;
            }
            items = this.GetRankedItems(OperationRank.Having);
            if ((items != null) && (items.Ux() > 0))
            {
                return false;
            }
            items = this.GetRankedItems(OperationRank.Join);
            if ((items != null) && (items.Ux() > 0))
            {
                return false;
            }
            // With unsupported operations the bucket checks above suffice. Without them, only a
            // plain non-join SELECT with ORDER BY, no HAVING and no GROUP BY qualifies, and only
            // when its LIMIT or OFFSET bucket holds items.
            if (this.hasUnsupported)
            {
                return true;
            }
            if (!(this.statement is SqlSelectStatement))
            {
                return false;
            }
            SqlSelectStatement select = (SqlSelectStatement) this.statement;
            if (select.IsJoinQuery())
            {
                return false;
            }
            if (select.GetHavingClause() != null)
            {
                return false;
            }
            SqlCollection<SqlExpression> groupBy = select.GetGroupBy();
            if ((groupBy != null) && (groupBy.Size() > 0))
            {
                return false;
            }
            SqlCollection<SqlOrderSpec> orderBy = select.GetOrderBy();
            if ((orderBy == null) || (orderBy.Size() == 0))
            {
                return false;
            }
            if (select.GetLimitExpr() != null)
            {
                items = this.GetRankedItems(OperationRank.Limit);
                if ((items != null) && (items.Ux() > 0))
                {
                    return true;
                }
            }
            if (select.GetOffsetExpr() != null)
            {
                items = this.GetRankedItems(OperationRank.Offset);
                if ((items != null) && (items.Ux() > 0))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasWhereConditions()
        {
            return (this.GetMatchLevel(OperationRank.Where) != MatchLevel.None);
        }

        /// <summary>
        /// Returns null rather than an empty list when the rank has no key, so callers check for
        /// null before counting.
        /// </summary>
        public ItemList2<object> GetRankedItems(OperationRank rank)
        {
            if (!this.rankedItems.ContainsKey(rank))
            {
                return null;
            }
            return this.rankedItems.N(rank);
        }

        public ResultInfo GetResultInfo()
        {
            return this.resultInfo;
        }

        public SqlStatement GetStatement3()
        {
            return this.statement;
        }

        public OperationRank GetOverallRank()
        {
            return this.overallRank;
        }

        /// <summary>
        /// Tries the resolvers in a fixed order and returns the first non-null result passed
        /// through y with rowCount. Returns null when none produces one.
        /// </summary>
        public IResultSet CreateResultSet(ExecutionRequest request, int rowCount, ExecutionScope scope, IDataConnection2 dataConnection)
        {
            QueryResult result = null;
            try
            {
                SqlQueryStatement query = request.GetQuery().GetQuery().GetSelect();
                IFunctionResolver functionResolver = dataConnection.GetFunctionResolver(query);
                AggregateResolverBase resolver = new PlainResultBuilder(request, functionResolver);
                result = this.ExecuteResolver(resolver, scope);
                if (result != null)
                {
                    return result.y(rowCount);
                }
                resolver = new NestedResultBuilder(request, functionResolver);
                result = this.ExecuteResolver(resolver, scope);
                if (result != null)
                {
                    return result.y(rowCount);
                }
                resolver = new TableChecker(request, functionResolver);
                result = this.ExecuteResolver(resolver, scope);
                if (result != null)
                {
                    return result.y(rowCount);
                }
                resolver = new CteAwareQueryBuilder(request, functionResolver);
                result = this.ExecuteResolver(resolver, scope);
                if (result != null)
                {
                    return result.y(rowCount);
                }
                // The slicer is only tried for statements with unsupported operations whose query
                // is a CountedCompositeQuery, and it receives this analyzer.
                if (this.hasUnsupported && (request.GetQuery().GetQuery().GetStatement() is CountedCompositeQuery))
                {
                    resolver = new NestedQuerySlicer(request, functionResolver, this);
                    result = this.ExecuteResolver(resolver, scope);
                    if (result != null)
                    {
                        return result.y(rowCount);
                    }
                }
                // The strategy fallback runs when something is unsupported or the overall rank
                // fell to None. CreateStrategy then picks the rule class from overallRank.
                if (this.hasUnsupported || (this.overallRank == OperationRank.None))
                {
                    resolver = new FallbackResultBuilder(PushdownStrategy.CreateStrategy(this), request, functionResolver);
                    result = this.ExecuteResolver(resolver, scope);
                    if (result != null)
                    {
                        return result.y(rowCount);
                    }
                }
                return null;
            }
            finally
            {
                this.ReleaseResult(result);
            }
        }

        /// <summary>
        /// Returns null when there are no tips or no tip for this element.
        /// </summary>
        public object GetExecutionTip(ISqlCloneable element)
        {
            if ((this.executionTips != null) && this.executionTips.ContainsKey(element))
            {
                return this.executionTips.N(element);
            }
            return null;
        }

        public PlanContext GetResolverCache()
        {
            return this.resolverCache;
        }

        public QueryOptions GetExecutionContext()
        {
            return this.options;
        }

        public IDataConnection2 GetConnection()
        {
            return this.connection;
        }
    }
}
