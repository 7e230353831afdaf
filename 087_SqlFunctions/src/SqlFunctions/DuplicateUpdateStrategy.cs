/*
 * Updates existing target rows from a result set one row at a time, setting non-key columns and
 * matching on key columns. Transfer builds and parses the UPDATE once, maps each parsed parameter
 * to a position in indexes and each mapped target column to a result-set column. Then, for every
 * row, it fills the parameters, runs the statement and adds up the rows it affected. When the
 * options enable it, all rows run in one session transaction, which is committed after the last
 * row or rolled back on the first failure.
 */
using System;

using EvdeFen.Sql;
using SqlTextBuilder = SqlFunctions.TextBuilder;



namespace SqlFunctions
{
    internal sealed class DuplicateUpdateStrategy : BulkTransferBase
    {
        public DuplicateUpdateStrategy(RealDbDataAccessBase dataAccess, ILogger iLogger, int level) : base(dataAccess, iLogger, level)
        {
        }

        public override ValidationResult Transfer(IResultSet iResultSet, SqlTable table, ColumnInfo[] columns, int[] indexes, ParseOptions transferContext)
        {
            ValidationResult sQLTransferResult = new ValidationResult();

            lock (base.session.GetDbConnection())
            {
                // The statement is built and parsed once and reused for every row; only the
                // parameter values change.
                SqlParser sqlParser = SqlParser.Parse(this.BuildUpdateSql(table, columns, indexes));

                QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
                RebuildOptions rebuildOptions = base.session.CreateRebuildOptions();
                bool shouldQuoteIdentifier = base.session.ConfigureSettings().P;
                ItemList<string> array = new ItemList<string>();
                // array keeps the parameter names in parse order, parallel to
                // queryParameterCollection, so index i refers to the same parameter in both.
                foreach (SqlValueExpression sqlValueExpression in sqlParser.GetStatement().GetParameterList())
                {
                    array.Add(sqlValueExpression.GetParameterName());
                    // Depending on ConfigureSettings().P, the parameter is registered under its
                    // raw name or under the form GetValueAsNamedParameter gives for the session's
                    // rebuild options.
                    queryParameterCollection.Add(new QueryParameter(shouldQuoteIdentifier ? sqlValueExpression.GetParameterName() : sqlValueExpression.GetValueAsNamedParameter(rebuildOptions), null));
                }

                ColumnInfo[] metadata = iResultSet.GetMetadata();

                int[] array2 = new int[queryParameterCollection.Size()];
                for (int i = 0; i < queryParameterCollection.Size(); i++)
                {
                    string parameterName = array.hx(i);
                    array2[i] = -1;
                    for (int j = 0; j < indexes.Length; j++)
                    {
                        // Placeholders carry target column indexes rather than positions (see
                        // BuildUpdateSql), so the first j whose "p"+indexes[j] StringUtil.e
                        // accepts for the name is kept. With indexes {3,-1,0}, the parameter for
                        // column 3 maps to j=0 and the one for column 0 maps to j=2. A name that
                        // matches nothing stays at -1.
                        if (StringUtil.e(parameterName, 1, "p" + indexes[j], 0))
                        {
                            array2[i] = j;
                            break;
                        }
                    }
                }

                // array3 is indexed by target column number and holds the matching result-set
                // position, or -1 when FindColumnIndex finds no column of that name under the
                // isStrict setting.
                int[] array3 = new int[columns.Length];

                for (int num1 = 0; num1 < indexes.Length; num1++)
                {
                    if (indexes[num1] != -1)
                    {
                        array3[indexes[num1]] = TableOperations.FindColumnIndex(iResultSet.GetMetadata(), columns[indexes[num1]].GetColumnName(), transferContext.isStrict);
                    }
                }

                SQLQuery sQLQuery = new SQLQuery(sqlParser, 1);

                // When enabled, the transaction covers every row, so one failing row undoes the
                // updates already made for earlier rows.
                if (transferContext.enabled)
                {
                    base.session.BeginTransaction();
                }
                base.session.PreWrite(table);


                try
                {
                    while (iResultSet.Next())
                    {

                        IDataStatement dataStatement = null;
                        IResultSet resultSet = null;
                        try
                        {
                            try
                            {
                                SqlTextBuilder stringBuilder = null;
                                for (int j = 0; j < array2.Length; j++)
                                {
                                    // Parameters are filled in parse order j, going through array2
                                    // to the position in indexes and then through array3 to the
                                    // result-set column.
                                    QueryParameter queryParameter = queryParameterCollection.Get(j);

                                    int num2 = array3[indexes[array2[j]]];
                                    Object obj = null;
                                    ColumnInfo columnInfo = null;
                                    // When the target column has no match in the result set, the
                                    // parameter is still set, but to null.
                                    if (num2 != -1)
                                    {
                                        columnInfo = metadata[num2];
                                        obj = iResultSet.GetValue(num2);
                                    }

                                    queryParameter.SetValue(obj);
                                    // The data type comes from the target column, not from the
                                    // result-set metadata.
                                    queryParameter.SetDataType(columns[indexes[array2[j]]].GetDataType());

                                    if (logger != null)
                                    {
                                        // The description is built only when a logger exists, one
                                        // bracketed entry per parameter joined with commas.
                                        if (stringBuilder == null)
                                        {
                                            stringBuilder = new SqlTextBuilder();
                                        }
                                        else
                                        {
                                            stringBuilder.oS(", ");
                                        }
                                        if (columnInfo == null)
                                        {
                                            stringBuilder.oS(ProviderMessages.GetMessage("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new Object[]
                                            {
                                                       queryParameter.GetName(),
                                                       "<UNKNOWN>",
                                                       "<NULL>"
                                            }));
                                        }
                                        else
                                        {
                                            stringBuilder.oS(ProviderMessages.GetMessage("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new Object[]
                                            {
                                                       columnInfo.GetColumnName(),
                                                       columnInfo.GetDataType(),
                                                       (obj == null) ? "<NULL>" : obj
                                            }));
                                        }
                                    }
                                }

                                if (logger != null)
                                {
                                    logger.Log(RealDbDataAccessBase.DebugLogLevel, "[" + base.session.Mt() + "|Q-Id]\t[SQL |Transc] ", ProviderMessages.GetMessage("Prepared Parameters: {0}.", new Object[]
                                    {
                                               stringBuilder.ToString()
                                    }), "SQL ", "Transc");
                                }

                                dataStatement = base.session.CreateStatement(sQLQuery);
                                resultSet = base.session.ExecuteQuery(dataStatement, queryParameterCollection, 0);

                                // Affected counts are summed over all rows; nothing here checks
                                // for a row that updated zero target rows.
                                sQLTransferResult.Count += resultSet.GetRowsAffected();
                            }
                            catch (Exception exception)
                            {
                                if (logger != null)
                                {
                                    logger.Log(2, "", "[" + base.session.Mt() + "|Q-Id]\t[{1}|{2}] Updating duplicate row is failed. Error:{0}", new string[]
                                    {
                                               StringUtil.QA(exception),
                                               "SQL ",
                                               "Transc"
                                    }, "SQL ", "Transc");
                                }
                                // Rethrown so the outer handler rolls back and no further rows are
                                // processed.
                                throw;
                            }
                        }
                        finally
                        {
                            // The result set and the statement are closed for each row, even when
                            // execution fails.
                            if (resultSet != null)
                            {
                                resultSet.Close();
                            }
                            if (dataStatement != null)
                            {
                                dataStatement.Close();
                            }
                        }
                    }
                    if (transferContext.enabled)
                    {
                        base.session.CommitTransaction();
                    }
                }
                catch (Exception)
                {
                    if (transferContext.enabled)
                    {
                        base.session.RollbackTransaction();
                    }
                    throw;
                }
                if (logger != null)
                {
                    // Success is logged only after the commit, with the summed count.
                    logger.Log(5, "", "[" + base.session.Mt() + "|Q-Id]\t[{1}|{2}] Updating duplicate row is successful. Effected Row: {0}", new string[]
                    {
                               sQLTransferResult.Count + "",
                               "SQL ",
                               "Transc"
                    }, "SQL ", "Transc");
                }
            }
            return sQLTransferResult;
        }

