// The general query evaluation that ODataConnection2 uses when the configuration asks for it (NewGeneralEvaluation) and
// that the driver's OData evaluator ODataQueryProcessor derives from, whose readable twin is 088's first-commit
// SqlQueryEvaluator2, under the names ODataQueryProcessor and PushdownAnalyzer call: the statics a and S (the twin's
// WhereMarker, recorded under the Where rank when a partial criteria capability records nothing more specific, and
// Sentinel, an object used for its identity, which PushdownAnalyzer ranks as Grouping), the connection iyn, the result's
// lowering Orh, the execution tips H, RecordUnsupported W, and the clause checks ODataQueryProcessor overrides:
// CanPushColumn (IsColumnSupported), CanPushExpression (IsConditionSupported: the WHERE), ze (IsOrderSupported, with the
// ORDER BY flag iyk), CanPushWildcard (IsGroupingSupported), CanPushCondition (IsHavingSupported), CanPushOffset
// (IsOffsetSupported) and CanPushOrder (IsLimitSupported, with the LIMIT flag b); ExecuteStatement is the twin's
// EvaluateStatement. The capabilities are the connection's feature flags (ODataConnection2.HasFeature, as 089's
// SqlQueryEvaluator reads them); a statement's unsupported parts are recorded by rank (QueryEvaluationResult.N). Not
// held here: the IN-list execution tips of ResolveCriterionValue, whose kinds (InSelect, InList) the twin's own
// QuantifierState does not hold, so the SlicingSpec mode they would be here is not told: no tip is recorded.
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal class QueryExecutorBase : IQueryEvaluation {
        public static string FullCapability = "Full";

        public static string PartialCapability = "Partial";

        public static string NoFormulaCapability = "NoFormula";

        /// <summary>The twin's WhereMarker.</summary>
        public static object a = new object();

        /// <summary>The twin's Sentinel.</summary>
        public static object S = new object();

        protected KeyValueMap<OperationRank, ItemList2<object>> UnsupportedOperations = new KeyValueMap<OperationRank, ItemList2<object>>();

        protected bool CountSupported, AvgSupported, MaxSupported, MinSupported, SumSupported, CountDistinctSupported, StdevSupported, StdevpSupported, VarSupported, VarpSupported;

        protected bool CrossJoinSupported, InnerJoinSupported, LeftJoinSupported, RightJoinSupported, FullJoinSupported, NaturalJoinSupported, CommaJoinSupported;

        /// <summary>ORDER BY (iyk) and LIMIT (b), under the names ODataQueryProcessor reads.</summary>
        protected bool iyk, GroupBySupported, HavingSupported, b, OffsetSupported;

        protected bool SubQuerySupported, NestedTablesSupported;

        protected bool UnionSupported;

        protected string CriteriaCapability;

        /// <summary>The connection whose capabilities are evaluated.</summary>
        protected IDataConnection iyn;

        protected SQLQuery CurrentQuery;

        private QueryEvaluationResult result;

        protected ItemList2<object> UnsupportedElements = null;

        private KeyValueMap<object, object> tips = null;

        public virtual IQueryEvaluationResult CanExecute(SQLQuery query) {
            lock (this) {
                if (iyn is ODataConnection2) {
                    // The API-call columns are taken out first, so they never count against support.
                    return Evaluate(HashUtil.A(query, ((ODataConnection2)iyn).GetApiCallColumns()));
                }
                return Evaluate(query);
            }
        }

        /// <summary>Insert, update and delete statements are reported as unsupported.</summary>
        public virtual IQueryEvaluationResult CanExecuteCUD(SQLQuery query) {
            return new QueryEvaluationResult(ResultInfo.None);
        }

        public void SetConnection(IDataConnection connection) {
            iyn = connection;
            SetCapabilities();
        }

        public IDataConnection GetConnection() {
            return iyn;
        }

        /// <summary>The result of the statement being evaluated, lowered to info (Complete, then Partial, then None).</summary>
        protected internal void Orh(ResultInfo info) {
            if (result != null) result.B(info);
        }

        /// <summary>The execution tips recorded so far (none are made here), null when none.</summary>
        protected internal KeyValueMap<object, object> H() {
            return tips;
        }

        private IQueryEvaluationResult Evaluate(SQLQuery query) {
            CurrentQuery = query;
            result = new QueryEvaluationResult(ResultInfo.Complete);
            UnsupportedElements = null;
            if (query.GetCommandType() == 1) {
                SqlParser parser = query.GetQuery();
                if (parser.GetStatement() == null) {
                    return new QueryEvaluationResult(ResultInfo.None);
                }
                if (parser.GetSelect() != null) {
                    return ExecuteStatement(parser.GetSelect());
                }
            }
            return new QueryEvaluationResult(ResultInfo.Complete);
        }

        /// <summary>
        /// Each clause against the capability flags: the result only gets worse. Unsupported columns and clauses give
        /// Partial; unsupported tables, joins, unions and INTO give None.
        /// </summary>
        protected internal virtual IQueryEvaluationResult ExecuteStatement(SqlQueryStatement statement) {
            if (statement is SqlSelectUnionStatement) {
                SqlSelectUnionStatement union = (SqlSelectUnionStatement)statement;
                ExecuteStatement(union.GetLeft());
                ExecuteStatement(union.GetRight());
                if (!IsUnionSupported(union)) {
                    result.B(ResultInfo.None);
                    W(null, OperationRank.Union);
                }
            } else if (statement is SqlSelectIntoStatement) {
                result.B(ResultInfo.None);
                W(null, OperationRank.None);
            }

            foreach (SqlColumn column in statement.GetColumns()) {
                if (!CanPushColumn(column)) {
                    result.B(ResultInfo.Partial);
                    W(column, OperationRank.SelectListItem);
                }
            }
            if (statement is SqlSelectStatement) {
                foreach (SqlTable table in ((SqlSelectStatement)statement).GetTables()) {
                    if (!IsTableSupported(table)) {
                        result.B(ResultInfo.None);
                        W(table, OperationRank.SubSelect);
                    }
                }
            } else if (!IsTableSupported(statement.GetTable())) {
                result.B(ResultInfo.None);
                W(statement.GetTable(), OperationRank.SubSelect);
            }

            SqlCollection<SqlJoin> joins = statement.GetJoins();
            if (joins != null) {
                foreach (SqlJoin join in joins) {
                    if (!IsJoinSupported(join)) {
                        result.B(ResultInfo.None);
                        W(join, OperationRank.Join);
                    }
                }
            }
            if (statement is SqlSelectStatement) {
                SqlCollection<SqlTable> tables = ((SqlSelectStatement)statement).GetTables();
                // Two tables or more in FROM are a comma join.
                if (tables != null && tables.Size() > 1 && !CommaJoinSupported) {
                    result.B(ResultInfo.None);
                    W(tables, OperationRank.Join);
                }
            }

            if (statement.GetCriteria() != null) {
                if (StringUtil.TL(PartialCapability, CriteriaCapability)) {
                    // A partial criteria capability makes any WHERE at least Partial; the check still records its
                    // unsupported sub-queries.
                    result.B(ResultInfo.Partial);
                    CanPushExpression(statement.GetCriteria());
                    if (!UnsupportedOperations.ContainsKey(OperationRank.Where)) {
                        W(a, OperationRank.Where);
                    }
                } else if (!CanPushExpression(statement.GetCriteria())) {
                    result.B(ResultInfo.Partial);
                    W(null, OperationRank.Where);
                }
            }

            if (statement.GetGroupBy() != null) {
                foreach (SqlExpression expr in statement.GetGroupBy()) {
                    if (!CanPushWildcard(expr)) {
                        result.B(ResultInfo.Partial);
                        W(expr, OperationRank.Grouping);
                    }
                }
            }

            if (statement is SqlSelectStatement && ((SqlSelectStatement)statement).GetHavingClause() != null) {
                if (!CanPushCondition(((SqlSelectStatement)statement).GetHavingClause())) {
                    result.B(ResultInfo.Partial);
                    W(null, OperationRank.Having);
                }
            }

            if (statement.GetOrderBy() != null) {
                foreach (SqlOrderSpec spec in statement.GetOrderBy()) {
                    if (!ze(spec)) {
                        result.B(ResultInfo.Partial);
                        W(spec, OperationRank.OrderBy);
                    }
                }
            }

            if (statement.GetLimitExpr() != null && !CanPushOrder(statement.GetLimitExpr())) {
                result.B(ResultInfo.Partial);
                W(statement.GetLimitExpr(), OperationRank.Limit);
            }

            if (statement.GetOffsetExpr() != null) {
                SqlExpression offsetExpr = statement.GetOffsetExpr();
                int offset = 0;
                // An offset that cannot be evaluated stays 0 and is never flagged: OFFSET 0 needs no support.
                if (offsetExpr.IsEvaluatable()) {
                    try {
                        offset = offsetExpr.Evaluate().GetValueAsInt(-1);
                    } catch (Exception) {
                    }
                }
                if (offset > 0 && !CanPushOffset(offsetExpr)) {
                    result.B(ResultInfo.Partial);
                    W(statement.GetOffsetExpr(), OperationRank.Offset);
                }
            }

            OnStatementEvaluated(statement);

            if (result.GetResultInfo() == ResultInfo.Partial || result.GetResultInfo() == ResultInfo.None) {
                result.A(UnsupportedElements);
                result.N(UnsupportedOperations);
            }
            result.u(tips);
            return result;
        }

        protected internal virtual bool IsJoinSupported(SqlJoin join) {
            switch (join.GetJoinType()) {
                case JoinType.LEFT: return LeftJoinSupported;
                case JoinType.RIGHT: return RightJoinSupported;
                case JoinType.FULL: return FullJoinSupported;
                case JoinType.INNER: return InnerJoinSupported;
                case JoinType.CROSS: return CrossJoinSupported;
                case JoinType.NATURAL: return NaturalJoinSupported;
                case JoinType.COMMA: return CommaJoinSupported;
            }
            return false;
        }

        /// <summary>
        /// A formula column passes the aggregate flags, resolves through the connection's function resolver and has
        /// every nested formula supported.
        /// </summary>
        protected internal virtual bool CanPushColumn(SqlColumn column) {
            if (column is SqlFormulaColumn) {
                string name = column.GetColumnName();
                if (!CountSupported && (StringUtil.TL("COUNT", name) || StringUtil.TL("COUNT_BIG", name))) return false;
                if (!AvgSupported && StringUtil.TL("AVG", name)) return false;
                if (!MaxSupported && StringUtil.TL("MAX", name)) return false;
                if (!MinSupported && StringUtil.TL("MIN", name)) return false;
                if (!SumSupported && StringUtil.TL("SUM", name)) return false;
                if (!CountDistinctSupported && StringUtil.TL("COUNT_DISTINCT", name)) return false;
                if (!StdevSupported && StringUtil.TL("STDEV", name)) return false;
                if (!StdevpSupported && StringUtil.TL("STDEVP", name)) return false;
                if (!VarSupported && StringUtil.TL("VAR", name)) return false;
                if (!VarpSupported && StringUtil.TL("VARP", name)) return false;
                if (!IsFunctionResolved(name)) return false;
                foreach (SqlExpression parameter in ((SqlFormulaColumn)column).GetParameters()) {
                    if (parameter is SqlFormulaColumn && !CanPushColumn((SqlColumn)parameter)) return false;
                }
                return true;
            }
            if (column is SqlSubQueryColumn) return SubQuerySupported;
            if (column is SqlGeneralColumn) return true;
            if (column is SqlConstantColumn) {
                ODataConnection2 odataConnection = iyn as ODataConnection2;
                return odataConnection != null && odataConnection.GetBoolOption(DbOptions.SourceResolvesConstantColumns, false);
            }
            return false;
        }

        /// <summary>Whether the connection's function resolver knows the function (a lookup that fails counts as unknown).</summary>
        private bool IsFunctionResolved(string name) {
            if (iyn == null) return true;
            IFunctionResolver resolver = iyn.GetFunctionResolver(CurrentQuery.GetQuery().GetStatement());
            if (resolver == null) return true;
            IFunction function;
            try {
                function = resolver.Lookup(name, 2, null);
            } catch (Exception) {
                function = null;
            }
            return function != null && !(function is ColumnConstants);
        }

        protected internal virtual bool IsTableSupported(SqlTable table) {
            if (!NestedTablesSupported && table.IsNestedQueryTable()) return false;
            if (table.IsFunctionValueTable()) return false;
            if (table.HasCrossApply()) return false;
            // A select without a real table cannot go to the source.
            if (SqlUtilities.IsNoTable(table.GetName())) return false;
            return true;
        }

        /// <summary>Only AND/OR and NOT are walked; conditions of other kinds are supported.</summary>
        protected internal virtual bool CanPushExpression(SqlExpression condition) {
            if (condition is SqlCondition) {
                // Both sides are evaluated, so unsupported sub-queries on either are recorded.
                bool left = CanPushExpression(((SqlCondition)condition).GetLeft());
                bool right = CanPushExpression(((SqlCondition)condition).GetRight());
                return left && right;
            }
            if (condition is SqlConditionNot) return CanPushExpression(((SqlConditionNot)condition).GetCondition());
            if (condition is SqlConditionExists) return SubQuerySupported;
            if (condition is SqlConditionInSelect) {
                if (!SubQuerySupported || (!NestedTablesSupported && ((SqlConditionInSelect)condition).GetRightQuery().GetTable().IsNestedQueryTable())) {
                    RecordUnsupportedElement(((SqlConditionInSelect)condition).GetRightQuery());
                    return false;
                }
                return true;
            }
            if (condition is SqlCriteria) {
                // The operands are checked only when formulas are refused or sub-queries unsupported.
                if (StringUtil.TL(NoFormulaCapability, CriteriaCapability) || !SubQuerySupported) {
                    SqlCriteria criteria = (SqlCriteria)condition;
                    bool left = IsExpressionSupported(criteria.GetLeft());
                    bool right = IsExpressionSupported(criteria.GetRight());
                    return left && right;
                }
            }
            return true;
        }

        protected internal virtual bool IsExpressionSupported(SqlExpression expr) {
            if (expr is SqlFormulaColumn && StringUtil.TL(NoFormulaCapability, CriteriaCapability)) {
                SqlFormulaColumn formula = (SqlFormulaColumn)expr;
                if (!IsFunctionResolved(formula.GetColumnName())) return false;
                foreach (SqlExpression parameter in formula.GetParameters()) {
                    if (!CanPushExpression(parameter)) return false;
                }
                return true;
            }
            if (expr is SqlSubQueryExpression) {
                if (!SubQuerySupported) RecordUnsupportedElement(expr);
                return SubQuerySupported;
            }
            return true;
        }

        protected internal virtual bool CanPushCondition(SqlConditionNode having) {
            if (having != null) {
                if (!HavingSupported) return false;
                return CanPushExpression(having);
            }
            return true;
        }

        protected internal virtual bool ze(SqlOrderSpec spec) { return iyk; }

        protected internal virtual bool CanPushWildcard(SqlExpression expr) { return GroupBySupported; }

        protected internal virtual bool CanPushOrder(SqlExpression limitExpr) { return b; }

        protected internal virtual bool CanPushOffset(SqlExpression offsetExpr) { return OffsetSupported; }

        protected internal virtual bool IsUnionSupported(SqlSelectUnionStatement statement) { return UnionSupported; }

        /// <summary>A feature flag of the connection; any other connection has none.</summary>
        protected internal virtual bool SupportsCapability(string flag) {
            return iyn is ODataConnection2 && ((ODataConnection2)iyn).HasFeature(flag);
        }

        /// <summary>Records an unsupported part under its rank (the rank always gets its list, even for none).</summary>
        protected internal void W(object obj, OperationRank rank) {
            ItemList2<object> list;
            if (!UnsupportedOperations.ContainsKey(rank)) {
                list = new ItemList2<object>();
                UnsupportedOperations[rank] = list;
            } else {
                list = UnsupportedOperations[rank];
            }
            if (obj != null) {
                list.Add(obj);
                RecordUnsupportedElement(obj);
            }
        }

        protected internal void RecordUnsupportedElement(object o) {
            if (UnsupportedElements == null) UnsupportedElements = new ItemList2<object>();
            UnsupportedElements.Add(o);
        }

        /// <summary>
        /// "aggs" turns on every aggregate but COUNT DISTINCT, "joins" every join, "outerjoins" the left and right joins;
        /// the criteria capability is the connection's (Partial when unset).
        /// </summary>
        private void SetCapabilities() {
            bool agg = SupportsCapability("aggs");
            CountSupported = agg || SupportsCapability("count");
            AvgSupported = agg || SupportsCapability("avg");
            MaxSupported = agg || SupportsCapability("max");
            MinSupported = agg || SupportsCapability("min");
            SumSupported = agg || SupportsCapability("sum");
            CountDistinctSupported = SupportsCapability("countdistinct");
            StdevSupported = agg || SupportsCapability("stdev");
            StdevpSupported = agg || SupportsCapability("stdevp");
            VarSupported = agg || SupportsCapability("var");
            VarpSupported = agg || SupportsCapability("varp");
            bool join = SupportsCapability("joins");
            bool outer = SupportsCapability("outerjoins");
            LeftJoinSupported = join || outer || SupportsCapability("leftjoins");
            RightJoinSupported = join || outer || SupportsCapability("rightjoins");
            FullJoinSupported = join || SupportsCapability("fulljoins");
            InnerJoinSupported = join || SupportsCapability("innerjoins");
            CrossJoinSupported = join || SupportsCapability("crossjoins");
            // The flag is matched as the sources spell it.
            NaturalJoinSupported = join || SupportsCapability("natualjoins");
            CommaJoinSupported = join || SupportsCapability("commajoins");
            SubQuerySupported = SupportsCapability("subqueries");
            UnionSupported = SupportsCapability("union");
            HavingSupported = SupportsCapability("having");
            iyk = SupportsCapability("orderby");
            GroupBySupported = SupportsCapability("groupby");
            b = SupportsCapability("limit");
            OffsetSupported = SupportsCapability("offset");
            NestedTablesSupported = SupportsCapability("nestedtables");
            if (iyn is ODataConnection2) {
                CriteriaCapability = ((ODataConnection2)iyn).GetStringOption(DbOptions.SQLCapabilityCriteria, PartialCapability);
            } else {
                CriteriaCapability = AppConfig.i.GetConfigAsString(DbOptions.SQLCapabilityCriteria, PartialCapability);
            }
        }

        protected internal virtual void OnStatementEvaluated(SqlQueryStatement statement) {
        }
    }
}
