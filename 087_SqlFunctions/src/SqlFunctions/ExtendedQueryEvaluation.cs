using System;
using EvdeFen.Sql;
namespace SqlFunctions
{
    // Partial query support.
    internal class ExtendedQueryEvaluation : IQueryEvaluation
    {
        // Aggregate functions
        protected bool AllowCount; // count / count_big
        protected bool AllowAverage; // avg
        protected bool AllowMax; // max
        protected bool AllowMin; // min
        protected bool AllowSum; // sum
        protected bool AllowCountDistinct; // count distinct
        protected bool AllowStdev; // stdev
        protected bool AllowStdevP; // stdevp
        protected bool AllowVariance; // var
        protected bool AllowVariancePopulation; // varp
        // Join types
        protected bool AllowLeftJoins;
        protected bool AllowRightJoins;
        protected bool AllowFullJoins;
        protected bool AllowInnerJoins;
        protected bool AllowCrossJoins;
        protected bool AllowNaturalJoins;
        protected bool AllowCommaJoins;
        // Subqueries
        protected bool AllowSubqueries;
        protected bool AllowHaving; // Having
        protected bool AllowOrderBy; // Order by
        protected bool AllowGroupBy; // Group by
        protected bool AllowLimit;
        protected bool AllowOffset;
        protected bool AllowNestedTables;
        protected bool AllowUnion;
        // Default Criteria support
        protected string CriteriaMode;
        // SQL Connection
        protected IDataConnection Connection;
        protected SQLQuery CurrentQuery;
        private QueryEvaluationResult2 result;
        private ItemList<object> unsupportedElements;

        // Map that tracks the reasons why a Query is not executed in memory.
        private TypedHashtable<OperationRank, ItemList<object>> unsupportedOperations = new TypedHashtable<OperationRank, ItemList<object>>();
        private TypedHashtable<object, object> executionTips;

        public ExtendedQueryEvaluation()
        {
        }

        // IQueryEvaluation
        public virtual IQueryEvaluationResult CanExecute(SQLQuery query)
        {
            // The lock serialises evaluations because per-query state lives in instance fields;
            // unsupportedOperations is replaced with a fresh map at the start of each evaluation.
            lock (this)
            {
                if (Connection is ProviderConnection2)
                {
                    ProviderConnection2 connection = (ProviderConnection2)Connection;
                    return CanExecuteImpl(QueryRewriter.b(query, connection.GetExtensionColumns()));
                }
                else
                {
                    return CanExecuteImpl(query);
                }
            }
        }

        public virtual IQueryEvaluationResult CanExecuteCUD(SQLQuery query)
        {
            return new QueryEvaluationResult2(ResultInfo.None);
        }

        public void SetConnection(IDataConnection connection)
        {
            // The cast throws InvalidCastException for any connection that is not a
            // ProviderConnection2; a null connection passes.
            Connection = (ProviderConnection2)connection;
            LoadOptions();
        }

        public IDataConnection GetConnection()
        {
            return Connection;
        }

