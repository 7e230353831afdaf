namespace DataAccess {
    using EvdeFen.Sql;

    /// <summary>
    /// This modifier converts a view to a nested query.
    /// </summary>
    sealed class LocalViewRewriter : SqlModifier {
        /// <summary>
        /// Impls.
        /// </summary>
        private ItemList2<ViewMetadataSource> sources;
        
        /// <summary>
        /// Whether any tables were modified.
        /// </summary>
        private bool modified;

        /// <summary>
        /// Whether the original tables are kept.
        /// </summary>
        private bool restoreOriginal;
        /// <summary>
        /// Set only when restoreOriginal is true. It records whether any view was found while the
        /// query is left unchanged.
        /// </summary>
        private bool containsViews;
        private readonly bool additionalStatement;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="restoreOriginal">true to keep the original tables and only detect views, otherwise false.</param>
        /// <param name="additionalStatement">Passed on when rewriting a table.</param>
        public LocalViewRewriter(bool restoreOriginal, bool additionalStatement) {
            this.restoreOriginal = restoreOriginal;
            this.additionalStatement = additionalStatement;
        }

        /// <summary>
        /// Analyzes and modifies the statement.
        /// </summary>
        /// <param name="list">Impl list.</param>
        /// <param name="stmt">Statement.</param>
        /// <return>true, if the statement contains a view, otherwise false.</return>
        public bool Rewrite(ItemList2<ViewMetadataSource> list, SqlParser stmt) {
            this.sources = list;
            // The modified flag is reset for each call, but containsViews is not.
            modified = false;
            Modify(stmt);
            return modified;
        }

        public bool ContainsUserViews() {
            return containsViews;
        }

        protected override SqlTable Visit(SqlTable table1) {
            // Nested tables are not treated as views. The base visitor descends into them instead.
            if (!table1.IsNestedJoinTable() && !table1.IsNestedQueryTable()) {
                SqlTable table2 = table1;
                using (ItemEnumerator<ViewMetadataSource> it = this.sources.i()) {
                    while (it.MoveNext()) {
                        // Every source gets its turn in order, each one seeing the output of the
                        // source before it.
                        table2 = it.Current.RewriteTable(table2, this.additionalStatement);
                    }
                }
                if (table2 != table1) {
                    modified = true;
                }
                if (restoreOriginal) {
                    // A later table that is not a view still reports true, because modified stays
                    // set.
                    containsViews = modified;
                    return table1;
                } else {
                    return table2;
                }
            }
            else {
                return base.Visit(table1);
            }
        }

        /// <summary>
        /// Convert a view to a nested query.
        /// </summary>
        protected override SqlColumn Visit(SqlColumn column) {
            if (column is SqlGeneralColumn) {
                SqlTable oldTable = null;
                if (column.GetTable() == null) {
                    oldTable = _statement.GetTable();
                }
                else {
                    oldTable = column.GetTable();
                }
                if (oldTable != null) {
                    SqlTable table = oldTable;
                    using (ItemEnumerator<ViewMetadataSource> it = this.sources.i()) {
                        while (it.MoveNext()) {
                            table = it.Current.RewriteTable(table, this.additionalStatement);
                        }
                    }
                    if (oldTable != table && table.IsNestedQueryTable()) {
                        if (column is SqlWildcardColumn) {
                            // A rewritten table's columns are bound to the nested query's alias,
                            // so their references resolve against the subquery.
                            return new SqlWildcardColumn(new SqlTable(table.GetAlias()));
                        }
                        else {
                            return new SqlGeneralColumn(new SqlTable(table.GetAlias()), column.GetColumnName(), column.GetAlias(), column.GetValueExpr(), column.HasAlias());
                        }
                    }
                }
            }
            return base.Visit(column);
        }
    }
}
