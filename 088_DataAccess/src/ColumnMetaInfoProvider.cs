/*
 * Builds column metadata records for the select columns of a SQL statement. The provider holds a
 * StatementAnalyzer, either passed in or built from a connection and statement, and hands each
 * column to its AnalyzeColumn together with a MetaInfoVisitor. The visitor implements
 * IColumnBinder, and each BindColumn call on it appends one MetaInfo to its Items list.
 * GetMetaInfos shares one visitor across every column of the statement. GetMetaInfo runs a fresh
 * visitor for a single column and returns only its first entry.
 */
namespace DataAccess
{
    internal sealed class ColumnMetaInfoProvider
    {
        /// <summary>
        /// Set once by a constructor; supplies both the statement and the per-column analysis.
        /// </summary>
        private StatementAnalyzer analyzer;

        public ColumnMetaInfoProvider(StatementAnalyzer statementAnalyzer)
        {
            this.analyzer = statementAnalyzer;
        }

        /// <summary>
        /// Builds its own analyzer, so the connection and statement given here are what
        /// GetStatement and the analysis later use.
        /// </summary>
        public ColumnMetaInfoProvider(EvdeFen.Sql.IDataConnection connection, EvdeFen.Sql.SqlStatement statement)
        {
            this.analyzer = new StatementAnalyzer(connection, statement);
        }

        public EvdeFen.Sql.SqlStatement GetStatement()
        {
            return analyzer.GetStatement();
        }

        public ItemList2<EvdeFen.Sql.MetaInfo> GetMetaInfos()
        {
            // One visitor is shared by every column, so the index given to each new entry
            // continues from the previous columns instead of restarting at each column.
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = this.GetStatement().GetColumns();
            MetaInfoVisitor visitor = new MetaInfoVisitor();
            for (int i = 0; i < columns.Size(); i++)
            {
                this.analyzer.AnalyzeColumn(columns.Get(i), visitor);
            }
            return visitor.Items;
        }

        public EvdeFen.Sql.MetaInfo GetMetaInfo(EvdeFen.Sql.SqlColumn column)
        {
            MetaInfoVisitor visitor = new MetaInfoVisitor();
            this.analyzer.AnalyzeColumn(column, visitor);
            // Null is returned when Items.tG() is not positive, and callers must handle that;
            // otherwise only the element at position 0 is returned and any later entries are
            // dropped.
            if (visitor.Items.tG() <= 0)
            {
                return null;
            }
            return visitor.Items.yG(0);
        }

        internal sealed class MetaInfoVisitor : IColumnBinder
        {
            public readonly ItemList2<EvdeFen.Sql.MetaInfo> Items = new ItemList2<EvdeFen.Sql.MetaInfo>();

            /// <summary>
            /// Picks the aliases by column kind. Any alias left null here is later filled from
            /// columnInfo in CreateMetaInfo.
            /// </summary>
            public void BindColumn(ColumnMetaInfoProvider provider, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlColumn column, EvdeFen.Sql.ColumnInfo columnInfo)
            {
                EvdeFen.Sql.MetaInfo metaInfo;
                if (column is EvdeFen.Sql.SqlWildcardColumn)
                {
                    // A wildcard never gets a column alias; it gets a table alias only when the
                    // column itself names a table, and that alias is read from the table argument.
                    if (column.GetTable() == null)
                    {
                        metaInfo = this.CreateMetaInfo(this.Items.tG(), columnInfo, null, null);
                    }
                    else
                    {
                        metaInfo = this.CreateMetaInfo(this.Items.tG(), columnInfo, table.GetAlias(), null);
                    }
                }
                else if (column is EvdeFen.Sql.SqlGeneralColumn)
                {
                    string tableAlias = null;
                    if (table != null)
                    {
                        // When the table belongs to a nested join, the join's alias is used in
                        // place of the table's own alias.
                        if (table.GetNestedJoin() == null)
                        {
                            tableAlias = table.GetAlias();
                        }
                        else
                        {
                            tableAlias = table.GetNestedJoin().GetAlias();
                        }
                    }
                    metaInfo = this.CreateMetaInfo(this.Items.tG(), columnInfo, tableAlias, column.GetAlias());
                }
                else
                {
                    // For any column that is neither a wildcard nor a general column, only the
                    // column alias is kept and the table alias falls back to the real table name.
                    metaInfo = this.CreateMetaInfo(this.Items.tG(), columnInfo, null, column.GetAlias());
                }
                // The index was read from Items.tG() before this Add, so each entry receives the
                // value Items.tG() had just before the entry was appended.
                this.Items.Add(metaInfo);
            }

            /// <summary>
            /// Has no body, so this visitor records nothing for value bindings and collects entries
            /// only through BindColumn.
            /// </summary>
            public void BindValue(ColumnMetaInfoProvider provider, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlColumn column, ProviderException error, bool[] flags)
            {
            }

            /// <summary>
            /// Missing aliases fall back to the real names. For example, a column named price from
            /// table orders with no aliases gets tableAlias "orders" and columnAlias "price". The
            /// real names, the type data and the flags are copied from columnInfo as they are, and
            /// its extra info is passed through InfoUtilities.CloneExtraInfo.
            /// </summary>
            private EvdeFen.Sql.MetaInfo CreateMetaInfo(int index, EvdeFen.Sql.ColumnInfo columnInfo, string tableAlias, string columnAlias)
            {
                if (tableAlias == null)
                {
                    tableAlias = columnInfo.GetTableName();
                }
                if (columnAlias == null)
                {
                    columnAlias = columnInfo.GetColumnName();
                }
                return new EvdeFen.Sql.MetaInfo(index, columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetTableName(), tableAlias, columnInfo.GetColumnName(), columnAlias, columnInfo.GetDataType(), columnInfo.GetBinaryDataType(), columnInfo.GetColumnSize(), columnInfo.GetPrecision(), columnInfo.GetScale(), columnInfo.GetIsDbGenerated(), columnInfo.GetIsOwnedByDB(), columnInfo.GetIsHidden(), columnInfo.GetIsNullable(), columnInfo.GetIsReadonly(), columnInfo.GetIsKey(), columnInfo.GetIsAutoIncrement(), columnInfo.GetDescription(), columnInfo.GetReference(), EvdeFen.Sql.InfoUtilities.CloneExtraInfo(columnInfo));
            }
        }
    }
}
