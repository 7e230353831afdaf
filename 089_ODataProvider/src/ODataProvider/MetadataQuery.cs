// MetadataQuery, the metadata of a statement's tables and select-list columns, like 088's StatementAnalyzer (its
// readable twin; 089's ColumnMetaReader is 088's ColumnMetaInfoProvider, IRelationVisitor its IColumnBinder and
// ITableVisitor2 its ITableBinder): H sets the analysis flags (AnalysisFlags.X, NormalizeNames, which StatementBase sets under
// SupportMetaQueryFilter: 088's twin passes schema and table names through a short-named helper that nothing
// explains, so here the names go unchanged), S a child for a sub-query sharing the cached columns, N the statement
// (dropping what was resolved for the last one); VisitColumn hands each column's metadata to the visitor (a wildcard
// one per column of every table, or of the table of its alias; a column by its name in its table, a missing one told
// to the visitor first and thrown unless it handles it; a formula, constant or operation its result type; a scalar
// sub-query its one column); v tells the visitor each table of a statement. The engine's SELECT holds one table
// with its chain of joins (a UNION: its leftmost SELECT's); a table's columns come from the connection, once.
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class MetadataQuery {
        /// <summary>The analysis flags (088's AnalysisFlags).</summary>
        public static class AnalysisFlags {
            public static readonly int X = 4;
        }

        private IDataConnection connection;
        private SqlStatement statement;
        private int flags;
        private Dictionary<string, ColumnInfo[]> cache = new Dictionary<string, ColumnInfo[]>(StringComparer.OrdinalIgnoreCase);
        private List<SqlTable> tables;
        private ColumnMetaReader reader;

        public MetadataQuery(IDataConnection connection, SqlStatement statement) {
            this.connection = connection;
            this.statement = statement;
        }

        public void H(int flags) { this.flags = flags; }

        public SqlStatement GetStatement() { return statement; }

        public void N(SqlStatement statement) {
            this.statement = statement;
            this.cache = new Dictionary<string, ColumnInfo[]>(StringComparer.OrdinalIgnoreCase);
            this.tables = null;
        }

        public MetadataQuery S() {
            MetadataQuery child = new MetadataQuery(connection, statement);
            child.flags = flags;
            child.cache = cache;
            return child;
        }

        public void v(SqlStatement statement, ITableVisitor2 visitor) {
            if (statement is SqlSelectUnionStatement) {
                v(((SqlSelectUnionStatement)statement).GetLeft(), visitor);
                v(((SqlSelectUnionStatement)statement).GetRight(), visitor);
            } else if (statement != null) {
                VisitTable(statement.GetTable(), visitor);
            }
        }

        private void VisitTable(SqlTable table, ITableVisitor2 visitor) {
            for (; table != null; table = table.HasJoin() ? table.GetJoin().GetTable() : null) {
                visitor.VisitTableRef(Reader(), table);
                if (table.IsNestedQueryTable()) {
                    v(table.GetQuery(), visitor);
                } else if (table.IsNestedJoinTable()) {
                    VisitTable(table.GetNestedJoin(), visitor);
                }
            }
        }

        public void VisitColumn(SqlColumn column, IRelationVisitor visitor) {
            if (column is SqlWildcardColumn) {
                if (column.GetTable() == null) {
                    // An unqualified wildcard takes every table of FROM and its joins, in their order.
                    foreach (SqlTable table in Tables()) {
                        foreach (ColumnInfo info in Columns(table)) visitor.VisitRelation(Reader(), table, column, info);
                    }
                    return;
                }
                SqlTable owner = FindTable(column.GetTable().GetAlias());
                if (owner != null) {
                    foreach (ColumnInfo info in Columns(owner)) visitor.VisitRelation(Reader(), owner, column, info);
                }
            } else if (column is SqlGeneralColumn) {
                // A column without a qualifier is looked up in the statement's main table.
                SqlTable table = column.GetTable() == null ? statement.GetTable() : FindTable(column.GetTable().GetAlias());
                ColumnInfo info = null;
                if (table != null) {
                    foreach (ColumnInfo candidate in Columns(table)) {
                        if (StringUtil.TL(candidate.GetColumnName(), column.GetColumnName())) {
                            info = candidate;
                            break;
                        }
                    }
                }
                if (info == null) {
                    bool[] handled = new bool[1];
                    ConnectorException error = ErrorFactory.N("COLUMN_NOT_FOUND", "Unable to find the column '{0}' in the table '{1}'.", column.GetColumnName(), table == null ? null : table.GetName());
                    visitor.VisitRelationDetail(Reader(), table, column, error, handled);
                    if (!handled[0]) {
                        throw error;
                    }
                }
                visitor.VisitRelation(Reader(), table, column, info);
            } else if (column is SqlFormulaColumn || column is SqlConstantColumn || column is SqlOperationColumn) {
                // A computed column has no table: its type is the formula's result type.
                IFormula formula = ((IDataConnection2)connection).GetFormulaBuilder().Build(column);
                List<ColumnInfo> source = new List<ColumnInfo>();
                foreach (SqlTable table in Tables()) source.AddRange(Columns(table));
                ResultDataType type = formula.GetResultDataType(new ProviderFormulaContext((IDataConnection2)connection, statement, source.ToArray()));
                visitor.VisitRelation(Reader(), null, column, new ColumnInfo(-1, null, null, null, null, column.GetColumnName(), column.GetAlias(), type.DataType, type.ColumnSize, type.Precision, type.Scale, false, false, false, true, true, false, false, null, null, null));
            } else if (column is SqlSubQueryColumn) {
                // A scalar sub-query must give exactly one column.
                MetadataQuery child = S();
                child.statement = ((SqlSubQueryExpression)((SqlSubQueryColumn)column).GetExpr()).GetQuery();
                ItemList2<MetaInfo> metas = new ColumnMetaReader(child).GetColumnMetaList();
                if (metas == null || metas.Count != 1) {
                    throw ErrorFactory.N("StatementAnalyze", "Unable to find the sub query column '{0}' in the table.", column.GetColumnName());
                }
                visitor.VisitRelation(Reader(), null, column, metas[0]);
            } else {
                throw ErrorFactory.N("StatementAnalyze", "Not Support the column type.");
            }
        }

        private ColumnMetaReader Reader() {
            if (reader == null) {
                reader = new ColumnMetaReader(this);
            }
            return reader;
        }

        private List<SqlTable> Tables() {
            if (tables == null) {
                SqlStatement select = statement;
                while (select is SqlSelectUnionStatement) {
                    select = ((SqlSelectUnionStatement)select).GetLeft();
                }
                if (!(select is SqlSelectStatement)) {
                    throw ErrorFactory.N("StatementAnalyze", "Not Support.");
                }
                tables = new List<SqlTable>();
                for (SqlTable table = select.GetTable(); table != null; table = table.HasJoin() ? table.GetJoin().GetTable() : null) {
                    tables.Add(table);
                }
            }
            return tables;
        }

        private SqlTable FindTable(string alias) {
            foreach (SqlTable table in Tables()) {
                if (StringUtil.TL(table.GetAlias(), alias)) {
                    return table;
                }
            }
            return null;
        }

        private ColumnInfo[] Columns(SqlTable table) {
            if (table.GetQuery() != null) {
                // A derived table's columns are those of its query, named through the table's alias.
                MetadataQuery child = S();
                child.statement = table.GetQuery();
                List<ColumnInfo> columns = new List<ColumnInfo>();
                foreach (MetaInfo meta in new ColumnMetaReader(child).GetColumnMetaList()) {
                    columns.Add(new MetaInfo(-1, null, null, table.GetAlias(), table.GetAlias(), meta.GetColumnAlias(), null, meta.GetDataType(), meta.GetBinaryDataType(), meta.GetColumnSize(), meta.GetPrecision(), meta.GetScale(), false, false, false, true, true, false, false, meta.GetDescription(), meta.GetReference(), InfoUtilities.CloneExtraInfo(meta)));
                }
                return columns.ToArray();
            }
            if (table.GetNestedJoin() != null) {
                return Columns(table.GetNestedJoin());
            }
            string key = table.GetCatalog() + "." + table.GetSchema() + "." + table.GetName();
            ColumnInfo[] infos;
            if (!cache.TryGetValue(key, out infos)) {
                infos = connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName()) ?? new ColumnInfo[0];
                cache[key] = infos;
            }
            return infos;
        }
    }
}
