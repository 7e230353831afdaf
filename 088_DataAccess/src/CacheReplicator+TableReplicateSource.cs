/*
 * Replicates a whole table into a cache table with the same bare name, case-normalized. Reset
 * loads the table's column metadata and qualifies its name. It then builds a SELECT of either a
 * wildcard or, when the replicate statement excludes columns, each non-pseudo column, so
 * ExcludeColumn can later remove entries. The time key is the first provider candidate column
 * found in the table's metadata.
 */
using EvdeFen.Sql;
namespace DataAccess
{
    internal sealed partial class CacheReplicator
    {
        internal sealed class TableReplicateSource : ReplicateSource
        {
            private ColumnInfoCollection columnInfos;
            private SqlSelectStatement selectStatement;

            /// <summary>
            /// Gets its own replicate statement naming this table. Options and column definitions
            /// are copied from the parsed statement, so every table in a multi-table replicate
            /// shares them.
            /// </summary>
            public TableReplicateSource(CacheReplicator replicator, SqlTable table)
                : base(replicator, table)
            {
                Statement = new SqlReplicateStatement(null);
                Statement.SetTable(table);
                Statement.SetOptions(replicator.GetParser().GetReplicate().GetOptions());
                Statement.SetColumnDefinitions(replicator.GetParser().GetReplicate().GetColumnDefinitions());
            }

            public override void Reset()
            {
                columnInfos = owner.GetTableColumns(Table);
                QualifiedTable = QualifyTable(Table);
                columns = new SqlCollection<SqlColumn>();
                // A wildcard holds no named columns for FindColumn to match, so exclusions need
                // the explicit column list.
                if (((SqlReplicateStatement)owner.GetParser().GetStatement()).GetExcludedColumns().Count == 0)
                {
                    columns.Add(NormalizeColumn(new SqlWildcardColumn()));
                }
                else
                {
                    ColumnInfo[] array = columnInfos.GetCount();
                    foreach (ColumnInfo columnInfo in array)
                    {
                        if (!StringUtil.Id(columnInfo.GetExtraInfo("IsPseudoColumn"), false))
                        {
                            columns.Add(NormalizeColumn(new SqlGeneralColumn(QualifyTable(Table), columnInfo.GetColumnName())));
                        }
                    }
                }
                selectStatement = new SqlSelectStatement(null);
                selectStatement.SetTable(QualifiedTable);
                selectStatement.SetColumns(columns);
                ResultTable = NormalizeTable(new SqlTable(Table.GetName()));
                base.Reset();
            }

            public override void ExcludeColumn(string columnName)
            {
                SqlColumn sqlColumn = FindColumn(columnName);
                if (sqlColumn != null)
                {
                    columns.Remove(sqlColumn);
                }
            }

            public override SqlTable GetSourceTable()
            {
                return QualifiedTable;
            }

            public override SqlStatement GetSourceStatement()
            {
                return selectStatement;
            }

            public override SqlTable GetResultTable()
            {
                return ResultTable;
            }

            public override SqlColumn GetKeyColumn()
            {
                if (keyColumn == null)
                {
                    // Candidates are tried in order, and the first one in the metadata becomes the
                    // key; NoTimeColumn is used when none match. This relies on replicationLogger,
                    // which RefreshTable sets before sources are created.
                    string[] array = ProviderHelpers.GetReplicationTimeCheckColumns((IDataConnection)owner.Connection, Table, owner.replicationLogger);
                    ColumnInfoCollection columnSet = GetSourceDefinition(null);
                    string[] array2 = array;
                    foreach (string text in array2)
                    {
                        if (columnSet.g(text))
                        {
                            keyColumn = new SqlGeneralColumn(text);
                            break;
                        }
                    }
                    if (keyColumn == null)
                    {
                        keyColumn = CacheReplicator.NoTimeColumn;
                    }
                }
                return keyColumn;
            }

            protected override ColumnInfoCollection GetSourceDefinition(SqlTable table)
            {
                return columnInfos;
            }

            /// <summary>
            /// Returns the first column whose name matches under StringUtil.Iq, or null when none
            /// does.
            /// </summary>
            private SqlColumn FindColumn(string columnName)
            {
                foreach (SqlColumn item in columns)
                {
                    if (StringUtil.Iq(columnName, item.GetColumnName()))
                    {
                        return item;
                    }
                }
                return null;
            }
        }
    }
}
