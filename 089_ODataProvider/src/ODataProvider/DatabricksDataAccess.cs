/*
 * Specializes DriverDataAccess for its target: it turns on parameter markers and insert cast
 * relaxation, rewrites CREATE TABLE and ALTER TABLE ADD text into forms the target accepts, and
 * describes the target's column types through CreateDataTypeMap. Cache replication goes through
 * ReplaceTable, which picks one of three paths from CacheOptions and runs the SQL text from
 * BuildMergeStatement or BuildSyncStatement in a fixed order. Those builders share the
 * _cdatasync_active, _cdatasync_start and _cdatasync_end columns, so the tables they touch must
 * carry them. MapResult adjusts CacheOptions before base mapping, and CreateTempTable and
 * BuildUpdateStatement produce a staging table and an UPDATE joined to it.
 */
using System;

using CData;
using EvdeFen.Sql;

namespace ODataProvider {
  /// <summary>
  /// Summary description for DatabricksDataAccess.
  /// </summary>
  internal class DatabricksDataAccess : DriverDataAccess {

    public DatabricksDataAccess(IDataConnection conn) : base(conn) { }

    /// <summary>
    /// Runs base initialization first, then sets RelaxInsertCast on the shared rules field, which
    /// GetCapabilities below also assigns.
    /// </summary>
    protected internal override void Initialize(bool forExecuteUpdate) {
      base.Initialize(forExecuteUpdate);

      rules.RelaxInsertCast = true;
    }

    /// <summary>
    /// Assigns base.GetCapabilities() to the shared rules field before enabling ParameterMarker, so
    /// calling this changes what rules holds for the whole instance, not just the returned value.
    /// </summary>
    public override ConnectionOptions GetCapabilities() {
      rules = base.GetCapabilities();

      rules.ParameterMarker = true;

      return rules;
    }

    /// <summary>
    /// Only CREATE TABLE and ALTER TABLE ... ADD are rewritten here. Every other statement, and any
    /// ADD whose text has no " ADD " after position 0, falls through to base.RewriteStatement.
    /// </summary>
    public override string RewriteStatement(SqlStatement sql) {
      if (sql is SqlCreateTableStatement) {
        SqlCreateTableStatement statement = (SqlCreateTableStatement)sql;

        // delta does not support creating temporary tables, so remove the temporary table specifier
        string tableType = statement.GetTableType();
        if (StringUtil.AreEqual(tableType, "TEMP") || StringUtil.AreEqual(tableType, "TEMPORARY")) {
          statement.SetTableType("");
        }

        // The optional _converter gets a parser built over the already edited statement; when
        // _converter is null this step is skipped and the builder renders sql unchanged apart from
        // the table type.
        SqlParser sp = new SqlParser(sql);

        if (_converter != null) {
          _converter.Modify(sp);
        }

        // The dialect receives the rebuild options and the statement's table, so its primary key
        // constraint name can include the table's full name; the builder is given the same
        // options.
        RebuildSqlDialect dialect = new RebuildSqlDialect(tableRebuildOptions);
        dialect.SetTable(sql.GetTable());

        SqlBuilder builder = SqlBuilder.CreateBuilder(dialect);
        builder.SetBuildOptions(tableRebuildOptions);
        
        return builder.Build(sql);        
      }

      if (sql is SqlAlterTableStatement) {
        SqlAlterTableStatement statement = (SqlAlterTableStatement)sql;
        if (statement.GetAlterTableAction().GetAlterOption() == AlterOption.ADD) {
          string suffix = statement.ToString();
          string base_suffix = suffix.ToUpper();
          // Example: if ToString yields "ALTER TABLE t ADD c INT", " ADD " is at index 13, so the
          // result is the first 18 characters "ALTER TABLE t ADD " plus "COLUMN (c INT)". Only the
          // first " ADD " is used. The search runs on an upper-cased copy, so the original casing
          // is kept in the output.
          if (base_suffix.IndexOf(" ADD ") > 0) {
            int end = base_suffix.IndexOf(" ADD ");
            return suffix.Substring(0, end + 5) + "COLUMN (" + suffix.Substring(end + 5) + ")";
          }
        }
      }
      return base.RewriteStatement(sql);
    }

