/*
 * Static helpers that remap source column metadata into new ColumnInfo objects, find and select
 * columns, and run schema and data statements against a connection or ChangeCaptureAccess. These
 * statements are create, drop, rename, delete, insert-select and a hand-built MERGE. Most
 * statement helpers follow one pattern: build a statement object, turn it into SQL text with
 * SqlBuilder, parse that text back with SqlParser into a SQLQuery, execute it with an empty
 * parameter collection, then close the result set before the statement in a finally block.
 * IsKeyColumn, driven by CacheOptions, decides which columns MergeTableData matches on. Three
 * transaction helpers begin, commit or roll back around table work, depending on two flags and on
 * what Mh() returns, and log each decision.
 */
using System;
using System.Globalization;

namespace ODataProvider
{
    internal class SqlTableHelper2
    {
        /// <summary>
        /// With e true, the comparison uses string.Equals, so a null a equals only a null b.
        /// Otherwise the whole decision is left to StringUtil.TL. FindColumnIndex passes its flag
        /// straight through here.
        /// </summary>
        public static bool NameEquals(string a, string b, bool e) {
            if (e)
                return (a == null) ? (b == null) : a.Equals(b);
            return StringUtil.TL(a, b);
        }

        /// <summary>
        /// Returns a new array of the same length and order as a. Each entry keeps the ordinal,
        /// catalog, schema, flags, description and reference of its source column. It takes a name,
        /// table name, type, sizes and extra info derived through b.
        /// </summary>
        public static EvdeFen.Sql.ColumnInfo[] ConvertColumns(EvdeFen.Sql.ColumnInfo[] a, ChangeCaptureAccess b) {
            EvdeFen.Sql.ColumnInfo[] columnInfo = new EvdeFen.Sql.ColumnInfo[a.Length];
            for (int i = 0; i < a.Length; i++) {
                EvdeFen.Sql.ColumnInfo info = a[i];
                // For both the column and the table, the alias wins over the real name when it is
                // present. The chosen value is passed through b.Z before use.
                String name = b.Z((info.GetColumnAlias() == null) ? info.GetColumnName() : info.GetColumnAlias());
                String tableName = b.Z((info.GetTableAlias() == null) ? info.GetTableName() : info.GetTableAlias());

                String typeName = null;
                typeName = ChangeCaptureAccess.KL(info.GetDataType());
                bool isUnsigned = StringUtil.Tx(info.GetExtraInfo("IsUnsigned"), false);
                // The type name, source size, precision, scale and the IsUnsigned extra flag (with
                // false as Tx's fallback) are handed to b.U to pick the mapping. X then yields a
                // string array, and this loop reads only its elements 1 and 2.
                TypeMapping rgData = b.U(typeName, info.GetColumnSize(), info.GetPrecision(), info.GetScale(), isUnsigned);
                String[] rgStr = ChangeCaptureAccess.X(rgData, info.GetColumnSize(), info.GetPrecision(), info.GetScale());
                int columnSize;
                int precision;
                int scale;

                // When element 1 matches "MAX" under TL, column size, precision and scale are all
                // set to -1.
                if (StringUtil.TL("MAX", rgStr[1])) {
                    columnSize = -1;
                    precision = -1;
                    scale = -1;
                } else {
                    // Column size and precision are both taken from element 1 through Tk with
                    // fallback -1, so they always receive the same value. Scale is -1 when Nm
                    // holds for element 2; otherwise Tk is applied to element 2 in the same way.
                    columnSize = StringUtil.Tk(rgStr[1], -1);
                    precision = StringUtil.Tk(rgStr[1], -1);
                    scale = StringUtil.Nm(rgStr[2]) ? -1 : StringUtil.Tk(rgStr[2], -1);
                }

                // Extra info is stored as a flat key, value, key, value list. SystemDataType is
                // followed by rgData.D, then IsUnsigned is followed by the text of KK applied to
                // rgData.V.
                ItemList2<String> extraInfo = new ItemList2<String>();
                extraInfo.Add("SystemDataType");
                extraInfo.Add(rgData.D);
                extraInfo.Add("IsUnsigned");
                extraInfo.Add("" + ChangeCaptureAccess.KK(rgData.V).ToString());


                columnInfo[i] = new EvdeFen.Sql.ColumnInfo(info.GetOrdinal(), info.GetCatalogName(), info.GetSchemaName(), tableName, name, rgData.N(), info.GetBinaryDataType(), columnSize, precision, scale, info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), extraInfo);
            }
            return columnInfo;
        }

