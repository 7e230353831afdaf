// The Offset and Limit rules of PushdownStrategy.CreateStrategy, whose readable twins are 088's first-commit
// OffsetLimitRewriter and LimitAdjuster (AggregateViewRule.cs, the rules 088's CreateRewriter gives the same ranks):
// OffsetRule sends the query without its LIMIT (and without its OFFSET, unless the service runs the offset) as a nested
// query and applies them over it; LimitRule does the same and, when the service does not run the literal limit, asks
// the nested query for offset + limit rows so the outer offset can skip some (OFFSET 10 LIMIT 5: 15). In 088 both derive
// from the grouping, HAVING and ORDER BY rewriters without calling them; here from the Where rule, RequiresClientEvaluation
// (088's NeedsNestedQuery) false as 088's. 088's execution tip of a plain single-table query (its QuantifierState's fourth
// mode, which hands the limit to the request's table) is not held here: 089's request gives a table's limit but takes none,
// so the limit applies over the nested query's rows.
using EvdeFen.Sql;

namespace ODataProvider {
    internal class OffsetRule : WhereRule {
        public OffsetRule(PushdownAnalyzer analyzer) : base(analyzer) { }

        public override bool RequiresClientEvaluation() { return false; }

        protected override SqlQueryStatement BuildQuery(PushdownAnalyzer analyzer, ExecutionRequest request) {
            SqlStatement statement = analyzer.GetStatement3();
            if (!(statement is SqlSelectStatement)) {
                return null;
            }
            SqlSelectStatement inner = (SqlSelectStatement)statement.Clone();
            SqlExpression offset = inner.GetOffsetExpr();
            SqlExpression limit = inner.GetLimitExpr();
            bool offsetStaysInside = offset != null && analyzer.GetRankedItems(OperationRank.Offset) == null;
            inner.SetLimitExpr(null);
            if (!offsetStaysInside) {
                inner.SetOffsetExpr(null);
            }
            SqlSelectStatement outer = CreateNestedSelect(inner, MakeUniqueAlias("mq1234567890"), limit);
            if (!offsetStaysInside) {
                outer.SetOffsetExpr(offset);
            }
            return outer;
        }
    }

    internal sealed class LimitRule : OffsetRule {
        public LimitRule(PushdownAnalyzer analyzer) : base(analyzer) { }

        protected override SqlQueryStatement BuildQuery(PushdownAnalyzer analyzer, ExecutionRequest request) {
            SqlSelectStatement statement = (SqlSelectStatement)base.BuildQuery(analyzer, request);
            if (statement == null) {
                return null;
            }
            if (statement.GetLimitExpr() is SqlValueExpression && analyzer.GetRankedItems(OperationRank.Limit) == null) {
                int offset = statement.GetOffset();
                int limit = statement.GetLimit();
                if (limit > -1 && offset > 0) {
                    limit += offset;
                    ((SqlSelectStatement)statement.GetTable().GetQuery()).SetLimitExpr(new SqlValueExpression(new SqlValue(SqlValueType.NUMBER, limit)));
                }
            }
            return statement;
        }
    }
}