    /// <summary>
    /// Builds a staging table named "t_temp_delete_" plus the scrubbed catalog, schema and table
    /// name, placed in the source table's catalog and schema. It creates the table through
    /// GenerateTempTable and then fills it through LoadTempTable, filtered by whereClause.
    /// </summary>
    public override SqlTable CreateTempTable(SqlTable table, string whereClause, ItemList2<string> keyColumns) {
      String tableName = "t_temp_delete_" + ScrubString(table.GetCatalog(), table.GetSchema(), table.GetName());
      SqlTable tempTableForDeletion = SqlTable.CreateBuilder(table.GetCatalog(), table.GetSchema(), tableName).Build();

      GenerateTempTable(tempTableForDeletion, true);

      LoadTempTable(tempTableForDeletion, whereClause, null, false);

      return tempTableForDeletion;
    }

    /// <summary>
    /// Builds an UPDATE on table, aliased D, that sets the whereClause argument as written to
    /// FormatValue(true, 3, 0), limited to rows with a key match in targetTableName, aliased S.
    /// Example: keys ["id", "code"] give "WHERE EXISTS (SELECT id, code FROM &lt;target&gt; AS S
    /// WHERE D.id = S.id AND D.code = S.code)". Key names are appended unquoted.
    /// </summary>
    public override string BuildUpdateStatement(SqlTable table, string whereClause, string targetTableName, ItemList2<string> keyColumns) {
      SqlStringBuilder keyColumnsString = new SqlStringBuilder();
      SqlStringBuilder mergeKeysString = new SqlStringBuilder();

      for (int i = 0; i < keyColumns.Size(); i++) {
        string columnName = keyColumns.Get(i);

        if (i > 0) {
          keyColumnsString.Append(", ");
          mergeKeysString.Append(" AND ");
        }

        keyColumnsString.Append(columnName);
        mergeKeysString.Append("D.").Append(columnName).Append(" = S.").Append(columnName);
      }

      SqlStringBuilder sql = new SqlStringBuilder();

      sql.Append("UPDATE ").Append(BuildIdentifier(table))
          .Append(" AS D SET ").Append(whereClause).Append(" = ").Append(FormatValue(true, 3, 0))
          .Append(" WHERE EXISTS (SELECT ").Append(keyColumnsString.ToString()).Append(" FROM ")
          .Append(targetTableName).Append(" AS S WHERE ")
          .Append(mergeKeysString)
          .Append(")");

      return sql.ToString();
    }

    /// <summary>
    /// Matches the short or full provider name, ignoring case; null or empty gives false.
    /// </summary>
    public static bool IsDatabricksName(string objStr) {
      return !StringUtil.IsNullOrEmpty(objStr) && (StringUtil.EqualsIgnoreCase(objStr, "databricks") || StringUtil.EqualsIgnoreCase(objStr, "System.Data.CData.Databricks"));
    }

