namespace EvdeFen.Sql {
    /// <summary>
    /// Values run 0, 1, 2, 3 in declaration order, and the enum has no [Flags] attribute, so
    /// options cannot be combined with bitwise OR. ImplicitNaturalJoin | ImplicitCrossJoin (1 | 2)
    /// gives 3, which is ImplicitInnerJoin, so several options must be held in a collection.
    /// default(NormalizationOptions) is ImplicitCommaJoin, which means an unset field already names
    /// an option.
    /// </summary>
    public enum NormalizationOptions
    {
        //Normalization options define the remediations to be performed on the SQL Query;
        //Actual execution of these options are defined by the Query;
        //Cleanup is supposed to be performed on all the Queries;
        //
        //Workout all the table and its comp ColumnInfos, which have the
        //assurity for optimized performance. Only unique names for all of the
        //tables would work out, as the names are used as readable format
        ImplicitCommaJoin,
        //default single NATURAL joins to temporarily work around not existing
        //equal column datatypes;
        ImplicitNaturalJoin,
        ImplicitCrossJoin,
        ImplicitInnerJoin,
        TableExprWithQuery,
        CriteriaWithSubQuery,
        CriteriaWithNot,
        ReplaceCaseWithNotIn,
        Criteria,
        ResolveTableAlias,
        FixUniqueAlias,
        UniqueAlias,
        CriteriaInJoin,
        OperationExpression,
        AppendNestedQueryTableName,
        RightJoin,
        CombineCriteria,
        MinimizeCriteria,
        // Add a constant column in the source query if the select-list contains a literal
        // value. This is to make sure all queries are executed in the datasource, which
        // is better than processing it in SQL engine with all source data locally. This
        // cannot be merged with FormulaAlias;
        ConstantColumn,
        // Add unique alias name for all projection columns;
        FormulaAlias,
        /// <summary>
        /// This shares its name with TablePartType.NestedJoin, but casting between the two enums
        /// maps by number, not by name. This item is 20, while TablePartType.NestedJoin is 0.
        /// Likewise RightJoin is 15, while JoinType.RIGHT is 1.
        /// </summary>
        NestedJoin,
        Distinct,
        Count_Distinct,
        // For testing only now.
        PredictTrue, // provider is supposed to implement it
        EquiInnerJoin,
        // Convert a SELECT with an NOT IN subquery into an ANTI JOIN;
        SemiAntiJoinIN,
        // Convert a SELECT with an EXISTS(subquery) into an ANTI JOIN;
        SemiAntiJoinEXISTS,
        // enable the meta queries for standard jdbc api.
        FunctionSubstitute,
        // enable the core java.sql.DatabaseMetaData  api for function substitution.
        CoreFunctionSubstitute,
        // Remove Distinct if select column list has one of the Unique key columns as part of the column list
        RemoveDistinctIfColumnUnique,
        // Convert a ORDER BY / GROUP STR Expression to appropriate ORDINAL number
        // References
        StrExprOrderBy,
        // Wrap the sub-sql expressions in a query to produce valid SQL when they are converted back.
        WrapSubExpr,
        // Convert a nested Concat into a single concat
        ConcatFlatten,
        // Expand asterisk (*) in the select list to the exact set of columns
        ExpandAsterisk,
        // Assign a unique or auto-generated alias to each column in the projection and groupby lists.
        // This is useful for a connection to support dialects that doesn't support anonymous projection columns like SOQL.
        AnonymousAlias,
        // Replace any alias used in the GROUP BY expression with the original expression
        ReplaceAliasInGroupBy,
        // Replace any alias used in the ORDER BY expression with the original expression
        ReplaceAliasInOrderBy,
        // Replace any select list expression that has an identical matching item in the GROUP BY list with the alias used in the GROUP BY
        ReplaceByAliasInGroupBy,
        // Replace any select list expression that has an identical matching item in the ORDER BY list with the alias used in the ORDER BY
        ReplaceByAliasInOrderBy,
        //Add a dummy table if the query has no table reference. This is happend for Select /Select
        DummyTable,
        //Resolve all ambiguous identifier in the query with both the SQL scope and the tables' metadata
        ResolveObjectNames,
        //Annotate column identifier with the table name
        AnnotateTableName,

        // Empty groupby sql, convert "group by ()" to "group by NULL"
        EmptyGroupBy,

        // Rewrite full outer join as three joins: left, WITH NO MATCH, and right

        FullOuterJoin,

        // Move criteria in a projection expression to a join
        ReplaceAliasInProjection,

        // Rewrite IN conditions with many equality comparisons on the same column ORed as one IN condition
        ReplaceOrLogicalOperatorWithInClause
    }
}
