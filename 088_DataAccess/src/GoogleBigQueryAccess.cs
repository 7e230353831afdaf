/*
 * Adapts the shared driver-based data access to Google BigQuery: it names the provider, recognizes
 * matching connection strings and adjusts capabilities each time a connection opens. Syncing goes
 * through a temp table. CreateTempTableFrom rebuilds the source table's writable columns under a
 * normalized name. MergeTableRows then runs two statements against the original table: the first
 * closes active rows whose keys match the temp table, and the second inserts every temp row.
 * Deletes use the same MERGE shape through GetMergeSourceTable and BuildDeleteStatement, and
 * CreateTypeMap supplies the column types used for DDL, adding UUID only when the driver reports
 * it.
 */
using EvdeFen.Sql;
using StatementType = EvdeFen.Sql.StatementType;
using System;
using System.Data;

namespace DataAccess
{
	class GoogleBigQueryAccess : DriverDataAccess
	{
		public GoogleBigQueryAccess(IDataConnection connection) : base(connection) { }

		public override string ProviderName()
		{
			return "GoogleBigQuery";
		}

		protected internal override void OpenConnection(bool isUpdateUpper)
		{
			// Capabilities are reset on every open, because InstanceInitArg replaces the
			// capabilities field with the result of GetCache after the base has opened the
			// connection.
			base.OpenConnection(isUpdateUpper);

			InstanceInitArg();
		}

		public override string GetServerName()
		{
			return "CDATAGoogleBigQueryDataAccess";
		}

		public static bool MatchesProviderName(string connectionString)
		{
			// This is a case-insensitive substring test. A null or empty string gives false, and a
			// string such as "Provider=GoogleBigQuery;..." matches through the first check.
			return !StringUtil.IsNullOrEmpty(connectionString) && (StringUtil.ContainsIgnoreCase(connectionString, "googlebigquery") || StringUtil.ContainsIgnoreCase(connectionString, "System.Data.CData.GoogleBigQuery"));
		}

		private void InstanceInitArg()
		{
			// The three flags are set on whatever object GetCache hands back, so they apply to
			// that shared cache object, not to a private copy.
			capabilities = GetCache();
			capabilities.excludeStringParameterTypeFromDdl = true;
			capabilities.excludeAtPrefix = true;
			capabilities.isUseLowerParamName = true;
		}

		public override ITransformEvents GetTransformEvents()
		{
			// These column names are handed to the transformer as read-only, and a new transformer
			// is built on each call.
			string[] readOnlyColumns = { "_PARTITION", "_TABLE_", "_ROW_TIMESTAMP", "__ROOT__", "_COLIDENTIFIER" };
			ReservedNameTransformer trans = new ReservedNameTransformer();
			trans.SetReadonlyColumns(readOnlyColumns);
			return trans;
		}

		public override ColumnDataResult MapRow(IResultSet executeResult, SqlTable table, ConnectionSettings option)
		{
			// The method works on a clone so the caller's settings keep their values. Only the
			// copy passed to the base loses the batch-importing flag and may get a default wait.
			ConnectionSettings newOpt = option.Clone();

			newOpt.useBatchImportingUnexactDMLParameter = false;
			// A value of 0 is replaced by 2, and any nonzero value passes through unchanged.
			if (newOpt.waitingTimeMinutes == 0)
			{
				newOpt.waitingTimeMinutes = 2;
			}

			return base.MapRow(executeResult, table, newOpt);
		}

