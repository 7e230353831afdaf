/*
 * Adapts the driver-based data access to the Databricks provider. It sets capability flags when
 * connecting and when the cache is read, and rewrites CREATE TABLE and ALTER TABLE ... ADD
 * statements before SQL text is built. It also supplies a fixed type map and builds the merge and
 * insert SQL for keyed tables that carry `_cdatasync_active`, `_cdatasync_start` and
 * `_cdatasync_end` columns. MergeTableRows chooses the query builder from the settings flags and
 * runs the merge before the insert. If the order were reversed, the merge would match the freshly
 * inserted active rows by key and deactivate them as well.
 */
using System;
using System.Data;
using EvdeFen.Sql;
using StatementType = EvdeFen.Sql.StatementType;
namespace DataAccess
{
	/**
	 * <summary>Data access implementation for <b>CData</b> <b>Databricks</b> <b>.NET</b> data provider.</summary>
	 */
	internal class DatabricksDataAccess : DriverDataAccess
	{
		/**
		 * <summary>Initializes a new instance with the specified IDataConnection.</summary>
		 *
		 * @param connection An IDataConnection that represents the connection.
		 */
		public DatabricksDataAccess(IDataConnection connection) : base(connection)
		{
		}

		/**
		 * <summary>Marks the provider support feature.</summary>
		 *
		 * @param singleton If it true, SAL should be singleton mode.
		 */
		protected internal override void OpenConnection(bool singleton)
		{
			// The base open runs first, and only then is the asm flag set on the shared
			// `capabilities` field.
			base.OpenConnection(singleton);
			capabilities.asm = true;
		}

		/**
		 * <summary>Retrieves database access capabilities.</summary>
		 *
		 * @return Database access capabilities tool objects.
		 */
		public override ProviderCapabilities GetCache()
		{
			// Each call replaces the shared field with the base result and then sets asq, so the
			// field and the returned object are the same instance.
			this.capabilities = base.GetCache();
			this.capabilities.asq = true;
			return this.capabilities;
		}

		/**
		 * <summary>Converts SQL to a specific format suitable for the data source.</summary>
		 * 
		 * <p><b><i>Note:</i></b> Sets Temporary Table to false.</p>
		 *
		 * @param stmt Object containing SQL statement.
		 *
		 * @return Converted SQL.
		 */
		public override string BuildSqlText(SqlStatement statement)
		{
			// For TEMP or TEMPORARY table types, as matched by StringUtil.Iq, the type is cleared
			// so a plain table is created; the caller's statement object stays changed afterwards.
			if (statement is SqlCreateTableStatement)
			{
				SqlCreateTableStatement createStatement = (SqlCreateTableStatement)statement;
				string tableType = createStatement.GetTableType();
				if (StringUtil.Iq(tableType, "TEMP") || StringUtil.Iq(tableType, "TEMPORARY"))
				{
					// Set Temporary Table to false
					createStatement.SetTableType("");
				}
			}
			else if (statement is SqlAlterTableStatement)
			{
				SqlAlterTableStatement alterStatement = (SqlAlterTableStatement)statement;

				// ADD_COLUMN text is rewritten and returned directly, bypassing base.BuildSqlText.
				// For "ALTER TABLE t ADD c INT", " ADD " is found at 13, the text through "ADD "
				// is kept, and the result is "ALTER TABLE t ADD COLUMN (c INT)".
				if (alterStatement.GetAlterTableAction().GetAlterOption() == SqlAlterOptions.ADD_COLUMN)
				{
					string sql = alterStatement.ToString();
					string upperSql = sql.ToUpper();
					if (upperSql.IndexOf(" ADD ") > 0)
					{
						// The search uses the first occurrence of " ADD " in the upper-cased text.
						// The offset of 5 is the length of " ADD ", so the original casing of the
						// rest of the text is preserved.
						int addIndex = upperSql.IndexOf(" ADD ");
						// Skip and include ADD.
						return sql.Substring(0, addIndex + 5) + "COLUMN " + ("(" + sql.Substring(addIndex + 5) + ")");
					}
				}
			}

			// Other statements, and ALTER TABLE actions other than ADD_COLUMN, get the base
			// conversion.
			return base.BuildSqlText(statement);
		}

