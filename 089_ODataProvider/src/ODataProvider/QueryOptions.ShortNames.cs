// QueryOptions' other short names, each where 088's QueryOptionsBase (same fields in the same order) or 087's
// ExecSettings is read at the same place: K the page size (088 FormulaColumnWrapper.ApplyBounds' E, 087
// SelectBuilder.ApplyPaging's GetPageSize: the 150000 one, GetMemoryLimit); g the join hint (087 JoinCursor's
// BuildFilter(GetDepth(), GetLabel(), ...): GetAlias); v the distinct-columns flag (088 SelectRewriter2's nn, read
// where the caller names it distinctColumns: IsDistinct); j the sub-query fetch limit (088 ValueListSubQuery's
// GetFetchLimit, -1 for none: the -1 field, GetCommandTimeout); no twin reads Z or Ys: Z the extra IS NOT NULL join
// filters "only when there is an ORDER BY" (its caller's comment: IsOrdered), Ys the flag that makes the rewritten
// statements be evaluated locally (IsExplicit, the one flag left without a reader; neither has a setter, so both are false).
namespace ODataProvider {
    internal static class QueryOptionsNames2 {
        public static int K(this QueryOptions options) { return options.GetMemoryLimit(); }

        public static string g(this QueryOptions options) { return options.GetAlias(); }

        public static bool v(this QueryOptions options) { return options.IsDistinct(); }

        public static int j(this QueryOptions options) { return options.GetCommandTimeout(); }

        public static bool Z(this QueryOptions options) { return options.IsOrdered(); }

        public static bool Ys(this QueryOptions options) { return options.IsExplicit(); }
    }
}