    /// <summary>
    /// Catalog, schema and name are scrubbed on both tables before use. Each step runs as its own
    /// ExecuteUpdate call on the generated SQL text.
    /// </summary>
    public override void ReplaceTable(SqlTable sourceTable, SqlTable targetTable, CacheOptions options) {
      String newTargetTableName = ScrubString(targetTable.GetName());
      SqlTable openTargetTable = SqlTable.CreateBuilder(ScrubString(targetTable.GetCatalog()), ScrubString(targetTable.GetSchema()), newTargetTableName).Build();
      String newSourceTableName = ScrubString(sourceTable.GetName());
      SqlTable openSourceTable = SqlTable.CreateBuilder(ScrubString(sourceTable.GetCatalog()), ScrubString(sourceTable.GetSchema()), newSourceTableName).Build();

      string[] targetKeys = options.Keys;

      string query = "";
      // When deletions are replicated and operation fields are present, it first closes the active
      // target rows whose keys appear in the source, then inserts the newest active source row per
      // key. If the insert ran first, the MERGE would match the rows just added and close them
      // too.
      if (options.ReplicateDeleted && options.HasOperationFields) {
        query = BuildSyncStatement(openTargetTable, openSourceTable, targetKeys, false);
        ExecuteUpdate(new SQLQuery(new SqlParser(query, null, StatementType.UNKNOWN), 1), null, 0);
        query = BuildSyncStatement(openTargetTable, openSourceTable, targetKeys, true);
        ExecuteUpdate(new SQLQuery(new SqlParser(query, null, StatementType.UNKNOWN), 1), null, 0);
        return;
      }

      // Option 4 only closes the matching active target rows; it inserts nothing.
      if (options.HasOption(4)) {
        query = BuildMergeStatement(openTargetTable, openSourceTable, targetKeys, false);
        ExecuteUpdate(new SQLQuery(new SqlParser(query, null, StatementType.UNKNOWN), 1), null, 0);
        return;
      }

      // Default path: close the matching active rows, then copy every source row with INSERT ...
      // SELECT *. That insert has no column list, so source and target must have the same column
      // order. The two steps run in this order for the same reason as above.
      query = BuildMergeStatement(openTargetTable, openSourceTable, targetKeys, false);
      ExecuteUpdate(new SQLQuery(new SqlParser(query, null, StatementType.UNKNOWN), 1), null, 0);
      query = BuildMergeStatement(openTargetTable, openSourceTable, targetKeys, true);
      ExecuteUpdate(new SQLQuery(new SqlParser(query, null, StatementType.UNKNOWN), 1), null, 0);
    }

    public override string GetDataAccessName() {
      return "CDATADatabricksDataAccess";
    }