        /// <summary>
        /// Returns an empty string for null. The DateTime test must come before the IFormattable
        /// test, because DateTime also implements IFormattable and would otherwise lose the
        /// explicit format e. Other formattable values use their default format in culture b, and
        /// everything else falls back to ToString().
        /// </summary>
        public static String FormatValue(object a, CultureInfo b, string e) {
            if (a == null)
                return "";
            if (a is DateTime)
                return ((DateTime)a).ToString(e, b);
            if (a is IFormattable)
                return ((IFormattable)a).ToString(null, b);
            return a.ToString();
        }

        /// <summary>
        /// Returns the zero-based position of the first column whose alias matches b under
        /// NameEquals, or whose name matches when it has no alias. Returns -1 when nothing matches
        /// or a is empty. A column with an alias is never matched by its underlying name: with
        /// alias "Total" and name "amt", a search for "amt" passes over it.
        /// </summary>
        public static int FindColumnIndex(EvdeFen.Sql.ColumnInfo[] a, String b, bool e) {
            int idx = 0;
            foreach (EvdeFen.Sql.ColumnInfo x in a) {
                if (x.GetColumnAlias() != null) {
                    if (NameEquals(b, x.GetColumnAlias(), e)){
                        return idx;
                    }
                } else if (NameEquals(b, x.GetColumnName(), e)) {
                    return idx;
                }
                ++idx;
            }
            return -1;
        }

