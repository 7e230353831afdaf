/*
 * Judges how much of a parsed SQL query a connection can run itself. It produces a
 * QueryEvaluationResult that starts as Complete and is passed Partial or None through its B method
 * wherever a clause falls outside the connection's capabilities. SetConnection must come first,
 * because it stores the connection and fills the allow flags and criteriaLevel from the
 * connection's features and options. CanExecute then, under a lock, resets the shared per-query
 * state in Evaluate and walks the select statement in EvaluateStatement, which asks the
 * Is...Supported checks about columns, tables, joins, criteria, grouping, ordering, limit and
 * offset. Unsupported subquery expressions are gathered in a shared list that is attached to the
 * result when its info is Partial.
 */
using EvdeFen.Sql;
using System;

namespace ODataProvider
{
    /// <summary>
    /// Every check is protected internal virtual, so a subclass can widen or narrow the rule for
    /// one clause without changing the walk in EvaluateStatement.
    /// </summary>
    internal class SqlQueryEvaluator : IQueryEvaluation
    {

        /// <summary>
        /// Capability flags are filled only by LoadCapabilities. Before SetConnection they hold the
        /// bool default false, so every clause they guard is treated as unsupported.
        /// </summary>
        protected bool allowCount;

        protected bool allowAvg;

        protected bool allowMax;

        protected bool allowMin;

        protected bool allowSum;

        protected bool allowCountDistinct;

        protected bool allowStdev;

        protected bool allowStdevp;

        protected bool allowVar;

        protected bool allowVarp;

        protected bool allowLeftJoins;

        protected bool allowRightJoins;

        protected bool allowFullJoins;

        protected bool allowInnerJoins;

        protected bool allowCrossJoins;

        protected bool allowNaturalJoins;

        protected bool allowCommaJoins;

        protected bool allowSubQueries;

        protected bool allowHaving;

        protected bool allowOrderBy;

        protected bool allowGroupBy;

        protected bool allowDistinct;

        protected bool allowLimit;

        protected bool allowOffset;

        /// <summary>
        /// Tested against PartialCriteria and NoFormulaCriteria with StringUtil.TL in
        /// EvaluateStatement, IsConditionSupported and IsExpressionSupported; it stays null until
        /// LoadCapabilities runs.
        /// </summary>
        protected string criteriaLevel;

        protected IDataConnection connection;

        /// <summary>
        /// Set by Evaluate and read by IsColumnSupported and IsExpressionSupported to get the
        /// statement for the connection's function resolver, so those checks assume Evaluate ran
        /// first.
        /// </summary>
        protected SQLQuery currentQuery;

        /// <summary>
        /// One result object per Evaluate call, shared by the recursive EvaluateStatement calls for
        /// union branches, so findings from both branches land in the same object.
        /// </summary>
        private QueryEvaluationResult result;

        /// <summary>
        /// Created lazily by AddUnsupportedNode and reset to null at each Evaluate, so it holds
        /// nodes of the current query only.
        /// </summary>
        private ItemList2<object> unsupportedNodes;

        /// <summary>
        /// Handed to result.u at the end of every EvaluateStatement call.
        /// </summary>
        private KeyValueMap<object, object> resultProperties;

        /// <summary>
        /// Names of the criteria levels; PartialCriteria is also the default used by
        /// LoadCapabilities when no option is set.
        /// </summary>
        public static string FullCriteria = "Full";

        public static string PartialCriteria = "Partial";

        public static string NoFormulaCriteria = "NoFormula";