        /// <summary>
        /// This method analyzes the query to see if it should be executed in partial mode or not.
        /// The query arrives here fully-qualified and rewritten.
        /// </summary>
        /// <param name="select"></param>
        /// <returns></returns>
        protected internal virtual IQueryEvaluationResult EvaluateStatement(SqlQueryStatement select)
        {
            if (select is SqlSelectUnionStatement)
            {
                SqlSelectUnionStatement union = (SqlSelectUnionStatement)select;
                // Both branches are evaluated first so their findings are merged and recorded.
                // Then the union itself forces None unless AllowUnion is set.
                EvaluateStatement(union.GetLeft());
                EvaluateStatement(union.GetRight());
                if (!IsUnionSupported(union))
                {
                    result.MergeResultInfo(ResultInfo.None);
                    // A null detail registers the Union rank with an empty list and adds nothing
                    // to the unsupported elements.
                    AddUnsupportedOperation(null, OperationRank.Union);
                }
            }
            else if (select is SqlSelectIntoStatement)
            {
                result.MergeResultInfo(ResultInfo.None);
                AddUnsupportedOperation(null, OperationRank.None);
            }
            foreach (SqlColumn column in select.GetColumns())
            {
                if (!IsColumnSupported(column))
                {
                    result.MergeResultInfo(ResultInfo.Partial);
                    AddUnsupportedOperation(column, OperationRank.SelectListItem);
                }
            }
            if (select is SqlSelectStatement)
            {
                foreach (SqlTable table in ((SqlSelectStatement)select).GetTables())
                {
                    if (!IsTableSupported(table))
                    {
                        // Unlike the base class, an unsupported table or join makes the statement
                        // None, not Partial.
                        result.MergeResultInfo(ResultInfo.None);
                        AddUnsupportedOperation(table, OperationRank.SubSelect);
                    }
                }
            }
            else if (!IsTableSupported(select.GetTable()))
            {
                result.MergeResultInfo(ResultInfo.None);
                AddUnsupportedOperation(select.GetTable(), OperationRank.SubSelect);
            }
            SqlCollection<SqlJoin> joinList = select.GetJoins();
            if (joinList != null)
            {
                foreach (SqlJoin join in joinList)
                {
                    if (!IsJoinSupported(join))
                    {
                        result.MergeResultInfo(ResultInfo.None);
                        AddUnsupportedOperation(join, OperationRank.Join);
                    }
                }
            }
            if (select is SqlSelectStatement)
            {
                SqlCollection<SqlTable> tableList = ((SqlSelectStatement)select).GetTables();
                // More than one table in the FROM list yields None when comma joins are not allowed.
                if (tableList != null && tableList.Size() > 1 && !AllowCommaJoins)
                {
                    // Comma (cross) join
                    result.MergeResultInfo(ResultInfo.None);
                    AddUnsupportedOperation(tableList, OperationRank.Join);
                }
            }
            if (select.GetCriteria() != null)
            {
                // Execution tips are gathered from every WHERE clause, in any criteria mode,
                // before support is decided.
                CollectExecutionTips(select.GetCriteria());
                if (StringUtil2.ch(PartialCriteria, CriteriaMode))
                {
                    // Pseudo-full
                    result.MergeResultInfo(ResultInfo.Partial);
                    IsCriteriaSupported(select.GetCriteria());
                    // WhereKey is added only if no Where entry exists yet, so the marker goes in
                    // once. It also lands in the unsupported elements list through
                    // AddUnsupportedOperation.
                    if (!unsupportedOperations.ContainsKey(OperationRank.Where))
                    {
                        AddUnsupportedOperation(WhereKey, OperationRank.Where);
                    }
                }
                else if (!IsCriteriaSupported(select.GetCriteria()))
                {
                    result.MergeResultInfo(ResultInfo.Partial);
                    AddUnsupportedOperation(null, OperationRank.Where);
                }
            }
            if (select.GetGroupBy() != null)
            {
                foreach (SqlExpression groupByExpr in select.GetGroupBy())
                {
                    if (!IsGroupingSupported(groupByExpr))
                    {
                        result.MergeResultInfo(ResultInfo.Partial);
                        AddUnsupportedOperation(groupByExpr, OperationRank.Grouping);
                    }
                }
            }
            // The explicit null test means a query without HAVING never records a Having
            // operation.
            if (select is SqlSelectStatement && ((SqlSelectStatement)select).GetHavingClause() != null && !IsHavingSupported(((SqlSelectStatement)select).GetHavingClause()))
            {
                result.MergeResultInfo(ResultInfo.Partial);
                AddUnsupportedOperation(null, OperationRank.Having);
            }
            if (select.GetOrderBy() != null)
            {
                foreach (SqlOrderSpec orderSpec in select.GetOrderBy())
                {
                    if (!IsOrderSpecSupported(orderSpec))
                    {
                        result.MergeResultInfo(ResultInfo.Partial);
                        AddUnsupportedOperation(orderSpec, OperationRank.OrderBy);
                    }
                }
            }
            if (select.GetLimitExpr() != null && !IsLimitSupported(select.GetLimitExpr()))
            {
                result.MergeResultInfo(ResultInfo.Partial);
                AddUnsupportedOperation(select.GetLimitExpr(), OperationRank.Limit);
            }
            if (select.GetOffsetExpr() != null)
            {
                SqlExpression offset = select.GetOffsetExpr();
                int offsetNumber = 0;
                if (offset.IsEvaluatable())
                {
                    SqlValue value = offset.Evaluate();
                    try
                    {
                        offsetNumber = value.GetValueAsInt(-1);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (offsetNumber > 0 && !IsOffsetSupported(offset))
                {
                    result.MergeResultInfo(ResultInfo.Partial);
                    AddUnsupportedOperation(select.GetOffsetExpr(), OperationRank.Offset);
                }
            }
            // Subclass hook, called after every check and before the unsupported details are
            // attached, so it can still change the result.
            OnStatementEvaluated(select);
            // Details are attached for Partial and for None alike. The map is the shared instance
            // field, not a copy.
            if (result.GetResultInfo() == ResultInfo.Partial || result.GetResultInfo() == ResultInfo.None)
            {
                result.SetUnsupportedElements(unsupportedElements);
                result.SetUnsupportedOperations(unsupportedOperations);
            }
            result.SetExecutionTips(executionTips);
            return result;
        }

        /// <summary>
        /// Analyzes the <code>SqlJoin</code> to see if it can be executed in-memory.
        /// </summary>
        /// <param name="join">a <code>SqlJoin</code> instance</param>
        /// <returns>true if the expression can be evaluated, false otherwise.</returns>
        protected internal virtual bool IsJoinSupported(SqlJoin join)
        {
            switch (join.GetJoinType())
            {
                case JoinType.LEFT:
                    return this.AllowLeftJoins;
                case JoinType.RIGHT:
                    return AllowRightJoins;
                case JoinType.FULL:
                    return AllowFullJoins;
                case JoinType.INNER:
                    return AllowInnerJoins;
                case JoinType.CROSS:
                    // Only for cross joins without on expressions
                    return AllowCrossJoins;
                case JoinType.NATURAL:
                    return AllowNaturalJoins;
                case JoinType.COMMA:
                    return AllowCommaJoins;
            }
            return false;
        }

        /// <summary>
        /// Analyzes the <code>SqlColumn</code> to see if it can be executed in-memory.
        /// </summary>
        /// <param name="column">a <code>SqlColumn</code> instance</param>
        /// <returns>true if the expression can be evaluated, false otherwise.</returns>
        protected internal virtual bool IsColumnSupported(SqlColumn column)
        {
            if (column is SqlFormulaColumn)
            {
                // Check the function name against the supported aggregates
                string funcName = column.GetColumnName();
                column.GetTableName();
                if (!AllowCount)
                {
                    if (StringUtil2.ch("COUNT", funcName) || StringUtil2.ch("COUNT_BIG", funcName))
                    {
                        return false;
                    }
                }
                if (!AllowAverage && StringUtil2.ch("AVG", funcName))
                {
                    return false;
                }
                if (!AllowMax && StringUtil2.ch("MAX", funcName))
                {
                    return false;
                }
                if (!AllowMin && StringUtil2.ch("MIN", funcName))
                {
                    return false;
                }
                if (!AllowSum && StringUtil2.ch("SUM", funcName))
                {
                    return false;
                }
                if (!AllowCountDistinct && StringUtil2.ch("COUNT_DISTINCT", funcName))
                {
                    return false;
                }
                if (!AllowStdev && StringUtil2.ch("STDEV", funcName))
                {
                    return false;
                }
                if (!AllowStdevP && StringUtil2.ch("STDEVP", funcName))
                {
                    return false;
                }
                if (!this.AllowVariance && StringUtil2.ch("VAR", funcName))
                {
                    return false;
                }
                if (!AllowVariancePopulation && StringUtil2.ch("VARP", funcName))
                {
                    return false;
                }
                // Vendor specific and custom functions that are not in the map are
                // handled by checking if the function is registered.
                if (Connection != null)
                {
                    IFunctionResolver resolver = Connection.GetFunctionResolver(CurrentQuery.GetQuery().GetStatement());
                    if (resolver != null)
                    {
                        IFunction f;
                        try
                        {
                            f = resolver.Lookup(column.GetColumnName(), 2, null);
                        }
                        catch (Exception)
                        {
                            f = null;
                        }
                        if (f == null || f is CountMarker)
                        {
                            // If the function is not recognized and we are only
                            // doing a pass through of the function name, then
                            // it needs to be processed in memory.
                            return false;
                        }
                    }
                }
                // Check the parameters
                foreach (SqlExpression param in ((SqlFormulaColumn)column).GetParameters())
                {
                    if (param is SqlFormulaColumn && !IsColumnSupported((SqlColumn)param))
                    {
                        return false;
                    }
                }
                return true;
            }
            if (column is SqlSubQueryColumn)
            {
                return this.AllowSubqueries;
            }
            if (column is SqlGeneralColumn)
            {
                return true;
            }
            if (column is SqlConstantColumn)
            {
                // Constant columns must be supported to handle added columns in an outer query
                return ((ProviderConnection2)Connection).GetBoolOptionFor(DbOptions.SourceResolvesConstantColumns, false);
            }
            return false;
        }

        /// <summary>
        /// Analyzes the <code>SqlTable</code> to see if it can be executed in-memory.
        /// </summary>
        /// <param name="table">a <code>SqlTable</code> instance</param>
        /// <returns>true if the expression can be evaluated, false otherwise.</returns>
        protected internal virtual bool IsTableSupported(SqlTable table)
        {
            // Nested query tables are accepted only when "nestedtables" is enabled. A null table
            // throws here, unlike in the base class.
            if (!this.AllowNestedTables && table.IsNestedQueryTable())
            {
                return false;
            }
            if (table.IsFunctionValueTable())
            {
                return false;
            }
            if (table.HasCrossApply())
            {
                return false;
            }
            if (SqlUtilities.IsNoTable(table.GetName()))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Analyzes the <code>SqlExpression</code> to see if it can be executed in-memory.
        /// </summary>
        /// <param name="expr">a <code>SqlExpression</code> instance</param>
        /// <returns>true if the expression can be evaluated, false otherwise.</returns>
        protected internal virtual bool IsCriteriaSupported(SqlExpression expr)
        {
            if (expr is SqlCondition)
            {
                // If or and compound criteria
                SqlCondition combinedCriteria = (SqlCondition)expr;
                bool leftCriteria = IsCriteriaSupported(combinedCriteria.GetLeft());
                bool rightCriteria = IsCriteriaSupported(combinedCriteria.GetRight());
                if (leftCriteria && rightCriteria)
                {
                    return true;
                }
                return false;
            }
            if (expr is SqlConditionNot)
            {
                // Not criteria
                SqlConditionNot notCriteria = (SqlConditionNot)expr;
                return IsCriteriaSupported(notCriteria.GetCondition());
            }
            if (expr is SqlConditionExists)
            {
                // Exists
                return this.AllowSubqueries;
            }
            if (expr is SqlConditionInSelect)
            {
                // In-Select
                if (!this.AllowNestedTables && ((SqlConditionInSelect)expr).GetRightQuery().GetTable().IsNestedQueryTable())
                {
                    return false;
                }
                return this.AllowSubqueries;
            }
            if (expr is SqlCriteria)
            {
                if (StringUtil2.ch(NoFormulaCriteria, CriteriaMode) || !this.AllowSubqueries)
                {
                    // Single atomic criteria
                    SqlCriteria atomicCriteria = (SqlCriteria)expr;
                    bool leftCriteria = IsSubExpressionSupported(atomicCriteria.GetLeft());
                    bool rightCriteria = IsSubExpressionSupported(atomicCriteria.GetRight());
                    if (leftCriteria && rightCriteria)
                    {
                        return true;
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Analyzes the <code>SqlExpression</code> to see if it can be executed in-memory.
        /// </summary>
        /// <param name="expr">a <code>SqlExpression</code> instance</param>
        /// <returns>true if the expression can be evaluated, false otherwise.</returns>
        protected internal virtual bool IsSubExpressionSupported(SqlExpression expr)
        {
            if (expr is SqlFormulaColumn && StringUtil2.ch(NoFormulaCriteria, CriteriaMode))
            {
                // This is a function call.  In none mode we will not permit the evaluation of these against default
                // criteria.
                SqlFormulaColumn formExpr = (SqlFormulaColumn)expr;
                if (Connection != null)
                {
                    IFunctionResolver resolver = Connection.GetFunctionResolver(CurrentQuery.GetQuery().GetStatement());
                    if (resolver != null)
                    {
                        IFunction f = null;
                        try
                        {
                            f = resolver.Lookup(formExpr.GetColumnName(), 2, null);
                        }
                        catch (Exception)
                        {
                            f = null;
                        }
                        if (f == null || f is CountMarker)
                        {
                            // If the function is not recognized and we are only
                            // doing a pass through of the function name, then
                            // it needs to be processed in memory.
                            return false;
                        }
                    }
                }
                // Check the parameters
                foreach (SqlExpression param in formExpr.GetParameters())
                {
                    if (param is SqlFormulaColumn && !IsSubExpressionSupported(param))
                    {
                        return false;
                    }
                }
                return true;
            }
            if (expr is SqlSubQueryExpression)
            {
                if (!this.AllowSubqueries)
                {
                    AddUnsupportedElement(expr);
                }
                return this.AllowSubqueries;
            }
            return true;
        }

        /// <summary>
        /// Walks AND, OR and NOT trees. Only an IN comparison against a literal list, or an IN
        /// subquery, whose left side is a plain column can produce a tip.
        /// </summary>
        private void CollectExecutionTips(SqlExpression qualifiedWhereClause)
        {
            // Ok - look for the qualified columns used in the query
            if (qualifiedWhereClause is SqlCondition)
            {
                SqlCondition combinedCriteria = (SqlCondition)qualifiedWhereClause;
                CollectExecutionTips(combinedCriteria.GetLeft());
                CollectExecutionTips(combinedCriteria.GetRight());
            }
            else if (qualifiedWhereClause is SqlConditionNot)
            {
                SqlConditionNot notCriteria = (SqlConditionNot)qualifiedWhereClause;
                CollectExecutionTips(notCriteria.GetCondition());
            }
            else if (qualifiedWhereClause is SqlCriteria)
            {
                SqlCriteria atomicCriteria = (SqlCriteria)qualifiedWhereClause;
                if (((atomicCriteria.GetOperator() == ComparisonType.IN && atomicCriteria.GetRight() is SqlExpressionList) || (qualifiedWhereClause is SqlConditionInSelect)) && atomicCriteria.GetLeft() is SqlGeneralColumn)
                {
                    // The column's own table name is tried first, falling back to the main
                    // SELECT's table name, as StringUtil2.cB chooses.
                    string tableName = StringUtil2.cB(((SqlGeneralColumn)atomicCriteria.GetLeft()).GetTableName(), CurrentQuery.GetQuery().GetSelect().GetTableName());
                    object whereClause = ResolveTip(tableName, atomicCriteria.GetResolvedLeftName());
                    // This is a test to see if there is an OR condition that could potentially
                    // be mapped to a regular criteria.
                    if (whereClause != null)
                    {
                        // A tip is stored only when ResolveTip returns something; the base
                        // implementation always returns null, so only a subclass produces tips.
                        AddExecutionTip(qualifiedWhereClause, whereClause);
                    }
                }
            }
        }

        /// <summary>
        /// Override to map a table and column to tip data; a null result means no tip.
        /// </summary>
        protected internal virtual object ResolveTip(string tableName, string columnName)
        {
            return null;
        }

        /// <summary>
        /// Analyzes the <code>SqlCriteriaGroup</code> to see if it can be executed in-memory.
        /// </summary>
        /// <param name="group">a <code>SqlCriteriaGroup</code> instance</param>
        /// <returns>true if the expression can be evaluated, false otherwise.</returns>
        protected internal virtual bool IsHavingSupported(SqlConditionNode group)
        {
            if (group != null)
            {
                if (!AllowHaving)
                {
                    // Explicit false for this option - do not do HAVING in memory.
                    return false;
                }
                return IsCriteriaSupported(group);
            }
            return true;
        }

        /// <summary>
        /// Analyzes the <code>SqlOrderSpec</code> to see if it can be executed in-memory.
        /// </summary>
        /// <param name="orderSpec">a <code>SqlOrderSpec</code> instance</param>
        /// <returns>true if the expression can be evaluated, false otherwise.</returns>
        protected internal virtual bool IsOrderSpecSupported(SqlOrderSpec orderSpec)
        {
            return this.AllowOrderBy;
        }

        /// <summary>
        /// Analyzes the <code>SqlExpression</code> to see if it can be executed in-memory.
        /// </summary>
        /// <param name="expr">a <code>SqlExpression</code> instance</param>
        /// <returns>true if the expression can be evaluated, false otherwise.</returns>
        protected internal virtual bool IsGroupingSupported(SqlExpression expr)
        {
            return AllowGroupBy;
        }

        /// <summary>
        /// Analyzes the <code>SqlExpression</code> to see if it can be executed in-memory.
        /// </summary>
        /// <param name="expr">a <code>SqlExpression</code> instance</param>
        /// <returns>true if the expression can be evaluated, false otherwise.</returns>
        protected internal virtual bool IsLimitSupported(SqlExpression expr)
        {
            return this.AllowLimit;
        }

        /// <summary>
        /// Analyzes the <code>SqlExpression</code> to see if it can be executed in-memory.
        /// </summary>
        /// <param name="expr">a <code>SqlExpression</code> instance</param>
        /// <returns>true if the expression can be evaluated, false otherwise.</returns>
        protected internal virtual bool IsOffsetSupported(SqlExpression expr)
        {
            if (AllowOffset)
            {
                return true;
            }
            return false;
        }

        protected internal virtual bool IsUnionSupported(SqlSelectUnionStatement union)
        {
            if (AllowUnion)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines if the connection has the requested aggregate function enabled.
        /// </summary>
        /// <param name="optionName">the aggregate function to check</param>
        /// <returns>true if the function is enabled, false otherwise</returns>
        protected internal virtual bool IsOptionSupported(string optionName)
        {
            return (Connection is ProviderConnection2) && ((ProviderConnection2)Connection).IsFeatureEnabled(optionName);
        }

        /// <summary>
        /// Return the aggregate functions supported by partial queries.
        /// </summary>
        /// <returns>aggregate functions supported by partial queries</returns>
        protected internal virtual string[] GetFeatureNames()
        {
            return ConnectionDefaults.Q();
        }

        /// <summary>
        /// Add a detail about what part of the query is unsupported.
        /// </summary>
        /// <param name="detail"></param>
        protected internal void AddUnsupportedElement(object detail)
        {
            if (unsupportedElements == null)
            {
                unsupportedElements = new ItemList<object>();
            }
            unsupportedElements.Add(detail);
        }

        /// <summary>
        /// Add a detail about what part of the query is unsupported along with the operation where
        /// it occurs.
        /// </summary>
        /// <param name="detail"></param>
        protected internal void AddUnsupportedOperation(object detail, OperationRank rank)
        {
            ItemList<object> objs;
            // The rank entry is created even when detail is null, so a rank's presence alone marks
            // the operation as unsupported.
            if (!unsupportedOperations.ContainsKey(rank))
            {
                objs = new ItemList<object>();
                unsupportedOperations.Put(rank, objs);
            }
            else
            {
                objs = unsupportedOperations.Get(rank);
            }
            if (detail != null)
            {
                objs.Add(detail);
                // Make sure it is in the other map too!
                AddUnsupportedElement(detail);
            }
        }

        /// <summary>
        /// Adds information about a query that may help its execution.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        protected internal void AddExecutionTip(object key, object value)
        {
            if (executionTips == null)
            {
                executionTips = new TypedHashtable<object, object>();
            }
            // A key added twice keeps the later value.
            executionTips.Put(key, value);
        }

        /// <summary>
        /// Return the query evaluation result based on the expression.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        private IQueryEvaluationResult CanExecuteImpl(SQLQuery query)
        {
            CurrentQuery = query;
            // unsupportedElements is reset here but executionTips is not, so tips from earlier
            // queries remain in the map.
            result = new QueryEvaluationResult2(ResultInfo.Complete);
            unsupportedElements = null;
            unsupportedOperations = new TypedHashtable<OperationRank, ItemList<object>>();
            if (query.GetCommandType() == 1)
            {
                SqlParser parser = query.GetQuery();
                if (parser.GetStatement() == null)
                {
                    return new QueryEvaluationResult2(ResultInfo.None);
                }
                if (parser.GetSelect() != null)
                {
                    return EvaluateStatement(parser.GetSelect());
                }
            }
            return new QueryEvaluationResult2(ResultInfo.Complete);
        }

        /// <summary>
        /// Set options based on the properties of the current connection.
        /// </summary>
        private void LoadOptions()
        {
            bool aggs = IsOptionSupported("aggs");
            AllowCount = aggs || IsOptionSupported("count");
            AllowAverage = aggs || IsOptionSupported("avg");
            AllowMax = aggs || IsOptionSupported("max");
            AllowMin = aggs || IsOptionSupported("min");
            AllowSum = aggs || IsOptionSupported("sum");
            AllowCountDistinct = IsOptionSupported("countdistinct");
            AllowStdev = aggs || IsOptionSupported("stdev");
            AllowStdevP = aggs || IsOptionSupported("stdevp");
            this.AllowVariance = aggs || IsOptionSupported("var");
            AllowVariancePopulation = aggs || IsOptionSupported("varp");
            bool joins = IsOptionSupported("joins");
            bool outerjoins = IsOptionSupported("outerjoins");
            this.AllowLeftJoins = joins || outerjoins || IsOptionSupported("leftjoins");
            AllowRightJoins = joins || outerjoins || IsOptionSupported("rightjoins");
            AllowFullJoins = joins || IsOptionSupported("fulljoins");
            AllowInnerJoins = joins || IsOptionSupported("innerjoins");
            AllowCrossJoins = joins || IsOptionSupported("crossjoins");
            AllowNaturalJoins = joins || IsOptionSupported("natualjoins");
            AllowCommaJoins = joins || IsOptionSupported("commajoins");
            this.AllowSubqueries = IsOptionSupported("subqueries");
            // Union support has its own option and is not covered by any wider flag.
            AllowUnion = IsOptionSupported("union");
            AllowHaving = IsOptionSupported("having");
            this.AllowOrderBy = IsOptionSupported("orderby");
            AllowGroupBy = IsOptionSupported("groupby");
            this.AllowLimit = IsOptionSupported("limit");
            AllowOffset = IsOptionSupported("offset");
            this.AllowNestedTables = IsOptionSupported("nestedtables");
            // Connection/statement aware access to the configured criteria support level.
            if (Connection is ProviderConnection2)
            {
                CriteriaMode = ((ProviderConnection2)Connection).GetStringOption(DbOptions.SQLCapabilityCriteria, PartialCriteria);
                return;
            }
            CriteriaMode = ConfigHost.b.GetConfigAsString(DbOptions.SQLCapabilityCriteria, PartialCriteria);
        }

        protected internal virtual void OnStatementEvaluated(SqlQueryStatement select)
        {
        }

        public static string FullCriteria = "Full";
        public static string PartialCriteria = "Partial";
        public static string NoFormulaCriteria = "NoFormula";
        /// <summary>
        /// Sentinel object recorded under the Where rank when Partial criteria mode forces
        /// in-memory filtering; it is compared by reference.
        /// </summary>
        public static object WhereKey = new object();
        public static object ReservedKey = new object();
    }
}
