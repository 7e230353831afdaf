/*
 * Builds per-column metadata records for the columns of a SQL statement. A MetadataQuery is either
 * passed in or built from a connection and a statement. It walks each column and reports the
 * underlying column information to a ColumnMetaCollector callback. The collector turns every
 * report into a MetaInfo with resolved table and column aliases and appends it to its list.
 * Ordinals come from the list length at the time of each report, so they run from 0 in visit order
 * within one collector.
 */
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class ColumnMetaReader {
        private MetadataQuery query;
        public ColumnMetaReader(MetadataQuery query) {
            this.query = query;
        }
        public ColumnMetaReader(IDataConnection connection, SqlStatement statement) {
            this.query = new MetadataQuery(connection, statement);
        }
        public SqlStatement GetStatement() {
            return this.query.GetStatement();
        }
        /// <summary>
        /// One collector is shared across all select-list columns, so ordinals keep counting from
        /// one column to the next. The list holds one entry per VisitRelation call, which need not
        /// equal the column count. An empty column list gives an empty list.
        /// </summary>
        public ItemList2<EvdeFen.Sql.MetaInfo> GetColumnMetaList() {
            SqlCollection<SqlColumn> columns = GetStatement().GetColumns();
            ColumnMetaReader.ColumnMetaCollector collector = new ColumnMetaReader.ColumnMetaCollector();
            for (int i = 0; i < columns.Size(); i++) {
                this.query.VisitColumn(columns.Get(i), collector);
            }
            return collector.results;
        }
        /// <summary>
        /// A fresh collector is used, so the returned entry has ordinal 0. Only the first report is
        /// returned, and null when the query reports nothing for the column.
        /// </summary>
        public EvdeFen.Sql.MetaInfo GetColumnMeta(SqlColumn column) {
            ColumnMetaReader.ColumnMetaCollector collector = new ColumnMetaReader.ColumnMetaCollector();
            this.query.VisitColumn(column, collector);
            if (collector.results.Size() <= 0) {
                return null;
            }
            return collector.results.Get(0);
        }
        /// <summary>
        /// Callback that turns each reported relation into a MetaInfo. The reader reads its results
        /// list directly after visiting.
        /// </summary>
        internal sealed class ColumnMetaCollector : IRelationVisitor {
            public void VisitRelation(ColumnMetaReader reader, SqlTable table, SqlColumn column, ColumnInfo info) {
                EvdeFen.Sql.MetaInfo meta;
                // Alias choice by column kind: a wildcard without its own table takes both names
                // from the info, and a qualified wildcard takes the visited table's alias. A
                // general column prefers the nested join's alias over the table's and keeps its
                // own alias. Any other column keeps only its alias. Null aliases fall back in
                // CreateMetaInfo.
                if ((object)column is SqlWildcardColumn) {
                    if (column.GetTable() == null) {
                        meta = CreateMetaInfo(results.Size(), info, null, null);
                    } else {
                        meta = CreateMetaInfo(results.Size(), info, table.GetAlias(), null);
                    }
                } else if ((object)column is SqlGeneralColumn) {
                    string tableAlias = null;
                    if (table != null) {
                        tableAlias = table.GetNestedJoin() == null ? table.GetAlias() : table.GetNestedJoin().GetAlias();
                    }
                    meta = CreateMetaInfo(results.Size(), info, tableAlias, column.GetAlias());
                } else {
                    meta = CreateMetaInfo(results.Size(), info, null, column.GetAlias());
                }
                results.Add(meta);
            }
            /// <summary>
            /// Reported errors are not collected here, and the handled flags are left as passed.
            /// </summary>
            public void VisitRelationDetail(ColumnMetaReader reader, SqlTable table, SqlColumn column, ConnectorException error, bool[] handled) {
            }
            /// <summary>
            /// The base table and column names always come from the info, and only the alias slots
            /// use the given values. A null alias falls back to the info's name, e.g. a null
            /// tableAlias with table name Orders gives alias Orders.
            /// </summary>
            private EvdeFen.Sql.MetaInfo CreateMetaInfo(int ordinal, ColumnInfo info, string tableAlias, string columnAlias) {
                if (tableAlias == null) {
                    tableAlias = info.GetTableName();
                }
                if (columnAlias == null) {
                    columnAlias = info.GetColumnName();
                }
                return new EvdeFen.Sql.MetaInfo(ordinal, info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), tableAlias, info.GetColumnName(), columnAlias, info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), InfoUtilities.CloneExtraInfo(info));
            }
            public readonly ItemList2<EvdeFen.Sql.MetaInfo> results = new ItemList2<EvdeFen.Sql.MetaInfo>();
            public ColumnMetaCollector() {
            }
        }
    }
}
