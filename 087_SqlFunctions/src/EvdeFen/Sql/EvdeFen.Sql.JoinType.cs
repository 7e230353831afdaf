/*
 * Declares a single enum, NormalizationOptions, whose members name normalization choices and each
 * carry a fixed number.
 */
namespace EvdeFen.Sql
{
    // Used for normalization
    public enum NormalizationOptions {
        /// <summary>
        /// The values run from 0 to 44 with no gaps or repeats, each set explicitly, so a member
        /// keeps its number wherever it is declared. A new option that keeps the run unbroken takes
        /// 45.
        /// </summary>
        ImplicitCommaJoin = 0,
        ImplicitNaturalJoin = 1,
        ImplicitCrossJoin = 2,
        ImplicitInnerJoin = 3,
        TableExprWithQuery = 4,
        CriteriaWithSubQuery = 5,
        CriteriaWithNot = 6,
        Criteria = 7,
        ResolveTableAlias = 8,
        FixUniqueAlias = 9,
        UniqueAlias = 10,
        CriteriaInJoin = 11,
        OperationExpression = 12,
        AppendNestedQueryTableName = 13,
        RightJoin = 14,
        MinimizeCriteria = 15,
        ConstantColumn = 16,
        FormulaAlias = 17,
        NestedJoin = 18,
        Distinct = 19,
        Count_Distinct = 20,
        PredictTrue = 21,
        EquiInnerJoin = 22,
        SemiAntiJoinIN = 23,
        SemiAntiJoinEXISTS = 24,
        FunctionSubstitute = 25,
        CoreFunctionSubstitute = 26,
        RemoveDistinctIfColumnUnique = 27,
        StrExprOrderBy = 28,
        WrapSubExpr = 29,
        ConcatFlatten = 30,
        ExpandAsterisk = 31,
        AnonymousAlias = 32,
        ReplaceAliasInGroupBy = 33,
        ReplaceAliasInOrderBy = 34,
        ReplaceByAliasInGroupBy = 35,
        ReplaceByAliasInOrderBy = 36,
        DummyTable = 37,
        ResolveObjectNames = 38,
        EmptyGroupBy = 39,
        FullOuterJoin = 40,
        ReplaceAliasInProjection = 41,
        AnnotateTableName = 42,
        ReplaceOrLogicalOperatorWithInClause = 43,
        ReplaceCaseWithNotIn = 44
    }
}