		public override SqlTable GetMergeSourceTable(SqlTable table, string source, ItemList2<string> keyColumns)
		{
			// The temporary table keeps the target's catalog and schema; only its name is replaced
			// by the prefix plus the generated part.
			string tempName = "t_temp_delete_" + GenerateTempName(table.GetCatalog(), table.GetSchema(), table.GetName());

			SqlTable tempTable = new SqlTable(table.GetCatalog(), table.GetSchema(), tempName);

			// Any existing table with this name is dropped before the table is recreated from
			// `source`.
			DropTempTable(tempTable, true);

			CreateTempTable(tempTable, source, null, false);

			return tempTable;
		}

		/// <summary>
		/// Marks matching rows by setting a flag column instead of deleting them. With keys [id,
		/// region], the result is "UPDATE &lt;table&gt; AS D SET flag = &lt;true&gt; WHERE EXISTS
		/// (SELECT id, region FROM src AS S WHERE D.id = S.id AND D.region = S.region)". Key and
		/// flag names are appended without quoting.
		/// </summary>
		public override string BuildDeleteStatement(SqlTable table, string flagColumn, string sourceTable, ItemList2<string> keyColumns)
		{
			TextBuffer keyList = new TextBuffer();

			TextBuffer joinCondition = new TextBuffer();

			for (int index = 0; index < keyColumns.tG(); ++index)
			{
				string keyColumn = keyColumns.yG(index);

				if (index > 0)
				{
					keyList.Append(", ");
					joinCondition.Append(" AND ");
				}

				keyList.Append(keyColumn);
				joinCondition.Append("D.").Append(keyColumn).Append(" = S.").Append(keyColumn);
			}

			// The true value is rendered through ConvertValue(true, 3, 0), so its literal text
			// comes from that conversion rather than being hard-coded.
			return new TextBuffer().Append("UPDATE ").Append(GetQuotedTableName(table)).Append(" AS D ").Append("SET ").Append(flagColumn).Append(" = ").Append(ConvertValue(true, 3, 0)).Append(" WHERE EXISTS (SELECT ").Append(keyList.ToString()).Append(" FROM ").Append(sourceTable).Append(" AS S WHERE ").Append(joinCondition).Append(")").ToString();
		}

		/// <summary>
		/// Returns false for null or empty input; otherwise it is true when StringUtil.IL matches
		/// either "databricks" or the provider name.
		/// </summary>
		public static bool IsDatabricksName(string type)
		{
			return !StringUtil.IsNullOrEmpty(type) && (StringUtil.IL(type, "databricks") || StringUtil.IL(type, "System.Data.CData.Databricks"));
		}

