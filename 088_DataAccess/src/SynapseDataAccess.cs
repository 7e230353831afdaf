/*
 * Synapse provider that reports no temporary tables but MERGE support, keeps one key column per
 * generated statement, and merges one table into another with generated MERGE text. MapRow may
 * switch the shared settings to merge-key mode 1 when the result metadata has several keys, and
 * ExecuteMerge then builds its ON condition from the configured merge key columns. MergeTables
 * checks names, reads the source columns and enforces the 1020-column limit before calling
 * ExecuteMerge. DropTempTable drops a table only once it can read that table's columns.
 */
using EvdeFen.Sql;
using System;
using System.Data.Common;

#pragma warning disable 0168

namespace DataAccess
{
	internal class SynapseDataAccess : DriverDataAccess
	{
		public SynapseDataAccess(IDataConnection paramIDataConnection) : base(paramIDataConnection)
		{
		}

		public override ProviderCapabilities GetCache()
		{
			// The capabilities from the base are changed before return: temporary tables off,
			// MERGE on.
			ProviderCapabilities localCapabilities = base.GetCache();

			localCapabilities.SupportsTemporaryTables = false;
			localCapabilities.SupportsMerge = true;
			return localCapabilities;
		}

		public override string GetServerName()
		{
			return "CDATASynapseDataAccess";
		}

		public override ColumnDataResult MapRow(IResultSet paramIResultSet, SqlTable paramSqlTable, ConnectionSettings paramSettings)
		{
			// Counts key columns in the result metadata, with null metadata counting as zero. With
			// two or more keys and mode 0, the passed settings object is set to mode 1 before the
			// base maps the row, so the change stays for later calls that share those settings,
			// including ExecuteMerge.
			int i = 0;
			ColumnInfo[] arrayOfColumnInfo = paramIResultSet.GetMetadata();

			if (arrayOfColumnInfo != null)
			{
				foreach (ColumnInfo localColumnInfo in arrayOfColumnInfo)
				{
					if (localColumnInfo.GetIsKey())
					{
						i++;
					}
				}
			}
			if ((i > 1) && (paramSettings.MergeKeyMode == 0))
			{
				paramSettings.MergeKeyMode = 1;
			}
			return base.MapRow(paramIResultSet, paramSqlTable, paramSettings);
		}

		public override string ProviderName()
		{
			return "CDATASynapse";
		}

		protected internal override NameAndTypeNormalizer CreateSqlModifier()
		{
			// Each statement keeps at most one key column; the two flags go to
			// NameAndTypeNormalizer unchanged.
			return new SingleKeyVisitor(this, true, true);
		}

