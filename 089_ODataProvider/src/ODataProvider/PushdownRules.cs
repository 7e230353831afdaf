// The rules of PushdownStrategy.CreateStrategy that build no query of their own, like their readable twins, 088's
// QueryRewriter family at the same places of its CreateRewriter: DefaultRule (the strategy of the ranks with no case, 088's
// PassThroughRewriter: on its own it builds no query, so the statement is not rewritten) and the four ranks 088 leaves to it
// as well (SubSelect, Union, SelectListItem and Full: its PassRewriter, SelectRewriter, JoinRewriter and UnionRewriter).
// The rewriting rules (NoTableSelectListItem, Where, Join, Grouping, Having, OrderBy, Offset, Limit: 088's
// EmptySelectListRewriter, WhereRewriter, JoinRewriter2, GroupByRewriter, HavingRewriter, OrderByRewriter, LimitAdjuster and
// OffsetLimitRewriter, which JoinRewriter2 roots under PassThroughRewriter) are in JoinRule.cs, NoTableSelectListRule.cs
// OffsetLimitRules.cs and HavingOrderByRules.cs; 089 holds no Grouping rule.
using EvdeFen.Sql;

namespace ODataProvider {
    internal class DefaultRule : PushdownStrategy {
        public DefaultRule(PushdownAnalyzer analyzer) : base(analyzer) { }

        protected override SqlQueryStatement BuildQuery(PushdownAnalyzer analyzer, ExecutionRequest request) { return null; }
    }

    internal sealed class SubSelectRule : DefaultRule {
        public SubSelectRule(PushdownAnalyzer analyzer) : base(analyzer) { }
    }

    internal sealed class UnionRule : DefaultRule {
        public UnionRule(PushdownAnalyzer analyzer) : base(analyzer) { }
    }

    internal sealed class SelectListItemRule : DefaultRule {
        public SelectListItemRule(PushdownAnalyzer analyzer) : base(analyzer) { }
    }

    internal sealed class FullRule : DefaultRule {
        public FullRule(PushdownAnalyzer analyzer) : base(analyzer) { }
    }
}