		public override SqlTable CreateTempTableFrom(SqlTable syncTable, SqlTable tempTable, bool drop, ConnectionSettings option)
		{
			// Each name part is normalized, and the returned table carries these normalized parts,
			// so callers should use the return value rather than tempTable.
			SqlTable createTable = new SqlTable(NormalizeIdentifier(tempTable.GetCatalog()), NormalizeIdentifier(tempTable.GetSchema()), NormalizeIdentifier(tempTable.GetName()));
			if (drop)
			{
				string tName = createTable.GetFullName();
				SQLQuery actualQuery = new SQLQuery(new SqlParser(String.Format("DROP TABLE IF EXISTS {0}", QuoteIdentifier(tName)), null, StatementType.UNKNOWN), 1);
				// Dropping is best effort: a failure is only logged at the column log level, and
				// the code goes on to create the table.
				try
				{
					ExecuteInternal(actualQuery, null, 0);
				}
				catch (Exception ex)
				{
					Log(RealDbDataAccess.columnLogLevel, "Unable to drop the temp table[{0}], error: {1}", new object[] { tName, StringUtil.GetErrorMessage(ex) });
				}
			}

			try
			{
				// This check sits inside the try, so its error is also wrapped into the localized
				// exception that names the temp table.
				if (syncTable == null || StringUtil.IsNullOrEmpty(syncTable.GetName()) || createTable == null || StringUtil.IsNullOrEmpty(createTable.GetName()))
				{
					throw new Exception("Lack of the original table name or temp table name.");
				}

				// Columns are read from the source table, not the temp table. An empty or null
				// result ends the call with an exception.
				ColumnInfo[] columnInfos = GetColumns(syncTable.GetCatalog(), syncTable.GetSchema(), syncTable.GetName(), null);
				if (columnInfos == null || columnInfos.Length < 1)
				{
					throw new Exception("Lack of the column information.");
				}

				ItemList2<ColumnInfo> columnList = new ItemList2<ColumnInfo>();
				for (int i = 0; i < columnInfos.Length; i++)
				{
					ColumnInfo column = columnInfos[i];
					// Read-only columns are logged and left out, so the temp table holds only
					// writable columns, which matches the column list MakeMergeSQL later builds.
					if (!column.GetIsReadonly())
					{
						columnList.Add(column);
					}
					else
					{
						Log(RealDbDataAccess.infoLogLevel, "Discard the readOnly column: " + column.GetColumnName(), Array.Empty<object>());
					}
				}

				columnInfos = columnList.ToArray(typeof(ColumnInfo));

				TableHelper.CreateTableFromColumns(this, createTable, columnInfos, null, null, option);
			}
			catch (Exception e)
			{
				// Any failure from the checks, the column lookup or the creation surfaces as one
				// localized provider exception carrying the temp table's full name and the
				// underlying message.
				throw LocalizedMessages.CreateException(ProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[] { createTable == null ? "" : createTable.GetFullName(), StringUtil.GetErrorMessage(e) });
			}

			return createTable;
		}

		public override void MergeTableRows(SqlTable tempTable, SqlTable originalTable, ConnectionSettings option)
		{
			// Key names come from the settings, and MakeUpsertSQL joins on every one of them.
			string[] primaryKeys = option.primaryKeys;
			// Order matters here. The update runs first, so it sees only rows already in the
			// original table; if the insert ran first, new rows could match their own keys and be
			// closed at once.
			string upsertSQL = MakeUpsertSQL(originalTable, tempTable, primaryKeys);
			ExecuteInternal(new SQLQuery(new SqlParser(upsertSQL, null, StatementType.UNKNOWN), 1), null, 0);

			string mergeSQL = MakeMergeSQL(originalTable, tempTable);
			ExecuteInternal(new SQLQuery(new SqlParser(mergeSQL, null, StatementType.UNKNOWN), 1), null, 0);
		}

		/// <summary>
		/// Builds a MERGE that closes current rows. For keys id and code, the condition is
		/// D.id=S.id AND D.code=S.code (names quoted) AND D.[_cdatasync_active] = true. Each match
		/// gets _cdatasync_active set to false and _cdatasync_end set to the source row's
		/// _cdatasync_start.
		/// </summary>
		private string MakeUpsertSQL(SqlTable originalTable, SqlTable tempTable, string[] primaryKeys)
		{
			// Both names are shortened to maxTableNameLength before quoting, the same way
			// MakeMergeSQL does, so both statements address the same tables.
			string targetFullName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(originalTable, maxTableNameLength));
			string sourceAlias = "S";
			string sourceFullName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(tempTable, maxTableNameLength));
			string destinationAlias = "D";

			var sb = new TextBuffer();
			sb.Append("MERGE INTO ").Append(targetFullName).Append(" AS ").Append(destinationAlias).Append(" USING ").Append(sourceFullName).Append(" AS ").Append(sourceAlias);