		public override void MergeTables(SqlTable paramSqlTable1, SqlTable paramSqlTable2, ConnectionSettings paramSettings)
		{
			// Both tables must be non-null and named; otherwise the error reports UNKNOWN for
			// both.
			if ((paramSqlTable1 == null) || (StringUtil.IsNullOrEmpty(paramSqlTable1.GetName())) || (paramSqlTable2 == null) || (StringUtil.IsNullOrEmpty(paramSqlTable2.GetName())))
			{
				throw LocalizedMessages.CreateException(this.ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] {"UNKNOWN", "UNKNOWN", "Both the source table name and the temp table name are required."});
			}
			ColumnInfo[] arrayOfColumnInfo = null;
			Exception localException = null;
			// The second table is rebuilt with normalized catalog, schema and name and becomes the
			// MERGE target; columns are read from the first table, which is the USING source.
			SqlTable localSqlTable = new SqlTable(this.NormalizeIdentifier(paramSqlTable2.GetCatalog()), this.NormalizeIdentifier(paramSqlTable2.GetSchema()), this.NormalizeIdentifier(paramSqlTable2.GetName()));
			try
			{
				arrayOfColumnInfo = GetColumns(paramSqlTable1.GetCatalog(), paramSqlTable1.GetSchema(), paramSqlTable1.GetName(), null);
			}
			catch (Exception localException1)
			{
				// A lookup error is kept rather than thrown, so the finally block can report it.
				localException = localException1;
			}
			finally
			{
				// This check runs after success or after a caught error. A null or empty column
				// list throws, using the kept error's message if there was one and a fixed message
				// otherwise; a non-empty list lets the method go on.
				if ((arrayOfColumnInfo == null) || (arrayOfColumnInfo.Length == 0))
				{
					string str1 = "Failed to retrieve the source table schema";

					throw LocalizedMessages.CreateException(this.ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] {paramSqlTable1.GetFullName(), this.GetQuotedTableName(localSqlTable), localException != null ? StringUtil.GetErrorMessage(localException) : str1});
				}
			}
			// A source with more than 1020 columns is refused before any SQL is sent; exactly 1020
			// passes.
			if (arrayOfColumnInfo.Length > 1020)
			{
				throw LocalizedMessages.CreateException(this.ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] {paramSqlTable1.GetFullName(), this.GetQuotedTableName(localSqlTable), LocalizedMessages.Format("Azure Synapse does not support merging with column counts over 1020.", new object[0])});
			}
			try
			{
				ExecuteMerge(this, paramSqlTable1, arrayOfColumnInfo, localSqlTable, paramSettings);
			}
			catch (Exception localException2)
			{
				// Any merge failure is rethrown with both table names and the inner message.
				throw LocalizedMessages.CreateException(this.ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] { paramSqlTable1.GetFullName(), this.GetQuotedTableName(localSqlTable), StringUtil.GetErrorMessage((Exception) localException2)});
			}
		}

		public override void DropTempTable(SqlTable paramSqlTable, bool paramBoolean)
		{
			ColumnInfo[] arrayOfColumnInfo;
			bool bool1 = false;
			// The table counts as present only when its column list can be read and is non-empty;
			// any lookup error is swallowed and means nothing is dropped.
			try
			{
				arrayOfColumnInfo = GetColumns(paramSqlTable.GetCatalog(), paramSqlTable.GetSchema(), paramSqlTable.GetName(), null);
				if ((arrayOfColumnInfo != null) && (arrayOfColumnInfo.Length > 0))
				{
					bool1 = true;
				}
			}
			catch (Exception localException2) {}
			if (bool1)
			{
				// The DROP text comes from SqlBuilder and is parsed back into a query before it
				// runs.
				SqlDropStatement localSqlDropStatement = new SqlDropStatement((Dialect)null);
				localSqlDropStatement.SetTable(paramSqlTable);

				SqlBuilder localSqlBuilder = SqlBuilder.CreateBuilder();
				localSqlBuilder.SetStatement(localSqlDropStatement);
				SQLQuery localSQLQuery = new SQLQuery(SqlParser.Parse(localSqlBuilder.Build()), 1);

				IDataStatement localIDataStatement = null;
				IResultSet localIResultSet = null;
				try
				{
					localIDataStatement = CreateStatement(localSQLQuery);
					localIResultSet = ExecuteQuery(localIDataStatement, new QueryParameterCollection());
				}
				finally
				{
					// The result set is closed before the statement, and close errors are ignored
					// so that they cannot replace an error thrown by the query itself.
					if (localIResultSet != null)
					{
						try
						{
							localIResultSet.Close();
						}
						catch (Exception localException1) {}
					}
					if (localIDataStatement != null)
					{
						try
						{
							localIDataStatement.Close();
						}
						catch (Exception localException3) {}
					}
				}
			}
		}

		private void ExecuteMerge(RealDbDataAccess paramDataAccess, SqlTable paramSqlTable1, ColumnInfo[] paramArrayOfColumnInfo, SqlTable paramSqlTable2, ConnectionSettings paramSettings)
		{
			// The first table is aliased S and read from; the second is aliased D and written to.
			string str1 = paramDataAccess.GetQuotedTableName(paramSqlTable1);
			string str2 = "S";
			string str3 = paramDataAccess.GetQuotedTableName(paramSqlTable2);
			string str4 = "D";

			// Buffers, in order: ON conditions from match columns; equality on all other columns,
			// used as the ON fallback when there are no match columns; the SET list for non-match
			// columns; the INSERT column list; and the VALUES list. Example (quotes omitted): Id
			// as match column plus Name give ON (D.Id=S.Id) WHEN MATCHED THEN UPDATE SET
			// D.Name=S.Name WHEN NOT MATCHED THEN INSERT (Id, Name) VALUES (S.Id, S.Name);
			TextBuffer localTextBuffer1 = new TextBuffer();
			TextBuffer localTextBuffer2 = new TextBuffer();
			TextBuffer localTextBuffer3 = new TextBuffer();
			TextBuffer localTextBuffer4 = new TextBuffer();
			TextBuffer localTextBuffer5 = new TextBuffer();
			bool isKey = false;

			foreach (ColumnInfo localColumnInfo in paramArrayOfColumnInfo)
			{
				string str5 = paramDataAccess.QuoteIdentifier(localColumnInfo.GetColumnName());
				// Source and target columns use the same quoted name.
				string str6 = str5;
				// Reset for each column, so only the current column's match result decides whether
				// it joins the SET list.
				isKey = false;

				if (TableHelper.IsMatchColumn(localColumnInfo, paramSettings))
				{
					if (localTextBuffer1.GetLength() > 0)
					{
						localTextBuffer1.Append(" AND ");
					}
					localTextBuffer1.Append(str4).Append(".").Append(str6);
					localTextBuffer1.Append("=");
					localTextBuffer1.Append(str2).Append(".").Append(str5);
					isKey = true;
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
				}
				if (!isKey)
				{
					if (localTextBuffer3.GetLength() > 0)
					{
						localTextBuffer3.Append(", ");
					}
					localTextBuffer3.Append(str4).Append(".").Append(str6);
					localTextBuffer3.Append("=");
					localTextBuffer3.Append(str2).Append(".").Append(str5);
				}
				// Every column, match or not, goes into both INSERT lists.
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
			// In mode 1 with merge key columns set, the ON condition is rebuilt from those names
			// alone, and the match columns found above are dropped from it; the SET list still
			// omits those match columns. In mode 1 without merge key columns, the match-column
			// condition stays.
			if ((paramSettings.MergeKeyMode == 1) && (paramSettings.MergeKeyColumns != null))
			{
				string[] arrayOfString = paramSettings.MergeKeyColumns;
				localTextBuffer1 = new TextBuffer();
				foreach (string str7 in arrayOfString)
				{
					string str8 = paramDataAccess.QuoteIdentifier(str7);
					string str9 = str8;
					if (localTextBuffer1.GetLength() > 0)
					{
						localTextBuffer1.Append(" AND ");
					}
					localTextBuffer1.Append(str4).Append(".").Append(str9);
					localTextBuffer1.Append("=");
					localTextBuffer1.Append(str2).Append(".").Append(str8);
				}
			}
			// Above 510 columns, the update MERGE runs first, then the insert MERGE, both with the
			// same ON condition. The update MERGE is left out when every column is a match column,
			// because its SET list would be empty.
			if (paramArrayOfColumnInfo.Length > 510)
			{
				TextBuffer localTextBuffer6 = new TextBuffer();
				TextBuffer localTextBuffer7 = new TextBuffer();

				localTextBuffer6.Append("MERGE INTO ").Append(str3).Append(" AS ").Append(str4).Append(" USING ").Append(" ").Append(str1).Append(" AS ").Append(str2);
				// Without match columns, the fallback ON compares every other column, so a row
				// matches only when all those values are equal.
				localTextBuffer6.Append(" ON (").Append(localTextBuffer1.GetLength() > 0 ? localTextBuffer1 : localTextBuffer2).Append(")").Append(" WHEN MATCHED THEN").Append(" UPDATE SET ").Append(localTextBuffer3);

				localTextBuffer7.Append("MERGE INTO ").Append(str3).Append(" AS ").Append(str4).Append(" USING ").Append(" ").Append(str1).Append(" AS ").Append(str2);
				localTextBuffer7.Append(" ON (").Append(localTextBuffer1.GetLength() > 0 ? localTextBuffer1 : localTextBuffer2).Append(")").Append(" WHEN NOT MATCHED THEN").Append(" INSERT (").Append(localTextBuffer4).Append(")").Append(" VALUES (").Append(localTextBuffer5).Append(");");

				SQLQuery localSQLQuery1 = localTextBuffer3.GetLength() > 0 ? new SQLQuery(SqlParser.Parse(localTextBuffer6.ToString()), 1) : null;
				SQLQuery localSQLQuery2 = new SQLQuery(SqlParser.Parse(localTextBuffer7.ToString()), 1);

				IDataStatement localIDataStatement1 = null;
				IResultSet localIResultSet1 = null;
				try
				{
					// If the update MERGE throws, the insert MERGE does not run and the error goes
					// up to MergeTables.
					if (localSQLQuery1 != null)
					{
						localIDataStatement1 = paramDataAccess.CreateStatement(localSQLQuery1);
						localIResultSet1 = paramDataAccess.ExecuteQuery(localIDataStatement1, new QueryParameterCollection());
					}

					localIDataStatement1 = paramDataAccess.CreateStatement(localSQLQuery2);
					localIResultSet1 = paramDataAccess.ExecuteQuery(localIDataStatement1, new QueryParameterCollection());
				}
				finally
				{
					if (localIResultSet1 != null)
					{
						try
						{
							localIResultSet1.Close();
						}
						catch (Exception localException1) {}
					}
					if (localIDataStatement1 != null)
					{
						try
						{
							localIDataStatement1.Close();
						}
						catch (Exception localException2) {}
					}
				}
			}
			else
			{
				TextBuffer localTextBuffer8 = new TextBuffer();
				// One MERGE does both the update and the insert; the WHEN MATCHED clause appears
				// only when the SET list is non-empty.
				localTextBuffer8.Append("MERGE INTO ").Append(str3).Append(" AS ").Append(str4).Append(" USING ").Append(" ").Append(str1).Append(" AS ").Append(str2).Append(" ON (").Append(localTextBuffer1.GetLength() > 0 ? localTextBuffer1 : localTextBuffer2).Append(")").Append(localTextBuffer3.GetLength() > 0 ? " WHEN MATCHED THEN UPDATE SET " + localTextBuffer3 : "").Append(" WHEN NOT MATCHED THEN").Append(" INSERT (").Append(localTextBuffer4).Append(")").Append(" VALUES (").Append(localTextBuffer5).Append(");");

				SQLQuery localSQLQuery3 = new SQLQuery(SqlParser.Parse(localTextBuffer8.ToString()), 1);

				IDataStatement localIDataStatement2 = null;
				IResultSet localIResultSet2 = null;
				try
				{
					localIDataStatement2 = paramDataAccess.CreateStatement(localSQLQuery3);
					localIResultSet2 = paramDataAccess.ExecuteQuery(localIDataStatement2, new QueryParameterCollection());
				}
				finally
				{
					if (localIResultSet2 != null)
					{
						try
						{
							localIResultSet2.Close();
						}
						catch (Exception localException3) {}
					}
					if (localIDataStatement2 != null)
					{
						try
						{
							localIDataStatement2.Close();
						}
						catch (Exception localException4) {}
					}
				}
			}
		}

		/// <summary>
		/// The keyword is empty for either flag value, in line with temporary tables being reported
		/// as unsupported.
		/// </summary>
		public override string GetTemporaryKeyword(bool paramBoolean)
		{
			return "";
		}

		protected internal override string[] ReadIdentifierInfoFromServer()
		{
			// Reads the names of the catalog and schema properties from sys_options (rows
			// CatalogProperty and SchemaProperty, with defaults catalog and schema), then looks
			// those names up in sys_connection_properties. Returns catalog then schema; when no
			// row matches, the catalog is null and the schema is dbo. Names match
			// case-insensitively, and a later matching row overwrites an earlier one.
			DbConnection localDbConnection = this.GetDbConnection();
			string str1 = "catalog";
			string str2 = "schema";
			string str3 = "select * from sys_options";
		  DbCommand localDbCommand = null;
		  DbDataReader localDbDataReader = null;
		  try
			{
				localDbCommand = localDbConnection.CreateCommand();
				localDbCommand.CommandText = str3;
				localDbDataReader = localDbCommand.ExecuteReader();
				while (localDbDataReader.Read())
				{
					if (StringUtil.EqualsIgnoreCase(localDbDataReader["Name"].ToString(), "CatalogProperty"))
					{
						str1 = StringUtil.ValueOrDefault(localDbDataReader["Value"].ToString(), str1);
					}
					if (StringUtil.EqualsIgnoreCase(localDbDataReader["Name"].ToString(), "SchemaProperty"))
					{
						str2 = StringUtil.ValueOrDefault(localDbDataReader["Value"].ToString(), str2);
					}
				}
			}
			catch (Exception localException1)
			{
				// Query errors are logged at level 3 and rethrown unchanged.
				WriteLog("Failed to get the sys_options info, error message: " + StringUtil.GetErrorMessage((Exception)localException1), 3);
				throw;
			}
			finally
			{
				// Close errors are only logged, so they do not replace the query's own error or
				// result.
				try
				{
					if (localDbDataReader != null) {
						localDbDataReader.Close();
					}
				  if (localDbCommand != null)
				  {
				      localDbCommand.Dispose();
				  }
				}
				catch (Exception localException5)
				{
					WriteLog("Failed to close the result set after getting the sys_options info, error message: " + StringUtil.GetErrorMessage((Exception)localException5), 3);
				}
			}
			str3 = "select * from sys_connection_properties";
			try
			{
				// The command and reader variables are reused for the second query after the first
				// pair was closed.
				localDbCommand = localDbConnection.CreateCommand();
				localDbCommand.CommandText = str3;
				localDbDataReader = localDbCommand.ExecuteReader();

				string str4 = null;

				string str5 = "dbo";

				while (localDbDataReader.Read())
				{
					if (StringUtil.EqualsIgnoreCase(localDbDataReader["Name"].ToString(), str1))
					{
						str4 = StringUtil.ValueOrDefault(localDbDataReader["Value"].ToString(), null);
					}
					else if (StringUtil.EqualsIgnoreCase(localDbDataReader["Name"].ToString(), str2))
					{
						str5 = StringUtil.ValueOrDefault(localDbDataReader["Value"].ToString(), null);
					}
				}
				return new string[] { str4, str5 };
			}
			catch (Exception localException2)
			{
				WriteLog("Failed to get the sys_connection_properties info, error message: " + StringUtil.GetErrorMessage((Exception)localException2), 3);
				throw;
			}
			finally
			{
				try
				{
					if (localDbDataReader != null) {
						localDbDataReader.Close();
					}
				  if (localDbCommand != null)
				  {
				      localDbCommand.Dispose();
				  }
				}
				catch (Exception localException6)
				{
					WriteLog("Failed to close the result set after getting the sys_connection_properties info, error message: " + StringUtil.GetErrorMessage((Exception)localException6), 3);
				}
			}
		}

		public static bool IsSynapseProvider(string paramString)
		{
			// True only for non-empty text that contains synapse or the full provider string,
			// ignoring case.
			return (!StringUtil.IsNullOrEmpty(paramString)) && ((StringUtil.ContainsIgnoreCase(paramString, "synapse")) || (StringUtil.ContainsIgnoreCase(paramString, "System.Data.CData.AzureSynapse")));
		}
	}
}
