using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Query info
    /// 
    /// Where, group by, ordering, having and limit of a select query
    /// </summary>
    internal partial class QueryPlan
    {
        /// <summary>
        /// Select statement for evaluation
        /// </summary>
        private EvdeFen.Sql.SqlStatement statement;
        
        /// <summary>
        /// Set when the evaluation reported unsupported operations
        /// </summary>
        private bool hasUnsupported;
        
        /// <summary>
        /// Execution tips
        /// </summary>
        private TypedHashtable<object, object> tips;

        /// <summary>
        /// Combined operation rank
        /// </summary>
        private EvdeFen.Sql.OperationRank rank = EvdeFen.Sql.OperationRank.Full;

        /// <summary>
        /// &lt;OperationRank, Vector&lt;Object>>, list unsupported features
        /// </summary>
        private TypedHashtable<EvdeFen.Sql.OperationRank, ItemList<object>> unsupported = new TypedHashtable<EvdeFen.Sql.OperationRank, ItemList<object>>();
        
        /// <summary>
        /// Result info
        /// </summary>
        private EvdeFen.Sql.ResultInfo resultInfo = EvdeFen.Sql.ResultInfo.None;
        
        /// <summary>
        /// Column metadata cache
        /// </summary>
        private ColumnMetaCache metadata;
        
        /// <summary>
        /// Execution settings
        /// </summary>
        private ExecSettings settings;
        
        /// <summary>
        /// Data context
        /// </summary>
        private IDataContext context;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="query">Query statement</param>
        /// <param name="connection">Data context</param>
        /// <param name="execSettings">Execution settings</param>
        public QueryPlan(EvdeFen.Sql.SqlStatement query, IDataContext connection, ExecSettings execSettings)
        {
            statement = query;
            metadata = new ColumnMetaCache(connection);
            settings = execSettings;
            context = connection;
        }

        /// <summary>
        /// Register evaluation result
        /// 
        /// Unsupported operations and elements are recorded by operation rank
        /// and the combined operation rank is updated.
        /// </summary>
        /// <param name="result">Query evaluation result</param>
        /// <param name="forceSeparateEvaluation">Force query separation</param>
        internal void Analyze(EvdeFen.Sql.IQueryEvaluationResult result, bool forceSeparateEvaluation)
        {
            ///Unsupported operations by rank
            unsupported = result.GetUnsupportedOperations();

            ///Unsupported elements
            ItemList<object> elements = result.GetUnsupportedElements();
            
            ///Result info
            resultInfo = result.GetResultInfo();
            
            ///Execution tips
            tips = result.GetExecutionTips();
            
            ///Set flag when unsupported operations were reported
            hasUnsupported = unsupported != null;
            // A null operation map means nothing was reported; an empty map is built so later
            // lookups work.
            if (!hasUnsupported)
            {
                unsupported = new TypedHashtable<EvdeFen.Sql.OperationRank, ItemList<object>>();
                
                ///if no result, or partial result without elements -> force separation
                ///else add an empty OFFSET rank
                if (resultInfo == EvdeFen.Sql.ResultInfo.None || (resultInfo == EvdeFen.Sql.ResultInfo.Partial && elements == null))
                {
                    // Without a usable result, or with a partial result that lists no elements,
                    // everything has to be evaluated after the WHERE clause.
                    forceSeparateEvaluation = true;
                }
                else
                {
                    // An empty OFFSET entry lowers the combined rank to at most Offset.
                    unsupported.Put(EvdeFen.Sql.OperationRank.Offset, new ItemList<object>());
                }
            }
            
            ///if force separation and no WHERE rank -> add WHERE marker
            if (forceSeparateEvaluation && !unsupported.ContainsKey(EvdeFen.Sql.OperationRank.Where))
            {
                // The WHERE marker ranks the query at Where, so the WHERE rewriter is chosen.
                ItemList<object> lst = new ItemList<object>();
                lst.Add(ExtendedQueryEvaluation.WhereKey);
                unsupported.Put(EvdeFen.Sql.OperationRank.Where, lst);
            }

            ///Rank the unsupported elements
            this.AddElements(elements);
            
            ///if unsupported operations were reported
            ///    re-rank select list and having elements
            if (hasUnsupported)
            {
                // Items reported only under SELECT list or HAVING are checked again, and those
                // that belong to a lower rank are added there as well.
                this.Rerank(EvdeFen.Sql.OperationRank.SelectListItem);
                this.Rerank(EvdeFen.Sql.OperationRank.Having);
            }
            
            ///combined rank = lowest rank
            UpdateRank();
        }

        /// <summary>
        /// Evaluate elements and add in information
        /// </summary>
        /// <param name="elements">Elements to evaluate</param>
        private void AddElements(ItemList<object> elements)
        {
            if (elements == null)
            {
                return;
            }
            foreach (object element in elements)
            {
                EvdeFen.Sql.OperationRank elementRank = this.RankOf(element);
                AddUnsupported(element, elementRank);
            }
        }

        /// <summary>
        /// Set operation rank
        /// </summary>
        /// <param name="element">Label object to set</param>
        /// <param name="elementRank">Operation rank</param>
        protected void AddUnsupported(object element, EvdeFen.Sql.OperationRank elementRank)
        {
            ItemList<object> list = GetUnsupportedAt(elementRank);
            if (list == null)
            {
                list = new ItemList<object>();
                unsupported.Put(elementRank, list);
            }
            list.Add(element);
        }

        private void UpdateRank()
        {
            EvdeFen.Sql.OperationRank lowest = EvdeFen.Sql.OperationRank.Full;
            // The combined rank is the lowest key present, and it only ever decreases. With no
            // keys it stays at Full.
            foreach (EvdeFen.Sql.OperationRank key in unsupported.GetKeyList())
            {
                if (lowest.CompareTo(key) > 0)
                {
                    lowest = key;
                }
            }
            if (rank.CompareTo(lowest) > 0)
            {
                rank = lowest;
            }
        }

        /// <summary>
        /// Calculate operation rank
        /// </summary>
        /// <param name="element">Object to evaluate</param>
        /// <returns>Operation rank</returns>
        private EvdeFen.Sql.OperationRank RankOf(object element)
        {
            // The marker keys are compared by reference.
            if (element == ExtendedQueryEvaluation.WhereKey)
            {
                /// WHERE
                return EvdeFen.Sql.OperationRank.Where;
            }
            else if (element == ExtendedQueryEvaluation.ReservedKey)
            {
                /// GROUPING
                return EvdeFen.Sql.OperationRank.Grouping;
            }

            ///referenced in WHERE clause -> WHERE
            if (ComparisonResult.NotFound != FindReference(statement.GetCriteria(), element))
            {
                return EvdeFen.Sql.OperationRank.Where;
            }
            
            /// if referenced in having clause
            ///     HAVING
            /// if referenced inside an aggregate
            ///     GROUPING
            if (statement is EvdeFen.Sql.SqlSelectStatement)
            {
                // A reference inside an aggregate in HAVING makes it a grouping matter, not a
                // HAVING matter.
                switch (FindReference(((EvdeFen.Sql.SqlSelectStatement)statement).GetHavingClause(), element))
                {
                    case ComparisonResult.Found:
                        return EvdeFen.Sql.OperationRank.Having;
                    case ComparisonResult.Unsupported:
                        return EvdeFen.Sql.OperationRank.Grouping;
                }
            }

            /// subqueries, EXISTS and IN (SELECT ...)
            /// -> SUBSELECT
            if (element is EvdeFen.Sql.SqlSubQueryExpression || element is EvdeFen.Sql.SqlConditionExists || element is EvdeFen.Sql.SqlConditionInSelect)
            {
                return EvdeFen.Sql.OperationRank.SubSelect;
            }
            
            /// join
            /// -> JOIN
            if (element is EvdeFen.Sql.SqlJoin)
            {
                return EvdeFen.Sql.OperationRank.Join;
            }

            /// Check if item is in any join clause, in that case it is a JOIN
            EvdeFen.Sql.SqlTable table = statement.GetTable();
            // The join chain is walked table by table; a reference in any ON condition ranks the
            // item as Join.
            EvdeFen.Sql.SqlJoin join = table.GetJoin();
            while (join != null)
            {
                table = join.GetTable();
                if (ComparisonResult.NotFound != FindReference((EvdeFen.Sql.SqlExpression)join.GetCondition(), element))
                {
                    return EvdeFen.Sql.OperationRank.Join;
                }
                join = table.GetJoin();
            }
            
            /// operation expression
            /// -> NONE
            if (element is EvdeFen.Sql.SqlOperationExpression)
            {
                return EvdeFen.Sql.OperationRank.None;
            }
            
            /// for expressions
            ///     if item in select list
            ///         -> SELECT LIST ITEM
            ///     if item inside an aggregate in select list
            ///         -> GROUPING
            if (element is EvdeFen.Sql.SqlExpression)
            {
                foreach (EvdeFen.Sql.SqlColumn column in statement.GetColumns())
                {
                    switch (FindReference(column, element))
                    {
                        case ComparisonResult.Found:
                            return EvdeFen.Sql.OperationRank.SelectListItem;
                        case ComparisonResult.NotFound:
                            continue;
                        // Unsupported means the item sits inside an aggregate, so it is ranked as
                        // Grouping.
                        default:
                            return EvdeFen.Sql.OperationRank.Grouping;
                    }
                }
            }
            
            /// order spec
            /// -> ORDER BY
            if (element is EvdeFen.Sql.SqlOrderSpec)
            {
                return EvdeFen.Sql.OperationRank.OrderBy;
            }
            
            if (statement is EvdeFen.Sql.SqlSelectStatement)
            {
                /// limit
                /// -> LIMIT
                if (((EvdeFen.Sql.SqlSelectStatement)statement).GetLimitExpr() == element)
                {
                    return EvdeFen.Sql.OperationRank.Limit;
                }
                
                /// offset
                /// -> OFFSET
                if (((EvdeFen.Sql.SqlSelectStatement)statement).GetOffsetExpr() == element)
                {
                    return EvdeFen.Sql.OperationRank.Offset;
                }
                
                /// check if part of order by clause -> ORDER BY
                switch (this.FindInOrderBy(((EvdeFen.Sql.SqlSelectStatement)statement).GetOrderBy(), element))
                {
                    case ComparisonResult.Found:
                        return EvdeFen.Sql.OperationRank.OrderBy;
                    case ComparisonResult.NotFound:
                        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> groupBy = ((EvdeFen.Sql.SqlSelectStatement)statement).GetGroupBy();
                        if (groupBy != null)
                        {
                            /// check if in group by clause -> GROUPING
                            foreach (EvdeFen.Sql.SqlExpression expression in groupBy)
                            {
                                if (ComparisonResult.NotFound != FindReference(expression, element))
                                {
                                    return EvdeFen.Sql.OperationRank.Grouping;
                                }
                            }
                        }
                        // An element found in neither ORDER BY nor GROUP BY falls through to the
                        // union checks and then to None.
                        break;
                    default:
                        return EvdeFen.Sql.OperationRank.Grouping;
                }
            }
            
            if (statement is EvdeFen.Sql.SqlSelectUnionStatement)
            {
                /// Deal with union statements in select
                if (((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetLimitExpr() == element)
                {
                    return EvdeFen.Sql.OperationRank.Limit;
                }

                if (((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetOffsetExpr() == element)
                {
                    return EvdeFen.Sql.OperationRank.Offset;
                }

                /// check if part of order by clause -> ORDER BY
                switch (this.FindInOrderBy(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetOrderBy(), element))
                {
                    case ComparisonResult.Found:
                        return EvdeFen.Sql.OperationRank.OrderBy;
                    case ComparisonResult.NotFound:
                        break;
                    default:
                        return EvdeFen.Sql.OperationRank.Grouping;
                }
            }
            
            return EvdeFen.Sql.OperationRank.None;
        }

        /// <summary>
        /// Move objects of an operation rank to a lower rank
        /// </summary>
        /// <param name="fromRank">Operation rank</param>
        private void Rerank(EvdeFen.Sql.OperationRank fromRank)
        {
            ItemList<object> list = unsupported.Get(fromRank);
            if (list == null)
            {
                return;
            }
            foreach (object element in list)
            {
                EvdeFen.Sql.OperationRank elementRank = this.RankOf(element);
                // The element is moved only to a strictly lower rank; it is also left in its
                // original list.
                if (fromRank.CompareTo(elementRank) > 0)
                {
                    AddUnsupported(element, elementRank);
                }
            }
        }
        
        /// <summary>
        /// Find object in ordering criteria
        /// </summary>
        /// <param name="orderBy">Order list</param>
        /// <param name="element">Object</param>
        /// <returns>First result other than NotFound, NotFound otherwise</returns>
        private ComparisonResult FindInOrderBy(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> orderBy, object element)
        {
            if (orderBy != null)
            {
                foreach (EvdeFen.Sql.SqlOrderSpec spec in orderBy)
                {
                    ComparisonResult found = FindReference(spec.GetExpr(), element);
                    if (ComparisonResult.NotFound != found)
                    {
                        return found;
                    }
                }
            }
            return ComparisonResult.NotFound;
        }

        /// <summary>
        /// Resolve an executor
        /// </summary>
        /// <param name="resolver">Resolver</param>
        /// <param name="session">Session</param>
        /// <returns>Executor, null if unsupported</returns>
        private QueryExecutor ResolveExecutor(StatementResolver resolver, IDataSession session)
        {
            return resolver.Resolve(session);
        }
        
        /// <summary>
        /// Called after execution; nothing to release.
        /// </summary>
        /// <param name="executor">Executor</param>
        private void Release(QueryExecutor executor)
        {
        }
        
        /// <summary>
        /// Evaluate inclusion of an operation rank
        /// </summary>
        /// <param name="target">Operation rank</param>
        /// <returns>Inclusion</returns>
        private Inclusion GetInclusion(EvdeFen.Sql.OperationRank target)
        {
            // At the combined rank, a non-empty list means partial support, except for LIMIT and
            // OFFSET, which are all or nothing.
            if (rank.CompareTo(target) == 0)
            {
                /// In range
                ItemList<object> list = GetUnsupportedAt(target);
                if (list == null)
                {
                    return Inclusion.Excluded;
                }
                if (list.CM() > 0 && target != EvdeFen.Sql.OperationRank.Limit && target != EvdeFen.Sql.OperationRank.Offset)
                {
                    return Inclusion.Partial;
                }
                return Inclusion.Excluded;
            }
            // Ranks above the combined rank are fully handled by the source.
            if (rank.CompareTo(target) <= 0)
            {
                /// Below range
                return Inclusion.Excluded;
            }
            /// Above range
            return Inclusion.Included;
        }
        
        /// <summary>
        /// Find object in expression
        /// </summary>
        /// <param name="expression">Expression</param>
        /// <param name="element">Object</param>
        /// <returns>NotFound if absent, Found if present, Unsupported if inside an aggregate</returns>
        public static ComparisonResult FindReference(EvdeFen.Sql.SqlExpression expression, object element)
        {
            if (expression == null)
            {
                return ComparisonResult.NotFound;
            }
            if (element == expression)
            {
                // A match on an aggregate call itself counts as inside an aggregate.
                if (expression is EvdeFen.Sql.SqlFormulaColumn && SelectPlanner.IsAggregateName(((EvdeFen.Sql.SqlFormulaColumn)expression).GetColumnName()))
                {
                    return ComparisonResult.Unsupported;
                }
                return ComparisonResult.Found;
            }
            if (expression is EvdeFen.Sql.SqlCondition)
            {
                EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)expression;
                ComparisonResult left = FindReference(condition.GetLeft(), element);
                if (ComparisonResult.NotFound != left)
                {
                    return left;
                }
                return FindReference(condition.GetRight(), element);
            }
            if (expression is EvdeFen.Sql.SqlCriteria)
            {
                EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)expression;
                ComparisonResult left = FindReference(criteria.GetLeft(), element);
                if (ComparisonResult.NotFound != left)
                {
                    return left;
                }
                return FindReference(criteria.GetRight(), element);
            }
            if (expression is EvdeFen.Sql.SqlConditionNot)
            {
                return FindReference(((EvdeFen.Sql.SqlConditionNot)expression).GetCondition(), element);
            }
            if (expression is EvdeFen.Sql.SqlFormulaColumn)
            {
                EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn)expression;
                bool aggregate = SelectPlanner.IsAggregateName(formula.GetColumnName());
                foreach (EvdeFen.Sql.SqlExpression parameter in formula.GetParameters())
                {
                    ComparisonResult found = FindReference(parameter, element);
                    if (ComparisonResult.NotFound != found)
                    {
                        // A match anywhere under an aggregate function is reported as Unsupported,
                        // so the caller ranks it as Grouping.
                        return aggregate ? ComparisonResult.Unsupported : found;
                    }
                }
            }
            else if (expression is EvdeFen.Sql.SqlOperationExpression)
            {
                EvdeFen.Sql.SqlOperationExpression operation = (EvdeFen.Sql.SqlOperationExpression)expression;
                ComparisonResult left = FindReference(operation.GetLeft(), element);
                if (ComparisonResult.NotFound != left)
                {
                    return left;
                }
                ComparisonResult right = FindReference(operation.GetRight(), element);
                if (ComparisonResult.NotFound != right)
                {
                    return right;
                }
            }
            return ComparisonResult.NotFound;
        }
        
        /// <summary>
        /// Whether the evaluation reported unsupported operations
        /// </summary>
        /// <returns>True if unsupported operations were reported</returns>
        public bool HasUnsupported()
        {
            return hasUnsupported;
        }
        
        /// <summary>
        /// Test LIMIT inclusion
        /// </summary>
        /// <param name="limit">Value of LIMIT</param>
        /// <returns>True if fully included</returns>
        public bool CanUseLimit(int limit)
        {
            if (!hasUnsupported)
            {
                ItemList<object> list = GetUnsupportedAt(EvdeFen.Sql.OperationRank.Limit);
                // With nothing reported, LIMIT can be used only for a partial result, with no
                // LIMIT items and a limit of 0 or less.
                return (list == null || list.CM() == 0) && resultInfo == EvdeFen.Sql.ResultInfo.Partial && limit <= 0;
            }
            return this.GetInclusion(EvdeFen.Sql.OperationRank.Limit) == Inclusion.Included;
        }
        
        /// <summary>
        /// Test OFFSET inclusion
        /// </summary>
        /// <returns>True if fully included</returns>
        public bool CanUseOffset()
        {
            return this.GetInclusion(EvdeFen.Sql.OperationRank.Offset) == Inclusion.Included;
        }
        
        /// <summary>
        /// Test order by inclusion
        /// </summary>
        /// <returns>True if fully included</returns>
        public bool CanUseTopLevelOrder()
        {
            if (this.GetInclusion(EvdeFen.Sql.OperationRank.OrderBy) == Inclusion.Included)
            {
                return true;
            }
            // Beyond this point, ordering is kept only when a WHERE step exists and no ORDER BY,
            // grouping, HAVING or join items are pending.
            if (resultInfo == EvdeFen.Sql.ResultInfo.None)
            {
                /// Shouldn't happen
                return false;
            }
            if (this.GetInclusion(EvdeFen.Sql.OperationRank.Where) == Inclusion.Excluded)
            {
                return false;
            }
            
            /// No unhandled order, grouping, having or join items
            ItemList<object> list = GetUnsupportedAt(EvdeFen.Sql.OperationRank.OrderBy);
            if (list != null && list.CM() > 0)
            {
                return false;
            }
            list = GetUnsupportedAt(EvdeFen.Sql.OperationRank.Grouping);
            if (list != null && list.CM() > 0)
            {
                return false;
            }
            list = GetUnsupportedAt(EvdeFen.Sql.OperationRank.Having);
            if (list != null && list.CM() > 0)
            {
                return false;
            }
            list = GetUnsupportedAt(EvdeFen.Sql.OperationRank.Join);
            if (list != null && list.CM() > 0)
            {
                return false;
            }
            
            /// No unhandled elements
            if (hasUnsupported)
            {
                return true;
            }
            
            /// Only SELECT statements are checked further.
            if (!(statement is EvdeFen.Sql.SqlSelectStatement))
            {
                return false;
            }
            EvdeFen.Sql.SqlSelectStatement select = (EvdeFen.Sql.SqlSelectStatement)statement;
            
            if (select.IsJoinQuery())
            {
                return false;
            }
            if (select.GetHavingClause() != null)
            {
                return false;
            }
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> groupBy = select.GetGroupBy();
            if (groupBy != null && groupBy.Size() > 0)
            {
                return false;
            }
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> orderBy = select.GetOrderBy();
            if (orderBy == null || orderBy.Size() == 0)
            {
                return false;
            }

            /// Unhandled limit/offset
            if (select.GetLimitExpr() != null)
            {
                list = GetUnsupportedAt(EvdeFen.Sql.OperationRank.Limit);
                if (list != null && list.CM() > 0)
                {
                    return true;
                }
            }
            if (select.GetOffsetExpr() != null)
            {
                list = GetUnsupportedAt(EvdeFen.Sql.OperationRank.Offset);
                if (list != null && list.CM() > 0)
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Test WHERE inclusion
        /// </summary>
        /// <returns>True if at least partly included</returns>
        public bool HasWhereRank()
        {
            return Inclusion.Excluded != this.GetInclusion(EvdeFen.Sql.OperationRank.Where);
        }
        
        /// <summary>
        /// Get unsupported objects
        /// </summary>
        /// <param name="target">Operation rank</param>
        /// <returns>Vector of unsupported objects, null if no objects</returns>
        public ItemList<object> GetUnsupportedAt(EvdeFen.Sql.OperationRank target)
        {
            if (!unsupported.ContainsKey(target))
            {
                return null;
            }
            return unsupported.Get(target);
        }
        
        /// <summary>
        /// Result mode
        /// </summary>
        /// <returns>Mode</returns>
        public EvdeFen.Sql.ResultInfo GetResultInfo()
        {
            return resultInfo;
        }
        
        /// <summary>
        /// Get statement
        /// </summary>
        /// <returns>Statement</returns>
        public EvdeFen.Sql.SqlStatement GetStatement2()
        {
            return statement;
        }
        
        /// <summary>
        /// Get lowest rendering operation rank
        /// </summary>
        /// <returns>Operation Rank</returns>
        public EvdeFen.Sql.OperationRank GetRank()
        {
            return rank;
        }

        /// <summary>
        /// Create result set from statement.
        /// </summary>
        /// <param name="dataStatement">Statement</param>
        /// <param name="parameters">Parameters</param>
        /// <param name="option">Execution option</param>
        /// <param name="session">Session</param>
        /// <param name="dataContext">Data context</param>
        /// <returns>Result set, null if unsupported</returns>
        public EvdeFen.Sql.IResultSet Execute(EvdeFen.Sql.IDataStatement dataStatement, EvdeFen.Sql.QueryParameterCollection parameters, int option, IDataSession session, IDataContext dataContext)
        {
            QueryExecutor executor = null;
            try
            {
                EvdeFen.Sql.SqlQueryStatement query = dataStatement.GetQuery().GetQuery().GetSelect();
                EvdeFen.Sql.IFunctionResolver resolver = dataContext.GetFunctionResolver(query);
                // The rewriters are tried in a fixed order, and the first one that resolves an
                // executor runs the query.
                StatementResolver comparator = new HavingCountRewriter(dataStatement, resolver);
                executor = ResolveExecutor(comparator, session);
                if (executor != null)
                {
                    return executor.Execute(parameters, option);
                }

                comparator = new MinMaxRewriter(dataStatement, resolver);
                executor = ResolveExecutor(comparator, session);
                if (executor != null)
                {
                    return executor.Execute(parameters, option);
                }

                comparator = new OverClauseRewriter(dataStatement, resolver);
                executor = ResolveExecutor(comparator, session);
                if (executor != null)
                {
                    return executor.Execute(parameters, option);
                }

                comparator = new CrossApplyRewriter(dataStatement, resolver);
                executor = ResolveExecutor(comparator, session);
                if (executor != null)
                {
                    return executor.Execute(parameters, option);
                }

                // The general fallbacks apply only when unsupported operations were reported.
                if (!hasUnsupported)
                {
                    return null;
                }

                if (dataStatement.GetQuery().GetQuery().GetStatement() is NumberedGroup)
                {
                    comparator = new SelfJoinSlicer(dataStatement, resolver, this);
                    executor = ResolveExecutor(comparator, session);
                    if (executor != null)
                    {
                        return executor.Execute(parameters, option);
                    }
                }
                // The second stage chooses its builder from the combined rank.
                comparator = new DeferredRewriter(QueryStatementBuilder.CreateFor(this), dataStatement, resolver);
                executor = ResolveExecutor(comparator, session);
                if (executor != null)
                {
                    return executor.Execute(parameters, option);
                }
                return null;
            }
            finally
            {
                // Runs on every exit path, including when the executor is null.
                this.Release(executor);
            }
        }


        /// <summary>
        /// Retrieve execution tip
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Value</returns>
        public object GetTip(EvdeFen.Sql.ISqlCloneable key)
        {
            if (tips != null && tips.ContainsKey(key))
            {
                return tips.Get(key);
            }
            return null;
        }

        /// <summary>
        /// Get column metadata cache
        /// </summary>
        /// <returns>Column metadata cache</returns>
        public ColumnMetaCache GetMetadata()
        {
            return metadata;
        }

        /// <summary>
        /// Get execution settings
        /// </summary>
        /// <returns>Execution settings</returns>
        public ExecSettings GetSettings()
        {
            return settings;
        }

        /// <summary>
        /// Data context
        /// </summary>
        /// <returns>Data context</returns>
        public IDataContext GetSourceContext()
        {
            return context;
        }
    }
}