        /// <summary>
        /// The lock serializes calls because Evaluate and the checks keep per-query state in
        /// instance fields; concurrent queries would otherwise overwrite each other's result,
        /// currentQuery and unsupportedNodes. For an ODataConnection2 the query is passed through
        /// HashUtil.A together with the connection's API call columns before evaluation.
        /// </summary>
        public virtual IQueryEvaluationResult CanExecute(SQLQuery query)
        {
            lock (this)
            { 
                IQueryEvaluationResult evaluationResult;
                if (connection is ODataConnection2)
                {
                    ODataConnection2 odataConnection = (ODataConnection2)connection;
                    evaluationResult = Evaluate(HashUtil.A(query, odataConnection.GetApiCallColumns()));
                }
                else
                {
                    evaluationResult = Evaluate(query);
                }
                return evaluationResult;
            }

        }

        /// <summary>
        /// Returns None for every query without inspecting it.
        /// </summary>
        public virtual IQueryEvaluationResult CanExecuteCUD(SQLQuery query)
        {
            return new QueryEvaluationResult(ResultInfo.None);
        }

        /// <summary>
        /// The capability flags are recomputed on each call, so switching to another connection
        /// replaces all flags taken from the earlier one.
        /// </summary>
        public virtual void SetConnection(IDataConnection connection)
        {
            this.connection = connection;
            LoadCapabilities();
        }

        public IDataConnection GetConnection()
        {
            return connection;
        }

