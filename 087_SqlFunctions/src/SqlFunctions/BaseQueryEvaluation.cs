using System;
using EvdeFen.Sql;
namespace SqlFunctions
{
    // Partial query support.
    internal class BaseQueryEvaluation : IQueryEvaluation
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
        // Default Criteria support
        protected string CriteriaMode;
        // SQL Connection
        protected IDataConnection Connection;
        protected SQLQuery CurrentQuery;
        private QueryEvaluationResult2 result;
        private ItemList<object> unsupportedElements;
        private TypedHashtable<object, object> executionTips;

        public BaseQueryEvaluation()
        {
        }

        // IQueryEvaluation
        public virtual IQueryEvaluationResult CanExecute(SQLQuery query)
        {
            // The lock serialises evaluations because CurrentQuery, result and unsupportedElements
            // are instance fields shared by every call; two concurrent calls would overwrite each
            // other's state.
            lock (this)
            {
                if (Connection is ProviderConnection2)
                {
                    ProviderConnection2 connection = (ProviderConnection2)Connection;
                    // For a ProviderConnection2 the query is first passed through QueryRewriter.b
                    // with the connection's extension columns, and the rewritten query is
                    // evaluated in place of the original.
                    return CanExecuteImpl(QueryRewriter.b(query, connection.GetExtensionColumns()));
                }
                else
                {
                    return CanExecuteImpl(query);
                }
            }
        }

        /// <summary>
        /// Create, update and delete statements are never evaluated here; the result is always
        /// None.
        /// </summary>
        public virtual IQueryEvaluationResult CanExecuteCUD(SQLQuery query)
        {
            return new QueryEvaluationResult2(ResultInfo.None);
        }