    /// <summary>
    /// Returns fifteen TypeMapping entries. TYPE_NAME is not unique: the two BINARY entries match
    /// in every field except LITERAL_PREFIX. STRING is the only entry that sets RES_DATA_TYPE, and
    /// it uses the same code as VARCHAR's DATA_TYPE.
    /// </summary>
    protected internal override ObjectList CreateDataTypeMap() {
      ObjectList sqlTypeDescriptions = new ObjectList();

      TypeMapping type = new TypeMapping();
      type.TYPE_NAME = "VARCHAR";
      type.DATA_TYPE = 16;
      type.PRECISION = Int32.MaxValue;
      type.CREATE_PARAMS = "VARCHAR";
      type.PARAM_NAMES = "length";
      type.LITERAL_PREFIX = "VARCHAR";
      type.CaseSensitive = false;
      type.HasEquals = true;
      type.MaxScale = null;
      type.MinScale = null;
      sqlTypeDescriptions.Add(type);

      TypeMapping type2 = new TypeMapping();
      type2.TYPE_NAME = "STRING";
      type2.RES_DATA_TYPE = 16;
      type2.DATA_TYPE = 23;
      type2.PRECISION = Int32.MaxValue;
      type2.CREATE_PARAMS = "CHAR";
      type2.PARAM_NAMES = "length";
      type2.LITERAL_PREFIX = "CHAR";
      type2.CaseSensitive = false;
      type2.HasEquals = true;
      type2.MaxScale = null;
      type2.MinScale = null;
      sqlTypeDescriptions.Add(type2);

      TypeMapping type3 = new TypeMapping();
      type3.TYPE_NAME = "BIT";
      type3.DATA_TYPE = 3;
      type3.PRECISION = 1;
      type3.CREATE_PARAMS = "BIT";
      type3.PARAM_NAMES = null;
      type3.LITERAL_PREFIX = "BIT";
      type3.CaseSensitive = true;
      type3.HasEquals = true;
      type3.MaxScale = null;
      type3.MinScale = null;
      sqlTypeDescriptions.Add(type3);

      TypeMapping type4 = new TypeMapping();
      type4.TYPE_NAME = "BINARY";
      type4.DATA_TYPE = 1;
      type4.PRECISION = Int32.MaxValue;
      type4.CREATE_PARAMS = "BINARY";
      type4.PARAM_NAMES = null;
      type4.LITERAL_PREFIX = "BINARY";
      type4.CaseSensitive = true;
      type4.HasEquals = true;
      type4.MaxScale = null;
      type4.MinScale = null;
      sqlTypeDescriptions.Add(type4);

      TypeMapping type5 = new TypeMapping();
      type5.TYPE_NAME = "BINARY";
      type5.DATA_TYPE = 1;
      type5.PRECISION = Int32.MaxValue;
      type5.CREATE_PARAMS = "BINARY";
      type5.PARAM_NAMES = null;
      type5.LITERAL_PREFIX = "VARBINARY";
      type5.CaseSensitive = true;
      type5.HasEquals = true;
      type5.MaxScale = null;
      type5.MinScale = null;
      sqlTypeDescriptions.Add(type5);

      TypeMapping type6 = new TypeMapping();
      type6.TYPE_NAME = "BIGINT";
      type6.DATA_TYPE = 12;
      type6.PRECISION = 19;
      type6.CREATE_PARAMS = "BIGINT";
      type6.PARAM_NAMES = null;
      type6.LITERAL_PREFIX = "BIGINT";
      type6.CaseSensitive = true;
      type6.HasEquals = true;
      type6.MaxScale = null;
      type6.MinScale = null;
      sqlTypeDescriptions.Add(type6);

      TypeMapping type7 = new TypeMapping();
      type7.TYPE_NAME = "INTEGER";
      type7.DATA_TYPE = 11;
      type7.PRECISION = 10;
      type7.CREATE_PARAMS = "INTEGER";
      type7.PARAM_NAMES = null;
      type7.LITERAL_PREFIX = "INTEGER";
      type7.CaseSensitive = true;
      type7.HasEquals = true;
      type7.MaxScale = null;
      type7.MinScale = null;
      sqlTypeDescriptions.Add(type7);

      TypeMapping type8 = new TypeMapping();
      type8.TYPE_NAME = "SMALLINT";
      type8.DATA_TYPE = 10;
      type8.PRECISION = 5;
      type8.CREATE_PARAMS = "SMALLINT";
      type8.PARAM_NAMES = null;
      type8.LITERAL_PREFIX = "SMALLINT";
      type8.CaseSensitive = true;
      type8.HasEquals = true;
      type8.MaxScale = null;
      type8.MinScale = null;
      sqlTypeDescriptions.Add(type8);

      TypeMapping type9 = new TypeMapping();
      type9.TYPE_NAME = "FLOAT";
      type9.DATA_TYPE = 15;
      type9.PRECISION = 24;
      type9.CREATE_PARAMS = "FLOAT";
      type9.PARAM_NAMES = null;
      type9.LITERAL_PREFIX = "FLOAT";
      type9.CaseSensitive = true;
      type9.HasEquals = true;
      type9.MaxScale = null;
      type9.MinScale = null;
      sqlTypeDescriptions.Add(type9);

      TypeMapping type10 = new TypeMapping();
      type10.TYPE_NAME = "DOUBLE";
      type10.DATA_TYPE = 8;
      type10.PRECISION = 53;
      type10.CREATE_PARAMS = "DOUBLE";
      type10.PARAM_NAMES = null;
      type10.LITERAL_PREFIX = "DOUBLE";
      type10.CaseSensitive = true;
      type10.HasEquals = true;
      type10.MaxScale = null;
      type10.MinScale = null;
      sqlTypeDescriptions.Add(type10);

      // DECIMAL is the only entry that takes both precision and scale: CREATE_PARAMS holds two
      // placeholders in the order PARAM_NAMES lists, and scale ranges from 0 to 38. HasEquals is
      // false here, as it is for UUID.
      TypeMapping type11 = new TypeMapping();
      type11.TYPE_NAME = "DECIMAL";
      type11.DATA_TYPE = 7;
      type11.PRECISION = 38;
      type11.CREATE_PARAMS = "DECIMAL({0},{1})";
      type11.PARAM_NAMES = "precision, scale";
      type11.LITERAL_PREFIX = "DECIMAL";
      type11.CaseSensitive = true;
      type11.HasEquals = false;
      type11.MaxScale = "38";
      type11.MinScale = "0";
      sqlTypeDescriptions.Add(type11);

      TypeMapping type12 = new TypeMapping();
      type12.TYPE_NAME = "DATE";
      type12.DATA_TYPE = 5;
      type12.PRECISION = 3;
      type12.CREATE_PARAMS = "DATE";
      type12.PARAM_NAMES = null;
      type12.LITERAL_PREFIX = "DATE";
      type12.CaseSensitive = true;
      type12.HasEquals = true;
      type12.MaxScale = null;
      type12.MinScale = null;
      sqlTypeDescriptions.Add(type12);

      TypeMapping type13 = new TypeMapping();
      type13.TYPE_NAME = "TIME";
      type13.DATA_TYPE = 17;
      type13.PRECISION = 5;
      type13.CREATE_PARAMS = "TIME";
      type13.PARAM_NAMES = null;
      type13.LITERAL_PREFIX = "TIME";
      type13.CaseSensitive = true;
      type13.HasEquals = true;
      type13.MaxScale = null;
      type13.MinScale = null;
      sqlTypeDescriptions.Add(type13);

      TypeMapping type14 = new TypeMapping();
      type14.TYPE_NAME = "TIMESTAMP";
      type14.DATA_TYPE = 6;
      type14.PRECISION = 8;
      type14.CREATE_PARAMS = "TIMESTAMP";
      type14.PARAM_NAMES = null;
      type14.LITERAL_PREFIX = "TIMESTAMP";
      type14.CaseSensitive = true;
      type14.HasEquals = true;
      type14.MaxScale = null;
      type14.MinScale = null;
      sqlTypeDescriptions.Add(type14);

      TypeMapping type15 = new TypeMapping();
      type15.TYPE_NAME = "UUID";
      type15.DATA_TYPE = 9;
      type15.PRECISION = 16;
      type15.CREATE_PARAMS = "UUID";
      type15.PARAM_NAMES = null;
      type15.LITERAL_PREFIX = "UUID";
      type15.CaseSensitive = false;
      type15.HasEquals = false;
      type15.MaxScale = null;
      type15.MinScale = null;
      sqlTypeDescriptions.Add(type15);

      return sqlTypeDescriptions;
    }