		// -- Method overrides --
		public override void MergeTableRows(SqlTable source, SqlTable destination, ConnectionSettings settings)
		{
			// Both tables are rebuilt from normalized catalog, schema and name before any SQL is
			// generated.
			SqlTable destinationTable = new SqlTable(NormalizeIdentifier(destination.GetCatalog()), NormalizeIdentifier(destination.GetSchema()), NormalizeIdentifier(destination.GetName()));

			SqlTable sourceTable = new SqlTable(NormalizeIdentifier(source.GetCatalog()), NormalizeIdentifier(source.GetSchema()), NormalizeIdentifier(source.GetName()));

			string[] keyColumns = settings.asi;

			string sql = "";

			// When both L and ase are set, the sync builder runs twice: first the merge that
			// closes out rows, then the insert.
			if (settings.L && settings.ase)
			{
				sql = BuildSyncQuery(destinationTable, sourceTable, keyColumns, false);
				this.o(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);

				sql = BuildSyncQuery(destinationTable, sourceTable, keyColumns, true);
				this.o(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
			}
			else if (settings.b(4))
			{
				sql = BuildInsertOrMergeQuery(destinationTable, sourceTable, keyColumns, false);
				this.o(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
			}
			else
			{
				sql = BuildInsertOrMergeQuery(destinationTable, sourceTable, keyColumns, false);
				this.o(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);

				sql = BuildInsertOrMergeQuery(destinationTable, sourceTable, keyColumns, true);
				this.o(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
			}
		}

		public override string GetServerName()
		{
			return "CDATADatabricksDataAccess";
		}

		/// <summary>
		/// Each entry pairs a type name (G) with a DDL template (y) and the names of its template
		/// parameters (i). DECIMAL is the only entry with parameters, filling "DECIMAL({0},{1})"
		/// from precision and scale, and it has defaults "38" and "0" in m and T. BINARY and
		/// VARBINARY share G and y and differ only in C.
		/// </summary>
		protected internal override ObjectList CreateTypeMap()
		{
			ObjectList typeMap = new ObjectList();

			DataTypeInfo2 varcharType = new DataTypeInfo2();
			varcharType.G = "VARCHAR";
			varcharType.X = 16;
			varcharType.N = 2147483647;
			varcharType.y = "VARCHAR";
			varcharType.i = "length";
			varcharType.C = "VARCHAR";
			varcharType.Y = false;
			varcharType.p = true;
			varcharType.m = null;
			varcharType.T = null;

			typeMap.Add(varcharType);

			DataTypeInfo2 stringType = new DataTypeInfo2();
			stringType.G = "STRING";
			// STRING is the only entry that assigns O.
			stringType.O = 16;
			stringType.X = 23;
			stringType.N = 2147483647;
			stringType.y = "CHAR";
			stringType.i = "length";
			stringType.C = "CHAR";
			stringType.Y = false;
			stringType.p = true;
			stringType.m = null;
			stringType.T = null;

			typeMap.Add(stringType);

			DataTypeInfo2 bitType = new DataTypeInfo2();
			bitType.G = "BIT";
			bitType.X = 3;
			bitType.N = 1;
			bitType.y = "BIT";
			bitType.i = null;
			bitType.C = "BIT";
			bitType.Y = true;
			bitType.p = true;
			bitType.m = null;
			bitType.T = null;

			typeMap.Add(bitType);

			DataTypeInfo2 binaryType = new DataTypeInfo2();
			binaryType.G = "BINARY";
			binaryType.X = 1;
			binaryType.N = 2147483647;
			binaryType.y = "BINARY";
			binaryType.i = null;
			binaryType.C = "BINARY";
			binaryType.Y = true;
			binaryType.p = true;
			binaryType.m = null;
			binaryType.T = null;

			typeMap.Add(binaryType);

			DataTypeInfo2 varbinaryType = new DataTypeInfo2();
			varbinaryType.G = "BINARY";
			varbinaryType.X = 1;
			varbinaryType.N = 2147483647;
			varbinaryType.y = "BINARY";
			varbinaryType.i = null;
			varbinaryType.C = "VARBINARY";
			varbinaryType.Y = true;
			varbinaryType.p = true;
			varbinaryType.m = null;
			varbinaryType.T = null;

			typeMap.Add(varbinaryType);

			DataTypeInfo2 bigintType = new DataTypeInfo2();
			bigintType.G = "BIGINT";
			bigintType.X = 12;
			bigintType.N = 19;
			bigintType.y = "BIGINT";
			bigintType.i = null;
			bigintType.C = "BIGINT";
			bigintType.Y = true;
			bigintType.p = true;
			bigintType.m = null;
			bigintType.T = null;

			typeMap.Add(bigintType);

			DataTypeInfo2 integerType = new DataTypeInfo2();
			integerType.G = "INTEGER";
			integerType.X = 11;
			integerType.N = 10;
			integerType.y = "INTEGER";
			integerType.i = null;
			integerType.C = "INTEGER";
			integerType.Y = true;
			integerType.p = true;
			integerType.m = null;
			integerType.T = null;

			typeMap.Add(integerType);

			DataTypeInfo2 smallintType = new DataTypeInfo2();
			smallintType.G = "SMALLINT";
			smallintType.X = 10;
			smallintType.N = 5;
			smallintType.y = "SMALLINT";
			smallintType.i = null;
			smallintType.C = "SMALLINT";
			smallintType.Y = true;
			smallintType.p = true;
			smallintType.m = null;
			smallintType.T = null;

			typeMap.Add(smallintType);

			DataTypeInfo2 floatType = new DataTypeInfo2();
			floatType.G = "FLOAT";
			floatType.X = 15;
			floatType.N = 24;
			floatType.y = "FLOAT";
			floatType.i = null;
			floatType.C = "FLOAT";
			floatType.Y = true;
			floatType.p = true;
			floatType.m = null;
			floatType.T = null;

			typeMap.Add(floatType);

			DataTypeInfo2 doubleType = new DataTypeInfo2();
			doubleType.G = "DOUBLE";
			doubleType.X = 8;
			doubleType.N = 53;
			doubleType.y = "DOUBLE";
			doubleType.i = null;
			doubleType.C = "DOUBLE";
			doubleType.Y = true;
			doubleType.p = true;
			doubleType.m = null;
			doubleType.T = null;

			typeMap.Add(doubleType);

			DataTypeInfo2 decimalType = new DataTypeInfo2();
			decimalType.G = "DECIMAL";
			decimalType.X = 7;
			decimalType.N = 38;
			decimalType.y = "DECIMAL({0},{1})";
			decimalType.i = "precision, scale";
			decimalType.C = "DECIMAL";
			decimalType.Y = true;
			decimalType.p = false;
			decimalType.m = "38";
			decimalType.T = "0";

			typeMap.Add(decimalType);

			DataTypeInfo2 dateType = new DataTypeInfo2();
			dateType.G = "DATE";
			dateType.X = 5;
			dateType.N = 3;
			dateType.y = "DATE";
			dateType.i = null;
			dateType.C = "DATE";
			dateType.Y = true;
			dateType.p = true;
			dateType.m = null;
			dateType.T = null;

			typeMap.Add(dateType);

			DataTypeInfo2 timeType = new DataTypeInfo2();
			timeType.G = "TIME";
			timeType.X = 17;
			timeType.N = 5;
			timeType.y = "TIME";
			timeType.i = null;
			timeType.C = "TIME";
			timeType.Y = true;
			timeType.p = true;
			timeType.m = null;
			timeType.T = null;

			typeMap.Add(timeType);

			DataTypeInfo2 timestampType = new DataTypeInfo2();
			timestampType.G = "TIMESTAMP";
			timestampType.X = 6;
			timestampType.N = 8;
			timestampType.y = "TIMESTAMP";
			timestampType.i = null;
			timestampType.C = "TIMESTAMP";
			timestampType.Y = true;
			timestampType.p = true;
			timestampType.m = null;
			timestampType.T = null;

			typeMap.Add(timestampType);

			return typeMap;
		}

		/// <summary>
		/// Works on the settings object returned by settings.Y(). When flag 1 is set, bits 32 and
		/// 16 are cleared from N, each with a log entry. For example, N = 49 becomes 17 and then 1.
		/// </summary>
		public override ColumnDataResult MapRow(IResultSet resultSet, SqlTable table, ConnectionSettings settings)
		{
			ConnectionSettings adjusted = settings.Y();

			if (adjusted.b(1))
			{
				if (adjusted.C(32))
				{
					adjusted.N = adjusted.N & ~32;
					i(RealDbDataAccess.columnLogLevel, LogEntry2.SqlCache.WithChannel(this.GetUserName()), "The column data type alteration is disabled.");
				}

				if (adjusted.C(16))
				{
					adjusted.N = adjusted.N & ~16;
					i(RealDbDataAccess.columnLogLevel, LogEntry2.SqlCache.WithChannel(this.GetUserName()), "The column size alteration is disabled.");
				}
			}

			// Null metadata leaves the key count at 0, so W is not changed.
			int keyCount = 0;
			ColumnInfo[] columns = resultSet.GetMetadata();

			if (columns != null)
			{
				for (int index = 0, count = columns.Length; index < count; ++index)
				{
					if (columns[index].GetIsKey())
						++keyCount;
				}
			}

			// CR45931 - Create Table specification ignored when Key option not set
			if (keyCount > 0 && adjusted.W == 0)
				adjusted.W = 1;

			return base.MapRow(resultSet, table, adjusted);
		}

		/// <summary>
		/// Both names are shortened to maxTableNameLength before quoting. The insert form copies
		/// with SELECT *, which depends on the source and target having the same column order.
		/// </summary>
		protected internal string BuildInsertOrMergeQuery(SqlTable target, SqlTable source, string[] keyColumns, bool insert)
		{
			string targetName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(target, this.maxTableNameLength));
			string sourceName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(source, this.maxTableNameLength));

			if (insert)
				return "INSERT INTO " + targetName + " SELECT * FROM " + sourceName;

			TextBuffer sql = new TextBuffer();

			// With keys [id], the result is "MERGE INTO t AS A USING s AS B ON (A.id = B.id AND
			// A._cdatasync_active = true) WHEN MATCHED THEN UPDATE SET A._cdatasync_active =
			// False, A._cdatasync_end = B._cdatasync_start;", with the identifiers quoted.
			sql.Append("MERGE INTO ").Append(targetName).Append(" AS A USING ").Append(sourceName).Append(" AS B ON (");

			for (int index = 0; index < keyColumns.Length; ++index)
			{
				if (index != 0)
					sql.Append(" AND ");

				sql.Append("A.").Append(QuoteIdentifier(keyColumns[index])).Append(" = ").Append("B.").Append(QuoteIdentifier(keyColumns[index]));
			}

			sql.Append(" AND A.").Append(QuoteIdentifier("_cdatasync_active")).Append(" = true) WHEN MATCHED THEN ").Append("UPDATE SET A.").Append(QuoteIdentifier("_cdatasync_active")).Append(" = False,").Append(" A.").Append(QuoteIdentifier("_cdatasync_end")).Append(" = B.").Append(QuoteIdentifier("_cdatasync_start")).Append(";");

			return sql.ToString();
		}

		/// <summary>
		/// Column names are read from the target table, so the source must have every target
		/// column. Both forms take only the latest source row per key: the one whose
		/// `_cdatasync_start` equals the per-key maximum.
		/// </summary>
		protected internal string BuildSyncQuery(SqlTable target, SqlTable source, string[] keyColumns, bool insert)
		{
			ColumnInfo[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);

			string targetName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(target, this.maxTableNameLength));
			string sourceName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(source, this.maxTableNameLength));

