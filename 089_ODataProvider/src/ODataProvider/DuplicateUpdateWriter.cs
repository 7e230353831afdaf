/*
 * Applies source rows to an existing destination table as one parameterised UPDATE per row,
 * setting the non-key columns and matching on the key columns. Transfer builds the statement with
 * BuildUpdateSql and parses it again to read its parameters. It then precomputes two index maps
 * that lead from each parameter to the result set column holding its value. Next it walks the
 * result set inside a transaction scope, under a lock on the object Provider.B() returns, which
 * the other writers also lock. For each row it fills the shared parameter collection, executes the
 * statement and sums the affected row counts. A failure on any row is logged, rolls the scope back
 * and is rethrown.
 */
namespace ODataProvider
{
    using System;
    /// <summary>
    /// The class to update rows in bulk to target table.
    /// </summary>
    internal sealed class DuplicateUpdateWriter
        : RowTransferBase
    {
        /// <summary>
        /// Constructs the object of the class.
        /// </summary>
        /// <param name="dataAccess">The DataAccess instance of source table of SELECT command.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="logCategory">The log category.</param>
        public DuplicateUpdateWriter(ChangeCaptureAccess dataAccess, EvdeFen.Sql.ILogger logger, int logCategory)
            : base(dataAccess, logger, logCategory)
        {
        }

        /// <summary>
        /// Update all rows of the <code>resultSet</code> to the table <code>tableDest</code>.
        /// </summary>
        /// <param name="resultSet">ResultSet of SELECT command.</param>
        /// <param name="tableDest">Destination table.</param>
        /// <param name="columns">The destination column list.(columns[].GetIsKey() indicates that if the column is key column or not.)</param>
        /// <param name="columnMaps">the column index map between the <code>rsSrc</code> columns and <code>tableDest</code> columns.</param>
        /// <param name="options">The options for bulk copy and comparison.</param>
        /// <returns>The update count.</returns>
        public override ValueBuffer Transfer(
            EvdeFen.Sql.IResultSet resultSet,
            EvdeFen.Sql.SqlTable tableDest,
            EvdeFen.Sql.ColumnInfo[] columns,
            int[] columnMaps,
            CacheOptions options)
        {
            // Created up front, so an empty result set still returns a buffer with nothing added
            // to Count.
            ValueBuffer ret = new ValueBuffer();
            lock (Provider.B())
            {
                string sql = BuildUpdateSql(tableDest, columns, columnMaps);
                // The built SQL is parsed again so the parameter list comes from the statement
                // itself, in the order the parser reports it, rather than in the order the columns
                // were added.
                EvdeFen.Sql.SqlParser parser = EvdeFen.Sql.SqlParser.Parse(sql);

                EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
                EvdeFen.Sql.RebuildOptions rebuildOptions = Provider.Mr();
                // Depending on Provider.Ma().R, each parameter is registered either under its
                // plain name or under the form GetValueAsNamedParameter gives for the rebuild
                // options; paramList always keeps the plain name for the matching below.
                bool enableParameters = Provider.Ma().R;
                ItemList2<string> paramList = new ItemList2<string>();
                foreach (EvdeFen.Sql.SqlValueExpression value in parser.GetStatement().GetParameterList())
                {
                    paramList.Add(value.GetParameterName());
                    parameters.Add(new EvdeFen.Sql.QueryParameter((enableParameters ? value.GetParameterName() : value.GetValueAsNamedParameter(rebuildOptions)), null));
                }

                EvdeFen.Sql.ColumnInfo[] srcColumns = resultSet.GetMetadata();

                // mapParamSrc[i] is the first index j into columnMaps for which StringUtil.d
                // accepts the i-th parameter name against "p" + columnMaps[j], or -1 when no index
                // is accepted.
                int[] mapParamSrc = new int[parameters.Size()];
                for (int i = 0; i < parameters.Size(); i++)
                {
                    string paramName = paramList.VI(i);
                    mapParamSrc[i] = -1;
                    for (int j = 0; j < columnMaps.Length; j++)
                    {
                        if (StringUtil.d(paramName, 1, ("p" + columnMaps[j]), 0))
                        {
                            mapParamSrc[i] = j;
                            break;
                        }
                    }
                }

                // mapReversed[d] is the result set position that FindColumnIndex gives for the
                // name of destination column d, using options.m; a value of -1 means the row
                // supplies no value for that column.
                int[] mapReversed = new int[columns.Length];
                for (int i = 0; i < columns.Length; i++)
                {
                    mapReversed[i] = SqlTableHelper2.FindColumnIndex(resultSet.GetMetadata(), columns[i].GetColumnName(), options.m);
                }

                // One query object is built here and reused for every row; only the parameter
                // values change between executions.
                EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(parser, 1);
                bool doTransResult = true;
                try
                {
                    SqlTableHelper2.BeginTransactionScope(Provider, true, options.u, Logger);
                    Provider.rY(tableDest, options);
                    while (resultSet.Next())
                    {
                        EvdeFen.Sql.IDataStatement stmt = null;
                        EvdeFen.Sql.IResultSet rs = null;
                        try
                        {
                            SqlStringBuilder paramSb = null;

                            // Each parameter follows a chain: parameter i, then columnMaps index j
                            // = mapParamSrc[i], then destination column columnMaps[j], then its
                            // result set position. For example, j = 1, columnMaps[1] = 1 and
                            // mapReversed[1] = 0 read column 0 of the current row.
                            for (int i = 0; i < mapParamSrc.Length; i++)
                            {
                                EvdeFen.Sql.QueryParameter param = parameters.Get(i);
                                int mapped = mapReversed[columnMaps[mapParamSrc[i]]];

                                object obj = null;
                                EvdeFen.Sql.ColumnInfo column = null;
                                // A destination column with no result set counterpart binds a null
                                // value and appears in the log as <UNKNOWN>.
                                if (mapped != -1)
                                {
                                    column = srcColumns[mapped];
                                    obj = resultSet.GetValue(mapped);
                                }

                                // The same QueryParameter objects are overwritten for every row,
                                // so no value carries over from the previous row.
                                param.SetValue(obj);
                                param.SetDataType(columns[mapParamSrc[i]].GetDataType());
                                if (Logger != null)
                                {
                                    if (paramSb == null) paramSb = new SqlStringBuilder();
                                    else paramSb.OGI(", ");

                                    if (column == null)
                                    {
                                        paramSb.OGI(ErrorMessages2.GetMessage("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[] { param.GetName(), "<UNKNOWN>", "<NULL>" }));
                                    }
                                    else
                                    {
                                        paramSb.OGI(ErrorMessages2.GetMessage("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[] { column.GetColumnName(), column.GetDataType(), (obj == null ? "<NULL>" : obj) }));
                                    }
                                }
                            }
                            if (Logger != null) Logger.Log(ChangeCaptureAccess.ano, LogModules.vA.H(Provider.MI()), ErrorMessages2.GetMessage("Prepared Parameters: {0}.", new object[] { paramSb.ToString() }));
                            stmt = Provider.CreateStatement(query);
                            rs = Provider.ExecuteQuery(stmt, parameters, 0);
                            // Count totals the rows the provider reports as affected, summed over
                            // all source rows.
                            ret.Count += rs.GetRowsAffected();
                        }
                        catch (System.Exception e)
                        {
                            // The error is logged and rethrown, so no later row is processed and
                            // the outer catch calls RollbackTransactionScope for the whole scope.
                            if (Logger != null) Logger.Log(2, LogModules.vA.H(Provider.MI()), "Updating duplicate row is failed. Error:{0}", new object[] { StringUtil.CJ(e) });
                            throw;
                        }
                        finally
                        {
                            if (rs != null)
                                rs.Close();
                            if (stmt != null)
                                stmt.Close();
                        }
                    }
                    Provider.rI(tableDest, options);
                    SqlTableHelper2.EndTransactionScope(Provider, true, options.u, Logger);
                }
                catch (System.Exception e)
                {
                    SqlTableHelper2.RollbackTransactionScope(Provider, true, options.u, Logger, e);
                    throw;
                }
                finally
                {
                    SqlTableHelper2.ReleaseConnection(Provider, doTransResult);
                }
                if (Logger != null) Logger.Log(5, LogModules.vA.H(Provider.MI()), "Updating duplicate row is successful. Effected Row: {0}", new object[] { ret.Count });
            }
            return ret;
        }

        /// <summary>
        /// Not used by this mode; the UPDATE query is built by <see cref="BuildUpdateSql"/>.
        /// </summary>
        /// <param name="tableDest">The destination table.</param>
        /// <param name="dataType">The data types of the destination columns.</param>
        /// <param name="columnMaps">The column index map between source result set and destination columns.</param>
        /// <param name="options">The options for CopyTable.</param>
        /// <returns>Always <code>null</code>.</returns>
        protected internal override string BuildInsertSql(
            EvdeFen.Sql.SqlTable tableDest,
            EvdeFen.Sql.ColumnInfo[] dataType,
            int[] columnMaps,
            CacheOptions options)
        {
            return null;
        }

        protected internal string BuildUpdateSql(EvdeFen.Sql.SqlTable tableDest, EvdeFen.Sql.ColumnInfo[] dataType, int[] columnMaps)
        {
            EvdeFen.Sql.SqlUpdateStatement stmt = new EvdeFen.Sql.SqlUpdateStatement();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            EvdeFen.Sql.SqlConditionNode criteria = null;
            for (int i = 0; i < columnMaps.Length; i++)
            {
                if (columnMaps[i] == -1) continue;
                EvdeFen.Sql.ColumnInfo columnInfo = dataType[columnMaps[i]];
                if (columnInfo.GetIsKey())
                {
                    EvdeFen.Sql.SqlCriteria keyCriteria = new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn(columnInfo.GetColumnName()), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@p" + columnMaps[i]));
                    if (criteria == null)
                    {
                        criteria = keyCriteria;
                    }
                    else
                    {
                        criteria = new EvdeFen.Sql.SqlCondition(criteria, EvdeFen.Sql.SqlLogicalOperator.And, keyCriteria);
                    }
                }
                else
                {
                    EvdeFen.Sql.SqlColumn c = new EvdeFen.Sql.SqlGeneralColumn(columnInfo.GetColumnName(), new EvdeFen.Sql.SqlValueExpression("@p" + columnMaps[i]));
                    columns.Add(c);
                }
            }
            stmt.SetColumns(columns);
            stmt.SetTable(tableDest);
            // If no mapped column is a key, criteria is still null when it is set here.
            stmt.SetCriteria(criteria);
            // The text comes from SqlBuilder rather than from the Provider.bq used by the other
            // writers, and Transfer parses it back.
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            builder.SetStatement(stmt);
            return builder.Build();
        }
    }
}