    /// <summary>
    /// Works on a clone of openOptions. Under option 1 it clears flags 32 and 16 and logs an info
    /// message for each one that was set. It raises ClassifyMode from 0 to 1 when the metadata
    /// marks any key column. Example: columns id (key) and name give keyCols 1, so a ClassifyMode
    /// of 0 becomes 1. Null metadata counts as no keys.
    /// </summary>
    public override ValueBuffer MapResult(IResultSet openResultSet, SqlTable openTable, CacheOptions openOptions) {
      CacheOptions newOptions = openOptions.Clone();
      if (newOptions.HasOption(1)) {
        if (newOptions.HasFlag(32)) {
          newOptions.Flags &= ~32;
          logWarning(ChangeCaptureAccess.LogLevelInfo, LogModules.Default.Get(GetLogName()), "The column data type alteration is disabled.");
        }

        if (newOptions.HasFlag(16)) {
          newOptions.Flags &= ~16;
          logWarning(ChangeCaptureAccess.LogLevelInfo, LogModules.Default.Get(GetLogName()), "The column size alteration is disabled.");
        }
      }

      int keyCols = 0;
      ColumnInfo[] metadata = openResultSet.GetMetadata();
      if (metadata != null) {
        foreach (ColumnInfo info in metadata) {
          if (info.GetIsKey()) {
            keyCols++;
          }
        }
      }
      if (keyCols > 0 && newOptions.ClassifyMode == 0) {
        newOptions.ClassifyMode = 1;
      }

      return base.MapResult(openResultSet, openTable, newOptions);
    }

