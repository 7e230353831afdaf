/*
 * Static helpers for table work through the data-access layer: comparing and finding column names,
 * turning column metadata into mapped data types, formatting values as text, and running create,
 * drop, rename, delete, copy and merge statements. Most statement helpers take one path: build a
 * statement object, render it to SQL text with a builder, parse that text into an SQLQuery,
 * execute it, and close the result set and statement in a finally block. MergeTableData differs by
 * assembling its MERGE text by hand from quoted identifiers. The three VerifyTransaction methods
 * share one branch layout over containsDdl, verify and the cache flag, and report each decision
 * through an optional logger.
 */
namespace DataAccess
{
    using System;
    using EvdeFen.Sql;
    using System.Collections.Generic;
    using System.Globalization;


    /// <summary>
    /// Holds no state: every member is static, so calls can come in any order and share nothing but
    /// their arguments.
    /// </summary>
    internal class TableHelper {

        public static bool ValuesEqual(string left, string right, bool caseSensitive) {
            // Case-sensitive path: string.Equals(string) is an ordinal compare, and the null
            // checks make two nulls equal and null versus non-null unequal, with no
            // NullReferenceException.
            if (caseSensitive) {
                if (left != null) {
                    return left.Equals(right);
                }
                return right == null;
            }
            // Case-insensitive path: the result is whatever StringUtil.Iq returns for the pair,
            // nulls included.
            return StringUtil.Iq(left, right);
        }

        /// <summary>
        /// Returns a new array of the same length and order; the input ColumnInfo objects are read
        /// but not replaced.
        /// </summary>
        public static ColumnInfo[] MapColumnTypes(ColumnInfo[] columns, RealDbDataAccess dataAccess) {
            ColumnInfo[] result = new ColumnInfo[columns.Length];
            for (int i = 0; i < columns.Length; i++) {
                ColumnInfo columnInfo = columns[i];
                // An alias, when present, wins over the real name, and the same holds for the
                // table alias in the next line, so the mapped column carries what the query
                // exposed.
                string name = ((columnInfo.GetColumnAlias() == null) ? columnInfo.GetColumnName() : columnInfo.GetColumnAlias());
                string tableAlias = ((columnInfo.GetTableAlias() == null) ? columnInfo.GetTableName() : columnInfo.GetTableAlias());
                string typeName = RealDbDataAccess.GetDbTypeName(columnInfo.GetDataType());
                // IsUnsigned is read from the column's extra info with false as the fallback and
                // feeds the data type lookup.
                bool isUnsigned = StringUtil.Id(columnInfo.GetExtraInfo("IsUnsigned"), false);
                DataTypeInfo2 dataType = dataAccess.FindDataType(typeName, columnInfo.GetColumnSize(), columnInfo.GetPrecision(), columnInfo.GetScale(), isUnsigned);
                // Index 1 of the type arguments is used as the size and index 2 as the precision
                // below.
                string[] typeArguments = RealDbDataAccess.GetTypeArguments(dataType, columnInfo.GetColumnSize(), columnInfo.GetPrecision(), columnInfo.GetScale());
                int length;
                int columnSize;
                int precision;
                // A "MAX" size marks the length, column size and precision all as -1 together.
                if (StringUtil.Iq("MAX", typeArguments[1])) {
                    length = -1;
                    columnSize = -1;
                    precision = -1;
                } else {
                    // Length and column size both come from the same argument, with -1 as the
                    // fallback when it can't be converted; for example an argument of "50" gives
                    // 50 for both.
                    length = StringUtil.Kh(typeArguments[1], -1);
                    columnSize = StringUtil.Kh(typeArguments[1], -1);
                    // A null or empty precision argument yields -1 without calling Kh.
                    precision = (StringUtil.IsNullOrEmpty(typeArguments[2]) ? -1 : StringUtil.Kh(typeArguments[2], -1));
                }
                // The extra info is a flat list of key then value, so a key found at index has its
                // value at index + 1.
                ItemList2<string> extraInfo = (ItemList2<string>)InfoUtilities.CloneExtraInfo(columnInfo);
                int index = extraInfo.IndexOf("SystemDataType");
                // An existing SystemDataType entry is passed to n with its value slot, so no
                // second key is appended; otherwise the key and value are added as a new pair at
                // the end.
                if (index > -1) {
                    extraInfo.n(index + 1, dataType.G);
                } else {
                    extraInfo.Add("SystemDataType");
                    extraInfo.Add(dataType.G);
                }
                index = extraInfo.IndexOf("IsUnsigned");
                // IsUnsigned is written back from the found data type rather than from the flag
                // read earlier, so the stored value follows the mapped type.
                if (index > -1) {
                    extraInfo.n(index + 1, RealDbDataAccess.IsUnsignedType(dataType.X).ToString() ?? "");
                } else {
                    extraInfo.Add("IsUnsigned");
                    extraInfo.Add(RealDbDataAccess.IsUnsignedType(dataType.X).ToString() ?? "");
                }
                // Ordinal, nullability, key, readonly and the other flags are carried over as they
                // were; only names, type, sizes and extra info change.
                result[i] = new ColumnInfo(columnInfo.GetOrdinal(), columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), tableAlias, name, dataType.f(), columnInfo.GetBinaryDataType(), length, columnSize, precision, columnInfo.GetIsDbGenerated(), columnInfo.GetIsOwnedByDB(), columnInfo.GetIsHidden(), columnInfo.GetIsNullable(), columnInfo.GetIsReadonly(), columnInfo.GetIsKey(), columnInfo.GetIsAutoIncrement(), columnInfo.GetDescription(), columnInfo.GetReference(), extraInfo);
            }
            return result;
        }