			TextBuffer sql = new TextBuffer();

			if (insert)
			{
				sql.Append("INSERT INTO " + targetName + " (");

				// Each column name is followed by ", " except the last, which closes the insert
				// column list with ")".
				for (int index = 0; index < columns.Length; ++index)
				{
					sql.Append(QuoteIdentifier(columns[index].GetColumnName()));

					if (index != columns.Length - 1)
						sql.Append(", ");
					else
						sql.Append(")");
				}

				sql.Append(" SELECT ");

				for (int index = 0; index < columns.Length; ++index)
				{
					sql.Append("`A`.");
					sql.Append(QuoteIdentifier(columns[index].GetColumnName()));

					if (index != columns.Length - 1)
						sql.Append(", ");
				}

				sql.Append(" FROM " + sourceName + " AS `A` ");
				sql.Append("INNER JOIN (SELECT ");

				// Every key is followed by ", " because the max(...) expression comes after it in
				// the select list.
				foreach (string keyColumn in keyColumns)
				{
					sql.Append(QuoteIdentifier(keyColumn)).Append(", ");
				}

				sql.Append("max(" + QuoteIdentifier("_cdatasync_start") + ") AS `T` FROM " + sourceName + " GROUP BY ");

				for (int index = 0; index < keyColumns.Length; ++index)
				{
					if (index != 0)
						sql.Append(", ");

					sql.Append(QuoteIdentifier(keyColumns[index]));
				}

				sql.Append(") AS `B` ");
				sql.Append("ON ");

				for (int index = 0; index < keyColumns.Length; ++index)
				{
					if (index != 0)
						sql.Append(" AND ");

					sql.Append("`A`.").Append(QuoteIdentifier(keyColumns[index])).Append(" = ").Append("`B`.").Append(QuoteIdentifier(keyColumns[index]));
				}

				// Only latest rows that are also active (= 1) in the source are inserted.
				sql.Append(" WHERE `A`.").Append(QuoteIdentifier("_cdatasync_start")).Append(" = `B`.`T` AND `A`.").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 1;");

				return sql.ToString();
			}