        /// <summary>
        /// Runs every check in turn instead of stopping at the first failure, so each unsupported
        /// part reaches result.B and subquery expressions reach the unsupported list. It returns
        /// the shared result field, which is why the recursive union calls can ignore their return
        /// values.
        /// </summary>
        protected internal virtual IQueryEvaluationResult EvaluateStatement(SqlQueryStatement query)
        {
            SqlCollection<SqlJoin> joins;
            if (query is SqlSelectUnionStatement)
            {
                // A union first gets None, then both branches are walked into the same result; the
                // union's own columns, table and clauses are still checked below.
                result.B(ResultInfo.None);
                SqlSelectUnionStatement unionStatement = (SqlSelectUnionStatement)query;
                EvaluateStatement(unionStatement.GetLeft());
                EvaluateStatement(unionStatement.GetRight());
            }
            else if (query is SqlSelectIntoStatement)
            {
                // Select-into gets None, but the remaining checks still run on it.
                result.B(ResultInfo.None);
            }
            foreach (SqlColumn column in query.GetColumns())
            {
                if (!IsColumnSupported(column))
                {
                    result.B(ResultInfo.Partial);
                }
            }
            if (query is SqlSelectStatement)
            {
                foreach (SqlTable table in ((SqlSelectStatement)query).GetTables())
                {
                    if (!IsTableSupported(table))
                    {
                        result.B(ResultInfo.Partial);
                    }
                }
            }
            else if (!IsTableSupported(query.GetTable()))
            {
                result.B(ResultInfo.Partial);
            }
            joins = query.GetJoins();
            // The loop breaks after the first unsupported join, so joins pass Partial to result.B
            // at most once.
            if (joins != null)
            {
                foreach (SqlJoin item in joins)
                {
                    if (!IsJoinSupported(item))
                    {
                        result.B(ResultInfo.Partial);
                        break;
                    }
                }
            }
            if (query is SqlSelectStatement)
            {
                SqlCollection<SqlTable> tables = ((SqlSelectStatement)query).GetTables();
                // Comma joins are checked again here on the table count: without allowCommaJoins,
                // a FROM list of two or more tables drops to Partial.
                if (tables != null && tables.Size() > 1 && !allowCommaJoins)
                {
                    result.B(ResultInfo.Partial);
                }
            }
            if (query.GetCriteria() != null)
            {
                // At the Partial level any WHERE clause gets Partial outright.
                // IsConditionSupported is still called with its result ignored, so unsupported
                // subquery expressions inside the criteria are recorded. For example, a criterion
                // whose right side is a SqlSubQueryExpression with subqueries off is added to the
                // list.
                if (StringUtil.TL(PartialCriteria, criteriaLevel))
                {
                    result.B(ResultInfo.Partial);
                    IsConditionSupported(query.GetCriteria());
                }
                else if (!IsConditionSupported(query.GetCriteria()))
                {
                    result.B(ResultInfo.Partial);
                }
            }
            if (query.IsDistinct() && !IsDistinctSupported(query))
            {
                result.B(ResultInfo.Partial);
            }
            if (query.GetGroupBy() != null)
            {
                foreach (SqlExpression expression in query.GetGroupBy())
                {
                    if (!IsGroupBySupported(expression))
                    {
                        result.B(ResultInfo.Partial);
                    }
                }
            }
            // A missing HAVING clause counts as supported, since IsHavingSupported returns true
            // for null.
            if (query is SqlSelectStatement && !IsHavingSupported(((SqlSelectStatement)query).GetHavingClause()))
            {
                result.B(ResultInfo.Partial);
            }
            if (query.GetOrderBy() != null)
            {
                foreach (SqlOrderSpec item in query.GetOrderBy())
                {
                    if (!this.IsOrderSpecSupported(item))
                    {
                        result.B(ResultInfo.Partial);
                    }
                }
            }
            if (query.GetLimitExpr() != null && !IsLimitSupported(query.GetLimitExpr()))
            {
                result.B(ResultInfo.Partial);
            }
            if (query.GetOffsetExpr() != null)
            {
                SqlExpression offsetExpr = query.GetOffsetExpr();
                // The offset stays 0 when the expression cannot be evaluated or the conversion
                // throws, and only a positive value is checked. So with allowOffset false, OFFSET
                // 0 passes, while OFFSET 10 evaluates to 10 and gets Partial.
                int offset = 0;
                if (offsetExpr.IsEvaluatable())
                {
                    SqlValue offsetValue = offsetExpr.Evaluate();
                    try
                    {
                        offset = offsetValue.GetValueAsInt(-1);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (offset > 0 && !IsOffsetSupported(offsetExpr))
                {
                    result.B(ResultInfo.Partial);
                }
            }
            // The unsupported list is attached only when the info read back is Partial.
            if (result.GetResultInfo() == ResultInfo.Partial)
            {
                result.A(unsupportedNodes);
            }
            result.u(resultProperties);
            return result;
        }

        /// <summary>
        /// Maps each join type to its own flag; any join type not listed is unsupported.
        /// </summary>
        protected internal virtual bool IsJoinSupported(SqlJoin join)
        {
            switch (join.GetJoinType())
            {
                case JoinType.LEFT:
                    return allowLeftJoins;
                case JoinType.RIGHT:
                    return allowRightJoins;
                case JoinType.FULL:
                    return allowFullJoins;
                case JoinType.INNER:
                    return allowInnerJoins;
                case JoinType.CROSS:
                    return allowCrossJoins;
                case JoinType.NATURAL:
                    return allowNaturalJoins;
                case JoinType.COMMA:
                    return allowCommaJoins;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A formula column is first tested by name against each aggregate flag, and COUNT and
        /// COUNT_BIG share allowCount. It must then be known to the connection's function resolver,
        /// and its nested formula parameters must pass too. Subquery columns follow
        /// allowSubQueries, general columns always pass, and any other column type fails.
        /// </summary>
        protected internal virtual bool IsColumnSupported(SqlColumn col)
        {
            if (col is SqlFormulaColumn)
            {
                string columnName = col.GetColumnName();
                col.GetTableName();
                if (!allowCount)
                {
                    if (StringUtil.TL("COUNT", columnName) || StringUtil.TL("COUNT_BIG", columnName))
                    {
                        return false;
                    }
                }
                if (!allowAvg && StringUtil.TL("AVG", columnName))
                {
                    return false;
                }
                if (!allowMax && StringUtil.TL("MAX", columnName))
                {
                    return false;
                }
                if (!allowMin && StringUtil.TL("MIN", columnName))
                {
                    return false;
                }
                if (!allowSum && StringUtil.TL("SUM", columnName))
                {
                    return false;
                }
                if (!allowCountDistinct && StringUtil.TL("COUNT_DISTINCT", columnName))
                {
                    return false;
                }
                if (!allowStdev && StringUtil.TL("STDEV", columnName))
                {
                    return false;
                }
                if (!allowStdevp && StringUtil.TL("STDEVP", columnName))
                {
                    return false;
                }
                if (!allowVar && StringUtil.TL("VAR", columnName))
                {
                    return false;
                }
                if (!allowVarp && StringUtil.TL("VARP", columnName))
                {
                    return false;
                }
                // When the connection offers a resolver, the formula fails if the lookup throws,
                // returns null or returns a ColumnConstants. Reaching this line needs currentQuery
                // to be set.
                if (connection != null)
                {
                    IFunctionResolver functionResolver = connection.GetFunctionResolver(currentQuery.GetQuery().GetStatement());
                    if (functionResolver != null)
                    {
                        IFunction function;
                        try
                        {
                            function = functionResolver.Lookup(col.GetColumnName(), 2, null);
                        }
                        catch (Exception)
                        {
                            function = null;
                        }
                        if (function == null || function is ColumnConstants)
                        {
                            return false;
                        }
                    }
                }
                // Only nested formula parameters are checked recursively; parameters of any other
                // kind are not inspected here.
                foreach (SqlExpression parameter in ((SqlFormulaColumn)col).GetParameters())
                {
                    if (parameter is SqlFormulaColumn && !IsColumnSupported((SqlColumn)parameter))
                    {
                        return false;
                    }
                }
                return true;
            }
            if (col is SqlSubQueryColumn)
            {
                return allowSubQueries;
            }
            if (col is SqlGeneralColumn)
            {
                return true;
            }
            if (col is SqlConstantColumn)
            {
                // Constant columns are pushed down only when the connection is an ODataConnection2
                // whose source option says it resolves them, and the default is false.
                ODataConnection2 odataConnection = connection as ODataConnection2;
                return odataConnection != null && odataConnection.GetBoolOption(DbOptions.SourceResolvesConstantColumns, false);
            }
            return false;
        }

        /// <summary>
        /// Structural checks independent of the capability flags. A null table passes, while
        /// nested-query tables, function-value tables, tables with cross apply and names that
        /// SqlUtilities.IsNoTable accepts always fail.
        /// </summary>
        protected internal virtual bool IsTableSupported(SqlTable table)
        {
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
            if (SqlUtilities.IsNoTable(table.GetName()))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Both sides of a compound condition are evaluated before combining, without
        /// short-circuiting, so unsupported nodes on the right are still recorded when the left
        /// side already failed. Condition types not handled below return true.
        /// </summary>
        protected internal virtual bool IsConditionSupported(SqlExpression expr)
        {
            if (expr is SqlCondition)
            {
                SqlCondition sqlCondition = (SqlCondition)expr;
                bool leftSupported = IsConditionSupported(sqlCondition.GetLeft());
                bool rightSupported = IsConditionSupported(sqlCondition.GetRight());
                if (leftSupported && rightSupported)
                {
                    return true;
                }
                return false;
            }
            if (expr is SqlConditionNot)
            {
                return IsConditionSupported(((SqlConditionNot)expr).GetCondition());
            }
            if (expr is SqlConditionExists)
            {
                return allowSubQueries;
            }
            // An IN-select fails when the right query's own table is a nested query; otherwise it
            // follows allowSubQueries.
            if (expr is SqlConditionInSelect)
            {
                if (((SqlConditionInSelect)expr).GetRightQuery().GetTable().IsNestedQueryTable())
                {
                    return false;
                }
                return allowSubQueries;
            }
            // The sides of a comparison are inspected only at the NoFormula level or when
            // subqueries are off. Otherwise the comparison passes unseen; for example, at the Full
            // level with subqueries allowed it returns true.
            if (expr is SqlCriteria)
            {
                if (StringUtil.TL(NoFormulaCriteria, criteriaLevel) || !allowSubQueries)
                {
                    SqlCriteria sqlCriteria = (SqlCriteria)expr;
                    bool leftSupported = this.IsExpressionSupported(sqlCriteria.GetLeft());
                    bool rightSupported = this.IsExpressionSupported(sqlCriteria.GetRight());
                    if (leftSupported && rightSupported)
                    {
                        return true;
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Formula expressions are inspected only at the NoFormula level, using the same resolver
        /// rule as IsColumnSupported; at any other level a formula passes here. Subquery
        /// expressions are added to the unsupported list when subqueries are off, and this is the
        /// only caller of AddUnsupportedNode in this class.
        /// </summary>
        protected internal virtual bool IsExpressionSupported(SqlExpression expr)
        {
            if (expr is SqlFormulaColumn && StringUtil.TL(NoFormulaCriteria, criteriaLevel))
            {
                SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)expr;
                if (connection != null)
                {
                    IFunctionResolver functionResolver = connection.GetFunctionResolver(currentQuery.GetQuery().GetStatement());
                    if (functionResolver != null)
                    {
                        IFunction function = null;
                        try
                        {
                            function = functionResolver.Lookup(sqlFormulaColumn.GetColumnName(), 2, null);
                        }
                        catch (Exception)
                        {
                            function = null;
                        }
                        if (function == null || function is ColumnConstants)
                        {
                            return false;
                        }
                    }
                }
                foreach (SqlExpression parameter in sqlFormulaColumn.GetParameters())
                {
                    // A nested formula is checked as an expression; other parameters are checked as
                    // conditions, so a subquery argument is judged by the subquery rules.
                    if (!(parameter is SqlFormulaColumn ? IsExpressionSupported(parameter) : IsConditionSupported(parameter)))
                    {
                        return false;
                    }
                }
                return true;
            }
            if (expr is SqlSubQueryExpression)
            {
                if (!allowSubQueries)
                {
                    AddUnsupportedNode(expr);
                }
                return allowSubQueries;
            }
            return true;
        }

        /// <summary>
        /// A HAVING clause needs allowHaving and a supported condition; a null clause passes.
        /// </summary>
        protected internal virtual bool IsHavingSupported(SqlConditionNode cond)
        {
            if (cond != null)
            {
                if (!allowHaving)
                {
                    return false;
                }
                return IsConditionSupported(cond);
            }
            return true;
        }

        /// <summary>
        /// These single-flag checks ignore their argument, so overriding them is the place to judge
        /// individual expressions.
        /// </summary>
        protected internal virtual bool IsOrderSpecSupported(SqlOrderSpec orderSpec)
        {
            return allowOrderBy;
        }

        protected internal virtual bool IsDistinctSupported(SqlQueryStatement query)
        {
            return allowDistinct;
        }

        protected internal virtual bool IsGroupBySupported(SqlExpression groupExpr)
        {
            return allowGroupBy;
        }

        protected internal virtual bool IsLimitSupported(SqlExpression limitExpr)
        {
            return allowLimit;
        }

        protected internal virtual bool IsOffsetSupported(SqlExpression offsetExpr)
        {
            return allowOffset;
        }

        /// <summary>
        /// Returns false for any connection that is not an ODataConnection2, including null, so
        /// LoadCapabilities then leaves every flag false.
        /// </summary>
        protected internal virtual bool IsOptionEnabled(string key)
        {
            return connection is ODataConnection2 && ((ODataConnection2)connection).HasFeature(key);
        }

        protected internal virtual string[] GetSupportedFunctions()
        {
            return ProviderInfo.y();
        }

        /// <summary>
        /// Nodes are appended in the order found, and duplicates are not filtered.
        /// </summary>
        protected internal void AddUnsupportedNode(object expr)
        {
            if (unsupportedNodes == null)
            {
                unsupportedNodes = new ItemList2<object>();
            }
            unsupportedNodes.Add(expr);
        }

        /// <summary>
        /// Resets the per-query state before any check runs. It returns None when the parser holds
        /// no statement and evaluates the select when one is present. Anything else gets a fresh
        /// Complete result, including command types other than 1 and statements without a select.
        /// </summary>
        private IQueryEvaluationResult Evaluate(SQLQuery query)
        {
            currentQuery = query;
            result = new QueryEvaluationResult(ResultInfo.Complete);
            unsupportedNodes = null;
            if (query.GetCommandType() == 1)
            {
                SqlParser parser = query.GetQuery();
                if (parser.GetStatement() == null)
                {
                    return new QueryEvaluationResult(ResultInfo.None);
                }
                if (parser.GetSelect() != null)
                {
                    return EvaluateStatement(parser.GetSelect());
                }
            }
            return new QueryEvaluationResult(ResultInfo.Complete);
        }

        /// <summary>
        /// Umbrella features widen single ones. "aggs" enables every aggregate except count
        /// distinct, which needs "countdistinct" itself. "joins" enables every join type, and
        /// "outerjoins" enables left and right but not full. For example, features {outerjoins,
        /// count} give allowLeftJoins, allowRightJoins and allowCount true and allowFullJoins
        /// false.
        /// </summary>
        private void LoadCapabilities()
        {
            bool allAggregates = IsOptionEnabled("aggs");
            allowCount = (allAggregates || IsOptionEnabled("count"));
            allowAvg = (allAggregates || IsOptionEnabled("avg"));
            allowMax = (allAggregates || IsOptionEnabled("max"));
            allowMin = (allAggregates || IsOptionEnabled("min"));
            allowSum = (allAggregates || IsOptionEnabled("sum"));
            allowCountDistinct = IsOptionEnabled("countdistinct");
            allowStdev = (allAggregates || IsOptionEnabled("stdev"));
            allowStdevp = (allAggregates || IsOptionEnabled("stdevp"));
            allowVar = (allAggregates || IsOptionEnabled("var"));
            allowVarp = (allAggregates || IsOptionEnabled("varp"));
            bool allJoins = IsOptionEnabled("joins");
            bool outerJoins = IsOptionEnabled("outerjoins");
            allowLeftJoins = (allJoins || outerJoins || IsOptionEnabled("leftjoins"));
            allowRightJoins = (allJoins || outerJoins || IsOptionEnabled("rightjoins"));
            allowFullJoins = (allJoins || IsOptionEnabled("fulljoins"));
            allowInnerJoins = (allJoins || IsOptionEnabled("innerjoins"));
            allowCrossJoins = (allJoins || IsOptionEnabled("crossjoins"));
            allowNaturalJoins = (allJoins || IsOptionEnabled("natualjoins"));
            allowCommaJoins = (allJoins || IsOptionEnabled("commajoins"));
            allowSubQueries = IsOptionEnabled("subqueries");
            allowHaving = IsOptionEnabled("having");
            allowOrderBy = IsOptionEnabled("orderby");
            allowGroupBy = IsOptionEnabled("groupby");
            allowDistinct = IsOptionEnabled("distinct");
            allowLimit = IsOptionEnabled("limit");
            allowOffset = IsOptionEnabled("offset");
            // The criteria level comes from the connection's option when it is an
            // ODataConnection2, otherwise from AppConfig.i's GetConfigAsString with the same key;
            // both default to PartialCriteria.
            if (connection is ODataConnection2)
            {
                criteriaLevel = ((ODataConnection2)connection).GetStringOption(DbOptions.SQLCapabilityCriteria, PartialCriteria);
            }
            else
            {
                criteriaLevel = AppConfig.i.GetConfigAsString(DbOptions.SQLCapabilityCriteria, PartialCriteria);
            }
        }
    }
}