			for (int i = 0; i < primaryKeys.Length; i++)
			{
				// The first key opens the parenthesis and later keys are joined with AND. The
				// closing parenthesis is written after the active-flag test below.
				if (i == 0)
				{
					sb.Append(" ON (");
				}
				else
				{
					sb.Append(" AND ");
				}
				sb.Append(destinationAlias).Append(".").Append(QuoteIdentifier(primaryKeys[i])).Append("=").Append(sourceAlias).Append(".").Append(QuoteIdentifier(primaryKeys[i]));
			}
			sb.Append(" AND ").Append(destinationAlias).Append(".[_cdatasync_active] = true)")
				.Append(" WHEN MATCHED THEN")
				.Append(" UPDATE SET ").Append(destinationAlias).Append(".").Append(QuoteIdentifier("_cdatasync_active")).Append("=false, ").Append(destinationAlias).Append(".").Append(QuoteIdentifier("_cdatasync_end")).Append("=").Append(sourceAlias).Append(".").Append(QuoteIdentifier("_cdatasync_start"));

			return sb.ToString();
		}

		/// <summary>
		/// Columns come from the original table, so the temp table must have its writable columns;
		/// the INSERT names them. Table names are shortened and quoted as in the upsert.
		/// </summary>
		private string MakeMergeSQL(SqlTable originalTable, SqlTable tempTable)
		{
			ColumnInfo[] columnInfos = GetColumns(originalTable.GetCatalog(), originalTable.GetSchema(), originalTable.GetName(), null);

			TextBuffer cols = new TextBuffer();
			bool first = true;
			// Writes a comma-separated list of the quoted writable column names, with no comma
			// before the first one.
			for (int i = 0; i < columnInfos.Length; i++)
			{
				if (columnInfos[i].GetIsReadonly())
				{
					continue;
				}
				if (!first)
				{
					cols.Append(", ");
				}
				first = false;
				cols.Append(QuoteIdentifier(columnInfos[i].GetColumnName()));
			}

			TextBuffer sb = new TextBuffer();
			// With writable columns id and name, the result is INSERT INTO <original> (id, name)
			// SELECT id, name FROM <temp>, with each name quoted. Reusing one list keeps the
			// insert and select columns in the same order.
			sb.Append("INSERT INTO ").Append(GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(originalTable, maxTableNameLength)));
			sb.Append(" (").Append(cols.ToString()).Append(")");
			sb.Append(" SELECT ").Append(cols.ToString());
			sb.Append(" FROM ").Append(GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(tempTable, maxTableNameLength)));

			return sb.ToString();
		}

		public override SqlTable GetMergeSourceTable(SqlTable table, string where, ItemList2<string> primaryKeys)
		{
			// The temp name is a fixed prefix plus GenerateTempName for the table's catalog,
			// schema and name, and the table goes into the same catalog and schema as the source.
			string tempTable = "t_temp_delete_" + GenerateTempName(table.GetCatalog(), table.GetSchema(), table.GetName());
			SqlTable newTable = new SqlTable(table.GetCatalog(), table.GetSchema(), tempTable);
			// Dropping first clears any table left with the same name before CreateTempTable fills
			// it from the where condition.
			DropTempTable(newTable, true);
			CreateTempTable(newTable, where, null, false);

			return newTable;
		}

		/// <summary>
		/// Produces a MERGE that flags matched rows rather than removing them: the column named by
		/// targetAlias is set to the literal that ConvertValue returns for true.
		/// </summary>
		public override string BuildDeleteStatement(SqlTable originalTable, string targetAlias, string workTab, ItemList2<string> primaryKeys)
		{
			TextBuffer eqSB = new TextBuffer();
			// Builds the join over all keys; keys id and region give D.id = S.id AND D.region =
			// S.region. Keys are used as given, without QuoteIdentifier, and workTab is inserted
			// as passed.
			for (int i = 0; i < primaryKeys.Count; i++)
			{
				string pk = primaryKeys[i];
				if (i > 0)
				{
					eqSB.Append(" AND ");
				}
				eqSB.Append("D.").Append(pk).Append(" = S.").Append(pk);
			}

			// The target name is quoted but not shortened, unlike the statements built by
			// MakeUpsertSQL and MakeMergeSQL.
			return new TextBuffer()
				.Append("MERGE INTO ").Append(GetQuotedTableName(originalTable))
				.Append(" AS D")
				.Append(" USING ").Append(workTab)
				.Append(" AS S")
				.Append(" ON ").Append(eqSB)
				.Append(" WHEN MATCHED THEN")
				.Append(" UPDATE SET ").Append(targetAlias).Append(" = ").Append(ConvertValue(true, 3, 0))
				.ToString();
		}

		protected internal override ObjectList CreateTypeMap()
		{
			// The list starts with fourteen fixed types. Their format strings take {0} for a
			// length, or {0},{1} for precision and scale in DECIMAL, matching createParams, and
			// the driver's type list is consulted only afterwards.
			ObjectList list = new ObjectList();

			DataTypeInfo2 varcharType = new DataTypeInfo2();
			varcharType.typeName = "VARCHAR";
			varcharType.dataType = 16;
			varcharType.precision = 2147483647;
			varcharType.format = "VARCHAR({0})";
			varcharType.createParams = "length";
			varcharType.createFormat = "VARCHAR";

			varcharType.hasLiteralPrefix = false;
			varcharType.needsEscaping = true;
			varcharType.maximumScale = null;
			varcharType.minimumScale = null;

			list.Add(varcharType);

			DataTypeInfo2 stringType = new DataTypeInfo2();
			stringType.typeName = "CHAR";
			stringType.dataType = 23;
			stringType.precision = 2147483647;
			stringType.format = "CHAR({0})";
			stringType.createParams = "length";
			stringType.createFormat = "CHAR";

			stringType.hasLiteralPrefix = false;
			stringType.needsEscaping = true;
			stringType.maximumScale = null;
			stringType.minimumScale = null;

			list.Add(stringType);

			DataTypeInfo2 boolType = new DataTypeInfo2();
			boolType.typeName = "BIT";
			boolType.dataType = 3;
			boolType.precision = 1;
			boolType.format = "BIT";
			boolType.createParams = null;
			boolType.createFormat = "BIT";

			boolType.hasLiteralPrefix = true;
			boolType.needsEscaping = true;
			boolType.maximumScale = null;
			boolType.minimumScale = null;

			list.Add(boolType);

			DataTypeInfo2 binaryType = new DataTypeInfo2();
			binaryType.typeName = "BINARY";
			binaryType.dataType = 1;
			binaryType.precision = 2147483647;
			binaryType.format = "BINARY({0})";
			binaryType.createParams = "length";
			binaryType.createFormat = "BINARY";

			binaryType.hasLiteralPrefix = false;
			binaryType.needsEscaping = true;
			binaryType.maximumScale = null;
			binaryType.minimumScale = null;

			list.Add(binaryType);

			DataTypeInfo2 varbinaryType = new DataTypeInfo2();
			varbinaryType.typeName = "VARBINARY";
			varbinaryType.dataType = 1;
			varbinaryType.precision = 2147483647;
			varbinaryType.format = "VARBINARY({0})";
			varbinaryType.createParams = "length";
			varbinaryType.createFormat = "VARBINARY";

			varbinaryType.hasLiteralPrefix = false;
			varbinaryType.needsEscaping = true;
			varbinaryType.maximumScale = null;
			varbinaryType.minimumScale = null;

			list.Add(varbinaryType);

			DataTypeInfo2 int64Type = new DataTypeInfo2();
			int64Type.typeName = "BIGINT";
			int64Type.dataType = 12;
			int64Type.precision = 19;
			int64Type.format = "BIGINT";
			int64Type.createParams = null;
			int64Type.createFormat = "BIGINT";

			int64Type.hasLiteralPrefix = true;
			int64Type.needsEscaping = true;
			int64Type.maximumScale = null;
			int64Type.minimumScale = null;

			list.Add(int64Type);

			DataTypeInfo2 int32Type = new DataTypeInfo2();
			int32Type.typeName = "INTEGER";
			int32Type.dataType = 11;
			int32Type.precision = 10;
			int32Type.format = "INTEGER";
			int32Type.createParams = null;
			int32Type.createFormat = "INTEGER";

			int32Type.hasLiteralPrefix = true;
			int32Type.needsEscaping = true;
			int32Type.maximumScale = null;
			int32Type.minimumScale = null;

			list.Add(int32Type);

			DataTypeInfo2 int16Type = new DataTypeInfo2();
			int16Type.typeName = "SMALLINT";
			int16Type.dataType = 10;
			int16Type.precision = 5;
			int16Type.format = "SMALLINT";
			int16Type.createParams = null;
			int16Type.createFormat = "SMALLINT";

			int16Type.hasLiteralPrefix = true;
			int16Type.needsEscaping = true;
			int16Type.maximumScale = null;
			int16Type.minimumScale = null;

			list.Add(int16Type);

			DataTypeInfo2 floatType = new DataTypeInfo2();
			floatType.typeName = "FLOAT";
			floatType.dataType = 15;
			floatType.precision = 24;
			floatType.format = "FLOAT";
			floatType.createParams = null;
			floatType.createFormat = "FLOAT";

			floatType.hasLiteralPrefix = true;
			floatType.needsEscaping = true;
			floatType.maximumScale = null;
			floatType.minimumScale = null;

			list.Add(floatType);

			DataTypeInfo2 doubleType = new DataTypeInfo2();
			doubleType.typeName = "DOUBLE";
			doubleType.dataType = 8;
			doubleType.precision = 53;
			doubleType.format = "DOUBLE";
			doubleType.createParams = null;
			doubleType.createFormat = "DOUBLE";

			doubleType.hasLiteralPrefix = true;
			doubleType.needsEscaping = true;
			doubleType.maximumScale = null;
			doubleType.minimumScale = null;

			list.Add(doubleType);

			DataTypeInfo2 decimalType = new DataTypeInfo2();
			decimalType.typeName = "DECIMAL";
			decimalType.dataType = 7;
			decimalType.precision = 38;
			decimalType.format = "DECIMAL({0},{1})";
			decimalType.createParams = "precision, scale";
			decimalType.createFormat = "DECIMAL";

			decimalType.hasLiteralPrefix = true;
			decimalType.needsEscaping = false;
			decimalType.maximumScale = "38";
			decimalType.minimumScale = "0";

			list.Add(decimalType);

			DataTypeInfo2 dateType = new DataTypeInfo2();
			dateType.typeName = "DATE";
			dateType.dataType = 5;
			dateType.precision = 3;
			dateType.format = "DATE";
			dateType.createParams = null;
			dateType.createFormat = "DATE";

			dateType.hasLiteralPrefix = true;
			dateType.needsEscaping = true;
			dateType.maximumScale = null;
			dateType.minimumScale = null;

			list.Add(dateType);

			DataTypeInfo2 timeType = new DataTypeInfo2();
			timeType.typeName = "TIME";
			timeType.dataType = 17;
			timeType.precision = 5;
			timeType.format = "TIME";
			timeType.createParams = null;
			timeType.createFormat = "TIME";

			timeType.hasLiteralPrefix = true;
			timeType.needsEscaping = true;
			timeType.maximumScale = null;
			timeType.minimumScale = null;

			list.Add(timeType);

			DataTypeInfo2 timestampType = new DataTypeInfo2();
			timestampType.typeName = "TIMESTAMP";
			timestampType.dataType = 6;
			timestampType.precision = 8;
			timestampType.format = "TIMESTAMP";
			timestampType.createParams = null;
			timestampType.createFormat = "TIMESTAMP";

			timestampType.hasLiteralPrefix = true;
			timestampType.needsEscaping = true;
			timestampType.maximumScale = null;
			timestampType.minimumScale = null;

			list.Add(timestampType);

			DataTable dataTypes;
			try
			{
				// If the driver cannot list its types, the fourteen fixed types are returned and
				// UUID is left out.
				dataTypes = dbConnection.GetSchema("DATATYPES");
			}
			catch (Exception)
			{
				return list;
			}

			ItemList2<string> set = new ItemList2<string>();
			if (dataTypes != null)
			{
				for (int i = 0; i < dataTypes.Rows.Count; i++)
				{
					// The first column of each row is upper-cased so the UUID check below is
					// case-insensitive. A null dataTypes gives an empty set and no UUID.
					set.Add(((string)dataTypes.Rows[i].ItemArray[0]).ToUpper());
				}
			}

			// UUID is added only when the driver lists it, so the type map can differ between
			// connections.
			if (set.Contains("UUID"))
			{
				DataTypeInfo2 uuidType = new DataTypeInfo2();
				uuidType.typeName = "UUID";
				uuidType.dataType = 9;
				uuidType.precision = 16;
				uuidType.format = "UUID";
				uuidType.createParams = null;
				uuidType.createFormat = "UUID";

				uuidType.hasLiteralPrefix = false;
				uuidType.needsEscaping = false;
				uuidType.maximumScale = null;
				uuidType.minimumScale = null;

				list.Add(uuidType);
			}

			return list;

		}

		protected internal override bool IsLocalDateTimeType(string key)
		{
			// This is a case-insensitive prefix test: DATETIME and any longer name that starts
			// with it, such as datetime2, count as local, while TIMESTAMP does not.
			return StringUtil.IsStartWithIgnoreCase(key, "DATETIME");
		}
	}
}