			// The merge source is a derived table, C, holding the latest source row per key.
			// Active target rows matching C by key are deactivated, and their end is set to C's
			// start.
			sql.Append("MERGE INTO ").Append(targetName).Append(" AS A USING (SELECT ");

			for (int index = 0; index < columns.Length; ++index)
			{
				sql.Append("`A`.");
				sql.Append(QuoteIdentifier(columns[index].GetColumnName()));

				if (index != columns.Length - 1)
					sql.Append(", ");
			}

			sql.Append(" FROM ").Append(sourceName).Append(" AS `A` INNER JOIN (SELECT ");

			foreach (string keyColumn in keyColumns)
			{
				sql.Append(QuoteIdentifier(keyColumn)).Append(", ");
			}

			// This MAX and the WHERE below hard-code backtick quoting for `_cdatasync_start`,
			// instead of going through QuoteIdentifier.
			sql.Append(" MAX(`_cdatasync_start`) AS `T` FROM ");
			sql.Append(sourceName).Append(" GROUP BY ");

			for (int index = 0; index < keyColumns.Length; ++index)
			{
				if (index != 0)
					sql.Append(", ");

				sql.Append(QuoteIdentifier(keyColumns[index]));
			}

			sql.Append(") AS `B` ON ");

			for (int index = 0; index < keyColumns.Length; ++index)
			{
				if (index != 0)
					sql.Append(" AND ");

				sql.Append("`A`.").Append(QuoteIdentifier(keyColumns[index])).Append(" = `B`.").Append(QuoteIdentifier(keyColumns[index]));
			}

			sql.Append(" WHERE `A`.`_cdatasync_start` = `B`.`T`)");

			sql.Append(" AS `C` ON (");

			// Each key comparison ends with " AND ", so the active-row check completes the ON
			// condition.
			foreach (string keyColumn in keyColumns)
			{
				sql.Append("`A`.").Append(QuoteIdentifier(keyColumn)).Append(" = `C`.").Append(QuoteIdentifier(keyColumn)).Append(" AND ");
			}

			sql.Append("`A`.").Append(QuoteIdentifier("_cdatasync_active")).Append(" = true) WHEN MATCHED THEN ").Append("UPDATE SET `A`.").Append(QuoteIdentifier("_cdatasync_active")).Append(" = False,").Append(" `A`.").Append(QuoteIdentifier("_cdatasync_end")).Append(" = `C`.").Append(QuoteIdentifier("_cdatasync_start")).Append(";");

			return sql.ToString();
		}
	}
}