        /// <summary>
        /// Turns a cell value into display text; null becomes an empty string rather than throwing.
        /// </summary>
        public static string FormatValue(object value, CultureInfo culture, string dateFormat) {
            if (value == null) {
                return "";
            }
            // DateTime is checked before IFormattable because DateTime also implements
            // IFormattable, and only this branch applies dateFormat.
            if (value is DateTime) {
                return ((DateTime)value).ToString(dateFormat, culture);
            }
            if (value is IFormattable) {
                // A null format gives the general format in the given culture; for example 3.5
                // with a German culture gives "3,5".
                return ((IFormattable)value).ToString(null, culture);
            }
            return value.ToString();
        }

        /// <summary>
        /// Returns the zero-based position of the first matching column, or -1 when none matches.
        /// </summary>
        public static int FindColumnIndex(ColumnInfo[] columns, string name, bool caseSensitive) {
            int index = 0;
            foreach (ColumnInfo columnInfo in columns) {
                // When a column has an alias only the alias is compared, so a column whose real
                // name matches but whose alias differs is not found; for example name "id" with a
                // column "id" aliased "key" gives no match there.
                if (columnInfo.GetColumnAlias() != null) {
                    if (ValuesEqual(name, columnInfo.GetColumnAlias(), caseSensitive)) {
                        return index;
                    }
                }
                else if (ValuesEqual(name, columnInfo.GetColumnName(), caseSensitive)) {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Every column definition is forced to nullable before the table is created, so the new
        /// table accepts rows with missing values.
        /// </summary>
        public static void CreateTableFromColumns(ISessionAccess session, SqlTable table, ColumnInfo[] columns, string tableType, string commitType, ConnectionSettings settings) {
            SqlCollection<SqlColumnDefinition> collection = new SqlCollection<SqlColumnDefinition>();
            for (int i = 0; i < columns.Length; i++) {
                SqlColumnDefinition columnDefinition = ColumnDefinitionFactory.b(columns[i]);
                columnDefinition.IsNullable = true;
                // When settings.ash is 1 the key flag is also cleared on every definition.
                if (settings.ash == 1) {
                    columnDefinition.IsKey = false;
                }
                collection.Add(columnDefinition);
            }
            SqlCreateTableStatement sqlCreateTableStatement = new SqlCreateTableStatement((Dialect)null);
            sqlCreateTableStatement.SetTable(table);
            sqlCreateTableStatement.SetTableType(tableType);
            sqlCreateTableStatement.SetCommitType(commitType);
            sqlCreateTableStatement.SetColumnDefinition(collection);
            // The SQL text comes from the builder created for "Sqlite" and is then parsed back
            // into a query before it runs on the session.
            SQLQuery sQLQuery = new SQLQuery(SqlParser.Parse(SqlBuilder.CreateBuilder("Sqlite").Build(sqlCreateTableStatement)), 1);
            EvdeFen.Sql.IDataStatement dataStatement = null;
            EvdeFen.Sql.IResultSet resultSet = null;
            // The result set is closed before the statement, and close errors are swallowed so
            // they can't hide an exception thrown by the query itself.
            try {
                dataStatement = session.CreateStatement(sQLQuery);
                resultSet = session.ExecuteQuery(dataStatement, new QueryParameterCollection(), 0);
            }
            finally {
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    }
                    catch (Exception) {
                    }
                }
                if (dataStatement != null) {
                    try {
                        dataStatement.Close();
                    }
                    catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Any exception from GetColumns is taken to mean the table is missing, as is a null or
        /// empty column array, so a table that can't be read also reports false.
        /// </summary>
        public static bool TableExists(IDataAccess dataAccess, SqlTable table) {
            ColumnInfo[] columns;
            try {
                columns = dataAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
            }
            catch (Exception) {
                return false;
            }
            if (columns != null && columns.Length != 0) {
                return true;
            }
            return false;
        }

        public static void DropTable(IDataAccess dataAccess, SqlTable table) {
            SqlDropStatement statement = new SqlDropStatement((Dialect)null);
            statement.SetTable(table);
            // Unlike CreateTableFromColumns this uses the builder from CreateBuilder() with no
            // name argument; the same holds for the rename, delete, copy and merge helpers except
            // merge, which builds its text by hand.
            EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            sqlBuilder.SetStatement(statement);
            EvdeFen.Sql.SQLQuery sQLQuery = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sqlBuilder.Build()), 1);
            EvdeFen.Sql.IDataStatement dataStatement = null;
            EvdeFen.Sql.IResultSet resultSet = null;
            try {
                dataStatement = dataAccess.CreateStatement(sQLQuery);
                resultSet = dataAccess.ExecuteQuery(dataStatement, new EvdeFen.Sql.QueryParameterCollection(), 0);
            }
            finally {
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    }
                    catch (Exception) {
                    }
                }
                if (dataStatement != null) {
                    try {
                        dataStatement.Close();
                    }
                    catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// The target keeps its schema only when the connection has a schema property, the new
        /// table names a schema, and StringUtil.Iq returns false for the two; otherwise only the
        /// bare name is used.
        /// </summary>
        public static void RenameTable(RealDbDataAccess dataAccess, SqlTable table, SqlTable newTable) {
            SqlTable renamedTable = null;
            string text = dataAccess.GetSchemaProperty();
            if (text != null && newTable.GetSchema() != null && !StringUtil.Iq(text, newTable.GetSchema())) {
                renamedTable = newTable;
            } else {
                renamedTable = new SqlTable(newTable.GetName());
            }
            SqlAlterTableStatement sqlAlterTableStatement = new SqlAlterTableStatement((Dialect)null);
            ReNameTableAction alterTableAction = new ReNameTableAction(renamedTable);
            sqlAlterTableStatement.SetAlterTableAction(alterTableAction);
            sqlAlterTableStatement.SetTable(table);
            EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            sqlBuilder.SetStatement(sqlAlterTableStatement);
            EvdeFen.Sql.SQLQuery sQLQuery = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sqlBuilder.Build()), 1);
            EvdeFen.Sql.IDataStatement dataStatement = null;
            EvdeFen.Sql.IResultSet resultSet = null;
            try {
                dataStatement = dataAccess.CreateStatement(sQLQuery);
                resultSet = dataAccess.ExecuteQuery(dataStatement, new EvdeFen.Sql.QueryParameterCollection(), 0);
            }
            finally {
                // Close calls here sit outside try blocks, so an exception from closing leaves the
                // finally block and propagates to the caller.
                if (resultSet != null) {
                    resultSet.Close();
                }
                if (dataStatement != null) {
                    dataStatement.Close();
                }
            }
        }

        /// <summary>
        /// Only the table is set on the delete statement and no condition is added, so the
        /// statement covers every row of that table.
        /// </summary>
        public static void DeleteAllRows(RealDbDataAccess dataAccess, SqlTable table) {
            SqlDeleteStatement statement = new SqlDeleteStatement((Dialect)null);
            statement.SetTable(table);
            EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            sqlBuilder.SetStatement(statement);
            EvdeFen.Sql.SQLQuery sQLQuery = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sqlBuilder.Build()), 1);
            EvdeFen.Sql.IDataStatement dataStatement = null;
            EvdeFen.Sql.IResultSet resultSet = null;
            try {
                dataStatement = dataAccess.CreateStatement(sQLQuery);
                resultSet = dataAccess.ExecuteQuery(dataStatement, new EvdeFen.Sql.QueryParameterCollection(), 0);
            }
            finally {
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    }
                    catch (Exception) {
                    }
                }
                if (dataStatement != null) {
                    try {
                        dataStatement.Close();
                    }
                    catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// The column list is read from the source, and the same collection serves as the INSERT
        /// column list and the SELECT list, producing INSERT INTO target (cols) SELECT cols FROM
        /// source.
        /// </summary>
        public static void CopyTableData(RealDbDataAccess dataAccess, SqlTable source, SqlTable target) {
            ColumnInfo[] columns = dataAccess.GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName(), null);
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            // Real column names are used, not aliases, so the target must have columns with those
            // same names.
            for (int i = 0; i < columns.Length; i++) {
                EvdeFen.Sql.SqlGeneralColumn value = new EvdeFen.Sql.SqlGeneralColumn(columns[i].GetColumnName());
                sqlCollection.Add(value);
            }
            SqlSelectStatement sqlSelectStatement = new SqlSelectStatement((Dialect)null);
            sqlSelectStatement.SetColumns(sqlCollection);
            sqlSelectStatement.SetTable(source);
            SqlInsertStatement sqlInsertStatement = new SqlInsertStatement((Dialect)null);
            sqlInsertStatement.SetTable(target);
            sqlInsertStatement.SetColumns(sqlCollection);
            sqlInsertStatement.SetSelect(sqlSelectStatement);
            EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            sqlBuilder.SetStatement(sqlInsertStatement);
            EvdeFen.Sql.SQLQuery sQLQuery = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sqlBuilder.Build()), 1);
            EvdeFen.Sql.IDataStatement iDataStatement = null;
            EvdeFen.Sql.IResultSet resultSet = null;
            try {
                iDataStatement = dataAccess.CreateStatement(sQLQuery);
                resultSet = dataAccess.ExecuteQuery(iDataStatement, new EvdeFen.Sql.QueryParameterCollection(), 0);
            }
            finally {
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    }
                    catch (Exception) {
                    }
                }
                if (iDataStatement != null) {
                    try {
                        iDataStatement.Close();
                    }
                    catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Builds MERGE text from the given columns, with the target aliased D and the source
        /// aliased S, and runs it in one statement.
        /// </summary>
        public static void MergeTableData(RealDbDataAccess dataAccess, SqlTable source, ColumnInfo[] columns, SqlTable target, ConnectionSettings settings) {
            string sourceName = dataAccess.GetQuotedTableName(source);
            string sourceAlias = "S";
            string targetName = dataAccess.GetQuotedTableName(target);
            string targetAlias = "D";
            TextBuffer keyCondition = new TextBuffer();
            TextBuffer columnCondition = new TextBuffer();
            TextBuffer updateSet = new TextBuffer();
            TextBuffer insertColumns = new TextBuffer();
            TextBuffer insertValues = new TextBuffer();
            bool isKey = false;
            ColumnInfo[] array = columns;
            // Each column goes into exactly one of keyCondition or columnCondition, and every
            // column also goes into the insert column and value lists.
            foreach (ColumnInfo columnInfo in array) {
                string sourceColumn = dataAccess.QuoteIdentifier(columnInfo.GetColumnName());
                string targetColumn = sourceColumn;
                isKey = false;
                // Which columns count as match columns depends on IsMatchColumn, so settings can
                // choose names instead of the key flags.
                if (IsMatchColumn(columnInfo, settings)) {
                    if (keyCondition.GetLength() > 0) {
                        keyCondition.Append(" AND ");
                    }
                    keyCondition.Append(targetAlias).Append(".").Append(targetColumn);
                    keyCondition.Append("=");
                    keyCondition.Append(sourceAlias).Append(".").Append(sourceColumn);
                    isKey = true;
                } else {
                    if (columnCondition.GetLength() > 0) {
                        columnCondition.Append(" AND ");
                    }
                    columnCondition.Append(targetAlias).Append(".").Append(targetColumn);
                    columnCondition.Append("=");
                    columnCondition.Append(sourceAlias).Append(".").Append(sourceColumn);
                }
                // Only non-match columns are written to the UPDATE SET list, so match columns are
                // never overwritten on a matched row.
                if (!isKey) {
                    if (updateSet.GetLength() > 0) {
                        updateSet.Append(", ");
                    }
                    updateSet.Append(targetAlias).Append(".").Append(targetColumn);
                    updateSet.Append("=");
                    updateSet.Append(sourceAlias).Append(".").Append(sourceColumn);
                }
                if (insertColumns.GetLength() > 0) {
                    insertColumns.Append(", ");
                }
                insertColumns.Append(targetColumn);
                if (insertValues.GetLength() > 0) {
                    insertValues.Append(", ");
                }
                insertValues.Append(sourceAlias).Append(".").Append(sourceColumn);
            }
            // When capabilities.asm is set and settings.asi lists names, the ON condition is
            // rebuilt from those names alone, replacing whatever key condition the column loop
            // produced.
            if (dataAccess.capabilities.asm && settings.asi != null) {
                keyCondition = new TextBuffer();
                string[] matchColumns = settings.asi;
                foreach (string matchColumn in matchColumns) {
                    string sourceColumn = dataAccess.QuoteIdentifier(matchColumn);
                    string targetColumn = sourceColumn;
                    if (keyCondition.GetLength() > 0) {
                        keyCondition.Append(" AND ");
                    }
                    keyCondition.Append(targetAlias).Append(".").Append(targetColumn);
                    keyCondition.Append("=");
                    keyCondition.Append(sourceAlias).Append(".").Append(sourceColumn);
                }
            }
            TextBuffer mergeSql = new TextBuffer();
            // For columns Id (match) and Name, this yields ON (D.Id=S.Id) WHEN MATCHED THEN UPDATE
            // SET D.Name=S.Name WHEN NOT MATCHED THEN INSERT (Id, Name) VALUES (S.Id, S.Name),
            // with names in quoted form.
            mergeSql.Append("MERGE INTO ").Append(targetName).Append(" AS ")
                .Append(targetAlias)
                .Append(" USING ")
                .Append(" ")
                .Append(sourceName)
                .Append(" AS ")
                .Append(sourceAlias)
                .Append(" ON (")
                .Append((keyCondition.GetLength() > 0) ? keyCondition : columnCondition)
                .Append(")")
                .Append((updateSet.GetLength() > 0) ? (" WHEN MATCHED THEN UPDATE SET " + updateSet) : "")
                .Append(" WHEN NOT MATCHED THEN")
                .Append(" INSERT (")
                .Append(insertColumns)
                .Append(")")
                .Append(" VALUES (")
                .Append(insertValues)
                .Append(");");
            EvdeFen.Sql.SQLQuery squery = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(mergeSql.ToString()), 1);
            EvdeFen.Sql.IDataStatement dataStatement = null;
            EvdeFen.Sql.IResultSet resultSet = null;
            try {
                dataStatement = dataAccess.CreateStatement(squery);
                resultSet = dataAccess.ExecuteQuery(dataStatement, new EvdeFen.Sql.QueryParameterCollection(), 0);
            }
            finally {
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    }
                    catch (Exception) {
                    }
                }
                if (dataStatement != null) {
                    try {
                        dataStatement.Close();
                    }
                    catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the order given by indexes and skips entries of -1; for indexes {2, -1, 0} the
        /// result is columns[2] then columns[0], and a repeated index repeats the column.
        /// </summary>
        public static ColumnInfo[] SelectColumns(ColumnInfo[] columns, int[] indexes) {
            System.Collections.Generic.List<ColumnInfo> list = new System.Collections.Generic.List<ColumnInfo>();
            for (int i = 0; i < indexes.Length; i++) {
                if (indexes[i] != -1) {
                    // Any index other than -1 that falls outside the array throws
                    // IndexOutOfRangeException.
                    list.Add(columns[indexes[i]]);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Maps 2 and 1002 to 10, 10 and 1010 to 11, and 11, 1011 and 1012 to 12; every other code
        /// is returned unchanged.
        /// </summary>
        public static int MapDataTypeCode(int dataType) {
            switch (dataType) {
                case 2:
                case 1002:
                    return 10;
                case 10:
                case 1010:
                    return 11;
                case 11:
                case 1011:
                    return 12;
                case 1012:
                    return 12;
                default:
                    return dataType;
            }
        }

        /// <summary>
        /// When settings.W is 1, a column matches only if its real name is in settings.asi
        /// according to StringUtil.Iq, and a null list means no column matches; otherwise the
        /// column's own key flag decides.
        /// </summary>
        public static bool IsMatchColumn(ColumnInfo column, ConnectionSettings settings) {
            if (settings.W == 1) {
                string columnName = column.GetColumnName();
                if (settings.asi != null) {
                    string[] matchColumns = settings.asi;
                    foreach (string text in matchColumns) {
                        if (StringUtil.Iq(columnName, text)) {
                            return true;
                        }
                    }
                }
                return false;
            }
            return column.GetIsKey();
        }

        /// <summary>
        /// With verify false nothing changes on the connection; the call only logs and returns.
        /// </summary>
        public static void BeginVerifyTransaction(RealDbDataAccess dataAccess, bool containsDdl, bool verify, ILogger logger) {
            if (!verify) {
                if (logger != null) {
                    logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(dataAccess.GetUserName()).WithPayload("[Temporary Table Mode]"), "Skin verify.");
                }
                return;
            }
            bool skipped = false;
            // For DDL work the cache flag decides: when set, a transaction is started if none is
            // open; when not set, any open transaction is committed, none is started, and the DDL
            // runs outside a transaction.
            if (containsDdl) {
                if (dataAccess.GetCache().ass) {
                    if (dataAccess.GetTransaction() == null) {
                        dataAccess.BeginTransaction();
                    }
                } else {
                    if (dataAccess.GetTransaction() != null) {
                        dataAccess.CommitTransaction();
                    }
                    skipped = true;
                }
            } else if (dataAccess.GetTransaction() == null) {
                dataAccess.BeginTransaction();
            }
            if (logger != null) {
                logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(dataAccess.GetUserName()).WithPayload("[Table ContainsDDL]"), skipped ? "Commit and skip begin transaction." : "Verify and begin transaction.");
            }
        }

        /// <summary>
        /// Uses the same containsDdl and verify tests as BeginVerifyTransaction, so passing the
        /// same values to both gives matching branches.
        /// </summary>
        public static void CommitVerifyTransaction(RealDbDataAccess dataAccess, bool containsDdl, bool verify, ILogger logger) {
            if (!verify) {
                if (logger != null) {
                    logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(dataAccess.GetUserName()).WithPayload("[Table ContainsDDL]"), "Skin verify.");
                }
                return;
            }
            bool skipped = false;
            if (containsDdl) {
                // With the cache flag set for DDL work, or without DDL, an open transaction is
                // committed and no transaction means no call.
                if (dataAccess.GetCache().ass) {
                    if (dataAccess.GetTransaction() != null) {
                        dataAccess.CommitTransaction();
                    }
                } else {
                    if (dataAccess.GetTransaction() == null) {
                        dataAccess.CommitTransaction();
                    }
                    skipped = true;
                }
            } else if (dataAccess.GetTransaction() != null) {
                dataAccess.CommitTransaction();
            }
            if (logger != null) {
                logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(dataAccess.GetUserName()).WithPayload("[Table ContainsDDL]"), skipped ? "Skip commit transaction" : "Commit transaction.");
            }
        }

        /// <summary>
        /// The incoming error is logged at error level first, before the verify check, so it is
        /// recorded even when the transaction is left alone.
        /// </summary>
        public static void RollbackVerifyTransaction(RealDbDataAccess dataAccess, bool containsDdl, bool verify, ILogger logger, Exception error) {
            if (logger != null) {
                logger.Log(RealDbDataAccess.errorLogLevel, LogEntry2.SqlBulk.WithChannel(dataAccess.GetUserName()).WithPayload("[Table ContainsDDL]"), StringUtil.sw(error));
            }
            if (!verify) {
                if (logger != null) {
                    logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(dataAccess.GetUserName()).WithPayload("[Table ContainsDDL]"), "Skin verify.");
                }
                return;
            }
            bool skipped = false;
            // Rollback failures are caught and logged here instead of being thrown, so the
            // caller's own handling of the original error goes on.
            try {
                if (containsDdl) {
                    // With the cache flag set for DDL work, or without DDL, only an open
                    // transaction is rolled back.
                    if (dataAccess.GetCache().ass) {
                        if (dataAccess.GetTransaction() != null) {
                            dataAccess.RollbackTransaction();
                        }
                    } else {
                        if (dataAccess.GetTransaction() == null) {
                            dataAccess.RollbackTransaction();
                        }
                        skipped = true;
                    }
                } else if (dataAccess.GetTransaction() != null) {
                    dataAccess.RollbackTransaction();
                }
                if (logger != null) {
                    logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(dataAccess.GetUserName()).WithPayload("[Table ContainsDDL]"), skipped ? "Skip rollback transaction" : "Rollback transaction.");
                }
            }
            catch (Exception rollbackError) {
                if (logger != null) {
                    logger.Log(RealDbDataAccess.errorLogLevel, LogEntry2.SqlBulk.WithChannel(dataAccess.GetUserName()).WithPayload("[Table ContainsDDL]"), "Unable to rollback transaction. Error: " + StringUtil.sw(rollbackError));
                }
            }
        }

        public static void NoOpHook(RealDbDataAccess dataAccess, bool flag) {
        }
    }

    internal class EmptyHelper
    {
    }
}