        /// <summary>
        /// Issues a CREATE TABLE for table b on connection a from the column metadata e, with f and
        /// g passed through as the table type and commit type. The SQL text comes from the builder
        /// created for "Sqlite", not the default builder used by the other helpers.
        /// </summary>
        public static void CreateTableFromColumns(CacheConnection a, EvdeFen.Sql.SqlTable b, EvdeFen.Sql.ColumnInfo[] e, string f, string g, CacheOptions n) {
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> o = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
            for (int i = 0; i < e.Length; ++i) {
                EvdeFen.Sql.SqlColumnDefinition columnDefinition = SqlTableHelper.ToColumnDefinition(e[i]);
                // Every column is made nullable whatever the source metadata says. When n.aqs is
                // 1, the key flag of each definition is cleared as well.
                columnDefinition.IsNullable = true;
                if (n.aqs == 1)
                    columnDefinition.IsKey = false;
                o.Add(columnDefinition);
            }

            EvdeFen.Sql.SqlCreateTableStatement p = new EvdeFen.Sql.SqlCreateTableStatement();
            p.SetTable(b);
            p.SetTableType(f);
            p.SetCommitType(g);
            p.SetColumnDefinition(o);

            // The builder's SQL text is parsed back by SqlParser into a SQLQuery, the same round
            // trip the other statement helpers make before execution.
            EvdeFen.Sql.SQLQuery r = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite").Build(p)), 1);
            EvdeFen.Sql.IDataStatement s = null;
            EvdeFen.Sql.IResultSet t = null;
            try {
                s = a.CreateStatement(r);
                t = a.ExecuteQuery(s, new EvdeFen.Sql.QueryParameterCollection(), 0);
            }
            finally {
                if (t != null) {
                    try {
                        t.Close();
                    }
                    catch (Exception exception) {
                    }
                }
                if (s != null) {
                    try {
                        s.Close();
                    }
                    catch (Exception exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether table b exists by asking a for its columns. Any exception, a null result
        /// or an empty array all yield false, so a table whose columns cannot be read is reported
        /// as absent.
        /// </summary>
        public static bool TableExists(EvdeFen.Sql.IDataAccess a, EvdeFen.Sql.SqlTable b) {
            EvdeFen.Sql.ColumnInfo[] columns = null;
            try {
                columns = a.GetColumns(b.GetCatalog(), b.GetSchema(), b.GetName(), null);
            }
            catch (Exception exception) {
                return false;
            }
            if (columns != null && columns.Length != 0)
                return true;
            return false;
        }

        /// <summary>
        /// Drops table b through a, using the default builder. Errors from execution propagate,
        /// while errors from Close are ignored, as in CreateTableFromColumns.
        /// </summary>
        public static void DropTable(EvdeFen.Sql.IDataAccess a, EvdeFen.Sql.SqlTable b) {
            EvdeFen.Sql.SqlDropStatement c = new EvdeFen.Sql.SqlDropStatement();
            c.SetTable(b);

            EvdeFen.Sql.SqlBuilder d = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            d.SetStatement(c);
            EvdeFen.Sql.SQLQuery e = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(d.Build()), 1);
            EvdeFen.Sql.IDataStatement f = null;
            EvdeFen.Sql.IResultSet g = null;
            try {
                f = a.CreateStatement(e);
                g = a.ExecuteQuery(f, new EvdeFen.Sql.QueryParameterCollection(), 0);
            }
            finally {
                if (g != null) {
                    try {
                        g.Close();
                    }
                    catch (Exception exception) {
                    }
                }
                if (f != null) {
                    try {
                        f.Close();
                    }
                    catch (Exception exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Renames table b to the name held in e through an ALTER TABLE statement run on a.
        /// </summary>
        public static void RenameTable(ChangeCaptureAccess a, EvdeFen.Sql.SqlTable b, EvdeFen.Sql.SqlTable e) {
            EvdeFen.Sql.SqlTable sqlTable = null;
            string t = a.t();
            // The target keeps its schema only when e names a schema that does not match a.t()
            // under TL. With no schema, or the same one, a table built from e's name alone is
            // used, so the new name is written unqualified.
            if (e.GetSchema() != null && !StringUtil.TL(t, e.GetSchema()))
                sqlTable = e;
            else
                sqlTable = EvdeFen.Sql.SqlTable.CreateBuilder(e.GetName()).Build();
            EvdeFen.Sql.SqlAlterTableStatement alterTableStatement = new EvdeFen.Sql.SqlAlterTableStatement();
            EvdeFen.Sql.ReNameTableAction rn = new EvdeFen.Sql.ReNameTableAction(sqlTable);
            alterTableStatement.SetAlterTableAction(rn);
            alterTableStatement.SetTable(b);
            
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            builder.SetStatement(alterTableStatement);
            
            EvdeFen.Sql.SQLQuery sQLQuery = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(builder.Build()), 1);
            EvdeFen.Sql.IDataStatement dataStatement = null;
            EvdeFen.Sql.IResultSet resultSet = null;
            try {
                dataStatement = a.CreateStatement(sQLQuery);
                resultSet = a.ExecuteQuery(dataStatement, new EvdeFen.Sql.QueryParameterCollection(), 0);
            }
            finally {
                // Unlike the other helpers, the Close calls here are not wrapped, so an exception
                // from closing reaches the caller.
                if (resultSet != null)
                    resultSet.Close();
                if (dataStatement != null)
                    dataStatement.Close();
            }
        }

        /// <summary>
        /// Runs a delete on table b with only the table set on the statement, leaving the table
        /// itself in place.
        /// </summary>
        public static void ClearTable(ChangeCaptureAccess a, EvdeFen.Sql.SqlTable b) {
            EvdeFen.Sql.SqlDeleteStatement deleteStatement = new EvdeFen.Sql.SqlDeleteStatement();
            deleteStatement.SetTable(b);
            
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            builder.SetStatement(deleteStatement);
            
            EvdeFen.Sql.SQLQuery sQLQuery = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(builder.Build()), 1);
            EvdeFen.Sql.IDataStatement dataStatement = null;
            EvdeFen.Sql.IResultSet resultSet = null;
            try {
                dataStatement = a.CreateStatement(sQLQuery);
                resultSet = a.ExecuteQuery(dataStatement, new EvdeFen.Sql.QueryParameterCollection(), 0);
            }
            finally {
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    }
                    catch (Exception exception) {
                    }
                }
                if (dataStatement != null) {
                    try {
                        dataStatement.Close();
                    }
                    catch (Exception exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Copies the rows of b into e with a single INSERT ... SELECT. The column list is read
        /// from b through a and used unchanged for both the insert target and the select, so e
        /// needs columns with the same names. Column names are used here, not aliases.
        /// </summary>
        public static void CopyTableData(ChangeCaptureAccess a, EvdeFen.Sql.SqlTable b, EvdeFen.Sql.SqlTable e) {
            EvdeFen.Sql.ColumnInfo[] columnInfos = a.GetColumns(b.GetCatalog(), b.GetSchema(), b.GetName(), (string)null);
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            for (int i = 0; i < columnInfos.Length; ++i) {
                EvdeFen.Sql.SqlGeneralColumn column = new EvdeFen.Sql.SqlGeneralColumn(columnInfos[i].GetColumnName());
                columns.Add((EvdeFen.Sql.SqlColumn)column);
            }

            EvdeFen.Sql.SqlSelectStatement selStmt = new EvdeFen.Sql.SqlSelectStatement();
            selStmt.SetColumns(columns);
            selStmt.SetTable(b);

            EvdeFen.Sql.SqlInsertStatement insStmt = new EvdeFen.Sql.SqlInsertStatement();
            insStmt.SetTable(e);
            insStmt.SetColumns(columns);
            insStmt.SetSelect(selStmt);

            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            builder.SetStatement(insStmt);

            EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(builder.Build()), 1);
            EvdeFen.Sql.IDataStatement sqlStatement = null;
            EvdeFen.Sql.IResultSet resultSet = null;

            try {
                sqlStatement = a.CreateStatement(query);
                resultSet = a.ExecuteQuery(sqlStatement, new EvdeFen.Sql.QueryParameterCollection(), 0);
            }
            finally {
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    }
                    catch (Exception exception) {
                    }
                }
                if (sqlStatement != null) {
                    try {
                        sqlStatement.Close();
                    }
                    catch (Exception exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Merges rows of b into f by building MERGE text directly and running it on a, with f
        /// aliased D and b aliased S. The columns come from e, and g decides through IsKeyColumn
        /// which of them are keys. Each column name goes through a.Ou, and the same result is used
        /// on both sides of every term.
        /// </summary>
        public static void MergeTableData(ChangeCaptureAccess a, EvdeFen.Sql.SqlTable b, EvdeFen.Sql.ColumnInfo[] e, EvdeFen.Sql.SqlTable f, CacheOptions g) {
            string src = a.bD(b);
            string srcAlias = "S";

            string des = a.bD(f);
            string desAlias = "D";

            SqlStringBuilder onCondition = new SqlStringBuilder();
            SqlStringBuilder updateCondition = new SqlStringBuilder();
            SqlStringBuilder updateSetList = new SqlStringBuilder();

            SqlStringBuilder insertColumnList = new SqlStringBuilder();
            SqlStringBuilder insertValueList = new SqlStringBuilder();

            bool skip = false;
            foreach (EvdeFen.Sql.ColumnInfo info in e) {
                String columnName = a.Ou(info.GetColumnName());
                String alias = columnName;

                // skip is reset for each column, so a key column's exclusion from the SET list
                // does not carry over to the next column.
                skip = false;

                // Key columns join the ON condition. Every other column joins both updateCondition
                // and the SET list. All columns join both insert lists.
                if (IsKeyColumn(info, g)) {
                    if (onCondition.W() > 0)
                        onCondition.OGI(" AND ");
                    onCondition.OGI(desAlias).OGI(".").OGI(alias);
                    onCondition.OGI("=");
                    onCondition.OGI(srcAlias).OGI(".").OGI(columnName);
                    skip = true;
                }
                else {
                    if (updateCondition.W() > 0)
                        updateCondition.OGI(" AND ");
                    updateCondition.OGI(desAlias).OGI(".").OGI(alias);
                    updateCondition.OGI("=");
                    updateCondition.OGI(srcAlias).OGI(".").OGI(columnName);
                }

                if (!skip) {
                    if (updateSetList.W() > 0)
                        updateSetList.OGI(", ");
                    updateSetList.OGI(desAlias).OGI(".").OGI(alias);
                    updateSetList.OGI("=");
                    updateSetList.OGI(srcAlias).OGI(".").OGI(columnName);
                }

                if (insertColumnList.W() > 0)
                    insertColumnList.OGI(", ");
                insertColumnList.OGI(alias);


                if (insertValueList.W() > 0)
                    insertValueList.OGI(", ");
                insertValueList.OGI(srcAlias).OGI(".").OGI(columnName);

            }

            // When a.any.b holds and g.aqt is given, the ON condition built from key flags is
            // thrown away. It is rebuilt from the names in g.aqt alone, in their listed order.
            if (a.any.b && g.aqt != null) {
                String[] keyColumns = g.aqt;
                onCondition = new SqlStringBuilder();
                foreach (String keyColumn in keyColumns)
                {
                    String columnName = a.Ou(keyColumn);
                    String alias = columnName;

                    if (onCondition.W() > 0)
                        onCondition.OGI(" AND ");
                    onCondition.OGI(desAlias).OGI(".").OGI(alias);
                    onCondition.OGI("=");
                    onCondition.OGI(srcAlias).OGI(".").OGI(columnName);
                }
            }


            SqlStringBuilder mergeIntoStmt = new SqlStringBuilder();
            mergeIntoStmt.OGI("MERGE INTO ");
            mergeIntoStmt.OGI(des);
            mergeIntoStmt.OGI(" AS ");
            mergeIntoStmt.OGI(desAlias);
            mergeIntoStmt.OGI(" USING ");
            mergeIntoStmt.OGI(" ");
            mergeIntoStmt.OGI(src);
            mergeIntoStmt.OGI(" AS ");
            mergeIntoStmt.OGI(srcAlias);
            // If no ON terms exist, the equality of all non-key columns is used instead. For
            // example, columns Id (key) and Name give ON (D.Id=S.Id) WHEN MATCHED THEN UPDATE SET
            // D.Name=S.Name WHEN NOT MATCHED THEN INSERT (Id, Name) VALUES (S.Id, S.Name);, with
            // each name as returned by Ou.
            mergeIntoStmt.OGI(" ON (" ).OGI(onCondition.W() > 0 ? onCondition : updateCondition).OGI(")");

            // When every column is a key, the SET list stays empty and the WHEN MATCHED branch is
            // left out, so matched rows are not changed.
            if (updateSetList.W() > 0)
            {
                mergeIntoStmt.OGI(" WHEN MATCHED THEN UPDATE SET ");
                mergeIntoStmt.OGI(updateSetList);
            }

            mergeIntoStmt.OGI(" WHEN NOT MATCHED THEN");
            mergeIntoStmt.OGI(" INSERT (");
            mergeIntoStmt.OGI(insertColumnList);
            mergeIntoStmt.OGI(")");
            mergeIntoStmt.OGI(" VALUES (");
            mergeIntoStmt.OGI(insertValueList);
            mergeIntoStmt.OGI(");");

            // The hand-built text, which ends with a semicolon, goes through SqlParser.Parse like
            // the builder output in the other helpers.
            EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(mergeIntoStmt.ToString()), 1);
            EvdeFen.Sql.IDataStatement sqlStatement = null;
            EvdeFen.Sql.IResultSet resultSet = null;

            try {
                sqlStatement = a.CreateStatement(query);
                resultSet = a.ExecuteQuery(sqlStatement, new EvdeFen.Sql.QueryParameterCollection(), 0);
            }
            finally {
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    }
                    catch (Exception exception) {
                    }
                }
                if (sqlStatement != null) {
                    try {
                        sqlStatement.Close();
                    }
                    catch (Exception exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Picks a[b[i]] for each entry of b, in b's order, and drops entries equal to -1: b = {2,
        /// -1, 0} yields {a[2], a[0]}. Any other index that falls outside a throws.
        /// </summary>
        public static EvdeFen.Sql.ColumnInfo[] SelectColumns(EvdeFen.Sql.ColumnInfo[] a, int[] b) {
            ItemList2<EvdeFen.Sql.ColumnInfo> columnInfoS = new ItemList2<EvdeFen.Sql.ColumnInfo>();
            for (int i = 0; i < b.Length; ++i) {
                if (b[i] != -1)
                    columnInfoS.Add(a[b[i]]);
            }

            return columnInfoS.H();
        }

        /// <summary>
        /// Maps type codes in a single lookup: 2 and 1002 become 10; 10 and 1010 become 11; 11,
        /// 1011 and 1012 become 12; any other code is returned as is. The lookup is not repeated,
        /// so 2 yields 10, not 12.
        /// </summary>
        public static int NormalizeTypeCode(int a) {
            switch (a) {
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
            }
            return a;
        }

        /// <summary>
        /// When args.j is 1, a column is a key only if its name matches an entry of args.aqt under
        /// TL, and the column's own key flag is ignored. A null aqt then makes no column a key.
        /// Otherwise the column's own GetIsKey flag decides.
        /// </summary>
        public static bool IsKeyColumn(EvdeFen.Sql.ColumnInfo info, CacheOptions args) {
            if (args.j == 1) {
                String columnName = info.GetColumnName();
                if (args.aqt != null) {
                    foreach (String x in args.aqt) {
                        if (StringUtil.TL(columnName, x))
                            return true;
                    }
                }
                return false;
            }

            return info.GetIsKey();
        }

        /// <summary>
        /// With d false, this only logs and returns. With v true, Ma().X decides: when set, a
        /// transaction is begun only if Mh() returns null; when clear, a transaction is committed
        /// if Mh() is non-null and none is begun. With v false, a transaction is begun if Mh()
        /// returns null. The final log line records which path was taken.
        /// </summary>
        public static void BeginTransactionScope(ChangeCaptureAccess fpRef, bool v, bool d, EvdeFen.Sql.ILogger g) {
            if (!d) {
                if (g != null)
                    g.Log(ChangeCaptureAccess.ano, LogModules.w.H(fpRef.MI()).C("[Temporary Table Mode]"), "Skin verify.");
                return;
            }

            bool skip = false;
            if (v) {
                if (fpRef.Ma().X) {
                    if (fpRef.Mh() == null) {
                        fpRef.BeginTransaction();
                    }
                }
                else {
                    if (fpRef.Mh() != null) {
                        fpRef.CommitTransaction();
                    }
                    skip = true;
                }
            }
            else {
                if (fpRef.Mh() == null) {
                    fpRef.BeginTransaction();
                }
            }

            if (g != null)
                g.Log(ChangeCaptureAccess.ano, LogModules.w.H(fpRef.MI()).C("[Table ContainsDDL]"), (skip) ? "Commit and skip begin transaction." : "Verify and begin transaction.");
        }



        /// <summary>
        /// Has the same early return on d false and the same branches on v and Ma().X as
        /// BeginTransactionScope, but commits instead of beginning. With v true and Ma().X clear,
        /// CommitTransaction is called only when Mh() returns null, and the outcome is logged as
        /// skipped.
        /// </summary>
        public static void EndTransactionScope(ChangeCaptureAccess fpRef, bool v, bool d, EvdeFen.Sql.ILogger g) {
            if (!d) {
                if (g != null)
                    g.Log(ChangeCaptureAccess.ano, LogModules.w.H(fpRef.MI()).C("[Table ContainsDDL]"), "Skin verify.");
                return;
            }

            bool skip = false;
            if (v) {
                if (fpRef.Ma().X) {
                    if (fpRef.Mh() != null) {
                        fpRef.CommitTransaction();
                    }
                }
                else {
                    if (fpRef.Mh() == null) {
                        fpRef.CommitTransaction();
                    }
                    skip = true;
                }
            }
            else {
                if (fpRef.Mh() != null) {
                    fpRef.CommitTransaction();
                }
            }

            if (g != null)
                g.Log(ChangeCaptureAccess.ano, LogModules.w.H(fpRef.MI()).C("[Table ContainsDDL]"), (skip) ? "Skip commit transaction" : "Commit transaction.");
        }

        /// <summary>
        /// Logs t first, even when d is false, then follows the same branches as
        /// EndTransactionScope but calls RollbackTransaction.
        /// </summary>
        public static void RollbackTransactionScope(ChangeCaptureAccess fpRef, bool v, bool d, EvdeFen.Sql.ILogger g, Exception t) {
            if (g != null) {
                g.Log(ChangeCaptureAccess.anm, LogModules.w.H(fpRef.MI()).C("[Table ContainsDDL]"), StringUtil.CJ(t));
            }

            if (!d) {
                if (g != null)
                    g.Log(ChangeCaptureAccess.ano, LogModules.w.H(fpRef.MI()).C("[Table ContainsDDL]"), "Skin verify.");
                return;
            }

            bool skip = false;
            // A failure while rolling back is logged and swallowed, so the caller's handling of t
            // is not replaced by a second exception. The log line for the rollback path is skipped
            // in that case.
            try {
                if (v) {
                    if (fpRef.Ma().X) {
                        if (fpRef.Mh() != null) {
                            fpRef.RollbackTransaction();
                        }
                    }
                    else {
                        if (fpRef.Mh() == null) {
                            fpRef.RollbackTransaction();
                        }
                        skip = true;
                    }
                }
                else {
                    if (fpRef.Mh() != null) {
                        fpRef.RollbackTransaction();
                    }
                }

                if (g != null)
                    g.Log(ChangeCaptureAccess.ano, LogModules.w.H(fpRef.MI()).C("[Table ContainsDDL]"), (skip) ? "Skip rollback transaction" : "Rollback transaction.");
            }
            catch (Exception e) {
                if (g != null) {
                    g.Log(ChangeCaptureAccess.anm, LogModules.w.H(fpRef.MI()).C("[Table ContainsDDL]"), "Unable to rollback transaction. Error: " + StringUtil.CJ(e));
                }
            }
        }

        public static void ReleaseConnection(ChangeCaptureAccess fpRef, bool z) {
        }

        /// <summary>
        /// Rewrites a trailing offset into the form sign, two-digit hours, colon, minutes. Returns
        /// null for null input.
        /// </summary>
        public static string NormalizeUtcOffset(string a) {
            if (a == null)
                return null;

            // A '+' is searched from the start, while '-' is searched from the end, so dashes
            // earlier in the value are passed over. With neither sign present, the input is
            // returned unchanged.
            int period = (a.IndexOf('+') != -1) ? a.IndexOf('+') : a.LastIndexOf('-');
            if (period == -1) {
                return a;
            }

            String x = StringUtil2.d(a, period);
            // If the offset part x already contains a colon, the input is returned unchanged. When
            // x is a single character, the sign alone, only the text before the sign is returned.
            if (x.IndexOf(':') != -1)
                return a;

            String formattedDate = StringUtil2.d(a, 0, period);
            if (x.Length == 1)
                return formattedDate;

            char plusMinus = x[0];
            // Hours come from d(x, 1, 3) when x has more than two characters, otherwise from d(x,
            // 1), and a one-character result is left-padded with "0". Minutes stay "00" unless x
            // has more than three characters, in which case d(x, 3) supplies them.
            String hrs = (x.Length > 2) ? StringUtil2.d(x, 1, 3) : StringUtil2.d(x, 1);
            if (hrs.Length == 1)
                hrs = "0" + hrs;

            String mins = "00";
            if (x.Length > 3)
                mins = StringUtil2.d(x, 3);

            return formattedDate + plusMinus + hrs + ":" + mins;
        }
    }
}
