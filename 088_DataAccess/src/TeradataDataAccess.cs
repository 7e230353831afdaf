/*
 * Teradata provider that reports MERGE support, builds SQL text with a Teradata dialect, maps
 * types through its own list, creates global temporary tables and merges one table into another
 * with a single generated MERGE. CreateTempTableFrom optionally drops the target first, then
 * creates it from the source columns. MergeTables checks names and reads the source columns before
 * ExecuteMerge writes and runs the statement. The nested ColumnResizer widens columns by sending
 * ALTER TABLE statements through the connection.
 */
using System;
using EvdeFen.Sql;

#pragma warning disable 0168

namespace DataAccess
{
	internal class TeradataDataAccess : DriverDataAccess
	{
		public TeradataDataAccess(IDataConnection paramIDataConnection) : base(paramIDataConnection) {}

		public override ProviderCapabilities GetCache()
		{
			// MERGE support is switched on in the capabilities from the base before return.
			ProviderCapabilities localCapabilities = base.GetCache();

			localCapabilities.SupportsMerge = true;
			return localCapabilities;
		}

		protected internal override NameAndTypeNormalizer CreateSqlModifier()
		{
			// Uses the base normalizer directly, with its first flag off and its second flag on,
			// so key columns are not limited per statement here.
			return new NameAndTypeNormalizer(this, false, true);
		}

		public override SqlTable CreateTempTableFrom(SqlTable paramSqlTable1, SqlTable paramSqlTable2, bool paramBoolean, ConnectionSettings paramSettings)
		{
			// The second table is rebuilt with normalized catalog, schema and name; this object is
			// both created and returned.
			SqlTable localSqlTable = new SqlTable(this.NormalizeIdentifier(paramSqlTable2.GetCatalog()), this.NormalizeIdentifier(paramSqlTable2.GetSchema()), this.NormalizeIdentifier(paramSqlTable2.GetName()));
			// With the flag set, the table is first dropped with DROP TABLE name ALL; a failed
			// drop is only logged, so creation still goes ahead.
			if (paramBoolean)
			{
				string str1 = localSqlTable.GetFullName();

				SqlParser localSqlParser = new SqlParser(StringUtil.Format("DROP TABLE {0} ALL", str1));
				try
				{
					ExecuteUpdate(new SQLQuery(localSqlParser, 1), null);
				}
				catch (Exception localException1)
				{
					this.LogFormat(RealDbDataAccess.columnLogLevel, "Unable to drop the temp table[{0}], error: {1}", new object[] {str1, StringUtil.GetErrorMessage((Exception)localException1)});
				}
			}
			try
			{
				// Missing names and an empty source column list are all raised as exceptions here,
				// so the catch below reports every failure in one localized message that carries
				// the temp table name.
				if ((paramSqlTable1 == null) || (StringUtil.IsNullOrEmpty(paramSqlTable1.GetName())) || (localSqlTable == null) || (StringUtil.IsNullOrEmpty(localSqlTable.GetName())))
				{
					throw new Exception("Lack of the original table name or temp table name.");
				}
				ColumnInfo[] arrayOfColumnInfo = GetColumns(paramSqlTable1.GetCatalog(), paramSqlTable1.GetSchema(), paramSqlTable1.GetName(), null);
				if ((arrayOfColumnInfo == null) || (arrayOfColumnInfo.Length < 1))
				{
					throw new Exception("Lack of the column information.");
				}
				// The new table gets the first table's columns, created as GLOBAL TEMPORARY, with
				// PRESERVE passed as the last text option.
				TableHelper.CreateTableFromColumns(this, localSqlTable, arrayOfColumnInfo, "GLOBAL TEMPORARY", "PRESERVE", paramSettings);
			}
			catch (Exception localException2)
			{
				throw LocalizedMessages.CreateException(this.ProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[] {localSqlTable == null ? "" : localSqlTable.GetFullName(), StringUtil.GetErrorMessage(localException2)});
			}
			return localSqlTable;
		}