        /// <summary>
        /// Every capability flag and CriteriaMode is reloaded from the new connection, so any flag
        /// change made by a subclass before this call is overwritten.
        /// </summary>
        public virtual void SetConnection(IDataConnection connection)
        {
            Connection = connection;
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
            // A union or SELECT INTO first merges None, and once None is set no later Partial can
            // replace it, so the whole statement ends up as None whatever its branches contain.
            if (select is SqlSelectUnionStatement)
            {
                result.MergeResultInfo(ResultInfo.None);
                SqlSelectUnionStatement union = (SqlSelectUnionStatement)select;
                // Both branches write into the same result object, so whatever either branch finds
                // is merged into the verdict for the whole union.
                EvaluateStatement(union.GetLeft());
                EvaluateStatement(union.GetRight());
            }
            else if (select is SqlSelectIntoStatement)
            {
                result.MergeResultInfo(ResultInfo.None);
            }
            // Each unsupported column merges Partial again; repeating it has no further effect, so
            // the loop does not stop at the first failure.
            foreach (SqlColumn column in select.GetColumns())
            {
                if (!IsColumnSupported(column))
                {
                    result.MergeResultInfo(ResultInfo.Partial);
                }
            }
            if (select is SqlSelectStatement)
            {
                foreach (SqlTable table in ((SqlSelectStatement)select).GetTables())
                {
                    if (!IsTableSupported(table))
                    {
                        result.MergeResultInfo(ResultInfo.Partial);
                    }
                }
            }
            else if (!IsTableSupported(select.GetTable()))
            {
                result.MergeResultInfo(ResultInfo.Partial);
            }
            SqlCollection<SqlJoin> joinList = select.GetJoins();
            if (joinList != null)
            {
                foreach (SqlJoin join in joinList)
                {
                    if (!IsJoinSupported(join))
                    {
                        result.MergeResultInfo(ResultInfo.Partial);
                        // One unsupported join is enough to mark the statement Partial, so the
                        // rest of the joins are not checked.
                        break;
                    }
                }
            }
            if (select is SqlSelectStatement)
            {
                SqlCollection<SqlTable> tableList = ((SqlSelectStatement)select).GetTables();
                // More than one table in the FROM list is marked Partial only when comma joins are
                // not allowed, matching the test in IsJoinSupported.
                if (tableList != null && tableList.Size() > 1 && !this.AllowCommaJoins)
                {
                    // Comma (cross) join
                    result.MergeResultInfo(ResultInfo.Partial);
                }
            }
            if (select.GetCriteria() != null)
            {
                // In Partial criteria mode any WHERE clause makes the statement Partial.
                // IsCriteriaSupported still runs, but only so that it records unsupported
                // elements; its return value is ignored.
                if (StringUtil2.ch(PartialCriteria, CriteriaMode))
                {
                    // Pseudo-full
                    result.MergeResultInfo(ResultInfo.Partial);
                    IsCriteriaSupported(select.GetCriteria());
                }
                else if (!IsCriteriaSupported(select.GetCriteria()))
                {
                    result.MergeResultInfo(ResultInfo.Partial);
                }
            }
            if (select.GetGroupBy() != null)
            {
                foreach (SqlExpression groupByExpr in select.GetGroupBy())
                {
                    if (!IsGroupingSupported(groupByExpr))
                    {
                        result.MergeResultInfo(ResultInfo.Partial);
                    }
                }
            }
            // A null HAVING clause passes because IsHavingSupported returns true for null.
            if (select is SqlSelectStatement && !IsHavingSupported(((SqlSelectStatement)select).GetHavingClause()))
            {
                result.MergeResultInfo(ResultInfo.Partial);
            }
            if (select.GetOrderBy() != null)
            {
                foreach (SqlOrderSpec orderSpec in select.GetOrderBy())
                {
                    if (!IsOrderSpecSupported(orderSpec))
                    {
                        result.MergeResultInfo(ResultInfo.Partial);
                    }
                }
            }
            if (select.GetLimitExpr() != null && !IsLimitSupported(select.GetLimitExpr()))
            {
                result.MergeResultInfo(ResultInfo.Partial);
            }
            if (select.GetOffsetExpr() != null)
            {
                SqlExpression offset = select.GetOffsetExpr();
                // An offset that cannot be evaluated, or whose conversion throws, stays at 0 and
                // is never checked against AllowOffset. Converting with -1 as the default value
                // also skips the check.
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
                }
            }
            // Unsupported elements are attached only for a Partial verdict, so a None result
            // carries no element list.
            if (result.GetResultInfo() == ResultInfo.Partial)
            {
                result.SetUnsupportedElements(unsupportedElements);
            }
            // executionTips is never assigned in this class, so the value passed here is always
            // null.
            result.SetExecutionTips(this.executionTips);
            return result;
        }

        /// <summary>
        /// Analyzes the <code>SqlJoin</code> to see if it can be executed in-memory.
        /// </summary>
        /// <param name="join">a <code>SqlJoin</code> instance</param>
        /// <returns>true if the expression can be evaluated, false otherwise.</returns>
        protected internal virtual bool IsJoinSupported(SqlJoin join)
        {
            // A join type not listed below falls through to false and is treated as unsupported.
            switch (join.GetJoinType())
            {
                case JoinType.LEFT:
                    return AllowLeftJoins;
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
                    return this.AllowCommaJoins;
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
            // An aggregate whose flag is off is rejected by name. For example, with AllowSum
            // false, SUM(x) returns false before the function resolver is consulted.
            if (column is SqlFormulaColumn)
            {
                // Check the function name against the supported aggregates
                string funcName = column.GetColumnName();
                // The return value is discarded, so this call has no effect on the result.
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
                if (!this.AllowStdevP && StringUtil2.ch("STDEVP", funcName))
                {
                    return false;
                }
                // StringUtil2.ch compares against the whole name, so VAR and VARP are checked
                // separately by their own flags.
                if (!AllowVariance && StringUtil2.ch("VAR", funcName))
                {
                    return false;
                }
                if (!AllowVariancePopulation && StringUtil2.ch("VARP", funcName))
                {
                    return false;
                }
                if (Connection != null)
                {
                    // Assumes CurrentQuery is set, which CanExecuteImpl always does before it
                    // evaluates anything.
                    IFunctionResolver resolver = Connection.GetFunctionResolver(CurrentQuery.GetQuery().GetStatement());
                    if (resolver != null)
                    {
                        IFunction f;
                        try
                        {
                            // A lookup that throws counts the same as a missing function: the
                            // column is rejected.
                            f = resolver.Lookup(column.GetColumnName(), 2, null);
                        }
                        catch (Exception)
                        {
                            f = null;
                        }
                        // A function the resolver does not know, or a CountMarker, makes the
                        // column unsupported.
                        if (f == null || f is CountMarker)
                        {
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
                return (Connection is ProviderConnection2) && ((ProviderConnection2)Connection).GetBoolOptionFor(DbOptions.SourceResolvesConstantColumns, false);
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
            // A null table, which can come from a statement without a FROM, is treated as
            // supported.
            if (table == null)
            {
                return true;
            }
            if (table.IsNestedQueryTable())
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
            // A placeholder "no table" name, as judged by SqlUtilities.IsNoTable, makes the
            // statement Partial.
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
                // Both sides are always evaluated, with no short-circuit, so unsupported elements
                // are recorded for the right side even when the left side already failed.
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
                if (((SqlConditionInSelect)expr).GetRightQuery().GetTable().IsNestedQueryTable())
                {
                    return false;
                }
                return this.AllowSubqueries;
            }
            if (expr is SqlCriteria)
            {
                // An atomic comparison is inspected only in NoFormula mode or when subqueries are
                // disallowed; otherwise it is accepted without looking at its operands.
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
            // Formula operands are restricted only in NoFormula mode; in other modes a function
            // call in a comparison is accepted.
            if (expr is SqlFormulaColumn && StringUtil2.ch(NoFormulaCriteria, CriteriaMode))
            {
                // This is a function call. In none mode we will not permit the evaluation of these against default criteria.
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
                            return false;
                        }
                    }
                }
                // Check the parameters
                foreach (SqlExpression param in formExpr.GetParameters())
                {
                    if (!IsSubExpressionSupported(param))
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
                    // A rejected scalar subquery is the one place in this class that records an
                    // unsupported element.
                    AddUnsupportedElement(expr);
                }
                return this.AllowSubqueries;
            }
            return true;
        }

        /// <summary>
        /// Analyzes the <code>SqlCriteriaGroup</code> to see if it can be executed in-memory.
        /// </summary>
        /// <param name="group">a <code>SqlCriteriaGroup</code> instance</param>
        /// <returns>true if the expression can be evaluated, false otherwise.</returns>
        protected internal virtual bool IsHavingSupported(SqlConditionNode group)
        {
            // A query without HAVING passes. When AllowHaving is on, the HAVING clause is checked
            // like a WHERE clause.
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
            return AllowOrderBy;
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
            // Support Limit for now
            if (AllowLimit)
            {
                return true;
            }
            return false;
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

        /// <summary>
        /// Determines if the connection has the requested aggregate function enabled.
        /// </summary>
        /// <param name="optionName">the aggregate function to check</param>
        /// <returns>true if the function is enabled, false otherwise</returns>
        protected internal virtual bool IsOptionSupported(string optionName)
        {
            // A connection that is not a ProviderConnection2 enables no feature, so every flag
            // loaded from it is false.
            return (Connection is ProviderConnection2) && ((ProviderConnection2)Connection).IsFeatureEnabled(optionName);
        }

        /// <summary>
        /// Return the aggregate functions supported by partial queries.
        /// </summary>
        /// <returns>aggregate functions supported by partial queries</returns>
        protected internal virtual string[] GetFeatureNames()
        {
            // The list comes from ConnectionDefaults.Q; nothing in this class calls this method.
            return ConnectionDefaults.Q();
        }

        /// <summary>
        /// Add a detail about what part of the query is unsupported.
        /// </summary>
        /// <param name="detail"></param>
        protected internal void AddUnsupportedElement(object detail)
        {
            // The list is created on first use. CanExecuteImpl resets it to null before each
            // evaluation, so details do not carry over between queries.
            if (unsupportedElements == null)
            {
                unsupportedElements = new ItemList<object>();
            }
            unsupportedElements.Add(detail);
        }

        /// <summary>
        /// Return the query evaluation result based on the expression.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        private IQueryEvaluationResult CanExecuteImpl(SQLQuery query)
        {
            CurrentQuery = query;
            // Every evaluation starts from Complete, and findings can only lower it to Partial or
            // None.
            result = new QueryEvaluationResult2(ResultInfo.Complete);
            unsupportedElements = null;
            // Only command type 1 is analysed; every other type is reported as Complete.
            if (query.GetCommandType() == 1)
            {
                SqlParser parser = query.GetQuery();
                if (parser.GetStatement() == null)
                {
                    // A parse with no statement is reported as None.
                    return new QueryEvaluationResult2(ResultInfo.None);
                }
                if (parser.GetSelect() != null)
                {
                    return EvaluateStatement(parser.GetSelect());
                }
            }
            // A statement that is not a SELECT is reported as Complete without analysis.
            return new QueryEvaluationResult2(ResultInfo.Complete);
        }

        /// <summary>
        /// Set options based on the properties of the current connection.
        /// </summary>
        private void LoadOptions()
        {
            // "aggs" switches on every aggregate except count distinct, which has only its own
            // option.
            bool aggs = IsOptionSupported("aggs");
            AllowCount = aggs || IsOptionSupported("count");
            AllowAverage = aggs || IsOptionSupported("avg");
            AllowMax = aggs || IsOptionSupported("max");
            AllowMin = aggs || IsOptionSupported("min");
            AllowSum = aggs || IsOptionSupported("sum");
            AllowCountDistinct = IsOptionSupported("countdistinct");
            AllowStdev = aggs || IsOptionSupported("stdev");
            this.AllowStdevP = aggs || IsOptionSupported("stdevp");
            AllowVariance = aggs || IsOptionSupported("var");
            AllowVariancePopulation = aggs || IsOptionSupported("varp");
            bool joins = IsOptionSupported("joins");
            // "outerjoins" covers only left and right joins; full joins need "joins" or
            // "fulljoins".
            bool outerjoins = IsOptionSupported("outerjoins");
            AllowLeftJoins = joins || outerjoins || IsOptionSupported("leftjoins");
            AllowRightJoins = joins || outerjoins || IsOptionSupported("rightjoins");
            AllowFullJoins = joins || IsOptionSupported("fulljoins");
            AllowInnerJoins = joins || IsOptionSupported("innerjoins");
            AllowCrossJoins = joins || IsOptionSupported("crossjoins");
            // The option key is spelled "natualjoins" and must match the feature name exactly as
            // written here.
            AllowNaturalJoins = joins || IsOptionSupported("natualjoins");
            this.AllowCommaJoins = joins || IsOptionSupported("commajoins");
            this.AllowSubqueries = IsOptionSupported("subqueries");
            AllowHaving = IsOptionSupported("having");
            AllowOrderBy = IsOptionSupported("orderby");
            AllowGroupBy = IsOptionSupported("groupby");
            AllowLimit = IsOptionSupported("limit");
            AllowOffset = IsOptionSupported("offset");
            // Connection/statement aware access to the configured criteria support level.
            if (Connection is ProviderConnection2)
            {
                // A ProviderConnection2 supplies the criteria mode from its own options, with
                // Partial as the default when the option is not set.
                CriteriaMode = ((ProviderConnection2)Connection).GetStringOption(DbOptions.SQLCapabilityCriteria, PartialCriteria);
                return;
            }
            // Other connections fall back to the global configuration, also defaulting to Partial.
            CriteriaMode = ConfigHost.b.GetConfigAsString(DbOptions.SQLCapabilityCriteria, PartialCriteria);
        }

        public static string FullCriteria = "Full";
        public static string PartialCriteria = "Partial";
        public static string NoFormulaCriteria = "NoFormula";
    }
}