    /// <summary>
    /// With deleteQueryFormat true, returns a plain INSERT ... SELECT * from the merge table.
    /// Otherwise returns a MERGE: for each active target row (A) whose keys equal a merge row's
    /// (B), it sets _cdatasync_active to false and _cdatasync_end to B's _cdatasync_start, and
    /// leaves unmatched rows alone. Example: keys ["id", "region"] give ON (A.id = B.id AND
    /// A.region = B.region AND A._cdatasync_active = true), with each name passed through
    /// CheckAndApplyStartEndQuotes.
    /// </summary>
    protected internal String BuildMergeStatement(SqlTable openTargetTable, SqlTable openTableToMerge, String[] keys, bool deleteQueryFormat) {
      String targetTableName = BuildIdentifier(ChangeCaptureAccess.ScrubSqlTable(openTargetTable, this.useParameters));
      String mergeTableName = BuildIdentifier(ChangeCaptureAccess.ScrubSqlTable(openTableToMerge, this.useParameters));

      if (deleteQueryFormat) {
        return "INSERT INTO " + targetTableName + " SELECT * FROM " + mergeTableName;
      } else {
        SqlStringBuilder merge = new SqlStringBuilder();
        merge.Append("MERGE INTO ").Append(targetTableName).Append(" AS A USING ")
        .Append(mergeTableName).Append(" AS B ON (");
        for (int i = 0; i < keys.Length; i++) {
          if (i != 0) {
            merge.Append(" AND ");
          }
          merge.Append("A.").Append(CheckAndApplyStartEndQuotes(keys[i])).Append(" = ").Append("B.").Append(CheckAndApplyStartEndQuotes(keys[i]));
        }
        merge.Append(" AND A.").Append(CheckAndApplyStartEndQuotes("_cdatasync_active")).Append(" = true) WHEN MATCHED THEN UPDATE SET A.").Append(CheckAndApplyStartEndQuotes("_cdatasync_active")).Append(" = False, A.").Append(CheckAndApplyStartEndQuotes("_cdatasync_end")).Append(" = B.").Append(CheckAndApplyStartEndQuotes("_cdatasync_start")).Append(";");
        return merge.ToString();
      }
    }