        protected internal override string BuildInsertSql(SqlTable table, ColumnInfo[] columns, int[] indexes, ParseOptions transferContext)
        {
            return null;
        }

        protected internal string BuildUpdateSql(SqlTable table, ColumnInfo[] SqlTransferColumnInfo, int[] array)
        {
            SqlUpdateStatement sqlUpdateStatement = new SqlUpdateStatement();
            SqlCollection<SqlColumn> collection = new SqlCollection<SqlColumn>();
            SqlConditionNode sqlConditionNode = null;

            for (int i = 0; i < array.Length; i++)
            {
                // Each mapped column goes into the WHERE clause when GetIsKey is true (ANDed
                // left-deep), otherwise into the SET list. For example, array {3,-1,0} with column
                // 0 as the key gives SET col3=@p3 WHERE col0=@p0.
                if (array[i] != -1)
                {
                    ColumnInfo sqlTransferColumnInfo = SqlTransferColumnInfo[array[i]];
                    if (sqlTransferColumnInfo.GetIsKey())
                    {
                        SqlCriteria sqlCriteria = new SqlCriteria(new SqlGeneralColumn(sqlTransferColumnInfo.GetColumnName()), ComparisonType.EQUAL, new SqlValueExpression("@p" + array[i]));
                        if (sqlConditionNode == null)
                        {
                            sqlConditionNode = sqlCriteria;
                        }
                        else
                        {
                            sqlConditionNode = new SqlCondition(sqlConditionNode, SqlLogicalOperator.And, sqlCriteria);
                        }
                    }
                    else
                    {
                        SqlColumn sqlColumn = new SqlGeneralColumn(sqlTransferColumnInfo.GetColumnName(), new SqlValueExpression("@p" + array[i]));
                        collection.Add(sqlColumn);
                    }
                }
            }

            sqlUpdateStatement.SetColumns(collection);
            sqlUpdateStatement.SetTable(table);
            sqlUpdateStatement.SetCriteria(sqlConditionNode);

            // The text here comes from SqlBuilder rather than from the session's
            // BuildStatementText, which the other strategies use.
            SqlBuilder sql = SqlBuilder.CreateBuilder();
            sql.SetStatement(sqlUpdateStatement);

            return sql.Build();
        }
    }
}
