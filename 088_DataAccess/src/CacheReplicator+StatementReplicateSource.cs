/*
 * Replicates the result of a SQL statement into a cache table, either from a REPLICATE with its
 * own cache statement or from the wildcard select built for a prefixed table. Reset loads column
 * metadata for every table in the statement into a map keyed by lowercase name, and normalizes the
 * selected columns and the result table name. GetKeyColumn picks the time column by walking the
 * statement's tables and the provider's candidate columns, and reads metadata through
 * GetSourceDefinition.
 */
using System;
using EvdeFen.Sql;
namespace DataAccess
{
    internal sealed partial class CacheReplicator
    {
        internal sealed class StatementReplicateSource : ReplicateSource
        {
            private SqlStatement sourceStatement;
            private KeyValueMap<string, ColumnInfoCollection> sourceColumns;

            /// <summary>
            /// Table holds only the given name; the tables actually read come from the statement.
            /// </summary>
            public StatementReplicateSource(CacheReplicator replicator, string tableName, SqlStatement statement)
                : base(replicator, new SqlTable(tableName))
            {
                sourceStatement = statement;
            }

            /// <summary>
            /// Metadata and normalized columns are rebuilt on each call; base.Reset then clears the
            /// counters and the cached key column.
            /// </summary>
            public override void Reset()
            {
                sourceColumns = owner.GetSourceColumns(sourceStatement);
                columns = new SqlCollection<SqlColumn>();
                foreach (SqlColumn item in sourceStatement.GetColumns())
                {
                    columns.Add(NormalizeColumn((SqlColumn)item.Clone()));
                }
                ResultTable = NormalizeTable(Statement.GetTable());
                base.Reset();
            }

            /// <summary>
            /// Column exclusion has no effect on statement sources.
            /// </summary>
            public override void ExcludeColumn(string columnName)
            {
            }

            /// <summary>
            /// A select over several tables has no single source table, so null is returned and
            /// CreateDeletedQuery skips deletes.
            /// </summary>
            public override SqlTable GetSourceTable()
            {
                if (sourceStatement is SqlSelectStatement && ((SqlSelectStatement)sourceStatement).GetTables().Size() > 1)
                {
                    return null;
                }
                return sourceStatement.GetTable();
            }

            public override SqlStatement GetSourceStatement()
            {
                return sourceStatement;
            }

            public override SqlTable GetResultTable()
            {
                return ResultTable;
            }

            /// <summary>
            /// For each table, the candidates that table has are taken in order, and the first one
            /// found decides that table's result. A pseudo column is used directly, qualified by
            /// table when there are several tables. A column the statement selects is used under
            /// its resolved name. Any other candidate is used only if a wildcard covers that table.
            /// Every branch stops the candidate loop for that table, even one that sets nothing.
            /// Later tables still run and can overwrite keyColumn. NoTimeColumn is the fallback.
            /// </summary>
            public override SqlColumn GetKeyColumn()
            {
                if (keyColumn == null)
                {
                    SqlCollection<SqlTable> sqlCollection;
                    SqlStatement sqlStatement = GetSourceStatement();
                    if (sqlStatement is SqlSelectStatement)
                    {
                        sqlCollection = ((SqlSelectStatement)sqlStatement).GetTables();
                    }
                    else
                    {
                        sqlCollection = new SqlCollection<SqlTable>();
                        sqlCollection.Add(sqlStatement.GetTable());
                    }
                    foreach (SqlTable item in sqlCollection)
                    {
                        SqlTable table = item;
                        string[] array = ProviderHelpers.GetReplicationTimeCheckColumns((IDataConnection)owner.Connection, table, (ILogger)logger);
                        ColumnInfoCollection columnSet = GetSourceDefinition(table);
                        string[] array2 = array;
                        foreach (string text in array2)
                        {
                            if (!columnSet.g(text))
                            {
                                continue;
                            }
                            bool flag = false;
                            try
                            {
                                flag = StringUtil.Id(columnSet.GetExtraInfo2(text, "IsPseudoColumn"), false);
                            }
                            catch (Exception ex)
                            {
                                if (logger != null)
                                {
                                    logger.Log(2, LogEntry2.SqlTransaction.WithChannel(owner.Connection.ii()), StringUtil.sw(ex), Array.Empty<object>());
                                }
                            }
                            if (flag)
                            {
                                try
                                {
                                    string columnName = columnSet.Y(text);
                                    keyColumn = new SqlGeneralColumn((sqlCollection.Size() > 1) ? table : null, columnName);
                                }
                                catch (ProviderException ex2)
                                {
                                    if (logger != null)
                                    {
                                        logger.Log(2, LogEntry2.SqlTransaction.WithChannel(owner.Connection.ii()), StringUtil.sw(ex2), Array.Empty<object>());
                                    }
                                }
                                break;
                            }
                            SqlColumn resolvedColumn = sqlStatement.GetResolvedColumn(table.GetAlias(), text);
                            if (resolvedColumn != null)
                            {
                                keyColumn = new SqlGeneralColumn(resolvedColumn.GetColumnName());
                                break;
                            }
                            if (!HasWildcardFor(sqlStatement, table))
                            {
                                break;
                            }
                            try
                            {
                                string columnName2 = columnSet.Y(text);
                                keyColumn = new SqlGeneralColumn((sqlCollection.Size() > 1) ? table : null, columnName2);
                            }
                            catch (ProviderException ex3)
                            {
                                if (logger != null)
                                {
                                    logger.Log(2, LogEntry2.SqlTransaction.WithChannel(owner.Connection.ii()), StringUtil.sw(ex3), Array.Empty<object>());
                                }
                            }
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

            /// <summary>
            /// Looks up by lowercase table name. GetSourceColumns keys the map by lowercase valid
            /// name, and this returns null for a table that is not there.
            /// </summary>
            protected override ColumnInfoCollection GetSourceDefinition(SqlTable table)
            {
                string text = table.GetName().ToLower();
                if (sourceColumns.ContainsKey(text))
                {
                    return sourceColumns.J(text);
                }
                return null;
            }

            /// <summary>
            /// True for an unqualified wildcard, or for a qualified one whose table resolves to the
            /// same name as table under StringUtil.Iq.
            /// </summary>
            private bool HasWildcardFor(SqlStatement statement, SqlTable table)
            {
                foreach (SqlColumn column in statement.GetColumns())
                {
                    if (column is SqlWildcardColumn)
                    {
                        SqlTable columnTable = column.GetTable();
                        if (columnTable == null)
                        {
                            return true;
                        }
                        if (StringUtil.Iq(statement.GetResolvedTable(columnTable.GetName()).GetName(), table.GetName()))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
    }
}