    /// <summary>
    /// Reads the target's columns, then builds a statement driven by the newest version of each key
    /// in targetTableTemp. Subquery B groups the temp table by the keys and takes the maximum
    /// _cdatasync_start as T. Joining back on the keys with _cdatasync_start = T keeps only the
    /// newest temp row per key.
    /// </summary>
    protected internal String BuildSyncStatement(SqlTable openTargetTable, SqlTable targetTableTemp, string[] keys, bool insertQueryFormat) {
      ColumnInfo[] columns = GetColumns(openTargetTable.GetCatalog(), openTargetTable.GetSchema(), openTargetTable.GetName(), null);
      String targetTableName = BuildIdentifier(ChangeCaptureAccess.ScrubSqlTable(openTargetTable, this.useParameters));
      String mergeTableName = BuildIdentifier(ChangeCaptureAccess.ScrubSqlTable(targetTableTemp, this.useParameters));

      SqlStringBuilder upsert = new SqlStringBuilder();

      // INSERT form: copies those newest rows into the target, but only where _cdatasync_active =
      // 1, filling every target column in the target's column order. Example: temp rows for id 7
      // starting at 10 and 20 yield only the row starting at 20, and only if that row is active.
      if (insertQueryFormat) {
        upsert.Append("INSERT INTO " + targetTableName + " (");

        for (int i = 0; i < columns.Length; i++) {
          upsert.Append(CheckAndApplyStartEndQuotes(columns[i].GetColumnName()));
          if (i != (columns.Length - 1)) {
            upsert.Append(", ");
          } else {
            upsert.Append(")");
          }
        }

        upsert.Append(" SELECT ");
        for (int i = 0; i < columns.Length; i++) {
          upsert.Append("`A`.");
          upsert.Append(CheckAndApplyStartEndQuotes(columns[i].GetColumnName()));
          if (i != (columns.Length - 1)) {
            upsert.Append(", ");
          }
        }

        upsert.Append(" FROM " + mergeTableName + " AS `A` ");
        upsert.Append("INNER JOIN (SELECT ");
        foreach (string k in keys) {
          upsert.Append(CheckAndApplyStartEndQuotes(k)).Append(", ");
        }

        upsert.Append("max(" + CheckAndApplyStartEndQuotes("_cdatasync_start") + ") AS `T` FROM " + mergeTableName + " GROUP BY ");
        for (int i = 0; i < keys.Length; i++) {
          if (i != 0) {
            upsert.Append(", ");
          }
          upsert.Append(CheckAndApplyStartEndQuotes(keys[i]));
        }

        upsert.Append(") AS `B` ");
        upsert.Append("ON ");
        for (int i = 0; i < keys.Length; i++) {
          if (i != 0) {
            upsert.Append(" AND ");
          }
          upsert.Append("`A`.").Append(CheckAndApplyStartEndQuotes(keys[i])).Append(" = ").Append("`B`.").Append(CheckAndApplyStartEndQuotes(keys[i]));
        }

        upsert.Append(" WHERE `A`.").Append(CheckAndApplyStartEndQuotes("_cdatasync_start")).Append(" = `B`.`T` AND `A`.").Append(CheckAndApplyStartEndQuotes("_cdatasync_active")).Append(" = 1;");

        return upsert.ToString();
      } else {
        // MERGE form: uses the newest temp row per key as source C and closes each active target
        // row with the same keys, setting _cdatasync_end to C's _cdatasync_start. The temp row's
        // active flag is not checked in this form.
        upsert.Append("MERGE INTO ").Append(targetTableName).Append(" AS A USING (").Append("SELECT ");

        for (int i = 0; i < columns.Length; i++) {
          upsert.Append("`A`.");
          upsert.Append(CheckAndApplyStartEndQuotes(columns[i].GetColumnName()));
          if (i != (columns.Length - 1)) {
            upsert.Append(", ");
          }
        }

        upsert.Append(" FROM ").Append(mergeTableName).Append(" AS `A` INNER JOIN (SELECT ");
        foreach (string k in keys) {
          upsert.Append(CheckAndApplyStartEndQuotes(k)).Append(", ");
        }

        upsert.Append(" MAX(`_cdatasync_start`) AS `T` FROM ");
        upsert.Append(mergeTableName).Append(" GROUP BY ");
        for (int i = 0; i < keys.Length; i++) {
          if (i != 0) {
            upsert.Append(", ");
          }
          upsert.Append(CheckAndApplyStartEndQuotes(keys[i]));
        }

        upsert.Append(") AS `B` ON ");
        for (int i = 0; i < keys.Length; i++) {
          if (i != 0) {
            upsert.Append(" AND ");
          }
          upsert.Append("`A`.").Append(CheckAndApplyStartEndQuotes(keys[i])).Append(" = `B`.").Append(CheckAndApplyStartEndQuotes(keys[i]));
        }

        upsert.Append(" WHERE `A`.`_cdatasync_start` = `B`.`T`)").Append(" AS `C` ON (");

        // Each key equality ends with AND, which the active-row condition appended next completes.
        foreach (string k in keys) {
          upsert.Append("`A`.").Append(CheckAndApplyStartEndQuotes(k)).Append(" = `C`.").Append(CheckAndApplyStartEndQuotes(k)).Append(" AND ");
        }

        upsert.Append("`A`.").Append(CheckAndApplyStartEndQuotes("_cdatasync_active")).Append(" = true) WHEN MATCHED THEN UPDATE SET `A`.").Append(CheckAndApplyStartEndQuotes("_cdatasync_active")).Append(" = False, `A`.").Append(CheckAndApplyStartEndQuotes("_cdatasync_end")).Append(" = `C`.").Append(CheckAndApplyStartEndQuotes("_cdatasync_start")).Append(";");
        return upsert.ToString();
      }
    }
  }
}