		public override void MergeTables(SqlTable paramSqlTable1, SqlTable paramSqlTable2, ConnectionSettings paramSettings)
		{
			// Same checks as the create path: both tables need names, the second is normalized as
			// the MERGE target and the first supplies the columns.
			if ((paramSqlTable1 == null) || (StringUtil.IsNullOrEmpty(paramSqlTable1.GetName())) || (paramSqlTable2 == null) || (StringUtil.IsNullOrEmpty(paramSqlTable2.GetName())))
			{
				throw LocalizedMessages.CreateException(this.ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] {"UNKNOWN", "UNKNOWN", "Both the source table name and the temp table name are required."});
			}
			ColumnInfo[] arrayOfColumnInfo = null;
			Exception localException = null;
			SqlTable localSqlTable = new SqlTable(this.NormalizeIdentifier(paramSqlTable2.GetCatalog()), this.NormalizeIdentifier(paramSqlTable2.GetSchema()), this.NormalizeIdentifier(paramSqlTable2.GetName()));
			try
			{
				arrayOfColumnInfo = GetColumns(paramSqlTable1.GetCatalog(), paramSqlTable1.GetSchema(), paramSqlTable1.GetName(), null);
			}
			catch (Exception localException1)
			{
				// The error is kept for the finally block, which throws with its message when no
				// columns were read, or with a fixed message when the lookup returned nothing.
				localException = localException1;
			}
			finally
			{
				if ((arrayOfColumnInfo == null) || (arrayOfColumnInfo.Length == 0))
				{
					string str1 = "Failed to retrieve the source table schema";

					throw LocalizedMessages.CreateException(this.ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] {paramSqlTable1.GetFullName(), this.GetQuotedTableName(localSqlTable), localException != null ? StringUtil.GetErrorMessage(localException) : str1});
				}
			}
			// No column-count limit is checked here before the merge runs.
			try
			{
				ExecuteMerge(this, paramSqlTable1, arrayOfColumnInfo, localSqlTable, paramSettings);
			}
			catch (Exception localException2)
			{
				throw LocalizedMessages.CreateException(this.ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] { paramSqlTable1.GetFullName(), this.GetQuotedTableName(localSqlTable), StringUtil.GetErrorMessage((Exception) localException2)});
			}
		}

		public override string GetServerName()
		{
			return "CDataTeradataDataAccess";
		}

		public override string BuildSqlText(SqlStatement paramSqlStatement)
		{
			// When a parent data access is present, it builds the text instead, and this object's
			// modifier and dialect are not used.
			RealDbDataAccess localDataAccess = GetParent();
			if (localDataAccess != null)
			{
				return localDataAccess.BuildSqlText(paramSqlStatement);
			}
			SqlParser localSqlParser = new SqlParser(paramSqlStatement);
			// The modifier runs on the parsed statement before the Teradata dialect writes it out,
			// so its changes appear in the text.
			if (this.sqlModifier != null)
			{
				this.sqlModifier.Modify(localSqlParser);
			}
			return SqlBuilder.CreateBuilder(new TeradataDialect()).Build(localSqlParser.GetStatement());
		}

		public static bool ParseParameterDirection(string paramString)
		{
		  // True only for non-empty text that contains the full provider string, ignoring case.
		  return (!StringUtil.IsNullOrEmpty(paramString)) && (StringUtil.ContainsIgnoreCase(paramString, "System.Data.CData.Teradata"));
		}

		protected internal override AssemblyLoader CreateDialect(string paramString1, string paramString2, KeyValueMap<string, string> paramKeyValueMap)
		{
			// All three arguments are ignored; the same assembly name is loaded on every call.
			return AssemblyLoader.Load("System.Data.CData.Teradata");
		}

		protected internal override IRowMapper CreateTransferLogger()
		{
			// The resizer is given this provider and the connection's logger.
			return new TeradataDataAccess.ColumnResizer(this, this.dataConnection.GetLogger());
		}

		protected internal override ObjectList CreateTypeMap()
		{
			// Entries are added in this order and returned as one list. Several share a DataType
			// code: VARCHAR and CLOB both use 16, with column sizes 32000 and 2147483647; CHAR and
			// the second CLOB both use 23, and that CLOB also sets SourceDataType to 16.
			ObjectList localTypeList = new ObjectList();

			DataTypeInfo2 localTypeInfo1 = new DataTypeInfo2();
			localTypeInfo1.TypeName = "VARCHAR";
			localTypeInfo1.DataType = 16;
			localTypeInfo1.ColumnSize = 32000;
			localTypeInfo1.CreateFormat = "VARCHAR";
			localTypeInfo1.CreateParameters = "length";
			localTypeInfo1.BaseTypeName = "VARCHAR";
			localTypeInfo1.IsFixedSize = false;
			localTypeInfo1.IsSearchable = true;
			localTypeInfo1.DefaultPrecision = null;
			localTypeInfo1.DefaultScale = null;
			// VARCHAR and CHAR both list uuid as an alias, so that name appears in two entries.
			localTypeInfo1.Aliases = new string[] { "uuid" };
			localTypeList.Add(localTypeInfo1);

			DataTypeInfo2 localTypeInfo2 = new DataTypeInfo2();
			localTypeInfo2.TypeName = "CLOB";
			localTypeInfo2.DataType = 16;
			localTypeInfo2.ColumnSize = 2147483647;
			// The CLOB formats carry a length placeholder, while VARCHAR and CHAR use plain
			// formats even though they list length as a create parameter.
			localTypeInfo2.CreateFormat = "CLOB({0})";
			localTypeInfo2.CreateParameters = "length";
			localTypeInfo2.BaseTypeName = "VARCHAR";
			localTypeInfo2.IsFixedSize = false;
			localTypeInfo2.IsSearchable = true;
			localTypeInfo2.DefaultPrecision = null;
			localTypeInfo2.DefaultScale = null;
			localTypeList.Add(localTypeInfo2);

			DataTypeInfo2 localTypeInfo3 = new DataTypeInfo2();
			localTypeInfo3.TypeName = "CHAR";
			localTypeInfo3.DataType = 23;
			localTypeInfo3.ColumnSize = 32000;
			localTypeInfo3.CreateFormat = "CHAR";
			localTypeInfo3.CreateParameters = "length";
			localTypeInfo3.BaseTypeName = "CHAR";
			localTypeInfo3.IsFixedSize = false;
			localTypeInfo3.IsSearchable = true;
			localTypeInfo3.DefaultPrecision = null;
			localTypeInfo3.DefaultScale = null;
			localTypeInfo3.Aliases = new string[] { "uuid" };
			localTypeList.Add(localTypeInfo3);

			DataTypeInfo2 localTypeInfo4 = new DataTypeInfo2();
			localTypeInfo4.TypeName = "CLOB";
			localTypeInfo4.SourceDataType = 16;
			localTypeInfo4.DataType = 23;
			localTypeInfo4.ColumnSize = 2147483647;
			localTypeInfo4.CreateFormat = "CLOB({0})";
			localTypeInfo4.CreateParameters = "length";
			localTypeInfo4.BaseTypeName = "CHAR";
			localTypeInfo4.IsFixedSize = false;
			localTypeInfo4.IsSearchable = true;
			localTypeInfo4.DefaultPrecision = null;
			localTypeInfo4.DefaultScale = null;
			localTypeList.Add(localTypeInfo4);

			DataTypeInfo2 localTypeInfo5 = new DataTypeInfo2();
			localTypeInfo5.TypeName = "BYTEINT";
			localTypeInfo5.DataType = 3;
			localTypeInfo5.ColumnSize = 1;
			localTypeInfo5.CreateFormat = "BYTEINT";
			localTypeInfo5.CreateParameters = null;
			localTypeInfo5.BaseTypeName = "BYTEINT";
			localTypeInfo5.IsFixedSize = true;
			localTypeInfo5.IsSearchable = true;
			localTypeInfo5.DefaultPrecision = null;
			localTypeInfo5.DefaultScale = null;
			localTypeList.Add(localTypeInfo5);

			DataTypeInfo2 localTypeInfo6 = new DataTypeInfo2();
			localTypeInfo6.TypeName = "BYTE";
			localTypeInfo6.DataType = 1;
			localTypeInfo6.ColumnSize = 64000;
			localTypeInfo6.CreateFormat = "BYTE({0})";
			localTypeInfo6.CreateParameters = "length";
			localTypeInfo6.BaseTypeName = "BINARY";
			localTypeInfo6.IsFixedSize = false;
			localTypeInfo6.IsSearchable = true;
			localTypeInfo6.DefaultPrecision = null;
			localTypeInfo6.DefaultScale = null;
			localTypeList.Add(localTypeInfo6);

			DataTypeInfo2 localTypeInfo7 = new DataTypeInfo2();
			localTypeInfo7.TypeName = "VARBYTE";
			localTypeInfo7.DataType = 1;
			localTypeInfo7.ColumnSize = 64000;
			localTypeInfo7.CreateFormat = "VARBYTE({0})";
			localTypeInfo7.CreateParameters = "length";
			localTypeInfo7.BaseTypeName = "VARBINARY";
			localTypeInfo7.IsFixedSize = false;
			localTypeInfo7.IsSearchable = true;
			localTypeInfo7.DefaultPrecision = null;
			localTypeInfo7.DefaultScale = null;
			localTypeList.Add(localTypeInfo7);

			DataTypeInfo2 localTypeInfo8 = new DataTypeInfo2();
			localTypeInfo8.TypeName = "BIGINT";
			localTypeInfo8.DataType = 12;
			localTypeInfo8.ColumnSize = 19;
			localTypeInfo8.CreateFormat = "BIGINT";
			localTypeInfo8.CreateParameters = null;
			localTypeInfo8.BaseTypeName = "BIGINT";
			localTypeInfo8.IsFixedSize = true;
			localTypeInfo8.IsSearchable = true;
			localTypeInfo8.DefaultPrecision = null;
			localTypeInfo8.DefaultScale = null;
			localTypeList.Add(localTypeInfo8);

			DataTypeInfo2 localTypeInfo9 = new DataTypeInfo2();
			localTypeInfo9.TypeName = "INTEGER";
			localTypeInfo9.DataType = 11;
			localTypeInfo9.ColumnSize = 0;
			localTypeInfo9.CreateFormat = "INTEGER";
			localTypeInfo9.CreateParameters = null;
			localTypeInfo9.BaseTypeName = "INTEGER";
			localTypeInfo9.IsFixedSize = true;
			localTypeInfo9.IsSearchable = true;
			localTypeInfo9.DefaultPrecision = null;
			localTypeInfo9.DefaultScale = null;
			localTypeList.Add(localTypeInfo9);

			DataTypeInfo2 localTypeInfo10 = new DataTypeInfo2();
			localTypeInfo10.TypeName = "SMALLINT";
			localTypeInfo10.DataType = 10;
			localTypeInfo10.ColumnSize = 5;
			localTypeInfo10.CreateFormat = "SMALLINT";
			localTypeInfo10.CreateParameters = null;
			localTypeInfo10.BaseTypeName = "SMALLINT";
			localTypeInfo10.IsFixedSize = true;
			localTypeInfo10.IsSearchable = true;
			localTypeInfo10.DefaultPrecision = null;
			localTypeInfo10.DefaultScale = null;
			localTypeList.Add(localTypeInfo10);

			DataTypeInfo2 localTypeInfo11 = new DataTypeInfo2();
			localTypeInfo11.TypeName = "FLOAT";
			localTypeInfo11.DataType = 15;
			localTypeInfo11.ColumnSize = 24;
			localTypeInfo11.CreateFormat = "FLOAT";
			localTypeInfo11.CreateParameters = null;
			localTypeInfo11.BaseTypeName = "FLOAT";
			localTypeInfo11.IsFixedSize = true;
			localTypeInfo11.IsSearchable = true;
			localTypeInfo11.DefaultPrecision = null;
			localTypeInfo11.DefaultScale = null;
			// Three alias names point at this single FLOAT entry.
			localTypeInfo11.Aliases = new string[] { "float", "double", "real" };
			localTypeList.Add(localTypeInfo11);

			DataTypeInfo2 localTypeInfo12 = new DataTypeInfo2();
			localTypeInfo12.TypeName = "DECIMAL";
			localTypeInfo12.DataType = 7;
			localTypeInfo12.ColumnSize = 38;
			// Precision and scale fill the two placeholders in the order named in
			// CreateParameters, with defaults of 38 and 0. This is the only entry with
			// IsSearchable set to false.
			localTypeInfo12.CreateFormat = "DECIMAL({0},{1})";
			localTypeInfo12.CreateParameters = "precision, scale";
			localTypeInfo12.BaseTypeName = "DECIMAL";
			localTypeInfo12.IsFixedSize = true;
			localTypeInfo12.IsSearchable = false;
			localTypeInfo12.DefaultPrecision = "38";
			localTypeInfo12.DefaultScale = "0";
			localTypeList.Add(localTypeInfo12);

			DataTypeInfo2 localTypeInfo13 = new DataTypeInfo2();
			localTypeInfo13.TypeName = "DATE";
			localTypeInfo13.DataType = 5;
			localTypeInfo13.ColumnSize = 3;
			localTypeInfo13.CreateFormat = "DATE";
			localTypeInfo13.CreateParameters = null;
			localTypeInfo13.BaseTypeName = "DATE";
			localTypeInfo13.IsFixedSize = true;
			localTypeInfo13.IsSearchable = true;
			localTypeInfo13.DefaultPrecision = null;
			localTypeInfo13.DefaultScale = null;
			localTypeList.Add(localTypeInfo13);

			DataTypeInfo2 localTypeInfo14 = new DataTypeInfo2();
			localTypeInfo14.TypeName = "TIME";
			localTypeInfo14.DataType = 17;
			localTypeInfo14.ColumnSize = 5;
			localTypeInfo14.CreateFormat = "TIME";
			localTypeInfo14.CreateParameters = null;
			localTypeInfo14.BaseTypeName = "TIME";
			localTypeInfo14.IsFixedSize = true;
			localTypeInfo14.IsSearchable = true;
			localTypeInfo14.DefaultPrecision = null;
			localTypeInfo14.DefaultScale = null;
			localTypeList.Add(localTypeInfo14);

			DataTypeInfo2 localTypeInfo15 = new DataTypeInfo2();
			localTypeInfo15.TypeName = "TIMESTAMP";
			localTypeInfo15.DataType = 6;
			localTypeInfo15.ColumnSize = 8;
			localTypeInfo15.CreateFormat = "TIMESTAMP";
			localTypeInfo15.CreateParameters = null;
			localTypeInfo15.BaseTypeName = "TIMESTAMP";
			localTypeInfo15.IsFixedSize = true;
			localTypeInfo15.IsSearchable = true;
			localTypeInfo15.DefaultPrecision = null;
			localTypeInfo15.DefaultScale = null;
			localTypeList.Add(localTypeInfo15);

			DataTypeInfo2 localTypeInfo16 = new DataTypeInfo2();
			localTypeInfo16.TypeName = "VARCHAR";
			// A second VARCHAR entry, under DataType 9 and column size 16.
			localTypeInfo16.DataType = 9;
			localTypeInfo16.ColumnSize = 16;
			localTypeInfo16.CreateFormat = "VARCHAR";
			localTypeInfo16.CreateParameters = "length";
			localTypeInfo16.BaseTypeName = "VARCHAR";
			localTypeInfo16.IsFixedSize = false;
			localTypeInfo16.IsSearchable = true;
			localTypeInfo16.DefaultPrecision = null;
			localTypeInfo16.DefaultScale = null;
			localTypeList.Add(localTypeInfo16);

			return localTypeList;
		}

		private void ExecuteMerge(RealDbDataAccess paramDataAccess, SqlTable paramSqlTable1, ColumnInfo[] paramArrayOfColumnInfo, SqlTable paramSqlTable2, ConnectionSettings paramSettings)
		{
			// Same aliasing as the Synapse merge: the first table is the USING source S and the
			// second is the MERGE INTO target D.
			string str1 = paramDataAccess.GetQuotedTableName(paramSqlTable1);
			string str2 = "S";

			string str3 = paramDataAccess.GetQuotedTableName(paramSqlTable2);
			string str4 = "D";

			// Buffers: match-column ON conditions, equality on every other column as the fallback
			// ON, the SET list, the INSERT columns and the VALUES list.
			TextBuffer localTextBuffer1 = new TextBuffer();
			TextBuffer localTextBuffer2 = new TextBuffer();
			TextBuffer localTextBuffer3 = new TextBuffer();
			TextBuffer localTextBuffer4 = new TextBuffer();
			TextBuffer localTextBuffer5 = new TextBuffer();

			foreach (ColumnInfo localColumnInfo in paramArrayOfColumnInfo)
			{
				string str5 = paramDataAccess.QuoteIdentifier(localColumnInfo.GetColumnName());

				string str6 = str5;

				// Match columns go only into the ON condition; all others go into the fallback ON
				// and the SET list.
				if (TableHelper.IsMatchColumn(localColumnInfo, paramSettings))
				{
					if (localTextBuffer1.GetLength() > 0)
					{
						localTextBuffer1.Append(" AND ");
					}
					localTextBuffer1.Append(str4).Append(".").Append(str6);
					localTextBuffer1.Append("=");
					localTextBuffer1.Append(str2).Append(".").Append(str5);
				}
				else
				{
					if (localTextBuffer2.GetLength() > 0)
					{
						localTextBuffer2.Append(" AND ");
					}
					localTextBuffer2.Append(str4).Append(".").Append(str6);
					localTextBuffer2.Append("=");
					localTextBuffer2.Append(str2).Append(".").Append(str5);

					if (localTextBuffer3.GetLength() > 0)
					{
						localTextBuffer3.Append(", ");
					}
					// Here the SET target is the bare column name, without the D alias. Example
					// (quotes omitted): Id as match column with Name and Qty gives UPDATE SET
					// Name=S.Name, Qty=S.Qty and INSERT (Id, Name, Qty) VALUES (S.Id, S.Name,
					// S.Qty).
					localTextBuffer3.Append(str6);
					localTextBuffer3.Append("=");
					localTextBuffer3.Append(str2).Append(".").Append(str5);
				}
				if (localTextBuffer4.GetLength() > 0)
				{
					localTextBuffer4.Append(", ");
				}
				localTextBuffer4.Append(str6);

				if (localTextBuffer5.GetLength() > 0)
				{
					localTextBuffer5.Append(", ");
				}
				localTextBuffer5.Append(str2).Append(".").Append(str5);
			}
			TextBuffer localTextBuffer6 = new TextBuffer();

			localTextBuffer6.Append("MERGE INTO ").Append(str3).Append(" AS ").Append(str4).Append(" USING ").Append(" ").Append(str1).Append(" AS ").Append(str2);
			// When every column is a match column, the SET list is empty and WHEN MATCHED is left
			// out, so matching rows stay as they are and only new rows are inserted.
			localTextBuffer6.Append(" ON (").Append(localTextBuffer1.GetLength() > 0 ? localTextBuffer1 : localTextBuffer2).Append(")").Append(localTextBuffer3.GetLength() > 0 ? " WHEN MATCHED THEN UPDATE SET " + localTextBuffer3 : "").Append(" WHEN NOT MATCHED THEN").Append(" INSERT (").Append(localTextBuffer4).Append(")").Append(" VALUES (").Append(localTextBuffer5).Append(");");

			SQLQuery localSQLQuery = new SQLQuery(SqlParser.Parse(localTextBuffer6.ToString()), 1);

			IDataStatement localIDataStatement = null;
			IResultSet localIResultSet = null;
			try
			{
				localIDataStatement = paramDataAccess.CreateStatement(localSQLQuery);
				localIResultSet = paramDataAccess.ExecuteQuery(localIDataStatement, new QueryParameterCollection());
			}
			finally
			{
				// The result set and then the statement are closed, each with its close error
				// ignored; an error from the MERGE itself still goes up to MergeTables.
				if (localIResultSet != null)
				{
					try
					{
						localIResultSet.Close();
					}
					catch(Exception localException1) {}
				}
				if (localIDataStatement != null)
				{
					try
					{
						localIDataStatement.Close();
					}
					catch(Exception localException2) {}
				}
			}
		}

		private sealed class ColumnResizer : CacheTableSynchronizer
		{
			public ColumnResizer(RealDbDataAccess paramDataAccess, ILogger paramILogger) : base(paramDataAccess, paramILogger, 1) {}

			/// <summary>
			/// Re-creates a column with a new definition: the type comes from the second column
			/// info and the name from the first. Sizes of types 16 and 23 are multiplied by the
			/// factor, so size 100 with factor 3 gives "300"; type 7 goes through WidenDecimal;
			/// other types keep the definition as built. The definition is sent as an add-column
			/// action of ALTER TABLE on the given table.
			/// </summary>
			protected internal override void AlterColumnType(SqlTable paramSqlTable, ColumnInfo paramColumnInfo1, ColumnInfo paramColumnInfo2, int paramInt)
			{
				// A null table or a null column info throws before any SQL is built.
				if ((paramSqlTable == null) || (paramColumnInfo1 == null) || (paramColumnInfo2 == null))
				{
					throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
				}
				SqlCollection<SqlColumnDefinition> localSqlCollection = new SqlCollection<SqlColumnDefinition>();

				SqlColumnDefinition localSqlColumnDefinition = ColumnDefinitionFactory.CreateDefinition(paramColumnInfo2);

				localSqlColumnDefinition.ColumnName = paramColumnInfo1.GetColumnName();
				if ((paramColumnInfo2.GetDataType() == 16) || (paramColumnInfo2.GetDataType() == 23))
				{
					// string.Concat turns the multiplied int into its decimal text.
					localSqlColumnDefinition.ColumnSize = string.Concat(paramColumnInfo2.GetColumnSize() * paramInt);
				}
				else if (paramColumnInfo2.GetDataType() == 7)
				{
					WidenDecimal(localSqlColumnDefinition, paramColumnInfo1, paramColumnInfo2);
				}
				localSqlCollection.Add(localSqlColumnDefinition);

				AddColumnAction localAddColumnAction = new AddColumnAction(localSqlCollection, false, false);

				SqlAlterTableStatement localSqlAlterTableStatement = new SqlAlterTableStatement(false, localAddColumnAction);
				localSqlAlterTableStatement.SetTable(paramSqlTable);

				SqlBuilder localSqlBuilder = SqlBuilder.CreateBuilder();
				localSqlBuilder.SetStatement(localSqlAlterTableStatement);

				SQLQuery localSQLQuery = new SQLQuery(SqlParser.Parse(localSqlBuilder.Build()), 1);
				// The statement is logged at level 4 before it runs, so it is logged even when
				// execution fails.
				LogQuery(this.logger, 4, localSQLQuery.GetQuery(), null);

				IDataStatement localIDataStatement = null;
				IResultSet localIResultSet = null;
				try
				{
					localIDataStatement = connection.CreateStatement(localSQLQuery);
					localIResultSet = connection.ExecuteQuery(localIDataStatement, new QueryParameterCollection());
				}
				finally
				{
					// Close errors are ignored; an execution error still propagates to the caller.
					if (localIResultSet != null)
					{
						try
						{
							localIResultSet.Close();
						}
						catch(Exception localException1) {}
					}
					if (localIDataStatement != null)
					{
						try
						{
							localIDataStatement.Close();
						}
						catch(Exception localException2) {}
					}
				}
			}
		}
	}
}
