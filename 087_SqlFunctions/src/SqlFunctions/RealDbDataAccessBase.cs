/*
 * Adapts an ADO.NET DbConnection to the library's data-access, bulk-transfer and batch interfaces.
 * It opens and owns the connection, turns parsed SQL into provider text, runs commands with bound
 * parameters, and reads schema metadata through DbConnection.GetSchema and sys_* tables. It also
 * stages change-data merges through temporary tables. Many public methods first call GetParent
 * and, when a parent is set, forward the whole call, so a chain of instances shares one
 * connection, transaction, batch manager and settings. OpenConnection fills SqlDialect,
 * QueryModifier, RebuildOptions and typeMappings, and query building, identifier quoting and
 * sys_datatypes answers read these later, so a connection must be opened before them. Subclasses
 * supply the provider name, connection string, dialect and query modifier, and override virtual
 * hooks for type mapping and metadata column names.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;
using System.Data;
using StatementType = EvdeFen.Sql.StatementType;
using System.Data.Common;
using System.IO;
using System.Reflection;
namespace SqlFunctions
{
	// An internal base class for DataAccess implements.
	internal abstract partial class RealDbDataAccessBase : EvdeFen.Sql.IDataAccess, BulkTransfer, CacheConnection, EvdeFen.Sql.IBatchOperationMgr
	{
		/// <summary>
		/// Built lazily by ConfigureSettings when null. Its ExcludedColumns array is searched for
		/// keywords that count as supported operations. EnableLogging, IncludeViews and
		/// IncludeSystemTables switch paths in the merge helpers, connection setup and
		/// stored-procedure binding.
		/// </summary>
		protected internal ProviderOptions Capabilities;

		/// <summary>
		/// Any value not above zero turns off name shortening in TruncateTableName. A positive
		/// value caps the length of generated staging-table names.
		/// </summary>
		protected internal int MaxIdentifierLength = -1;

		/// <summary>
		/// Starts true; OpenConnection overwrites it from the "useunicodestring" connection
		/// property, with true as the fallback.
		/// </summary>
		protected internal bool UseUnicodeString = true;

		/// <summary>
		/// Seconds applied to commands that carry no positive timeout of their own. OpenConnection
		/// reloads it from the "commandtimeout" property, with 30 as the fallback.
		/// </summary>
		private int commandTimeout = 30;

		/// <summary>
		/// Source of connection properties and of the logger used by WriteLog. OpenConnection may
		/// replace it with a derived connection built by CreateCacheDataConnection, so later
		/// property reads see that replacement.
		/// </summary>
		protected internal EvdeFen.Sql.IDataConnection DataConnection;

		/// <summary>
		/// Set to true when a metadata connect opens the default connection. Disconnect commits a
		/// pending transaction when this is true and rolls it back when false.
		/// </summary>
		protected internal bool AutoCommit;

		protected internal bool StoreGmtDateTime;

		/// <summary>
		/// Rebuilt by CreateTypeMappings on every OpenConnection. The sys_datatypes answer and
		/// GetTypeMappingsByName read it, so both need an opened connection first.
		/// </summary>
		private ObjectList typeMappings;

		/// <summary>
		/// When true, Disconnect and a failed Connect close the DbConnection. Cache settings can
		/// hand over a connection this instance does not own, and such a connection is then only
		/// detached.
		/// </summary>
		protected internal bool OwnsConnection;

		/// <summary>
		/// Only a default connection receives the custom logger, the explicit open, the driver-info
		/// log line and AutoCommit = true during a metadata connect.
		/// </summary>
		protected internal bool IsDefaultConnection;

		/// <summary>
		/// The open explicit transaction, if any. Commands built by ExecuteQuery,
		/// ExecuteSimpleQuery and a new batch adapter join it. Commit, rollback and Disconnect set
		/// it back to null.
		/// </summary>
		private System.Data.Common.DbTransaction transaction;

		/// <summary>
		/// Recorded after a data-changing statement succeeds while AutoCommit holds and no
		/// transaction is open. A later select marked by GetFromLast reads this table's identity
		/// value.
		/// </summary>
		private EvdeFen.Sql.SqlTable lastModifiedTable;

		/// <summary>
		/// Recreated on each OpenConnection. When not null, BuildStatementText lets it edit every
		/// parsed statement before rendering.
		/// </summary>
		protected internal CatalogSchemaModifier QueryModifier;

		/// <summary>
		/// Loaded in OpenConnection from the property key exactly as spelled there, with true as
		/// the fallback.
		/// </summary>
		protected internal bool StoreValueAsCaseSensitive;

		/// <summary>
		/// Returned by GetConnectionId. ReadEvdeFenColumns tests its PrimaryKeyFetchFlag bit to
		/// decide whether to merge in primary-key names.
		/// </summary>
		protected internal int ConnectionIdNumber;

		/// <summary>
		/// Created on the first ApplyColumnTypeChanges by CreateCacheHandler and then reused. That
		/// method casts it to BulkCacheWriter, so an override of CreateCacheHandler has to return
		/// that type.
		/// </summary>
		private BulkTransfer bulkTransfer;

		/// <summary>
		/// Created lazily by GetBatchManager and owned by this instance. Disconnect clears any
		/// queued rows in it.
		/// </summary>
		private EvdeFen.Sql.IBatchOperationMgr batchManager;

		/// <summary>
		/// Set by SetCacheSettings. When present at OpenConnection, it may supply the DbConnection
		/// and decide the ownership and default flags.
		/// </summary>
		private CacheSettings cacheSettings;

		/// <summary>
		/// Parsed from the connection string on the first OpenConnection only and kept across later
		/// reconnects.
		/// </summary>
		private SynchronizedHashtable connectionProperties;

		/// <summary>
		/// Error text collected by OnRowUpdated during a batch update. BatchManager throws it after
		/// ExecuteBatch and resets it on ClearBatch.
		/// </summary>
		private TextBuilder updateErrors;

		/// <summary>
		/// Major and minor version parsed once from Connection.ServerVersion and cached for the
		/// life of the instance.
		/// </summary>
		private ServerVersion serverVersion;

		private RealDbDataAccessBase parent;

		/// <summary>
		/// Handed by reflection to a connection method named SetCustomLogger, when the connection
		/// type has one.
		/// </summary>
		private object loggerObject;

		/// <summary>
		/// Two-slot cache holding catalog then schema. Only the schema slot is read, by
		/// GetDefaultSchema.
		/// </summary>
		private string[] sysConnectionInfo;

		/// <summary>
		/// Running total of RecordsAffected across RowUpdated events. CreateDataAdapter resets it
		/// to 0 for each new adapter.
		/// </summary>
		private int updatedRowCount;

		/// <summary>
		/// The RowUpdated subscription made by the latest CreateDataAdapter call, kept so
		/// DisposeDataAdapter can remove the same delegate.
		/// </summary>
		private EventBinding rowUpdatedBinding;

		/// <summary>
		/// -1 until SetIsolationLevel stores a value. BeginTransaction casts it directly to
		/// System.Data.IsolationLevel.
		/// </summary>
		private int defaultIsolationLevel = -1;

		/// <summary>
		/// Built by CreateRebuildOptions from the dialect. It drives identifier quoting, case
		/// normalization and SQL rendering in BuildTableName, QuoteIdentifier and
		/// BuildStatementText.
		/// </summary>
		protected internal EvdeFen.Sql.RebuildOptions RebuildOptions;

		/// <summary>
		/// Created by CreateDialect during OpenConnection. It creates the DbConnection, renders
		/// final SQL and supplies the merge and version checks.
		/// </summary>
		protected internal DataProvider SqlDialect;

		/// <summary>
		/// Null while disconnected. OpenConnection throws when it is already set, and
		/// EnsureConnected opens only when it is null, so it also serves as the "is open" marker.
		/// </summary>
		public System.Data.Common.DbConnection Connection;

		/// <summary>
		/// Only stores the data connection. Nothing is opened until Connect, EnsureConnected or
		/// OpenConnection runs.
		/// </summary>
		protected internal RealDbDataAccessBase(EvdeFen.Sql.IDataConnection dataConnection)
		{
			DataConnection = dataConnection;
		}

		/// <summary>
		/// The returned name appears in log prefixes, in "not supported" messages and as part of
		/// the source passed to CreateException.
		/// </summary>
		protected internal abstract string GetProviderName();

		/// <summary>
		/// Receives every property of a ProviderConnection2 with lower-cased keys and returns the
		/// provider connection string. CreateCacheDataConnection is the caller.
		/// </summary>
		protected internal abstract string BuildConnectionString(TypedHashtable<string, string> properties);

		/// <summary>
		/// A value holding ';', '=' or a quote is wrapped in double quotes, with inner double
		/// quotes doubled, so it stays one value in the built connection string.
		/// </summary>
		protected internal static string QuoteConnectionValue(string value)
		{
			// For example, abc has none of the four characters and is returned as is. a"b;c
			// becomes a""b;c and is then wrapped in double quotes. A value with only a single
			// quote is wrapped but left otherwise unchanged.
			if (value.IndexOfAny(new char[] {';', '=', '"', '\''}) < 0)
			{
				return value;
			}
			return "\"" + value.Replace("\"", "\"\"") + "\"";
		}

		/// <summary>
		/// OpenConnection passes the provider name and connection string it resolved, and passes
		/// null for properties.
		/// </summary>
		protected internal abstract DataProvider CreateDialect(string providerName, string connectionString, TypedHashtable<string, string> properties);

		/// <summary>
		/// Called on every OpenConnection. A null result is allowed, because BuildStatementText
		/// checks for null before modifying.
		/// </summary>
		protected internal abstract CatalogSchemaModifier CreateQueryModifier();

		/// <summary>
		/// Bits 1, 2 and 4 ask for CREATE, ALTER and DROP. Set bits are checked from lowest to
		/// highest and each is cleared after its check, and the loop stops at the first keyword
		/// missing from ExcludedColumns. A remaining bit above 4 forces false, a null list means
		/// everything is allowed, and flags 0 returns true. Example: flags 5 with the list
		/// {"CREATE","ALTER"} passes CREATE, then fails DROP, and returns false.
		/// </summary>
		public bool HasDdlCapability(int flags)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.HasDdlCapability(flags);
			}
			ProviderOptions capabilities = ConfigureSettings();
			if (capabilities.ExcludedColumns == null)
			{
				return true;
			}
			bool supported = true;
			while (supported && flags > 0)
			{
				if ((flags & 1) > 0)
				{
					supported = StringUtil2.IndexOfIgnoreCase(capabilities.ExcludedColumns, "CREATE") > -1;
					flags &= -2;
				}
				else if ((flags & 2) > 0)
				{
					supported = StringUtil2.IndexOfIgnoreCase(capabilities.ExcludedColumns, "ALTER") > -1;
					flags &= -3;
				}
				else if ((flags & 4) > 0)
				{
					supported = StringUtil2.IndexOfIgnoreCase(capabilities.ExcludedColumns, "DROP") > -1;
					flags &= -5;
				}
				else
				{
					supported = false;
				}
			}
			return supported;
		}

		/// <summary>
		/// Same scheme over five bits: 1 INSERT, 2 UPDATE, 4 DELETE, 8 UPSERT and 16 MERGE. The
		/// default list from ConfigureSettings has no UPSERT entry, so flag 8 is false unless a
		/// subclass supplies its own Capabilities. Example: flags 17 checks INSERT, then MERGE.
		/// </summary>
		public bool HasDmlCapability(int flags)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.HasDmlCapability(flags);
			}
			ProviderOptions capabilities = ConfigureSettings();
			if (capabilities.ExcludedColumns == null)
			{
				return true;
			}
			bool supported = true;
			while (supported && flags > 0)
			{
				if ((flags & 1) > 0)
				{
					supported = StringUtil2.IndexOfIgnoreCase(capabilities.ExcludedColumns, "INSERT") > -1;
					flags &= -2;
				}
				else if ((flags & 2) > 0)
				{
					supported = StringUtil2.IndexOfIgnoreCase(capabilities.ExcludedColumns, "UPDATE") > -1;
					flags &= -3;
				}
				else if ((flags & 4) > 0)
				{
					supported = StringUtil2.IndexOfIgnoreCase(capabilities.ExcludedColumns, "DELETE") > -1;
					flags &= -5;
				}
				else if ((flags & 8) > 0)
				{
					supported = StringUtil2.IndexOfIgnoreCase(capabilities.ExcludedColumns, "UPSERT") > -1;
					flags &= -9;
				}
				else if ((flags & 16) > 0)
				{
					supported = StringUtil2.IndexOfIgnoreCase(capabilities.ExcludedColumns, "MERGE") > -1;
					flags &= -17;
				}
				else
				{
					supported = false;
				}
			}
			return supported;
		}

		/// <summary>
		/// Builds a new SqlTable only when MaxIdentifierLength is positive and the name exceeds it.
		/// Catalog, schema, join, nested join, query, table-valued function, cross apply and pivot
		/// are copied over, and only the name changes. Otherwise the same instance is returned.
		/// </summary>
		public virtual EvdeFen.Sql.SqlTable TruncateTableName(EvdeFen.Sql.SqlTable table, bool isTempTable)
		{
			string name = table.GetName();
			if (MaxIdentifierLength > 0 && name.Length > MaxIdentifierLength)
			{
				name = TruncateName(name, MaxIdentifierLength);
				// The alias is copied when present; otherwise null is passed explicitly in that
				// constructor slot.
				if (table.HasAlias())
				{
					return new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), name, table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
				}
				return new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), name, (string)null, table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
			}
			return table;
		}

		/// <summary>
		/// Without a parent this always throws. MergeUpdatedRows, MergeInsertedAndUpdatedRows and
		/// MergeInsertedAndUpdatedRowsFromSource all end in this call, so a provider that supports
		/// merges overrides it or sets a parent.
		/// </summary>
		public virtual void MergeRows(EvdeFen.Sql.SqlTable destTable, EvdeFen.Sql.SqlTable srcTable, ParseOptions transferOption)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.MergeRows(destTable, srcTable, transferOption);
				return;
			}
			throw new KeyFormatException(ProviderMessages.GetMessage("The merge operation is not supported in {0} data base.", this.GetProviderName()));
		}

		/// <summary>
		/// Same fallback as MergeRows: forward to a parent or throw the "not supported" error.
		/// </summary>
		public virtual void MergeRowsByKey(EvdeFen.Sql.SqlTable destTable, EvdeFen.Sql.SqlTable srcTable, ParseOptions transferOption)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.MergeRowsByKey(destTable, srcTable, transferOption);
				return;
			}
			throw new KeyFormatException(ProviderMessages.GetMessage("The merge operation is not supported in {0} data base.", this.GetProviderName()));
		}

		/// <summary>
		/// The statement text is concatenated from the table's full name, parsed as a drop
		/// statement with the dialect, and run through ExecuteNonQuery, which closes the statement
		/// and result. Any failure is rethrown as ProviderException with the original exception
		/// kept as inner.
		/// </summary>
		public virtual void DropTable(EvdeFen.Sql.SqlTable table, bool ifExists)
		{
			EvdeFen.Sql.SqlParser sql = new EvdeFen.Sql.SqlParser(new EvdeFen.Sql.SqlDropStatement(new EvdeFen.Sql.SqlTokenizer("DROP TABLE " + (ifExists ? "IF EXISTS " : "") + table.GetFullName()), SqlDialect.GetDialect()));
			SQLQuery query = new SQLQuery(sql, 1);
			try
			{
				ExecuteNonQuery(query, null, 0);
			}
			catch (Exception ex)
			{
				throw new ProviderException("[CDC Destination]", "Failed to drop table '" + table.GetFullName() + "', error: " + StringUtil2.GetErrorMessage(ex), ex);
			}
		}

		/// <summary>
		/// The base ignores the argument. CreateTempTableAs splices the result between CREATE and
		/// TABLE, giving for example CREATE TEMPORARY TABLE t AS (...).
		/// </summary>
		public virtual string GetTempTableKeyword(bool temporary)
		{
			return "TEMPORARY";
		}

		/// <summary>
		/// Example: table t and select text SELECT a FROM s produce CREATE TEMPORARY TABLE t AS
		/// (SELECT a FROM s). When isTemporary is false the keyword is left out. The text is parsed
		/// with statement type UNKNOWN and executed through ExecuteNonQuery.
		/// </summary>
		public virtual void CreateTempTableAs(EvdeFen.Sql.SqlTable table, string selectString, string groupByString, bool isTemporary)
		{
			string fullName = table.GetFullName();
			string str = isTemporary ? GetTempTableKeyword(true) : "";
			string commandText = "CREATE " + str + " TABLE " + fullName + " AS (" + selectString + ")";
			SqlParser sql = new EvdeFen.Sql.SqlParser(commandText, null, StatementType.UNKNOWN);
			SQLQuery query = new SQLQuery(sql, 1);
			try
			{
				ExecuteNonQuery(query, null, 0);
			}
			catch (Exception ex)
			{
				throw new ProviderException("[CDC Destination]", "Failed to create the temp table, table: '" + fullName + "', error: " + StringUtil2.GetErrorMessage(ex), ex);
			}
		}

		/// <summary>
		/// Produces UPDATE T SET col = &lt;true literal&gt; FROM (sql) DR WHERE T.k = DR.k, with
		/// AND between keys, so destination rows whose keys occur in the row source are flagged.
		/// The literal comes from ConvertValue(true, 3, 0), which the base returns unchanged, so it
		/// renders as True. With an empty key list the text ends after WHERE.
		/// </summary>
		public virtual string BuildUpdateJoin(EvdeFen.Sql.SqlTable table, string columnName, string sql, ItemList<string> keyColumns)
		{
			string fullName = table.GetFullName();
			TextBuilder builder = new TextBuilder();
			builder.Append("UPDATE ").Append(fullName).Append(" SET ").Append(columnName).Append(" = ").Append(this.ConvertValue(true, 3, 0).ToString()).Append(" FROM (").Append(sql).Append(") DR WHERE ");
			for (int num = 0; num < keyColumns.GetCount(); num++)
			{
				string value = keyColumns.GetAt(num);
				if (num > 0)
				{
					builder.Append(" AND ");
				}
				builder.Append(fullName).Append(".").Append(value).Append(" = DR.")
					.Append(value);
			}
			return builder.ToString();
		}

		/// <summary>
		/// The base returns null, so MergeDeletedRows and MergeDeletedRowsFromSource place their
		/// SELECT inline inside BuildUpdateJoin. An override can materialize those rows into a
		/// table instead; the callers then shorten its name, refer to it by name and drop it
		/// afterwards.
		/// </summary>
		public virtual EvdeFen.Sql.SqlTable GetDeletedRowTable(EvdeFen.Sql.SqlTable destTable, string sql, ItemList<string> keyColumns)
		{
			return null;
		}

		/// <summary>
		/// Hashes catalog, schema and table joined with underscores and returns the absolute value
		/// as decimal text. For example, a hash of -123 gives "123". A null part concatenates as
		/// empty text. Each destination table gets its own staging-table suffix this way.
		/// </summary>
		public string GetHashSuffix(string catalog, string schema, string table)
		{
			int num = (catalog + "_" + schema + "_" + table).GetHashCode();
			return "" + (num > 0 ? num : -num);
		}

		/// <summary>
		/// Finds the newest row per key in destTable01, judged by the largest columnName value, and
		/// copies those rows minus columnName into a staging table named t_temp_all_rows_ plus the
		/// hash suffix. It then merges the staging table into destTable through MergeRows and drops
		/// it in every case. The key list is built once as quoted, comma-joined text and reused as
		/// the select list, the GROUP BY list and, split again, the join conditions.
		/// </summary>
		public virtual void MergeUpdatedRows(EvdeFen.Sql.SqlTable destTable01, EvdeFen.Sql.ColumnInfo[] destColumns, string columnName, EvdeFen.Sql.SqlTable destTable, ParseOptions transferOption)
		{
			TextBuilder builder = new TextBuilder();
			// With EnableLogging on and column info in the options, keys come from that info.
			// Otherwise they come from live destination metadata, which costs a GetColumns round
			// trip.
			if (Capabilities.EnableLogging && transferOption.dialectSettings != null)
			{
				ColumnInfoCollection keyColumnInfos = transferOption.dialectSettings;
				int num = keyColumnInfos.GetCount();
				for (int i = 0; i < num; i++)
				{
					if (keyColumnInfos.IsKeyAt(i))
					{
						if (builder.GetLength() > 0)
						{
							builder.Append(", ");
						}
						builder.Append(QuoteIdentifier(keyColumnInfos.GetColumnName2(i)));
					}
				}
			}
			else
			{
				EvdeFen.Sql.ColumnInfo[] columns = GetColumns(destTable.GetCatalog(), destTable.GetSchema(), destTable.GetName());
				foreach (EvdeFen.Sql.ColumnInfo value in columns)
				{
					if (value.GetIsKey())
					{
						if (builder.GetLength() > 0)
						{
							builder.Append(", ");
						}
						builder.Append(QuoteIdentifier(value.GetColumnName()));
					}
				}
			}
			string text = BuildTableName(destTable01);
			string text2 = QuoteIdentifier(columnName);
			// Example: with key id and column ver over table src this yields SELECT id, MAX(ver)
			// ver FROM src GROUP BY id, with identifiers quoted per RebuildOptions.
			TextBuilder builder2 = new TextBuilder().Append("SELECT ").Append(builder.ToString()).Append(", MAX(").Append(text2).Append(") ")
				.Append(text2)
				.Append(" FROM ")
				.Append(text)
				.Append(" GROUP BY ")
				.Append(builder.ToString());
			TextBuilder builder3 = new TextBuilder();
			builder3.Append("SELECT ");
			// Comparing the length with "SELECT ".Length tells whether a column was already
			// appended, so commas go only between columns. columnName itself is left out of the
			// copied list.
			for (int j = 0; j < destColumns.Length; j++)
			{
				if (!destColumns[j].GetColumnName().Equals(columnName))
				{
					if (builder3.GetLength() > "SELECT ".Length)
					{
						builder3.Append(", ");
					}
					builder3.Append("B.").Append(QuoteIdentifier(destColumns[j].GetColumnName()));
				}
			}
			// Rows are matched back by key and columnName value, so each key gets only its newest
			// rows.
			builder3.Append(" FROM (").Append(builder2).Append(") A INNER JOIN ")
				.Append(text)
				.Append(" B ON A.")
				.Append(text2)
				.Append(" = B.")
				.Append(text2);
			// Splitting on ", " recovers the individual quoted key names from the joined text for
			// the AND conditions.
			foreach (string key in builder.ToString().Split(new string[] { ", " }, StringSplitOptions.None))
			{
				builder3.Append(" AND A.").Append(key).Append(" = B.").Append(key);
			}
			string table = "t_temp_all_rows_" + GetHashSuffix(destTable.GetCatalog(), destTable.GetSchema(), destTable.GetName());
			EvdeFen.Sql.SqlTable destTable2 = new EvdeFen.Sql.SqlTable(destTable.GetCatalog(), destTable.GetSchema(), table);
			// Dropping first, with IF EXISTS, removes a staging table left behind by an earlier
			// failed run, so CREATE does not collide with it.
			DropTable(destTable2, true);
			CreateTempTableAs(destTable2, builder3.ToString(), builder.ToString(), isTemporary: true);
			try
			{
				MergeRows(destTable2, destTable, transferOption);
			}
			catch (Exception ex)
			{
				throw new ProviderException("[CDC Destination]", "Failed to merge table rows, error: " + StringUtil2.GetErrorMessage(ex), ex);
			}
			finally
			{
				// Errors from the cleanup drop are swallowed, so they never replace the merge
				// result or its exception.
				try
				{
					DropTable(destTable2, true);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Same staging as MergeUpdatedRows with two differences. The grouped subquery reads only
		/// rows whose _cdatasync_deleted equals the false literal. The staging name starts with
		/// t_temp_insert_update_ and is passed through TruncateTableName.
		/// </summary>
		public virtual void MergeInsertedAndUpdatedRows(EvdeFen.Sql.SqlTable destTable01, EvdeFen.Sql.ColumnInfo[] destColumns, string columnName, EvdeFen.Sql.SqlTable destTable, ParseOptions transferOption)
		{
			TextBuilder builder = new TextBuilder();
			if (Capabilities.EnableLogging && transferOption.dialectSettings != null)
			{
				ColumnInfoCollection keyColumnInfos = transferOption.dialectSettings;
				int num = keyColumnInfos.GetCount();
				for (int i = 0; i < num; i++)
				{
					if (keyColumnInfos.IsKeyAt(i))
					{
						if (builder.GetLength() > 0)
						{
							builder.Append(", ");
						}
						builder.Append(QuoteIdentifier(keyColumnInfos.GetColumnName2(i)));
					}
				}
			}
			else
			{
				EvdeFen.Sql.ColumnInfo[] columns = GetColumns(destTable.GetCatalog(), destTable.GetSchema(), destTable.GetName());
				foreach (EvdeFen.Sql.ColumnInfo value in columns)
				{
					if (value.GetIsKey())
					{
						if (builder.GetLength() > 0)
						{
							builder.Append(", ");
						}
						builder.Append(QuoteIdentifier(value.GetColumnName()));
					}
				}
			}
			string text = BuildTableName(destTable01);
			string text2 = QuoteIdentifier(columnName);
			// ConvertValue(false, 3, 0) returns false unchanged in the base, so the filter renders
			// as = False.
			TextBuilder builder2 = new TextBuilder().Append("SELECT ").Append(builder.ToString()).Append(", MAX(").Append(text2).Append(") ")
				.Append(text2)
				.Append(" FROM ")
				.Append(text)
				.Append(" S WHERE S.")
				.Append(QuoteIdentifier("_cdatasync_deleted"))
				.Append(" = ")
				.Append(this.ConvertValue(false, 3, 0).ToString())
				.Append(" GROUP BY ")
				.Append(builder.ToString());
			TextBuilder builder3 = new TextBuilder();
			builder3.Append("SELECT ");
			for (int j = 0; j < destColumns.Length; j++)
			{
				if (!destColumns[j].GetColumnName().Equals(columnName))
				{
					if (builder3.GetLength() > "SELECT ".Length)
					{
						builder3.Append(", ");
					}
					builder3.Append("B.").Append(QuoteIdentifier(destColumns[j].GetColumnName()));
				}
			}
			builder3.Append(" FROM (").Append(builder2).Append(") A INNER JOIN ")
				.Append(text)
				.Append(" B ON A.")
				.Append(text2)
				.Append(" = B.")
				.Append(text2);
			foreach (string key in builder.ToString().Split(new string[] { ", " }, StringSplitOptions.None))
			{
				builder3.Append(" AND A.").Append(key).Append(" = B.").Append(key);
			}
			string table = "t_temp_insert_update_" + GetHashSuffix(destTable.GetCatalog(), destTable.GetSchema(), destTable.GetName());
			EvdeFen.Sql.SqlTable destTable2 = new EvdeFen.Sql.SqlTable(destTable.GetCatalog(), destTable.GetSchema(), table);
			// Shortening keeps the generated name within MaxIdentifierLength.
			// MergeInsertedAndUpdatedRowsFromSource builds the same prefix and hash, so both
			// methods use the same staging name for a given destination.
			destTable2 = TruncateTableName(destTable2, isTempTable: true);
			DropTable(destTable2, true);
			CreateTempTableAs(destTable2, builder3.ToString(), builder.ToString(), isTemporary: true);
			try
			{
				MergeRows(destTable2, destTable, transferOption);
			}
			catch (Exception ex)
			{
				throw new ProviderException("[CDC Destination]", "Failed to merge the insert and update rows, error: " + StringUtil2.GetErrorMessage(ex), ex);
			}
			finally
			{
				try
				{
					DropTable(destTable2, true);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Marks rows deleted rather than merging them. It takes the newest row per key in
		/// destTable01, keeps it only when its _cdatasync_deleted is true, and runs BuildUpdateJoin
		/// so matching destTable rows get _cdatasync_deleted set to the true literal.
		/// </summary>
		public virtual void MergeDeletedRows(EvdeFen.Sql.SqlTable destTable01, EvdeFen.Sql.ColumnInfo[] destColumns, string columnName, EvdeFen.Sql.SqlTable destTable, ParseOptions transferOption)
		{
			TextBuilder builder = new TextBuilder();
			// keyColumns holds the same quoted names as the joined text, so the join conditions
			// and BuildUpdateJoin's WHERE clause can use them one by one.
			ItemList<string> keyColumns = new ItemList<string>();
			if (Capabilities.EnableLogging && transferOption.dialectSettings != null)
			{
				ColumnInfoCollection keyColumnInfos = transferOption.dialectSettings;
				int num = keyColumnInfos.GetCount();
				for (int i = 0; i < num; i++)
				{
					if (keyColumnInfos.IsKeyAt(i))
					{
						if (builder.GetLength() > 0)
						{
							builder.Append(", ");
						}
						builder.Append(QuoteIdentifier(keyColumnInfos.GetColumnName2(i)));
						keyColumns.Add(QuoteIdentifier(keyColumnInfos.GetColumnName2(i)));
					}
				}
			}
			else
			{
				EvdeFen.Sql.ColumnInfo[] columns = GetColumns(destTable.GetCatalog(), destTable.GetSchema(), destTable.GetName());
				foreach (EvdeFen.Sql.ColumnInfo value in columns)
				{
					if (value.GetIsKey())
					{
						if (builder.GetLength() > 0)
						{
							builder.Append(", ");
						}
						builder.Append(QuoteIdentifier(value.GetColumnName()));
						keyColumns.Add(QuoteIdentifier(value.GetColumnName()));
					}
				}
			}
			string text = BuildTableName(destTable01);
			string text2 = QuoteIdentifier(columnName);
			TextBuilder builder2 = new TextBuilder().Append("SELECT ").Append(builder.ToString()).Append(", MAX(").Append(text2).Append(") ")
				.Append(text2)
				.Append(" FROM ")
				.Append(text)
				.Append(" GROUP BY ")
				.Append(builder.ToString());
			TextBuilder builder3 = new TextBuilder();
			builder3.Append("SELECT ");
			// Unlike the other staging variants, every destination column is copied here,
			// columnName included.
			for (int j = 0; j < destColumns.Length; j++)
			{
				if (j > 0)
				{
					builder3.Append(", ");
				}
				builder3.Append("B.").Append(QuoteIdentifier(destColumns[j].GetColumnName()));
			}
			string text3 = QuoteIdentifier("_cdatasync_deleted");
			// The deleted test sits in the join condition, so a key qualifies only when its newest
			// row is the deleted one. A key whose newest row is live is not flagged.
			builder3.Append(" FROM (").Append(builder2).Append(") A INNER JOIN ")
				.Append(text)
				.Append(" B ON A.")
				.Append(text2)
				.Append(" = B.")
				.Append(text2)
				.Append(" AND B.")
				.Append(text3)
				.Append(" = ")
				.Append(this.ConvertValue(true, 3, 0).ToString());
			foreach (string key in keyColumns)
			{
				builder3.Append(" AND A.").Append(key).Append(" = B.").Append(key);
			}
			EvdeFen.Sql.SqlTable destTable2 = GetDeletedRowTable(destTable, builder3.ToString(), keyColumns);
			if (destTable2 != null)
			{
				destTable2 = TruncateTableName(destTable2, isTempTable: true);
			}
			// The row source is either the name of the table an override materialized or the
			// SELECT text itself.
			string text4 = (destTable2 != null) ? BuildTableName(destTable2) : builder3.ToString();
			string sql = BuildUpdateJoin(destTable, text3, text4, keyColumns);
			SqlParser sql2 = new EvdeFen.Sql.SqlParser(sql, null, StatementType.UNKNOWN);
			SQLQuery query = new SQLQuery(sql2, 1);
			try
			{
				ExecuteNonQuery(query, null, 0);
			}
			catch (Exception ex)
			{
				throw new ProviderException("[CDC Destination]", "Failed to merge the delete rows, error: " + StringUtil2.GetErrorMessage(ex), ex);
			}
			finally
			{
				try
				{
					// A staging table is dropped only when GetDeletedRowTable created one.
					if (destTable2 != null)
					{
						DropTable(destTable2, true);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Builds SELECT * FROM srcTable01 WHERE _cdatasync_deleted = &lt;false literal&gt; through
		/// the dialect's builder and copies the result into the t_temp_insert_update_ staging
		/// table. It then merges into destTable and drops the staging table. No newest-per-key
		/// reduction happens here; every live source row is staged.
		/// </summary>
		public virtual void MergeInsertedAndUpdatedRowsFromSource(EvdeFen.Sql.SqlTable srcTable01, EvdeFen.Sql.SqlTable destTable, ParseOptions transferOption)
		{
			SqlSelectStatement select = new EvdeFen.Sql.SqlSelectStatement(SqlDialect.GetDialect());
			EvdeFen.Sql.SqlCollection<SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			columns.Add(new EvdeFen.Sql.SqlWildcardColumn());
			select.SetColumns(columns);
			select.SetTable(srcTable01);
			// The false literal is turned into text and wrapped as a BOOLEAN value expression, so
			// the dialect renders it in its own boolean form.
			select.SetCriteria(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("_cdatasync_deleted"), ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(SqlValueType.BOOLEAN, StringUtil2.ToStringValue(this.ConvertValue(false, 3, 0)))));
			EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(SqlDialect.GetDialect());
			builder.SetStatement(select);
			string text = builder.Build();
			TextBuilder builder2 = new TextBuilder();
			// The key list built here is passed to CreateTempTableAs as its group-by argument.
			if (Capabilities.EnableLogging && transferOption.dialectSettings != null)
			{
				ColumnInfoCollection keyColumnInfos = transferOption.dialectSettings;
				int num = keyColumnInfos.GetCount();
				for (int i = 0; i < num; i++)
				{
					if (keyColumnInfos.IsKeyAt(i))
					{
						if (builder2.GetLength() > 0)
						{
							builder2.Append(", ");
						}
						builder2.Append(QuoteIdentifier(keyColumnInfos.GetColumnName2(i)));
					}
				}
			}
			else
			{
				EvdeFen.Sql.ColumnInfo[] columns2 = GetColumns(destTable.GetCatalog(), destTable.GetSchema(), destTable.GetName());
				foreach (EvdeFen.Sql.ColumnInfo value in columns2)
				{
					if (value.GetIsKey())
					{
						if (builder2.GetLength() > 0)
						{
							builder2.Append(", ");
						}
						builder2.Append(QuoteIdentifier(value.GetColumnName()));
					}
				}
			}
			string table = "t_temp_insert_update_" + GetHashSuffix(destTable.GetCatalog(), destTable.GetSchema(), destTable.GetName());
			EvdeFen.Sql.SqlTable destTable01 = new EvdeFen.Sql.SqlTable(destTable.GetCatalog(), destTable.GetSchema(), table);
			destTable01 = TruncateTableName(destTable01, isTempTable: true);
			DropTable(destTable01, true);
			CreateTempTableAs(destTable01, text, builder2.ToString(), isTemporary: true);
			try
			{
				MergeRows(destTable01, destTable, transferOption);
			}
			catch (Exception ex)
			{
				throw new ProviderException("[CDC Destination]", "Failed to merge the insert and update rows, error: " + StringUtil2.GetErrorMessage(ex), ex);
			}
			finally
			{
				try
				{
					DropTable(destTable01, true);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Selects only key columns from srcTable01 where _cdatasync_deleted is true, then flags
		/// destination rows with those keys through BuildUpdateJoin. Destination metadata is
		/// fetched up front even when key info comes from the options.
		/// </summary>
		public virtual void MergeDeletedRowsFromSource(EvdeFen.Sql.SqlTable srcTable01, EvdeFen.Sql.SqlTable destTable, ParseOptions transferOption)
		{
			EvdeFen.Sql.ColumnInfo[] columns = GetColumns(destTable.GetCatalog(), destTable.GetSchema(), destTable.GetName());
			EvdeFen.Sql.SqlCollection<SqlColumn> columns2 = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			ItemList<string> keyColumns = new ItemList<string>();
			if (Capabilities.EnableLogging && transferOption.dialectSettings != null)
			{
				ColumnInfoCollection keyColumnInfos = transferOption.dialectSettings;
				int num = keyColumnInfos.GetCount();
				for (int i = 0; i < num; i++)
				{
					if (keyColumnInfos.IsKeyAt(i))
					{
						// The builder receives the raw name as a SqlGeneralColumn and quotes it
						// itself. keyColumns receives the quoted form for the hand-built join
						// text.
						columns2.Add(new EvdeFen.Sql.SqlGeneralColumn(keyColumnInfos.GetColumnName2(i)));
						keyColumns.Add(QuoteIdentifier(keyColumnInfos.GetColumnName2(i)));
					}
				}
			}
			else
			{
				EvdeFen.Sql.ColumnInfo[] array = columns;
				foreach (EvdeFen.Sql.ColumnInfo value in array)
				{
					if (value.GetIsKey())
					{
						columns2.Add(new EvdeFen.Sql.SqlGeneralColumn(value.GetColumnName()));
						keyColumns.Add(QuoteIdentifier(value.GetColumnName()));
					}
				}
			}
			EvdeFen.Sql.SqlSelectStatement select = new EvdeFen.Sql.SqlSelectStatement(SqlDialect.GetDialect());
			select.SetColumns(columns2);
			select.SetTable(srcTable01);
			select.SetCriteria(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("_cdatasync_deleted"), ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(SqlValueType.BOOLEAN, StringUtil2.ToStringValue(this.ConvertValue(true, 3, 0)))));
			EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(SqlDialect.GetDialect());
			builder.SetStatement(select);
			string sql = builder.Build();
			EvdeFen.Sql.SqlTable destTable2 = GetDeletedRowTable(destTable, sql, keyColumns);
			if (destTable2 != null)
			{
				destTable2 = TruncateTableName(destTable2, isTempTable: true);
			}
			string text = (destTable2 != null) ? BuildTableName(destTable2) : sql;
			string sql2 = BuildUpdateJoin(destTable, "_cdatasync_deleted", text, keyColumns);
			SqlParser sql3 = new EvdeFen.Sql.SqlParser(sql2, null, StatementType.UNKNOWN);
			SQLQuery query = new SQLQuery(sql3, 1);
			try
			{
				ExecuteNonQuery(query, null, 0);
			}
			catch (Exception ex)
			{
				throw new ProviderException("[CDC Destination]", "Failed to merge the delete rows, error: " + StringUtil2.GetErrorMessage(ex), ex);
			}
			finally
			{
				try
				{
					if (destTable2 != null)
					{
						DropTable(destTable2, true);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// No temp-table creation exists in the base: forward to a parent or throw.
		/// </summary>
		public virtual EvdeFen.Sql.SqlTable CreateTempTable(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlTable visitorTable, bool isTempTable, ParseOptions transferOption)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.CreateTempTable(table, visitorTable, isTempTable, transferOption);
			}
			throw new KeyFormatException(ProviderMessages.GetMessage("The create temp table operation is not supported in {0} data base.", this.GetProviderName()));
		}

		/// <summary>
		/// Without a parent this throws. The out parameter is assigned only through the parent
		/// call, and the throw path needs no assignment.
		/// </summary>
		public virtual DbCommand PrepareUpsertCommand(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columnInfos, int[] batchResults, out System.Data.DataTable parameterTable)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.PrepareUpsertCommand(table, columnInfos, batchResults, out parameterTable);
			}
			throw new KeyFormatException(ProviderMessages.GetMessage("'{0}' operation is not supported in '{1}' database.", "Prepare Upsert Statement", this.GetProviderName()));
		}

		public virtual void SetUpsertParameters(System.Data.DataTable parameterTable, object[] parameters)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.SetUpsertParameters(parameterTable, parameters);
				return;
			}
			throw new KeyFormatException(ProviderMessages.GetMessage("'{0}' operation is not supported in '{1}' database.", "Set Upsert Statement Parameters", this.GetProviderName()));
		}

		/// <summary>
		/// Rendering takes two passes. The generic builder renders the statement with a clone of
		/// RebuildOptions that has limit and offset enabled, so the shared options stay unchanged.
		/// The text is then parsed again with the builder's dialect processor, and
		/// SqlDialect.BuildSql produces the provider string. QueryModifier, when present, edits the
		/// parsed statement in place first.
		/// </summary>
		public virtual string BuildStatementText(EvdeFen.Sql.SqlStatement stmt)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.BuildStatementText(stmt);
			}
			EvdeFen.Sql.SqlParser sql = new EvdeFen.Sql.SqlParser(stmt);
			if (QueryModifier != null)
			{
				QueryModifier.Modify(sql);
			}
			EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
			EvdeFen.Sql.RebuildOptions buildOptions = RebuildOptions.Clone();
			buildOptions.SetUseLimit(true);
			buildOptions.SetUseOffset(true);
			sqlBuilder.SetBuildOptions(buildOptions);
			sqlBuilder.SetStatement(sql.GetStatement());
			string text = sqlBuilder.Build();
			return SqlDialect.BuildSql(EvdeFen.Sql.SqlParser.Parse(text, sqlBuilder.GetDialectProcessor()));
		}

		/// <summary>
		/// Hook with no base behavior; providers that cache table metadata can override it.
		/// </summary>
		public virtual void ClearTableCache(EvdeFen.Sql.SqlTable table)
		{
		}

		/// <summary>
		/// The base returns an empty list, so ReadColumnInfo marks no column as a key unless a
		/// subclass overrides this.
		/// </summary>
		internal virtual ItemList<string> GetPrimaryKeyNames(string catalogName, string schemaName, string tableName)
		{
			return new ItemList<string>();
		}

		/// <summary>
		/// A TimeBase becomes a TimeSpan built from its day to millisecond parts. A DateValue
		/// paired with type code 17 (time in GetTypeNameByCode) is converted to UTC and reduced to
		/// hours, minutes and seconds. Everything else passes through unchanged, which is why the
		/// true and false literals in the merge SQL render as the bool's own text. The base ignores
		/// options.
		/// </summary>
		protected internal virtual object ConvertValue(object value, int dataType, int options)
		{
			if (value is TimeBase)
			{
				TimeBase timeValue = (TimeBase)value;
				return new TimeSpan(timeValue.GetDays(), timeValue.GetHours(), timeValue.GetMinutes(), timeValue.GetSeconds(), timeValue.GetMilliseconds());
			}
			if (dataType == 17 && value is DateValue)
			{
				DateValue dateValue = ((DateValue)value).ToUtc();
				return new TimeSpan(dateValue.GetHour(), dateValue.GetMinute(), dateValue.GetSecond());
			}
			return value;
		}

		protected internal virtual RealDbDataAccessBase GetParent()
		{
			return parent;
		}

		/// <summary>
		/// Setting a parent switches the forwarding methods into delegation. Setting null makes
		/// this instance handle calls itself again.
		/// </summary>
		protected internal virtual void SetParent(RealDbDataAccessBase realDBDataAccess)
		{
			parent = realDBDataAccess;
		}

		/// <summary>
		/// On failure the connection is closed only if this instance owns it and did not already
		/// hold it. The field is then set to null so that OpenConnection's "already open" guard
		/// allows a later retry.
		/// </summary>
		public virtual void Connect()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.Connect();
				return;
			}
			bool wasHeld = Connection != null;
			try
			{
				OpenConnection(doMetaConnect: true);
			}
			catch (Exception ex)
			{
				// The failure is logged before any cleanup so the original message is recorded
				// even if closing fails. The same exception object is rethrown afterwards.
				LogMessage(ErrorLogLevel, "Opening connection is failed. Error:", new string[] { StringUtil2.GetErrorMessage(ex) });
				if (OwnsConnection && Connection != null && !wasHeld)
				{
					try
					{
						Connection.Close();
					}
					catch (Exception)
					{
					}
					finally
					{
						Connection = null;
					}
				}
				throw ex;
			}
		}

		/// <summary>
		/// Only the Closed state triggers Open; other states are left alone. An open failure is
		/// rewrapped with the driver message and the original exception as inner.
		/// </summary>
		private void OpenIfClosed()
		{
			if (Connection.State == ConnectionState.Closed)
			{
				try
				{
					Connection.Open();
				}
				catch (Exception ex)
				{
					throw new ProviderException("EnsureConnection", StringUtil2.Format("Connection open failed: {0}", ex.Message), ex);
				}
			}
		}

		/// <summary>
		/// Steps run in a fixed order. Guard against double open, decide ownership, swap in a
		/// derived data connection, then read timeout, provider name and connection string, falling
		/// back to the cache-prefixed properties. Next, create the dialect and its fallback
		/// providers, create and open the DbConnection, and finally load properties, the query
		/// modifier, rebuild options, type mappings and flags. The dialect has to exist before
		/// CreateRebuildOptions, and property reads come after the data-connection swap.
		/// </summary>
		protected internal virtual void OpenConnection(bool doMetaConnect)
		{
			if (Connection != null)
			{
				throw new Exception("The connection is opened.");
			}
			if (cacheSettings != null)
			{
				// Because of the guard, the wrapper starts from a null connection. The cache
				// settings may put a cached connection into it and report ownership and whether it
				// is the cached default.
				ConnectionWrapper iDbConnectionOption = new ConnectionWrapper(Connection);
				cacheSettings.Configure(iDbConnectionOption);
				Connection = iDbConnectionOption.Connection;
				OwnsConnection = iDbConnectionOption.OwnsConnection;
				IsDefaultConnection = iDbConnectionOption.IsCached;
			}
			else
			{
				// Without cache settings this instance always creates, owns and treats its
				// connection as the default one.
				OwnsConnection = true;
				IsDefaultConnection = true;
			}
			if (DataConnection == null)
			{
				throw CreateException("IDataConnection must be set.");
			}
			// A ProviderConnection2 is replaced by a derived connection whose properties are
			// repackaged. For example, "commandtimeout" is then read from the original's
			// "cachecommandtimeout".
			if (DataConnection is ProviderConnection2)
			{
				DataConnection = CreateCacheDataConnection((ProviderConnection2)DataConnection);
			}
			commandTimeout = StringUtil2.ToInt(DataConnection.GetConnectionProperty("commandtimeout"), 30);
			string text = DataConnection.GetConnectionProperty("providername");
			if (StringUtil2.IsNullOrEmpty(text))
			{
				text = DataConnection.GetConnectionProperty("cacheprovider");
			}
			string text2 = DataConnection.GetConnectionProperty("connectionstring");
			if (StringUtil2.IsNullOrEmpty(text2))
			{
				text2 = DataConnection.GetConnectionProperty("cacheconnection");
			}
			SqlDialect = this.CreateDialect(text, text2, null);
			string text3 = ConfigHost.ConfigSource.GetConfigAsString(DbOptions.AltQueryProcessor);
			if (text3.Length > 0)
			{
				// The configured value is split on ';'. For example, "a;b" registers two fallback
				// providers with the dialect. An empty setting registers none.
				string[] array = StringUtil2.Split(text3, true, ';');
				SqlDialect.SetFallbackProviders(array);
			}
			// A connection supplied by cache settings skips this block, so it is neither created
			// nor opened here.
			if (Connection == null)
			{
				Connection = SqlDialect.CreateConnection2(text2);
				OnConnectionOpened(Connection);
				// When doMetaConnect is false the connection is opened below but not logged here,
				// and AutoCommit is left as it was.
				if (doMetaConnect && IsDefaultConnection)
				{
					// The custom logger is installed only when IncludeViews is on and a logger
					// object was set beforehand, and only if the connection type exposes
					// SetCustomLogger.
					if (ConfigureSettings().IncludeViews && loggerObject != null)
					{
						MethodInfo method = Connection.GetType().GetMethod("SetCustomLogger");
						if (method != null)
						{
							method.Invoke(Connection, new object[1]
							{
								loggerObject
							});
						}
					}
					OpenIfClosed();
					LogConnectionInfo();
					AutoCommit = true;
				}
				// A non-metadata connect opens the connection whatever IsDefaultConnection says,
				// but skips the logging and AutoCommit setup done above.
				if (!doMetaConnect)
				{
					OpenIfClosed();
				}
			}
			// Parsed only when still null, so a later reconnect keeps the properties from the
			// first open. An empty connection string yields an empty table.
			if (connectionProperties == null)
			{
				if (StringUtil2.IsNullOrEmpty(text2))
				{
					connectionProperties = new SynchronizedHashtable();
				}
				else
				{
					connectionProperties = CreateConnectionProperties(text2);
				}
			}
			QueryModifier = CreateQueryModifier();
			RebuildOptions = CreateRebuildOptions();
			typeMappings = CreateTypeMappings();
			StoreGmtDateTime = StringUtil2.ToBool(GetConnectionProperty("storegmtdatetime"), false);
			StoreValueAsCaseSensitive = StringUtil2.ToBool(GetConnectionProperty("storevalueascaesensitive"), true);
			UseUnicodeString = StringUtil2.ToBool(GetConnectionProperty("useunicodestring"), true);
			LogMessage(ErrorLogLevel, "The connection is open.", new string[0]);
		}

		/// <summary>
		/// Settles a pending transaction first, committing under AutoCommit and rolling back
		/// otherwise. It then clears queued batch rows and closes and disposes an owned,
		/// not-yet-closed connection. Connection is set to null in every case, so the next
		/// EnsureConnected opens afresh. A connection this instance does not own is detached but
		/// left open.
		/// </summary>
		public virtual void Disconnect()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.Disconnect();
				return;
			}
			if (transaction != null)
			{
				if (AutoCommit)
				{
					transaction.Commit();
				}
				else
				{
					transaction.Rollback();
				}
				transaction = null;
			}
			if (batchManager != null)
			{
				// Clearing disposes the batch adapter and parameter table, whose insert command
				// belongs to the connection being closed.
				batchManager.ClearBatch();
			}
			try
			{
				if (OwnsConnection && Connection != null && Connection.State != ConnectionState.Closed)
				{
					Connection.Close();
					Connection.Dispose();
				}
			}
			finally
			{
				Connection = null;
			}
			LogMessage(ErrorLogLevel, "The connection is closed.", new string[0]);
		}

		/// <summary>
		/// Ensures a connection, then calls a public parameterless TestConnection method on the
		/// connection type by reflection, if one exists. Any failure is unwrapped from
		/// TargetInvocationException when needed, logged, and rethrown from the finally block as a
		/// LocalizedException carrying only the message text.
		/// </summary>
		public void TestConnection()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.TestConnection();
				return;
			}
			Exception ex = null;
			try
			{
				EnsureConnected();
				LogQuery("Invoking testConnection", DebugLogLevel);
				MethodInfo method = Connection.GetType().GetMethod("TestConnection");
				if (method != null)
				{
					method.Invoke(Connection, new object[0]);
				}
				LogQuery("Success testConnection. ", DebugLogLevel);
			}
			catch (Exception ex2)
			{
				if (ex2 is TargetInvocationException)
				{
					ex = ex2.InnerException;
				}
				else
				{
					ex = ex2;
				}
			}
			finally
			{
				if (ex != null)
				{
					LogQuery("Error testConnection. ERROR:" + StringUtil2.GetErrorMessage(ex), DebugLogLevel);
					throw new LocalizedException("Test Connection: " + StringUtil2.GetErrorMessage(ex));
				}
			}
		}

		/// <summary>
		/// The first call fills the cache. With IncludeViews off, GetSysConnectionInfo returns two
		/// nulls, so the result is null and stays cached.
		/// </summary>
		public string GetDefaultSchema()
		{
			if (sysConnectionInfo == null)
			{
				sysConnectionInfo = GetSysConnectionInfo();
			}
			return sysConnectionInfo[1];
		}

		protected internal virtual string[] GetSysConnectionInfo()
		{
			if (ConfigureSettings().IncludeViews)
			{
				return QuerySysConnectionInfo();
			}
			return new string[2];
		}

		/// <summary>
		/// The lookup takes two steps. sys_options names the properties that hold the catalog and
		/// the schema, with "catalog" and "schema" as defaults, and sys_connection_properties then
		/// supplies their values. Example: a sys_options row SchemaProperty = ns makes the second
		/// query take the Value of the row named ns. A name not found leaves its slot null. Both
		/// queries use the raw connection with no transaction or timeout set.
		/// </summary>
		protected internal string[] QuerySysConnectionInfo()
		{
			DbConnection dbConnection = GetDbConnection();
			string text = "catalog";
			string text2 = "schema";
			string commandText = "select * from sys_options";
			DbCommand dbCommand = null;
			DbDataReader dbDataReader = null;
			try
			{
				dbCommand = (dbConnection.CreateCommand());
				dbCommand.CommandText = commandText;
				dbDataReader = dbCommand.ExecuteReader();
				while (dbDataReader.Read())
				{
					if (StringUtil2.EqualsIgnoreCase(dbDataReader["Name"].ToString(), "CatalogProperty"))
					{
						// ValueOrDefault keeps the current property name as the fallback, so a row
						// with no usable value does not clear the default.
						text = StringUtil2.ValueOrDefault(dbDataReader["Value"].ToString(), text);
					}
					if (StringUtil2.EqualsIgnoreCase(dbDataReader["Name"].ToString(), "SchemaProperty"))
					{
						text2 = StringUtil2.ValueOrDefault(dbDataReader["Value"].ToString(), text2);
					}
				}
			}
			catch (Exception ex)
			{
				LogQuery("Failed to get the sys_options info, error message: " + StringUtil2.GetErrorMessage(ex), 3);
				throw;
			}
			finally
			{
				try
				{
					if (dbDataReader != null)
					{
						dbDataReader.Close();
					}
					if (dbCommand != null)
					{
						dbCommand.Dispose();
					}
				}
				catch (Exception ex2)
				{
					LogQuery("Failed to close the result set after getting the sys_options info, error message: " + StringUtil2.GetErrorMessage(ex2), 3);
				}
			}
			// The command and reader variables are reused; the first pair was already closed in
			// the finally block above.
			commandText = "select * from sys_connection_properties";
			try
			{
				dbCommand = (dbConnection.CreateCommand());
				dbCommand.CommandText = commandText;
				dbDataReader = dbCommand.ExecuteReader();
				string text3 = null;
				string text4 = null;
				while (dbDataReader.Read())
				{
					// Because of else-if, a row fills at most one slot. If both property names are
					// the same, only the catalog slot receives the value.
					if (StringUtil2.EqualsIgnoreCase(dbDataReader["Name"].ToString(), text))
					{
						text3 = StringUtil2.ValueOrDefault(dbDataReader["Value"].ToString(), null);
					}
					else if (StringUtil2.EqualsIgnoreCase(dbDataReader["Name"].ToString(), text2))
					{
						text4 = StringUtil2.ValueOrDefault(dbDataReader["Value"].ToString(), null);
					}
				}
				return new string[2]
				{
					text3,
					text4
				};
			}
			catch (Exception ex3)
			{
				LogQuery("Failed to get the sys_connection_properties info, error message: " + StringUtil2.GetErrorMessage(ex3), 3);
				throw;
			}
			finally
			{
				try
				{
					if (dbDataReader != null)
					{
						dbDataReader.Close();
					}
					if (dbCommand != null)
					{
						dbCommand.Dispose();
					}
				}
				catch (Exception ex4)
				{
					LogQuery("Failed to close the result set after getting the sys_connection_properties info, error message: " + StringUtil2.GetErrorMessage(ex4), 3);
				}
			}
		}

		public virtual EvdeFen.Sql.CatalogInfo[] GetCatalogs()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.GetCatalogs();
			}
			// Without a parent the base lists no catalogs and returns null rather than an empty
			// array.
			return null;
		}

		public virtual EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalogName)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.GetSchemas(catalogName);
			}
			return null;
		}

		/// <summary>
		/// A null tableTypes means TABLE and VIEW. Each matching entry reads its kind, so a
		/// repeated entry reads again and replaces the earlier array. Tables come before views in
		/// the result. A table name filters by exact, case-insensitive equality and returns the
		/// first match alone, or an empty array.
		/// </summary>
		public virtual EvdeFen.Sql.TableInfo[] GetTables(string catalogName, string schemaName, string tableName, string[] tableTypes)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.GetTables(catalogName, schemaName, tableName, tableTypes);
			}
			EnsureConnected();
			LogQuery(StringUtil2.Format("Invoking getTables({0}, {1})", catalogName, schemaName), DebugLogLevel);
			EvdeFen.Sql.TableInfo[] array = new EvdeFen.Sql.TableInfo[0];
			EvdeFen.Sql.TableInfo[] array2 = new EvdeFen.Sql.TableInfo[0];
			if (tableTypes == null)
			{
				tableTypes = new string[2]
				{
					"TABLE",
					"VIEW"
				};
			}
			for (int i = 0; i < tableTypes.Length; i++)
			{
				if (StringUtil2.EqualsIgnoreCase("TABLE", tableTypes[i]))
				{
					array = ReadTableInfos(catalogName, schemaName, isTable: true);
				}
				if (StringUtil2.EqualsIgnoreCase("VIEW", tableTypes[i]))
				{
					array2 = ReadTableInfos(catalogName, schemaName, isTable: false);
				}
			}
			EvdeFen.Sql.TableInfo[] array3 = ConcatTables(array, array2);
			if (!StringUtil2.IsNullOrEmpty(tableName))
			{
				EvdeFen.Sql.TableInfo[] array4 = array3;
				foreach (EvdeFen.Sql.TableInfo tableInfo in array4)
				{
					if (StringUtil2.EqualsIgnoreCase(tableInfo.GetTableName(), tableName))
					{
						return new EvdeFen.Sql.TableInfo[1]
						{
							tableInfo
						};
					}
				}
				return new EvdeFen.Sql.TableInfo[0];
			}
			return array3;
		}

		/// <summary>
		/// Primary-key names are fetched first so ReadColumnInfo can mark key columns. The
		/// "Columns" collection is restricted by catalog, schema and table, in that order.
		/// </summary>
		public virtual EvdeFen.Sql.ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.GetColumns(catalogName, schemaName, tableName);
			}
			EnsureConnected();
			LogQuery(StringUtil2.Format("Invoking getColumns({0}, {1}, {2})", catalogName, schemaName, tableName), DebugLogLevel);
			ItemList<string> tablePrimaryKeys = GetPrimaryKeyNames(catalogName, schemaName, tableName);
			DataRowCursor resultSetAdapter = new DataRowCursor(Connection.GetSchema("Columns", new string[3]
			{
				catalogName,
				schemaName,
				tableName
			}));
			return ReadColumns(resultSetAdapter, tablePrimaryKeys, catalogName, schemaName, tableName);
		}

		public virtual EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalogName, string schemaName, string tableName)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.GetPrimaryKeys(catalogName, schemaName, tableName);
			}
			// Without a parent the base reports no primary keys; subclasses may use
			// ReadPrimaryKeys or the sys_* readers instead.
			return new EvdeFen.Sql.PrimaryKeyInfo[0];
		}

		public virtual EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalogName, string schemaName, string tableName, int fkType)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.GetForeignKeys(catalogName, schemaName, tableName, fkType);
			}
			return new EvdeFen.Sql.ForeignKeyInfo[0];
		}

		/// <summary>
		/// Looks up the Indexes entry in MetaDataCollections to learn how many restriction parts
		/// the provider takes, then passes the trailing parts. With 3 or more it passes catalog,
		/// schema and table; with 2, schema and table; with 1, table only. If the provider lists no
		/// such collection the method returns null rather than an empty array. When several rows
		/// match, the last one decides.
		/// </summary>
		public virtual EvdeFen.Sql.IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.GetIndexes(catalogName, schemaName, tableName);
			}
			EnsureConnected();
			LogQuery(StringUtil2.Format("Invoking getIndexes({0}, {1}, {2})", catalogName, schemaName, tableName), DebugLogLevel);
			DataRowCursor resultSetAdapter = null;
			DataTable schema = Connection.GetSchema("MetaDataCollections");
			int num = -1;
			for (int i = 0; i < schema.Rows.Count; i++)
			{
				if ("Indexes".Equals((string)schema.Rows[i]["CollectionName"], StringComparison.InvariantCultureIgnoreCase))
				{
					num = (int)schema.Rows[i]["NumberOfIdentifierParts"];
				}
			}
			if (num > 0)
			{
				string[] array = null;
				if (num >= 3)
				{
					array = new string[3]
					{
						catalogName,
						schemaName,
						tableName
					};
				}
				else if (num == 2)
				{
					array = new string[2]
					{
						schemaName,
						tableName
					};
				}
				else if (num == 1)
				{
					array = new string[1]
					{
						tableName
					};
				}
				resultSetAdapter = new DataRowCursor(Connection.GetSchema("INDEXES", array));
			}
			if (resultSetAdapter == null)
			{
				LogQuery("Success getIndexes. Count: <Empty>.", DebugLogLevel);
				return null;
			}
			return ReadIndexInfo(resultSetAdapter, catalogName, schemaName);
		}

		public virtual EvdeFen.Sql.SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.GetProcedures(catalogName, schemaName, procedureName);
			}
			EnsureConnected();
			LogQuery(StringUtil2.Format("Invoking getProcedures({0}, {1}, {2})", catalogName, schemaName, procedureName), DebugLogLevel);
			// Only catalog and schema restrict the collection; the procedure name is filtered row
			// by row in ReadProcedures.
			DataRowCursor resultSetAdapter = new DataRowCursor(Connection.GetSchema("Procedures", new string[2]
			{
				catalogName,
				schemaName
			}));
			return ReadProcedures(resultSetAdapter, catalogName, schemaName, procedureName);
		}

		public virtual EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.GetProcedureParameters(catalogName, schemaName, procedureName);
			}
			EnsureConnected();
			LogQuery(StringUtil2.Format("Invoking getProcedureParameters({0}, {1}, {2})", catalogName, schemaName, procedureName), DebugLogLevel);
			DataRowCursor resultSetAdapter = new DataRowCursor(Connection.GetSchema("ProcedureParameters", new string[3]
			{
				catalogName,
				schemaName,
				procedureName
			}));
			return ReadProcedureParameters(resultSetAdapter, catalogName, schemaName, procedureName);
		}

		/// <summary>
		/// Text comes from the original query under QueryPassthrough, otherwise from BuildQueryText
		/// plus stored-procedure validation and rewriting. sys_datatypes selects and GetFromLast
		/// selects are answered without a driver command. A DbCommand then gets the transaction,
		/// timeout and parameters. Stored procedures return MultipleResultSet3 around the
		/// unexecuted command, the listed data-changing and DDL types run ExecuteNonQuery and
		/// return a count wrapper, and all others run ExecuteReader.
		/// </summary>
		public virtual EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.QueryParameterCollection parameters, int behaviorType)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.ExecuteQuery(statement, parameters, behaviorType);
			}
			EnsureConnected();
			EvdeFen.Sql.SQLQuery query = statement.GetQuery();
			string text = null;
			// Passthrough reads the flag straight from DataConnection and sends the original text
			// unchanged, skipping parameter validation and rewriting. Empty text is rejected.
			if (StringUtil2.ToBool(DataConnection.GetConnectionProperty("QueryPassthrough"), false))
			{
				if (StringUtil2.IsNullOrEmpty(query.GetQuery().GetOriginal()))
				{
					throw ProviderMessages.CreateError(GetProviderName(), "The query string is empty.");
				}
				text = query.GetQuery().GetOriginal();
			}
			else
			{
				text = BuildQueryText(query);
				// Command type 4 is the one that also sets CommandType.StoredProcedure on the
				// command below.
				if (query.GetCommandType() == 4)
				{
					if (StringUtil2.ToBool(GetConnectionProperty("validatestoredprocedureparameters"), true))
					{
						// Validation replaces the caller's collection with one rebuilt from
						// procedure metadata, so the binding below sees declared names and
						// directions.
						parameters = ValidateStoredProcedureParameters(text, parameters);
					}
					text = this.RewriteStoredProcedureText(text, parameters);
				}
			}
			// These checks run after the text was built, and both short-circuits discard that
			// text.
			if (query.GetQuery() != null && query.GetQuery().GetSelect() != null)
			{
				SqlQueryStatement select = query.GetQuery().GetSelect();
				string tableName = select.GetTableName();
				if (IsSysDatatypesTable(tableName))
				{
					return ExecuteMetadataQuery(query.GetQuery(), parameters, behaviorType);
				}
				if (select.GetFromLast())
				{
					return GetLastIdentityResult(lastModifiedTable);
				}
			}
			DbCommand dbCommand = Connection.CreateCommand();
			dbCommand.CommandText = text;
			if (query.GetCommandType() == 4)
			{
				dbCommand.CommandType = System.Data.CommandType.StoredProcedure;
			}
			if (transaction != null)
			{
				dbCommand.Transaction = transaction;
			}
			// A positive statement timeout wins; zero or a negative value falls back to
			// commandTimeout.
			if (statement.GetTimeout() > 0)
			{
				SetCommandTimeout(dbCommand, statement.GetTimeout());
			}
			else
			{
				SetCommandTimeout(dbCommand, commandTimeout);
			}
			if (parameters != null && parameters.Size() > 0)
			{
				// The BindByName property is set by reflection when the provider's command type
				// exposes it, so parameters bind by name rather than by position.
				PropertyInfo property = dbCommand.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);
				if (property != (PropertyInfo)null)
				{
					property.SetValue(dbCommand, true, new object[0]);
				}
				// Procedure parameters are bound in two passes. First any RETURN_VALUE with
				// direction 3 or 1 is added, so it takes the first slot, then every other
				// parameter in order. Example: [a, RETURN_VALUE (3), b] is bound as RETURN_VALUE
				// at 1, a at 2 and b at 3. Metadata is looked up by original position, so
				// procedureParameters has to line up with the supplied list.
				if (query.GetCommandType() == 4 || (query.GetQuery().IsStoredProcedure() && !ConfigureSettings().IncludeSystemTables))
				{
					int num = 0;
					SpParameterInfo[] procedureParameters = GetStoredProcedureParameters(query, parameters);
					for (int num2 = 0; num2 < parameters.Size(); num2++)
					{
						QueryParameter queryParameter = parameters.Get(num2);
						string name = queryParameter.GetName();
						if ("RETURN_VALUE".Equals(name) && (queryParameter.GetDirection() == 3 || queryParameter.GetDirection() == 1))
						{
							num++;
							AddStoredProcedureParameter(dbCommand, queryParameter, null, num);
						}
					}
					for (int num3 = 0; num3 < parameters.Size(); num3++)
					{
						QueryParameter queryParameter2 = parameters.Get(num3);
						string name2 = queryParameter2.GetName();
						if ("RETURN_VALUE".Equals(name2))
						{
							int direction = queryParameter2.GetDirection();
							if (direction != 3 && direction != 1)
							{
								num++;
								AddStoredProcedureParameter(dbCommand, queryParameter2, procedureParameters[num3], num);
							}
						}
						else
						{
							num++;
							AddStoredProcedureParameter(dbCommand, queryParameter2, procedureParameters[num3], num);
						}
					}
				}
				else
				{
					// Plain statements bind every parameter by position. An unnamed one becomes
					// p1, p2 and so on through AddQueryParameter.
					for (int num4 = 0; num4 < parameters.Size(); num4++)
					{
						AddQueryParameter(dbCommand, parameters.Get(num4), num4 + 1);
					}
				}
			}
			if (query.GetCommandType() == 4 || (query.GetQuery().IsStoredProcedure() && !ConfigureSettings().IncludeSystemTables))
			{
				// The command is handed over without running, and the returned result set takes
				// ownership of it.
				return new MultipleResultSet3(dbCommand, parameters, this);
			}
			// The listed statement types run as non-queries. The command is disposed in the
			// finally block on both success and failure, and a failure is logged before it
			// propagates.
			if (query.GetQuery().GetStatementType() == StatementType.INSERT || query.GetQuery().GetStatementType() == StatementType.UPDATE || query.GetQuery().GetStatementType() == StatementType.UPSERT || query.GetQuery().GetStatementType() == StatementType.DELETE || query.GetQuery().GetStatementType() == StatementType.CREATE || query.GetQuery().GetStatementType() == StatementType.ALTERTABLE || query.GetQuery().GetStatementType() == StatementType.DROP || query.GetQuery().GetStatementType() == StatementType.REPLICATE || query.GetQuery().GetStatementType() == StatementType.CACHE || query.GetQuery().GetStatementType() == StatementType.CHECKCACHE)
			{
				int num5 = 0;
				try
				{
					num5 = dbCommand.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
					LogQuery(StringUtil2.Format("Failed to execute {0}, {1}.", text, StringUtil2.GetErrorMessage(ex)), ErrorLogLevel);
					throw;
				}
				finally
				{
					if (dbCommand != null)
					{
						try
						{
							dbCommand.Dispose();
						}
						catch (Exception ex2)
						{
							string text2 = "Failed to close statement {0}, {1}.";
							LogQuery(StringUtil2.Format(text2, text, StringUtil2.GetErrorMessage(ex2)), ErrorLogLevel);
						}
						dbCommand = null;
					}
				}
				// The modified table is remembered only in auto-commit mode without an open
				// transaction, for a later GetFromLast select.
				if (query.GetQuery().GetStatement() != null && AutoCommit && transaction == null)
				{
					lastModifiedTable = statement.GetQuery().GetQuery().GetStatement().GetTable();
				}
				LogQuery(StringUtil2.Format("Succeed to execute {0}, RowsAffected: {1}.", text, num5 + ""), DebugLogLevel);
				return new ResultSetWrapper(num5, null);
			}
			try
			{
				// behaviorType is cast to CommandBehavior, so 0 means Default. On success the
				// command and reader live on inside DataReaderResultSet; only a failure disposes
				// the command here.
				DbDataReader dataReader = dbCommand.ExecuteReader((System.Data.CommandBehavior)behaviorType);
				if (dataReader == null)
				{
					// A null reader is reported as a result with -1 affected rows and no data.
					return new ResultSetWrapper(-1, null);
				}
				LogQuery(StringUtil2.Format("Succeed to execute {0}.", text), DebugLogLevel);
				return new DataReaderResultSet(dbCommand, dataReader, query.GetQuery().GetStatement(), -1, this);
			}
			catch (Exception ex3)
			{
				LogQuery(StringUtil2.Format("Failed to execute {0}, {1}.", text, StringUtil2.GetErrorMessage(ex3)), ErrorLogLevel);
				if (dbCommand != null)
				{
					try
					{
						dbCommand.Dispose();
					}
					catch (Exception)
					{
						string text3 = "Failed to execute {0}, {1}.";
						LogQuery(StringUtil2.Format(text3, text, StringUtil2.GetErrorMessage(ex3)), ErrorLogLevel);
					}
					dbCommand = null;
				}
				throw;
			}
		}

		/// <summary>
		/// Rebuilds the parameter list from procedure metadata: one entry per declared parameter,
		/// in declared order, with declared name, direction and type. Only param types 1 and 2 take
		/// a value. Values are matched by position when every supplied name is empty, otherwise by
		/// name through FindParameter. Example: declared [RETURN_VALUE, x, y] with unnamed [10, 20]
		/// gives x = 10 and y = 20, because a leading RETURN_VALUE shifts positions by one.
		/// Supplied parameters that are not declared are dropped.
		/// </summary>
		private EvdeFen.Sql.QueryParameterCollection ValidateStoredProcedureParameters(string sql, EvdeFen.Sql.QueryParameterCollection parameters)
		{
			EvdeFen.Sql.SqlTable procedureTable = AliasHelper.ParseTable(new EvdeFen.Sql.SqlTokenizer(sql));
			EvdeFen.Sql.SpParameterInfo[] procedureParameters = GetProcedureParameters(procedureTable.GetCatalog(), procedureTable.GetSchema(), procedureTable.GetName());
			bool positional = true;
			if (parameters != null)
			{
				foreach (EvdeFen.Sql.QueryParameter item in parameters)
				{
					if (!StringUtil2.IsNullOrEmpty(item.GetName()))
					{
						positional = false;
						break;
					}
				}
			}
			bool hasReturnValue = false;
			if (procedureParameters.Length > 0)
			{
				// A return value counts only when it is the first declared parameter, is named
				// RETURN_VALUE in any case, and has param type 5.
				hasReturnValue = (StringUtil2.EqualsIgnoreCase(procedureParameters[0].GetParameterName(), "RETURN_VALUE") && procedureParameters[0].GetParamType() == 5);
			}
			EvdeFen.Sql.QueryParameterCollection queryParameterCollection = new EvdeFen.Sql.QueryParameterCollection();
			for (int i = 0; i < procedureParameters.Length; i++)
			{
				EvdeFen.Sql.SpParameterInfo spParameterInfo = procedureParameters[i];
				object valueObj = null;
				if (spParameterInfo.GetParamType() == 2 || spParameterInfo.GetParamType() == 1)
				{
					EvdeFen.Sql.QueryParameter suppliedParameter;
					if (positional)
					{
						int num = i;
						if (hasReturnValue)
						{
							num = i - 1;
						}
						// An index outside the supplied range leaves the value null instead of
						// failing, so missing trailing arguments bind as null.
						suppliedParameter = ((parameters != null && num >= 0 && num < parameters.Size()) ? parameters.Get(num) : null);
					}
					else
					{
						suppliedParameter = FindParameter(parameters, spParameterInfo.GetParameterName());
					}
					valueObj = ((suppliedParameter == null) ? null : suppliedParameter.GetOriginalValue());
				}
				EvdeFen.Sql.QueryParameter newParameter = new EvdeFen.Sql.QueryParameter(spParameterInfo.GetParameterName(), valueObj);
				newParameter.SetDirection(ToParameterDirection(spParameterInfo.GetParamType()));
				newParameter.SetDataType(spParameterInfo.GetDataType());
				queryParameterCollection.Add(newParameter);
			}
			// When the procedure declares no return value, a caller-supplied RETURN_VALUE with
			// direction 3 or 1 is appended at the end so it is still bound.
			if (!hasReturnValue)
			{
				EvdeFen.Sql.QueryParameter returnParameter = FindParameter(parameters, "RETURN_VALUE");
				if (returnParameter != null && (returnParameter.GetDirection() == 3 || returnParameter.GetDirection() == 1))
				{
					queryParameterCollection.Add(returnParameter);
				}
			}
			return queryParameterCollection;
		}

		private EvdeFen.Sql.QueryParameter FindParameter(EvdeFen.Sql.QueryParameterCollection parameters, string parameterName)
		{
			if (parameters == null)
			{
				return null;
			}
			for (int i = 0; i < parameters.Size(); i++)
			{
				EvdeFen.Sql.QueryParameter parameter = parameters.Get(i);
				string name = parameter.GetName();
				if (StringUtil2.EqualsIgnoreCase(name, parameterName))
				{
					return parameter;
				}
				if (!StringUtil2.IsNullOrEmpty(name) && name.StartsWith("@"))
				{
					name = StringUtil2.TrimChar(name, '@');
					if (StringUtil2.EqualsIgnoreCase(name, parameterName))
					{
						return parameter;
					}
				}
			}
			return null;
		}

		public EvdeFen.Sql.IDataStatement CreateStatement(EvdeFen.Sql.SQLQuery sql)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.CreateStatement(sql);
			}
			// The statement is bound to DataConnection and is a CancellableQuery, the only kind
			// CancelQuery can stop.
			return new CancellableQuery(DataConnection, sql);
		}

		public virtual EvdeFen.Sql.PreparedResult PrepareQuery(EvdeFen.Sql.IDataStatement statement)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.PrepareQuery(statement);
			}
			// The base offers no prepared form and returns null without a parent.
			return null;
		}

		public virtual void PostWrite(EvdeFen.Sql.SqlTable alter)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.PostWrite(alter);
			}
		}

		public virtual void PreWrite(EvdeFen.Sql.SqlTable drop)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.PreWrite(drop);
			}
		}

		/// <summary>
		/// Works on a clone of the options so the caller's object is unchanged. useCache is true
		/// when ExcludedColumns is null or lists bulkdelete (delete flag 4) or bulkinsert. Unless
		/// trace is set, mode 4 is tried first, and a failed check switches the clone to trace and
		/// logs the fallback. With trace set, the writer runs in mode 0. When mode 4 was not
		/// applied, the caller's own level is validated and a failure throws. Finally the bulk
		/// writer does the work.
		/// </summary>
		public virtual ValidationResult ApplyColumnTypeChanges(EvdeFen.Sql.IResultSet data, EvdeFen.Sql.SqlTable destTable, ParseOptions transferOption)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.ApplyColumnTypeChanges(data, destTable, transferOption);
			}
			if (bulkTransfer == null)
			{
				bulkTransfer = CreateCacheHandler();
			}
			ParseOptions options = transferOption.Clone();
			ProviderOptions capabilities = ConfigureSettings();
			if (options.HasParseFlag(4))
			{
				options.useCache = capabilities.ExcludedColumns == null || StringUtil2.IndexOfIgnoreCase(capabilities.ExcludedColumns, "bulkdelete") > -1;
			}
			else
			{
				options.useCache = capabilities.ExcludedColumns == null || StringUtil2.IndexOfIgnoreCase(capabilities.ExcludedColumns, "bulkinsert") > -1;
			}
			bool modeApplied = false;
			((BulkCacheWriter)bulkTransfer).SetMode(transferOption.level);
			// Read right after storing the caller's level, before any override below, so the
			// fallback validation checks the mode the caller asked for.
			int num = ((BulkCacheWriter)bulkTransfer).GetMode();
			if (!options.trace)
			{
				Exception ex = ValidateTransferMode(4, options);
				if (ex == null)
				{
					((BulkCacheWriter)bulkTransfer).SetMode(4);
					modeApplied = true;
				}
				else
				{
					options.trace = true;
					WriteLog(InfoLogLevel, "[" + GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "Forced to apply the 'INCREMENTAL MODE' option. {0}", new string[] { StringUtil2.GetErrorMessage(ex) });
				}
			}
			else
			{
				((BulkCacheWriter)bulkTransfer).SetMode(0);
			}
			if (!modeApplied)
			{
				Exception ex2 = ValidateTransferMode(num, options);
				if (ex2 != null)
				{
					throw ex2;
				}
			}
			// With offset 1 the key column names are collected from the data's metadata,
			// preferring aliases, and passed to the writer as columnNames.
			if (transferOption.offset == 1)
			{
				ItemList<string> keyColumns = new ItemList<string>();
				EvdeFen.Sql.ColumnInfo[] metadata = data.GetMetadata();
				if (metadata != null)
				{
					EvdeFen.Sql.ColumnInfo[] array = metadata;
					foreach (EvdeFen.Sql.ColumnInfo columnInfo in array)
					{
						if (columnInfo.GetIsKey())
						{
							keyColumns.Add((columnInfo.GetColumnAlias() == null) ? columnInfo.GetColumnName() : columnInfo.GetColumnAlias());
						}
					}
				}
				options.columnNames = keyColumns.ToTypedArray(typeof(string));
			}
			return bulkTransfer.ApplyColumnTypeChanges(data, destTable, options);
		}

		public bool GetAutoCommit()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.GetAutoCommit();
			}
			// Reports auto-commit only when the flag is set and no explicit transaction is open.
			return AutoCommit && transaction == null;
		}

		public void SetAutoCommit(bool autoCommit)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.SetAutoCommit(autoCommit);
				return;
			}
			// EnsureConnected runs first, so setting the flag can open a connection.
			EnsureConnected();
			AutoCommit = autoCommit;
		}

		public void BeginTransaction()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.BeginTransaction();
				return;
			}
			EnsureConnected();
			LogQuery("Invoking beginTransaction. SQL: ", DebugLogLevel);
			// Later commands from ExecuteQuery, ExecuteSimpleQuery and any new batch adapter join
			// this transaction. The level is the stored default, cast directly.
			transaction = Connection.BeginTransaction((System.Data.IsolationLevel)defaultIsolationLevel);
		}

		public void CommitTransaction()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.CommitTransaction();
				return;
			}
			EnsureConnected();
			LogQuery("Invoking commitTransaction. ", DebugLogLevel);
			// Without an open transaction this only logs. After a commit the field is cleared, so
			// GetAutoCommit and Disconnect see no pending work.
			if (transaction != null)
			{
				transaction.Commit();
				transaction = null;
			}
		}

		public void RollbackTransaction()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.RollbackTransaction();
				return;
			}
			EnsureConnected();
			LogQuery("Invoking rollbackTransaction. ", DebugLogLevel);
			if (transaction != null)
			{
				transaction.Rollback();
				transaction = null;
			}
		}

		public int GetIsolationLevel()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.GetIsolationLevel();
			}
			EnsureConnected();
			// With no active transaction the stored default is returned, which is -1 until
			// SetIsolationLevel runs.
			if (transaction == null)
			{
				return defaultIsolationLevel;
			}
			return (int)transaction.IsolationLevel;
		}

		public void SetIsolationLevel(int isolationLevel)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.SetIsolationLevel(isolationLevel);
				return;
			}
			EnsureConnected();
			// The level applies only to transactions begun afterwards; an open transaction keeps
			// its own.
			defaultIsolationLevel = isolationLevel;
		}

		public void Reset()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				// The base has no state to reset and only forwards to a parent.
				realDBDataAccess.Reset();
			}
		}

		public virtual void CancelQuery(EvdeFen.Sql.IDataStatement statement)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.CancelQuery(statement);
			}
			else if (statement is CancellableQuery)
			{
				((CancellableQuery)statement).CancelQuery();
			}
		}

		public virtual ProviderOptions ConfigureSettings()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.ConfigureSettings();
			}
			// The default list is what the capability checks search. It covers the DDL and DML
			// keywords, the bulk operations, ORDERBY and LIMIT, but has no UPSERT entry. A
			// subclass can preset Capabilities to change it.
			if (Capabilities == null)
			{
				Capabilities = new ProviderOptions();
				Capabilities.ExcludedColumns = new string[12]
				{
					"CREATE",
					"ALTER",
					"DROP",
					"INSERT",
					"UPDATE",
					"DELETE",
					"MERGE",
					"BULKINSERT",
					"BULKUPDATE",
					"BULKDELETE",
					"ORDERBY",
					"LIMIT"
				};
			}
			return Capabilities;
		}

		public EvdeFen.Sql.IDataAccess GetNext()
		{
			return null;
		}

		public SynchronizedHashtable GetConnectionProperties()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.GetConnectionProperties();
			}
			// While unset, a fresh empty table is returned on each call, so entries written into
			// it are not kept.
			if (connectionProperties == null)
			{
				return new SynchronizedHashtable();
			}
			return connectionProperties;
		}

		public ServerVersion GetServerVersion()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.GetServerVersion();
			}
			if (Connection == null)
			{
				throw new ProviderException("RealDBException", "The connection is not open.");
			}
			// Example: "12.4.1" gives major 12 and minor 4, "15" gives 15 and 0, and an empty
			// split gives 0 and 0. The result is cached and not recomputed after reconnecting.
			if (serverVersion == null)
			{
				string[] array = StringUtil2.SplitString(Connection.ServerVersion, true, ".");
				if (array == null || array.Length == 0)
				{
					serverVersion = new ServerVersion(0, 0);
				}
				else if (array.Length == 1)
				{
					serverVersion = new ServerVersion(StringUtil2.ParseInt(array[0]), 0);
				}
				else
				{
					serverVersion = new ServerVersion(StringUtil2.ParseInt(array[0]), StringUtil2.ParseInt(array[1]));
				}
			}
			return serverVersion;
		}

		public string GetUserConnectionId()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.GetUserConnectionId();
			}
			string text = GetConnectionProperty("userconnectionid");
			if (text != null)
			{
				return text;
			}
			// Returns an empty string rather than null, so log prefixes read "[|Q-Id]".
			return "";
		}

		public int GetConnectionId()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.GetConnectionId();
			}
			return ConnectionIdNumber;
		}

		public void SetLoggerObject(object logger)
		{
			// Unlike most setters this is not forwarded to a parent, and it takes effect only if
			// set before OpenConnection.
			loggerObject = logger;
		}

		public virtual void SetCacheSettings(CacheSettings factory)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.SetCacheSettings(factory);
			}
			else
			{
				// Stored for the next OpenConnection; an already open connection is not affected.
				cacheSettings = factory;
			}
		}

		public virtual BulkCopier CreateCacheResult(ParseOptions transferOption)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.CreateCacheResult(transferOption);
			}
			return null;
		}

		public virtual IReplicator CreateCacheStatement(bool value)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.CreateCacheStatement(value);
			}
			return null;
		}

		/// <summary>
		/// Opens lazily with doMetaConnect false. The connection is opened, but the custom logger,
		/// the driver-info log line and AutoCommit = true are skipped. Without a data connection it
		/// throws instead of opening.
		/// </summary>
		public void EnsureConnected()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.EnsureConnected();
				return;
			}
			if (DataConnection == null)
			{
				throw ProviderMessages.CreateError(GetProviderName(), "The '{0}' connection is not opened", this.GetProviderName());
			}
			if (Connection == null)
			{
				OpenConnection(doMetaConnect: false);
			}
		}

		public void AddBatch(EvdeFen.Sql.SqlParser sql)
		{
			// All batch calls go through GetBatchManager, which uses the parent's manager when a
			// parent is set.
			GetBatchManager().AddBatch(sql);
		}

		public void AddBatch(EvdeFen.Sql.SqlParser sql, EvdeFen.Sql.QueryParameterCollection parameters)
		{
			GetBatchManager().AddBatch(sql, parameters);
		}

		public void ClearBatch()
		{
			GetBatchManager().ClearBatch();
		}

		public int[] ExecuteBatch()
		{
			return GetBatchManager().ExecuteBatch();
		}

		public int GetBatchAffectedRows(int index)
		{
			return GetBatchManager().GetBatchAffectedRows(index);
		}

		public Exception GetBatchError(int index)
		{
			return GetBatchManager().GetBatchError(index);
		}

		public int GetBatchCount()
		{
			return GetBatchManager().GetBatchCount();
		}

		public DbConnection GetDbConnection()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.GetDbConnection();
			}
			// May return null when nothing is open; QuerySysConnectionInfo and BatchManager use
			// the result without opening first.
			return Connection;
		}

		public DataProvider GetDialect()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.GetDialect();
			}
			return SqlDialect;
		}

		protected internal string GetUpdateErrors()
		{
			if (updateErrors == null)
			{
				return null;
			}
			return updateErrors.ToString();
		}

		protected internal virtual System.Data.DbType MapDbType(System.Data.DbType dbType)
		{
			// Callers cast the parameter's type code straight to DbType before this hook, and the
			// base keeps it as is.
			return dbType;
		}

		protected internal virtual string GetCatalogName2(DataRowCursor cursor)
		{
			// Column names read from the provider's GetSchema rows. Overriding these getters
			// adapts the shared readers to providers with other column naming.
			return cursor.GetString("TABLE_CATALOG");
		}

		protected internal virtual string GetSchemaName2(DataRowCursor cursor)
		{
			return cursor.GetString("TABLE_SCHEMA");
		}

		protected internal virtual string GetProcedureCatalog(DataRowCursor cursor)
		{
			return cursor.GetString("specific_catalog");
		}

		/// <summary>
		/// Explicit names come first: bigint 12, smallint 10, tinyint 2, and number or numeric 7,
		/// which GetTypeNameByCode calls decimal. Any other name goes to
		/// SqlMetadataHelpers.TypeNameToCode.
		/// </summary>
		protected internal virtual int GetTypeCodeByName(string typeName)
		{
			if (StringUtil2.MatchesIgnoreCase(typeName, "bigint"))
			{
				return 12;
			}
			if (StringUtil2.MatchesIgnoreCase(typeName, "smallint"))
			{
				return 10;
			}
			if (StringUtil2.MatchesIgnoreCase(typeName, "tinyint"))
			{
				return 2;
			}
			if (StringUtil2.MatchesIgnoreCase(typeName, "number") || StringUtil2.MatchesIgnoreCase(typeName, "numeric"))
			{
				return 7;
			}
			return SqlMetadataHelpers.TypeNameToCode(typeName);
		}

		/// <summary>
		/// Unsigned CLR types share codes with their signed peers: sbyte and byte give 2, ushort
		/// 10, uint 11 and ulong 12. DateTime and DateTimeOffset both give 6, TimeSpan 17 and
		/// byte[] 1. DBNull and any unlisted type give 13, which GetTypeNameByCode calls object.
		/// </summary>
		protected internal virtual int GetTypeCodeByClrType(Type type)
		{
			if (type == typeof(string))
			{
				return 16;
			}
			if (type == typeof(TimeSpan))
			{
				return 17;
			}
			if (type == typeof(sbyte))
			{
				return 2;
			}
			if (type == typeof(ushort))
			{
				return 10;
			}
			if (type == typeof(uint))
			{
				return 11;
			}
			if (type == typeof(ulong))
			{
				return 12;
			}
			if (type == typeof(bool))
			{
				return 3;
			}
			if (type == typeof(byte))
			{
				return 2;
			}
			if (type == typeof(short))
			{
				return 10;
			}
			if (type == typeof(int))
			{
				return 11;
			}
			if (type == typeof(long))
			{
				return 12;
			}
			if (type == typeof(float))
			{
				return 15;
			}
			if (type == typeof(double))
			{
				return 8;
			}
			if (type == typeof(decimal))
			{
				return 7;
			}
			if (type == typeof(DateTime))
			{
				return 6;
			}
			if (type == typeof(DateTimeOffset))
			{
				return 6;
			}
			if (type == typeof(Guid))
			{
				return 9;
			}
			if (type == typeof(DBNull))
			{
				return 13;
			}
			if (type == typeof(byte[]))
			{
				return 1;
			}
			return 13;
		}

		protected internal System.Data.Common.DbTransaction GetTransaction()
		{
			return transaction;
		}

		protected internal virtual string GetIsSearchable(int dataType, string typeName)
		{
			// The base marks every type searchable. ReadColumnInfo passes -99 as the type, so only
			// the name argument carries meaning there.
			return "true";
		}

		protected internal virtual string GetTimestampFormat()
		{
			// Fixed patterns returned as text; subclasses override them to match the driver's
			// formats.
			return "yyyy-MM-dd HH:mm:ss.SSS";
		}

		protected internal virtual string GetDateTimeFormat()
		{
			return "MM/dd/yyyy HH:mm:ss";
		}

		protected internal virtual string GetDateFormat()
		{
			return "yyyy-MM-dd";
		}

		protected internal virtual string GetTimeFormat()
		{
			return "HH:mm:ss";
		}

		protected internal virtual void SetCommandTimeout(System.Data.Common.DbCommand command, int timeout)
		{
			// The single place where command timeouts are applied; providers that reject
			// CommandTimeout can override it.
			command.CommandTimeout = timeout;
		}

		protected internal virtual int GetParameterDirection(string mode)
		{
			// Maps IN to 1, OUT to 4, INOUT or IN/OUT to 2, and anything else to 0.
			// ParseParameterDirection repeats this mapping without being virtual.
			if (StringUtil2.MatchesIgnoreCase("IN", mode))
			{
				return 1;
			}
			if (StringUtil2.MatchesIgnoreCase("OUT", mode))
			{
				return 4;
			}
			if (StringUtil2.MatchesIgnoreCase("INOUT", mode) || StringUtil2.MatchesIgnoreCase("IN/OUT", mode))
			{
				return 2;
			}
			return 0;
		}

		protected internal virtual string RewriteStoredProcedureText(string sql, EvdeFen.Sql.QueryParameterCollection parameters)
		{
			// Called after parameter validation, so an override sees the rebuilt parameter list
			// and can rewrite the procedure text to suit it.
			return sql;
		}

		protected internal virtual EvdeFen.Sql.SchemaInfo ReadSchemaInfo(DataRowCursor cursor, string catalogName)
		{
			string catalog = this.GetCatalogName2(cursor);
			string schema = this.GetSchemaName2(cursor);
			// A null catalogName accepts every row; otherwise rows from other catalogs return
			// null, and ReadSchemas skips them.
			if (catalogName == null || StringUtil2.EqualsIgnoreCase(catalogName, catalog))
			{
				return new EvdeFen.Sql.SchemaInfo(catalog, schema, null);
			}
			return null;
		}

		protected internal virtual EvdeFen.Sql.TableInfo ReadTableInfo(DataRowCursor cursor, string catalogName, string schemaName, bool isTable)
		{
			string catalog = this.GetCatalogName2(cursor);
			string schema = this.GetSchemaName2(cursor);
			// The table kind comes from isTable, not from the row.
			return new EvdeFen.Sql.TableInfo(catalog, schema, cursor.GetString("table_name"), isTable ? "TABLE" : "VIEW", null, null, false, null);
		}

		protected internal virtual string ReadPrimaryKeyColumnName(DataRowCursor cursor, string catalogName, string schemaName, string tableName)
		{
			return cursor.GetString("column_name");
		}

		/// <summary>
		/// The size is the first present value among datetime_precision, numeric_precision and
		/// character_maximum_length, with 2000 as the fallback. Example: a varchar(50) row with
		/// null precisions gets 50. Boolean code 3 is forced to size 1. The key flag uses an exact
		/// name match in primaryKeys. extraInfo holds name and value pairs.
		/// </summary>
		protected internal virtual EvdeFen.Sql.ColumnInfo ReadColumnInfo(DataRowCursor cursor, ItemList<string> primaryKeys, string catalogName, string schemaName, string tableName)
		{
			string catalog = cursor.GetStringOrDefault("table_catalog", catalogName);
			string schema = cursor.GetStringOrDefault("table_schema", schemaName);
			string table = cursor.GetStringOrDefault("table_name", tableName);
			string columnName = cursor.GetString("column_name");
			int dataType = this.GetTypeCodeByName(cursor.GetString("data_type"));
			bool isIdentity = cursor.GetIntOrDefault("is_identity", 0) > 0;
			int columnSize = cursor.GetIntOrDefault("datetime_precision", cursor.GetIntOrDefault("numeric_precision", cursor.GetIntOrDefault("character_maximum_length", 2000)));
			string isSearchable = this.GetIsSearchable(-99, cursor.GetString("data_type"));
			ItemList<string> extraInfo = new ItemList<string>();
			extraInfo.Add("SystemDataType");
			extraInfo.Add(GetTypeNameByCode(dataType));
			extraInfo.Add("isSearchable");
			extraInfo.Add(isSearchable);
			if (dataType == 3)
			{
				columnSize = 1;
			}
			return new EvdeFen.Sql.ColumnInfo(cursor.GetInt("ordinal_position"), catalog, schema, table, columnName, dataType, 0, columnSize, DataTypeSizing.GetPrecision(dataType, columnSize), cursor.GetInt("numeric_scale"), false, true, false, StringUtil2.ToBool(cursor.GetString("is_nullable"), false), cursor.GetBool("ISREADONLY"), primaryKeys.Contains(columnName), isIdentity, (string)null, (string)null, (IList<string>)extraInfo);
		}

		protected internal virtual EvdeFen.Sql.SpInfo ReadProcedureInfo(DataRowCursor cursor, string catalogName, string schemaName)
		{
			// Uses specific_name when present, otherwise PROCEDURE_NAME.
			string procedureName = cursor.GetString("specific_name");
			if (StringUtil2.IsNullOrEmpty(procedureName))
			{
				procedureName = cursor.GetString("PROCEDURE_NAME");
			}
			return new EvdeFen.Sql.SpInfo(catalogName, cursor.GetStringOrDefault("specific_schema", schemaName), procedureName, cursor.GetString("routine_type"), (string)null, (IList<string>)null);
		}

		protected internal virtual EvdeFen.Sql.SpParameterInfo ReadProcedureParameterInfo(DataRowCursor cursor, string catalogName, string schemaName, string procedureName)
		{
			string name = cursor.GetString("specific_name");
			if (StringUtil2.IsNullOrEmpty(name))
			{
				name = cursor.GetString("PROCEDURE_NAME");
			}
			string schema = cursor.GetStringOrDefault("specific_schema", schemaName);
			string parameterName = cursor.GetString("parameter_name");
			int dataType = this.GetTypeCodeByName(cursor.GetString("data_type"));
			int columnSize = cursor.GetIntOrDefault("datetime_precision", cursor.GetIntOrDefault("numeric_precision", cursor.GetIntOrDefault("character_maximum_length", 2000)));
			if (dataType == 3)
			{
				columnSize = 1;
			}
			int direction = GetParameterDirection(cursor.GetString("parameter_mode"));
			return new EvdeFen.Sql.SpParameterInfo(cursor.GetInt("ordinal_position"), StringUtil2.Format("[{0}].[{1}].[{2}].[@{3}]", catalogName, schema, name, parameterName), catalogName, schema, name, parameterName, direction, dataType, columnSize, DataTypeSizing.GetPrecision(dataType, columnSize), cursor.GetInt("numeric_scale"), false, false, GetTypeNameByCode(dataType), null, null);
		}

		protected internal virtual string GetIdentityValueSql(string columnName, string catalogName, string schemaName, string tableName)
		{
			// With the base returning null, GetLastIdentityResult yields null unless a subclass
			// supplies SQL.
			return null;
		}

		/// <summary>
		/// An empty name falls back to "p" plus the index, so the third unnamed parameter becomes
		/// p3. The value is converted using the parameter's own type code, not the mapped DbType.
		/// </summary>
		protected internal void AddQueryParameter(System.Data.Common.DbCommand command, EvdeFen.Sql.QueryParameter parameter, int index)
		{
			LogQuery(StringUtil2.Format("Invoking addQueryParam. Name:{0}, Value:{1}", parameter.GetName(), parameter.GetValueAsString()), DebugLogLevel);
			System.Data.DbType dbType = this.MapDbType((System.Data.DbType)parameter.GetDataType());
			object value = ConvertParameterValue(parameter, parameter.GetDataType());
			string name = parameter.GetName();
			if (StringUtil2.IsNullOrEmpty(name))
			{
				name = "p" + index;
			}
			this.AddParameter(command, index, name, (int)dbType, value, parameter.GetDirection());
		}

		/// <summary>
		/// The name is chosen from the supplied name, then the metadata name, then "p" plus the
		/// index, and is written back into an unnamed QueryParameter. The value is converted using
		/// the mapped DbType as a code. Size comes from metadata when available, otherwise
		/// int.MaxValue.
		/// </summary>
		protected internal virtual void AddStoredProcedureParameter(System.Data.Common.DbCommand command, EvdeFen.Sql.QueryParameter parameter, EvdeFen.Sql.SpParameterInfo parameterInfo, int index)
		{
			LogQuery(StringUtil2.Format("Invoking addSPParam. Name:{0}, Value:{1}", parameter.GetName(), parameter.GetValueAsString()), DebugLogLevel);
			string name = parameter.GetName();
			if (StringUtil2.IsNullOrEmpty(name) && parameterInfo != null)
			{
				name = parameterInfo.GetParameterName();
			}
			if (StringUtil2.IsNullOrEmpty(name))
			{
				name = "p" + index;
			}
			if (StringUtil2.IsNullOrEmpty(parameter.GetName()))
			{
				parameter.SetName(name);
			}
			System.Data.DbType dbType = this.MapDbType((System.Data.DbType)parameter.GetDataType());
			object value = ConvertParameterValue(parameter, (int)dbType);
			this.AddParameter(command, index, name, (int)dbType, value, parameter.GetDirection());
			if (parameterInfo != null)
			{
				command.Parameters[command.Parameters.Count - 1].Size = parameterInfo.GetColumnSize();
				return;
			}
			command.Parameters[command.Parameters.Count - 1].Size = int.MaxValue;
		}

		public void LogQuery(string message, int level)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.LogQuery(message, level);
				return;
			}
			// Prefixes the user connection id and provider name. WriteLog drops the message when
			// there is no data connection or logger.
			WriteLog(level, "[" + this.GetUserConnectionId() + "|Q-Id]\t", "[RealDB:" + this.GetProviderName() + "] " + message, null);
		}

		public void LogMessage(int level, string message, params string[] args)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.LogMessage(level, message, args);
				return;
			}
			WriteLog(level, "[" + this.GetUserConnectionId() + "|Q-Id]\t", "[RealDB:" + this.GetProviderName() + "] " + message, args);
		}

		public void WriteLog(int level, string prefix, string message, string[] args)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.WriteLog(level, prefix, message, args);
				return;
			}
			if (DataConnection != null && DataConnection.GetLogger() != null)
			{
				DataConnection.GetLogger().Log(level, prefix, message, args);
			}
		}

		public virtual void LockTables(ItemList<EvdeFen.Sql.SqlTable> tables, int lockMode)
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.LockTables(tables, lockMode);
				return;
			}
			// The base has no table locking; only a parent can provide it.
			throw new KeyFormatException("Locking tables is not supported.");
		}

		public virtual void UnlockTables()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				realDBDataAccess.UnlockTables();
				return;
			}
			throw new KeyFormatException("Unlocking tables is not supported.");
		}

		/// <summary>
		/// Used by the metadata readers. Parameters bind by position with BindByName enabled when
		/// available, the command joins any open transaction and uses commandTimeout, and the
		/// reader is wrapped in a cursor that callers reset in their finally blocks.
		/// </summary>
		protected internal DataRowCursor ExecuteSimpleQuery(string sql, EvdeFen.Sql.QueryParameterCollection parameters)
		{
			System.Data.Common.DbCommand command = Connection.CreateCommand();
			command.CommandText = sql;
			if (transaction != null)
			{
				command.Transaction = transaction;
			}
			PropertyInfo property = command.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);
			if (property != (PropertyInfo)null)
			{
				property.SetValue(command, true, new object[0]);
			}
			this.SetCommandTimeout(command, commandTimeout);
			if (parameters != null && parameters.Size() > 0)
			{
				for (int i = 0; i < parameters.Size(); i++)
				{
					AddQueryParameter(command, parameters.Get(i), i + 1);
				}
			}
			LogQuery("Invoking executeSimpleQuery. SQL: " + sql, DebugLogLevel);
			return new DataRowCursor(command.ExecuteReader());
		}

		protected internal virtual EvdeFen.Sql.TableInfo[] ReadTableInfos(string catalogName, string schemaName, bool isTable)
		{
			// The restrictions are catalog, schema, a null table name and the table type "BASE
			// TABLE" or "VIEW".
			DataRowCursor cursor = new DataRowCursor(Connection.GetSchema("Tables", new string[] { catalogName, schemaName, null, isTable ? "BASE TABLE" : "VIEW" }));
			return ReadTables(cursor, catalogName, schemaName, isTable);
		}

		protected internal EvdeFen.Sql.TableInfo[] ConcatTables(EvdeFen.Sql.TableInfo[] tables, EvdeFen.Sql.TableInfo[] views)
		{
			// Tables keep their order and views follow. Neither array may be null.
			EvdeFen.Sql.TableInfo[] result = new EvdeFen.Sql.TableInfo[tables.Length + views.Length];
			for (int i = 0; i < tables.Length; i++)
			{
				result[i] = tables[i];
			}
			for (int j = 0; j < views.Length; j++)
			{
				result[tables.Length + j] = views[j];
			}
			return result;
		}

		protected internal virtual object ReadDataValue(System.Data.IDataReader reader, int index, int dataType)
		{
			object value;
			// Time columns (code 17) are read as strings and parsed into TimeBase; all other codes
			// use GetValue.
			if (dataType == 17)
			{
				value = TimeBase.Parse(reader.GetString(index));
			}
			else
			{
				value = reader.GetValue(index);
			}
			return value;
		}

		protected internal virtual EvdeFen.Sql.RebuildOptions CreateRebuildOptions()
		{
			// Starts from the dialect's options and applies the two identifier-case properties.
			// BatchManager calls it again to get a fresh copy.
			EvdeFen.Sql.RebuildOptions options = SqlDialect.GetRebuildOptions();
			options.SetStoresLowercaseIdentifiers(StringUtil2.ToBool(GetConnectionProperty("storeslowercaseidentifiers"), false));
			options.SetStoresUpperCaseIdentifiers(StringUtil2.ToBool(GetConnectionProperty("storesuppercaseidentifiers"), false));
			return options;
		}

		/// <summary>
		/// Builds one MetaInfo per reader field from GetSchemaTable. The table name comes from the
		/// parsed statement when its column count equals the field count, otherwise from
		/// BaseTableName, then TableName. The type comes from the CLR type, refined through
		/// DataTypeName when that type maps to code 6, because one CLR type covers several SQL
		/// types. With no DataType it uses DataTypeName or defaults to string code 16.
		/// </summary>
		protected internal virtual ItemList<EvdeFen.Sql.MetaInfo> ReadSchemaMetaInfo(System.Data.IDataReader reader, EvdeFen.Sql.SqlStatement statement)
		{
			ItemList<EvdeFen.Sql.MetaInfo> result = new ItemList<EvdeFen.Sql.MetaInfo>();
			System.Data.DataTable schemaTable = reader.GetSchemaTable();
			if (schemaTable == null)
			{
				return result;
			}
			int fieldCount = reader.FieldCount;
			bool hasDataTypeName = schemaTable.Columns.Contains("DataTypeName");
			for (int i = 0; i < fieldCount; i++)
			{
				int ordinal = i;
				System.Data.DataRow row = schemaTable.Rows[ordinal];
				string catalogName = null;
				try
				{
					// BaseCatalogName is read inside try because some schema tables lack that
					// column.
					catalogName = row["BaseCatalogName"] as string;
				}
				catch (Exception)
				{
				}
				string schemaName = row["BaseSchemaName"] as string;
				string tableName = null;
				string tableAlias = null;
				if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == fieldCount)
				{
					EvdeFen.Sql.SqlTable resolvedTable = GetResolvedTable(statement, i);
					if (resolvedTable != null)
					{
						tableName = resolvedTable.GetName();
						tableAlias = resolvedTable.GetAlias();
					}
				}
				if (tableName == null)
				{
					try
					{
						tableName = row["BaseTableName"] as string;
					}
					catch
					{
						try
						{
							tableName = row["TableName"] as string;
						}
						catch
						{
						}
					}
					tableAlias = tableName;
				}
				string columnName = row["ColumnName"] as string;
				// Optional schema columns are read only when present. IsNullable defaults to the
				// inverse of isKey, and the other flags default to false.
				bool isKey = schemaTable.Columns.IndexOf("IsKey") > -1 ? ToBoolOrDefault(row["IsKey"], false) : false;
				int dataType = 16;
				if (DBNull.Value.Equals(row["DataType"]))
				{
					if (!hasDataTypeName || DBNull.Value.Equals(row["DataTypeName"]))
					{
						dataType = 16;
					}
					else
					{
						dataType = this.GetTypeCodeByName((string)row["DataTypeName"]);
					}
				}
				else
				{
					Type clrType = (Type)row["DataType"];
					dataType = this.GetTypeCodeByClrType(clrType);
					if (dataType == 6 && hasDataTypeName && !DBNull.Value.Equals(row["DataTypeName"]))
					{
						dataType = this.GetTypeCodeByName((string)row["DataTypeName"]);
					}
				}
				string dataTypeName = SqlMetadataHelpers.CodeToTypeName(dataType);
				// Code 9 is labelled UUID explicitly, matching GetTypeNameByCode.
				if (dataType == 9)
				{
					dataTypeName = "UUID";
				}
				ItemList<string> extraInfo = new ItemList<string>();
				extraInfo.Add("SystemDataType");
				extraInfo.Add(dataTypeName);
				result.Add(new EvdeFen.Sql.MetaInfo(schemaTable.Columns.IndexOf("Ordinal") > -1 ? ToInt32OrDefault(row["Ordinal"], ordinal) : ordinal, catalogName, schemaName, tableName, tableAlias, columnName, columnName, dataType, 0, schemaTable.Columns.IndexOf("ColumnSize") > -1 ? ToInt32OrDefault(row["ColumnSize"], 0) : 0, schemaTable.Columns.IndexOf("NumericPrecision") > -1 ? ToInt32OrDefault(row["NumericPrecision"], 0) : 0, schemaTable.Columns.IndexOf("NumericScale") > -1 ? ToInt32OrDefault(row["NumericScale"], 0) : 0, false, false, false, schemaTable.Columns.IndexOf("IsNullable") > -1 ? ToBoolOrDefault(row["IsNullable"], !isKey) : !isKey, schemaTable.Columns.IndexOf("IsReadOnly") > -1 ? ToBoolOrDefault(row["IsReadOnly"], false) : false, isKey, schemaTable.Columns.IndexOf("IsAutoIncrement") > -1 ? ToBoolOrDefault(row["IsAutoIncrement"], false) : false, null, null, extraInfo));
			}
			return result;
		}

		protected internal virtual string GetParameterName2(string name)
		{
			return name;
		}

		/// <summary>
		/// Reads in 4096-byte chunks until GetBytes returns 0. Example: a 10,000-byte value arrives
		/// as 4096, 4096 and 1808 bytes. DBNull returns null.
		/// </summary>
		protected internal byte[] ReadBytes(System.Data.IDataReader reader, int index)
		{
			if (reader.IsDBNull(index))
			{
				return null;
			}
			MemoryStream stream = new MemoryStream();
			byte[] buffer = new byte[4096];
			long offset = 0L;
			long read = 0L;
			read = reader.GetBytes(index, offset, buffer, 0, 4096);
			while (read > 0L)
			{
				stream.Write(buffer, 0, (int)read);
				offset += read;
				read = reader.GetBytes(index, offset, buffer, 0, 4096);
			}
			return stream.ToArray();
		}

		/// <summary>
		/// Found by its attribute in CreateDataAdapter and subscribed to the adapter's RowUpdated
		/// event. Each error row appends a message that includes the running affected count, with
		/// no separator between messages.
		/// </summary>
		[RowUpdatedHandlerAttribute]
		protected internal void OnRowUpdated(object sender, System.Data.Common.RowUpdatedEventArgs e)
		{
			updatedRowCount += e.RecordsAffected;
			if (e.Errors != null)
			{
				if (updateErrors == null)
				{
					updateErrors = new TextBuilder();
				}
				updateErrors.Append(StringUtil2.Format("Updating Row is failed. ERROR: {0}, AffectedCount: {1}", e.Errors.Message, updatedRowCount.ToString()));
			}
		}

		/// <summary>
		/// A parser that already has a statement is rendered alone; otherwise the original text is
		/// split with ParseAll. For stored procedures each piece becomes just the procedure name
		/// built as a table reference. Parsed statements go through BuildStatementText, and
		/// unparsable pieces pass as written. Pieces are rejoined with ';'.
		/// </summary>
		protected internal string BuildQueryText(EvdeFen.Sql.SQLQuery query)
		{
			TextBuilder builder = new TextBuilder();
			EvdeFen.Sql.SqlParser parser = query.GetQuery();
			EvdeFen.Sql.SqlParser[] parsers;
			if (parser.GetStatement() != null)
			{
				parsers = new EvdeFen.Sql.SqlParser[] { parser };
			}
			else
			{
				parsers = EvdeFen.Sql.SqlParser.ParseAll(parser.GetOriginal());
			}
			LogQuery("Invoking resolveSQLText. SQL: " + parser.GetOriginal(), DebugLogLevel);
			for (int i = 0; i < parsers.Length; i++)
			{
				string text = null;
				if (query.GetCommandType() == 4)
				{
					text = parsers[i].GetOriginal();
					EvdeFen.Sql.SqlTable procedureTable = AliasHelper.ParseTable(new EvdeFen.Sql.SqlTokenizer(text));
					// The alias equals the name, so the builder renders the procedure reference in
					// its plain form.
					text = this.BuildTableName(new EvdeFen.Sql.SqlTable(procedureTable.GetCatalog(), procedureTable.GetSchema(), procedureTable.GetName(), procedureTable.GetName()));
				}
				else if (parsers[i].GetFailedParseException() == null)
				{
					if (parsers[i].GetStatement() != null)
					{
						text = this.BuildStatementText(parsers[i].GetStatement());
					}
					else
					{
						text = parsers[i].GetOriginal();
					}
				}
				else
				{
					text = parsers[i].GetOriginal();
				}
				if (i != 0)
				{
					builder.Append(";");
				}
				builder.Append(text);
			}
			LogQuery("Success build query string. SQL:" + builder.ToString(), DebugLogLevel);
			return builder.ToString();
		}

		/// <summary>
		/// Upper case wins when both flags are set, and trimming happens only together with a case
		/// change. Example: " Abc " under the upper flag becomes "ABC".
		/// </summary>
		protected internal string NormalizeIdentifier(string identifier)
		{
			if (!StringUtil2.IsNullOrEmpty(identifier))
			{
				if (RebuildOptions.GetStoresUpperCaseIdentifiers())
				{
					identifier = identifier.Trim().ToUpper();
				}
				else if (RebuildOptions.GetStoresLowercaseIdentifiers())
				{
					identifier = identifier.Trim().ToLower();
				}
			}
			return identifier;
		}

		protected internal string GetConnectionProperty(string name)
		{
			if (DataConnection != null)
			{
				return DataConnection.GetConnectionProperty(name);
			}
			// Returns null when no data connection exists, so the ToBool and ToInt callers fall
			// back to their defaults.
			return null;
		}

		/// <summary>
		/// Skips empty names and names already collected. The cursor is reset in finally, and reset
		/// errors are ignored so they do not hide the result.
		/// </summary>
		protected internal EvdeFen.Sql.CatalogInfo[] ReadCatalogs(DataRowCursor cursor)
		{
			ItemList<string> catalogs = new ItemList<string>();
			if (cursor != null)
			{
				try
				{
					while (cursor.ReadNext())
					{
						string catalog = this.GetCatalogName2(cursor);
						if (!StringUtil2.IsNullOrEmpty(catalog) && !catalogs.Contains(catalog))
						{
							LogQuery(StringUtil2.Format("CatalogInfo Catalog:{0}", catalog), DebugLogLevel);
							catalogs.Add(catalog);
						}
					}
				}
				finally
				{
					try
					{
						cursor.ResetCursor();
					}
					catch (Exception)
					{
					}
				}
			}
			LogQuery("Success getCatalogs. CatalogCount:" + catalogs.GetCount(), DebugLogLevel);
			return EvdeFen.Sql.CatalogInfo.Build(catalogs.ToTypedArray(typeof(string)));
		}

		/// <summary>
		/// Drops duplicates by comparing catalog and schema without regard to case; the log line is
		/// written when a duplicate is seen. Each new row scans the whole list.
		/// </summary>
		protected internal EvdeFen.Sql.SchemaInfo[] ReadSchemas(DataRowCursor cursor, string catalogName)
		{
			ItemList<EvdeFen.Sql.SchemaInfo> schemas = new ItemList<EvdeFen.Sql.SchemaInfo>();
			if (cursor != null)
			{
				try
				{
					while (cursor.ReadNext())
					{
						EvdeFen.Sql.SchemaInfo schemaInfo = ReadSchemaInfo(cursor, catalogName);
						if (schemaInfo != null)
						{
							bool exists = false;
							for (int i = 0; i < schemas.GetCount(); i++)
							{
								EvdeFen.Sql.SchemaInfo existing = schemas.GetAt(i);
								if (StringUtil2.EqualsIgnoreCase(schemaInfo.GetCatalogName(), existing.GetCatalogName()) && StringUtil2.EqualsIgnoreCase(schemaInfo.GetSchemaName(), existing.GetSchemaName()))
								{
									LogQuery(StringUtil2.Format("SchemaInfo Catalog:{0}, Schema:{1}", schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName()), DebugLogLevel);
									exists = true;
								}
							}
							if (!exists)
							{
								schemas.Add(schemaInfo);
							}
						}
					}
				}
				finally
				{
					try
					{
						cursor.ResetCursor();
					}
					catch (Exception)
					{
					}
				}
			}
			LogQuery("Success getSchemas. SchemaCount:" + schemas.GetCount(), DebugLogLevel);
			return schemas.ToTypedArray(typeof(EvdeFen.Sql.SchemaInfo));
		}

		protected internal EvdeFen.Sql.TableInfo[] ReadTables(DataRowCursor cursor, string catalogName, string schemaName, bool isTable)
		{
			LogQuery(StringUtil2.Format("Invoking getTables({0}, {1}, {2})", catalogName, schemaName, isTable.ToString()), DebugLogLevel);
			ItemList<EvdeFen.Sql.TableInfo> tables = new ItemList<EvdeFen.Sql.TableInfo>();
			if (cursor != null)
			{
				try
				{
					while (cursor.ReadNext())
					{
						// Catalog and schema are read from the row and passed on, replacing the
						// caller's arguments.
						string catalog = this.GetCatalogName2(cursor);
						string schema = this.GetSchemaName2(cursor);
						EvdeFen.Sql.TableInfo tableInfo = this.ReadTableInfo(cursor, catalog, schema, isTable);
						if (tableInfo != null)
						{
							LogQuery(StringUtil2.Format("TableInfo Catalog:{0}, Schema:{1}, Name:{2}", tableInfo.GetCatalogName(), tableInfo.GetSchemaName(), tableInfo.GetTableName()), DebugLogLevel);
							tables.Add(tableInfo);
						}
					}
				}
				finally
				{
					try
					{
						cursor.ResetCursor();
					}
					catch (Exception)
					{
					}
				}
			}
			LogQuery("Success getTables. tableCount:" + tables.GetCount(), DebugLogLevel);
			return tables.ToTypedArray(typeof(EvdeFen.Sql.TableInfo));
		}

		protected internal EvdeFen.Sql.ColumnInfo[] ReadColumns(DataRowCursor cursor, ItemList<string> primaryKeys, string catalogName, string schemaName, string tableName)
		{
			ItemList<EvdeFen.Sql.ColumnInfo> columns = new ItemList<EvdeFen.Sql.ColumnInfo>();
			if (cursor != null)
			{
				try
				{
					while (cursor.ReadNext())
					{
						string catalog = this.GetCatalogName2(cursor);
						string schema = this.GetSchemaName2(cursor);
						// Catalog and schema come from the row, while tableName is passed as
						// ReadColumnInfo's fallback.
						EvdeFen.Sql.ColumnInfo columnInfo = this.ReadColumnInfo(cursor, primaryKeys, catalog, schema, tableName);
						if (columnInfo != null)
						{
							LogQuery(StringUtil2.Format("ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}", columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetColumnName(), columnInfo.GetDataTypeName(), "" + columnInfo.GetDataType(), "" + columnInfo.GetColumnSize(), "" + columnInfo.GetPrecision(), "" + columnInfo.GetScale(), columnInfo.GetIsKey().ToString()), DebugLogLevel);
							columns.Add(columnInfo);
						}
					}
				}
				finally
				{
					try
					{
						cursor.ResetCursor();
					}
					catch (Exception)
					{
					}
				}
			}
			LogQuery("Success getColumns. columnCount:" + columns.GetCount(), DebugLogLevel);
			return columns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo));
		}

		protected internal virtual EvdeFen.Sql.SpInfo[] ReadProcedures(DataRowCursor cursor, string catalogName, string schemaName, string procedureName)
		{
			ItemList<EvdeFen.Sql.SpInfo> procedures = new ItemList<EvdeFen.Sql.SpInfo>();
			if (cursor != null)
			{
				try
				{
					while (cursor.ReadNext())
					{
						// The catalog is read from each row's specific_catalog, replacing the
						// argument. An empty procedureName keeps every procedure; otherwise names
						// must match regardless of case.
						catalogName = this.GetProcedureCatalog(cursor);
						EvdeFen.Sql.SpInfo spInfo = this.ReadProcedureInfo(cursor, catalogName, schemaName);
						if (spInfo != null)
						{
							if (StringUtil2.IsNullOrEmpty(procedureName) || StringUtil2.EqualsIgnoreCase(spInfo.GetProcedureName(), procedureName))
							{
								LogQuery(StringUtil2.Format("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", spInfo.GetCatalogName(), spInfo.GetSchemaName(), spInfo.GetProcedureName()), DebugLogLevel);
								procedures.Add(spInfo);
							}
						}
					}
				}
				finally
				{
					try
					{
						cursor.ResetCursor();
					}
					catch (Exception)
					{
					}
				}
			}
			LogQuery("Success getProcedures. Count:" + procedures.GetCount(), DebugLogLevel);
			return procedures.ToTypedArray(typeof(EvdeFen.Sql.SpInfo));
		}

		protected internal EvdeFen.Sql.SpParameterInfo[] ReadProcedureParameters(DataRowCursor cursor, string catalogName, string schemaName, string procedureName)
		{
			ItemList<EvdeFen.Sql.SpParameterInfo> parameters = new ItemList<EvdeFen.Sql.SpParameterInfo>();
			if (cursor != null)
			{
				try
				{
					while (cursor.ReadNext())
					{
						// As in ReadProcedures, the catalog is read from each row.
						catalogName = this.GetProcedureCatalog(cursor);
						EvdeFen.Sql.SpParameterInfo parameterInfo = ReadProcedureParameterInfo(cursor, catalogName, schemaName, procedureName);
						if (parameterInfo != null)
						{
							LogQuery(StringUtil2.Format("SpParameterInfo SpName:{0}, Name:{1}, TypeName:{2}, TypeCode:{3}", parameterInfo.GetProcedureName(), parameterInfo.GetParameterName(), parameterInfo.GetDataTypeName(), "" + parameterInfo.GetDataType()), DebugLogLevel);
							parameters.Add(parameterInfo);
						}
					}
				}
				finally
				{
					try
					{
						cursor.ResetCursor();
					}
					catch (Exception)
					{
					}
				}
			}
			LogQuery("Success getProcedureParameters. Count:" + parameters.GetCount(), DebugLogLevel);
			return parameters.ToTypedArray(typeof(EvdeFen.Sql.SpParameterInfo));
		}

		/// <summary>
		/// The cursor rows must carry the KEY_SEQ, PK_NAME, TABLE_CAT, TABLE_SCHEM, TABLE_NAME and
		/// COLUMN_NAME columns read by ReadPrimaryKeyInfo.
		/// </summary>
		protected internal EvdeFen.Sql.PrimaryKeyInfo[] ReadPrimaryKeys(DataRowCursor cursor, string catalogName, string schemaName)
		{
			ItemList<EvdeFen.Sql.PrimaryKeyInfo> keys = new ItemList<EvdeFen.Sql.PrimaryKeyInfo>();
			if (cursor != null)
			{
				try
				{
					while (cursor.ReadNext())
					{
						EvdeFen.Sql.PrimaryKeyInfo keyInfo = this.ReadPrimaryKeyInfo(cursor, catalogName, schemaName);
						if (keyInfo != null)
						{
							LogQuery(StringUtil2.Format("PrimaryKeyInfo Catalog:{0}, Schema:{1}, TableName:{2}, ColumnName: {3}, PKName: {4}, KeySeq: {5}. ", keyInfo.GetCatalogName(), keyInfo.GetSchemaName(), keyInfo.GetTableName(), keyInfo.GetColumnName(), keyInfo.GetKeyName(), "" + keyInfo.GetKeySeq()), DebugLogLevel);
							keys.Add(keyInfo);
						}
					}
				}
				finally
				{
					try
					{
						cursor.ResetCursor();
					}
					catch (Exception)
					{
					}
				}
			}
			LogQuery("Success getPrimaryKeysFromResultSet. Count:" + keys.GetCount(), DebugLogLevel);
			return keys.ToTypedArray(typeof(EvdeFen.Sql.PrimaryKeyInfo));
		}

		protected internal EvdeFen.Sql.ForeignKeyInfo[] ReadForeignKeys(DataRowCursor cursor, string catalogName, string schemaName)
		{
			ItemList<EvdeFen.Sql.ForeignKeyInfo> keys = new ItemList<EvdeFen.Sql.ForeignKeyInfo>();
			if (cursor != null)
			{
				try
				{
					while (cursor.ReadNext())
					{
						EvdeFen.Sql.ForeignKeyInfo keyInfo = this.ReadForeignKeyInfo(cursor, catalogName, schemaName);
						if (keyInfo != null)
						{
							LogQuery(StringUtil2.Format("ForeignKeyInfo KeySeq: {0}, PKCatalog: {1}, PKSchema: {2}, PKTable: {3}, PKColumn: {4}, FKCatalog: {5}, FKSchema: {6}, FKTable: {7}, FKColumn: {8}, PKName: {9}, FKName: {10}", "" + keyInfo.GetKeySeq(), keyInfo.GetPkCatalogName(), keyInfo.GetPkSchemaName(), keyInfo.GetPkTableName(), keyInfo.GetPkColumnName(), keyInfo.GetFkCatalogName(), keyInfo.GetFkSchemaName(), keyInfo.GetFkTableName(), keyInfo.GetFkColumnName(), keyInfo.GetPkName(), keyInfo.GetFkName()), DebugLogLevel);
							keys.Add(keyInfo);
						}
					}
				}
				finally
				{
					try
					{
						cursor.ResetCursor();
					}
					catch (Exception)
					{
					}
				}
			}
			LogQuery("Success getPrimaryKeysFromResultSet. Count:" + keys.GetCount(), DebugLogLevel);
			return keys.ToTypedArray(typeof(EvdeFen.Sql.ForeignKeyInfo));
		}

		/// <summary>
		/// Each row becomes one IndexInfo with fixed flag values; only catalog, schema, table,
		/// index and column names come from the row.
		/// </summary>
		protected internal EvdeFen.Sql.IndexInfo[] ReadIndexInfo(DataRowCursor cursor, string catalogName, string schemaName)
		{
			ItemList<EvdeFen.Sql.IndexInfo> indexes = new ItemList<EvdeFen.Sql.IndexInfo>();
			while (cursor.ReadNext())
			{
				EvdeFen.Sql.IndexInfo indexInfo = new EvdeFen.Sql.IndexInfo(cursor.GetString("table_catalog"), cursor.GetString("table_schema"), cursor.GetString("table_name"), cursor.GetString("index_name"), cursor.GetString("column_name"), true, true, 3, "A", 0, null);
				indexes.Add(indexInfo);
			}
			LogQuery("Success getIndexes. Count:" + indexes.GetCount(), DebugLogLevel);
			return indexes.ToTypedArray(typeof(EvdeFen.Sql.IndexInfo));
		}

		protected internal virtual EvdeFen.Sql.PrimaryKeyInfo ReadPrimaryKeyInfo(DataRowCursor cursor, string catalogName, string schemaName)
		{
			return new EvdeFen.Sql.PrimaryKeyInfo(cursor.GetShort("KEY_SEQ"), cursor.GetString("PK_NAME"), cursor.GetString("TABLE_CAT"), cursor.GetString("TABLE_SCHEM"), cursor.GetString("TABLE_NAME"), cursor.GetString("COLUMN_NAME"), null);
		}

		protected internal virtual EvdeFen.Sql.ForeignKeyInfo ReadForeignKeyInfo(DataRowCursor cursor, string catalogName, string schemaName)
		{
			return new EvdeFen.Sql.ForeignKeyInfo(cursor.GetShort("KEY_SEQ"), cursor.GetString("PKTABLE_CAT"), cursor.GetString("PKTABLE_SCHEM"), cursor.GetString("PKTABLE_NAME"), cursor.GetString("PKCOLUMN_NAME"), cursor.GetString("FKTABLE_CAT"), cursor.GetString("FKTABLE_SCHEM"), cursor.GetString("FKTABLE_NAME"), cursor.GetString("FKCOLUMN_NAME"), cursor.GetString("PK_NAME"), cursor.GetString("FK_NAME"), cursor.GetInt("DEFERRABILITY"), null);
		}

		/// <summary>
		/// Empty column names are skipped, and the list keeps row order.
		/// </summary>
		protected internal ItemList<string> ReadPrimaryKeyNames(DataRowCursor cursor, string catalogName, string schemaName, string tableName)
		{
			ItemList<string> keys = new ItemList<string>();
			if (cursor != null)
			{
				try
				{
					while (cursor.ReadNext())
					{
						string columnName = this.ReadPrimaryKeyColumnName(cursor, catalogName, schemaName, tableName);
						if (!StringUtil2.IsNullOrEmpty(columnName))
						{
							LogQuery("PrimaryKey: " + columnName, DebugLogLevel);
							keys.Add(columnName);
						}
					}
				}
				finally
				{
					try
					{
						cursor.ResetCursor();
					}
					catch (Exception)
					{
					}
				}
			}
			LogQuery("Success getPrimaryKeys. Count:" + keys.GetCount(), DebugLogLevel);
			return keys;
		}

		protected internal int ParseParameterDirection(string mode)
		{
			if (StringUtil2.MatchesIgnoreCase("IN", mode))
			{
				return 1;
			}
			if (StringUtil2.MatchesIgnoreCase("OUT", mode))
			{
				return 4;
			}
			if (StringUtil2.MatchesIgnoreCase("INOUT", mode) || StringUtil2.MatchesIgnoreCase("IN/OUT", mode))
			{
				return 2;
			}
			return 0;
		}

		/// <summary>
		/// Returns false when the dialect builds no merge SQL, has no minimum version, or any
		/// parsing step fails. Otherwise it compares majors, then minors. Example: server 12.1
		/// against minimum 11.5 gives true, and 11.4 against 11.5 gives false. A one-part version
		/// with an equal major fails at the minor lookup and so returns false.
		/// </summary>
		protected internal bool IsServerVersionCompatible()
		{
			if (StringUtil2.IsNullOrEmpty(SqlDialect.BuildMergeSql("dummy", "dummy", new ItemList<string>(), new int[0])))
			{
				return false;
			}
			try
			{
				string minimumVersion = SqlDialect.MinimumVersion();
				if (minimumVersion == null)
				{
					return false;
				}
				string[] serverParts = StringUtil2.SplitString(Connection.ServerVersion, true, ".");
				string[] minimumParts = StringUtil2.SplitString(minimumVersion, true, ".");
				int serverMajor = StringUtil2.ParseInt(serverParts[0]);
				int minimumMajor = StringUtil2.ParseInt(minimumParts[0]);
				if (serverMajor > minimumMajor)
				{
					return true;
				}
				if (serverMajor == minimumMajor)
				{
					return StringUtil2.ParseInt(serverParts[1]) >= StringUtil2.ParseInt(minimumParts[1]);
				}
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		protected internal virtual string BuildTableName(EvdeFen.Sql.SqlTable table)
		{
			// Uses the shared RebuildOptions, so an opened connection is needed first.
			EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
			builder.SetBuildOptions(RebuildOptions);
			return builder.BuildTable(table);
		}

		protected internal string QuoteIdentifier(string identifier)
		{
			// RebuildOptions is set only by OpenConnection, so the merge helpers that quote keys
			// need a connection opened beforehand.
			return RebuildOptions.QuoteIdentifierWithDot(QuoteHelper.FormatIdentifier(identifier, RebuildOptions));
		}

		/// <summary>
		/// The Verbosity property sets the writer's log level, with ErrorLogLevel as the fallback
		/// when it is missing or cannot be read.
		/// </summary>
		protected internal virtual BulkTransfer CreateCacheHandler()
		{
			string verbosity = DataConnection.GetConnectionProperty("Verbosity");
			int level = ErrorLogLevel;
			if (!StringUtil2.IsNullOrEmpty(verbosity))
			{
				try
				{
					level = StringUtil2.ToInt(verbosity, level);
				}
				catch (ProviderException)
				{
				}
			}
			return new BulkCacheWriter(this, DataConnection.GetLogger(), level);
		}

		protected internal virtual bool IsSysDatatypesTable(string tableName)
		{
			return StringUtil2.EqualsIgnoreCase(tableName, "sys_datatypes");
		}

		/// <summary>
		/// Accepts only SELECT * from a single, non-nested, unjoined sys_datatypes table. Every
		/// other shape throws with the original text, and the answer is built from typeMappings.
		/// </summary>
		protected internal virtual EvdeFen.Sql.IResultSet ExecuteMetadataQuery(EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.QueryParameterCollection parameters, int behaviorType)
		{
			EvdeFen.Sql.SqlQueryStatement select = parser.GetSelect();
			if (select == null)
			{
				throw ProviderMessages.CreateError(this.GetProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", parser.GetOriginal());
			}
			EvdeFen.Sql.SqlTable table = select.GetTable();
			if (table.IsNestedQueryTable() || table.GetJoin() != null)
			{
				throw ProviderMessages.CreateError(this.GetProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", parser.GetOriginal());
			}
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = select.GetColumns();
			if (columns.Size() != 1)
			{
				throw ProviderMessages.CreateError(this.GetProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", parser.GetOriginal());
			}
			if (!(columns.Get(0) is EvdeFen.Sql.SqlWildcardColumn))
			{
				throw ProviderMessages.CreateError(this.GetProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", parser.GetOriginal());
			}
			if (StringUtil2.EqualsIgnoreCase(table.GetName(), "sys_datatypes"))
			{
				return CreateDataTypesResultSet(typeMappings);
			}
			throw ProviderMessages.CreateError(this.GetProviderName(), "The '{0}' system table does not support.", table.GetName());
		}

		/// <summary>
		/// Twelve mappings. CreateFormat carries {0} and {1} placeholders filled from
		/// CreateParameters. DECIMAL is the only entry with non-fixed precision and scale, and
		/// BINARY the only non-fixed length; GetTypeArguments treats DECIMAL's Prefix as its
		/// maximum scale.
		/// </summary>
		protected internal virtual ObjectList CreateTypeMappings()
		{
			ObjectList mappings = new ObjectList();
			mappings.Add(new ColumnTypeInfo { TypeName = "VARCHAR", ProviderDbType = 16, ColumnSize = 4000, CreateFormat = "VARCHAR", CreateParameters = null, DataType = "VARCHAR", IsFixedLength = true, IsFixedPrecisionScale = true, Prefix = null, Suffix = null });
			mappings.Add(new ColumnTypeInfo { TypeName = "BIT", ProviderDbType = 3, ColumnSize = 1, CreateFormat = "BIT", CreateParameters = null, DataType = "BIT", IsFixedLength = true, IsFixedPrecisionScale = true, Prefix = null, Suffix = null });
			mappings.Add(new ColumnTypeInfo { TypeName = "BINARY", ProviderDbType = 1, ColumnSize = int.MaxValue, CreateFormat = "BINARY({0})", CreateParameters = "length", DataType = "BINARY", IsFixedLength = false, IsFixedPrecisionScale = true, Prefix = null, Suffix = null });
			mappings.Add(new ColumnTypeInfo { TypeName = "BIGINT", ProviderDbType = 12, ColumnSize = 19, CreateFormat = "BIGINT", CreateParameters = null, DataType = "BIGINT", IsFixedLength = true, IsFixedPrecisionScale = true, Prefix = null, Suffix = null });
			mappings.Add(new ColumnTypeInfo { TypeName = "INTEGER", ProviderDbType = 11, ColumnSize = 10, CreateFormat = "INTEGER", CreateParameters = null, DataType = "INTEGER", IsFixedLength = true, IsFixedPrecisionScale = true, Prefix = null, Suffix = null });
			mappings.Add(new ColumnTypeInfo { TypeName = "SMALLINT", ProviderDbType = 10, ColumnSize = 5, CreateFormat = "SMALLINT", CreateParameters = null, DataType = "SMALLINT", IsFixedLength = true, IsFixedPrecisionScale = true, Prefix = null, Suffix = null });
			mappings.Add(new ColumnTypeInfo { TypeName = "FLOAT", ProviderDbType = 15, ColumnSize = 24, CreateFormat = "FLOAT", CreateParameters = null, DataType = "FLOAT", IsFixedLength = true, IsFixedPrecisionScale = true, Prefix = null, Suffix = null });
			mappings.Add(new ColumnTypeInfo { TypeName = "DOUBLE", ProviderDbType = 8, ColumnSize = 53, CreateFormat = "DOUBLE", CreateParameters = null, DataType = "DOUBLE", IsFixedLength = true, IsFixedPrecisionScale = true, Prefix = null, Suffix = null });
			mappings.Add(new ColumnTypeInfo { TypeName = "DECIMAL", ProviderDbType = 7, ColumnSize = 38, CreateFormat = "DECIMAL({0},{1})", CreateParameters = "precision, scale", DataType = "DECIMAL", IsFixedLength = true, IsFixedPrecisionScale = false, Prefix = "38", Suffix = "0" });
			mappings.Add(new ColumnTypeInfo { TypeName = "DATE", ProviderDbType = 5, ColumnSize = 3, CreateFormat = "DATE", CreateParameters = null, DataType = "DATE", IsFixedLength = true, IsFixedPrecisionScale = true, Prefix = null, Suffix = null });
			mappings.Add(new ColumnTypeInfo { TypeName = "TIME", ProviderDbType = 17, ColumnSize = 5, CreateFormat = "TIME", CreateParameters = null, DataType = "TIME", IsFixedLength = true, IsFixedPrecisionScale = true, Prefix = null, Suffix = null });
			mappings.Add(new ColumnTypeInfo { TypeName = "TIMESTAMP", ProviderDbType = 6, ColumnSize = 8, CreateFormat = "TIMESTAMP", CreateParameters = null, DataType = "TIMESTAMP", IsFixedLength = true, IsFixedPrecisionScale = true, Prefix = null, Suffix = null });
			return mappings;
		}

		/// <summary>
		/// Values are set only for directions 0 and 2, with null stored as DBNull. Directions 1, 2
		/// and 3 change the direction: 2 becomes InputOutput and the others Output, apart from the
		/// RETURN_VALUE case. Direction 0 keeps the provider's default Input.
		/// </summary>
		protected internal virtual void AddParameter(System.Data.Common.DbCommand command, int index, string name, int dbType, object value, int direction)
		{
			System.Data.Common.DbParameter parameter = command.CreateParameter();
			parameter.ParameterName = this.GetParameterName2(name);
			parameter.DbType = (System.Data.DbType)dbType;
			command.Parameters.Add(parameter);
			if (direction == 0 || direction == 2)
			{
				if (value == null)
				{
					parameter.Value = DBNull.Value;
				}
				else
				{
					parameter.Value = value;
				}
			}
			if (direction == 1 || direction == 2 || direction == 3)
			{
				// RETURN_VALUE with direction 3 or 1 is bound as ReturnValue rather than
				// Output.
				if ("RETURN_VALUE".Equals(name) && (direction == 3 || direction == 1))
				{
					parameter.Direction = System.Data.ParameterDirection.ReturnValue;
					return;
				}
				parameter.Direction = direction == 2 ? System.Data.ParameterDirection.InputOutput : System.Data.ParameterDirection.Output;
			}
		}

		/// <summary>
		/// Runs right after the dialect creates the connection and before it is opened, so
		/// overrides can adjust it before use.
		/// </summary>
		protected internal virtual void OnConnectionOpened(System.Data.Common.DbConnection connection)
		{
		}

		/// <summary>
		/// Returns null before a dialect exists. The factory is loaded by the resolved provider
		/// name, and a missing factory is logged and thrown. The non-public instance method
		/// carrying RowUpdatedHandlerAttribute is subscribed to RowUpdated; if several carry it,
		/// the last found wins. A subscription failure is only logged and the adapter is still
		/// returned.
		/// </summary>
		protected internal virtual System.Data.Common.DbDataAdapter CreateDataAdapter()
		{
			if (SqlDialect == null)
			{
				return null;
			}
			string providerName = SqlDialect.ResolvedProviderName();
			System.Data.Common.DbProviderFactory factory = ProviderFactoryLoader.LoadProviderFactory(providerName);
			if (factory == null)
			{
				LogQuery(StringUtil2.Format("Getting the DbProviderFactory is failed. Driver:{0}", providerName), ErrorLogLevel);
				throw CreateException(StringUtil2.Format("Getting the DbProviderFactory is failed. Driver:{0}", providerName));
			}
			System.Data.Common.DbDataAdapter adapter = factory.CreateDataAdapter();
			try
			{
				MethodInfo handlerMethod = null;
				foreach (MethodInfo method in typeof(RealDbDataAccessBase).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))
				{
					object[] attributes = method.GetCustomAttributes(typeof(RowUpdatedHandlerAttribute), true);
					if (attributes != null && attributes.Length != 0)
					{
						handlerMethod = method;
					}
				}
				if (handlerMethod != null)
				{
					rowUpdatedBinding = AddEventHandler(adapter, "RowUpdated", this, handlerMethod);
				}
			}
			catch (Exception ex)
			{
				LogMessage(DebugLogLevel, "Adding Event has failed. ERROR: {0}", new string[] { ex.Message });
			}
			updatedRowCount = 0;
			return adapter;
		}

		/// <summary>
		/// Unsubscribes the stored binding before disposing, with errors logged but not rethrown.
		/// </summary>
		protected internal virtual void DisposeDataAdapter(System.Data.Common.DbDataAdapter adapter)
		{
			try
			{
				RemoveEventHandler(adapter, rowUpdatedBinding);
			}
			catch (Exception ex)
			{
				LogMessage(DebugLogLevel, "Removing Event has failed. ERROR: {0}", new string[] { ex.Message });
			}
			adapter.Dispose();
		}

		/// <summary>
		/// Synonym matches come first. With none, the name is mapped by GetTypeCodeByTypeName and
		/// every mapping with that code is returned. The base CreateTypeMappings sets no Synonyms,
		/// so lookups take the code path. Example: "INTEGER" gives code 11, and an unknown name
		/// gives 16, the VARCHAR mapping.
		/// </summary>
		protected internal ObjectList GetTypeMappingsByName(string typeName)
		{
			ObjectList result = new ObjectList();
			for (int i = 0; i < typeMappings.GetCount(); i++)
			{
				ColumnTypeInfo typeInfo = (ColumnTypeInfo)typeMappings.Fetch(i);
				if (typeInfo.Synonyms != null)
				{
					foreach (string synonym in typeInfo.Synonyms)
					{
						if (StringUtil2.EqualsIgnoreCase(synonym, typeName))
						{
							result.Add(typeInfo);
							break;
						}
					}
				}
			}
			if (result.GetCount() == 0)
			{
				int typeCode = GetTypeCodeByTypeName(typeName);
				for (int j = 0; j < typeMappings.GetCount(); j++)
				{
					ColumnTypeInfo typeInfo = (ColumnTypeInfo)typeMappings.Fetch(j);
					if (typeInfo.ProviderDbType == typeCode)
					{
						result.Add(typeInfo);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// After ConvertValue, coerces by code. Codes 1 and 13 require byte[], 3 parses bool text,
		/// 6 turns long ticks into DateTime, 7 and 8 become double, 15 float, 2 and 10 short, and
		/// 11 int with true and false as 1 and 0. Code 12 uses long.Parse unless the value is
		/// already int or long, 16 takes the string form, and 5, 9 and 17 pass through. Any other
		/// code throws. Empty text becomes null. Example: "42" with code 11 becomes 42.
		/// </summary>
		protected internal object ConvertParameterValue(EvdeFen.Sql.QueryParameter parameter, int dataType)
		{
			if (parameter == null || parameter.GetOriginalValue() == null)
			{
				return null;
			}
			object value = parameter.GetOriginalValue();
			int options = 0;
			if (StringUtil2.ToBool(GetConnectionProperty("replaceinvaliddateswithnull"), false))
			{
				// The flag is passed to ConvertValue; the base implementation ignores options.
				options = ReplaceInvalidDatesFlag;
			}
			value = this.ConvertValue(value, dataType, options);
			switch (dataType)
			{
				case 1:
					if (!(value is byte[]))
					{
						throw CreateException("The value of parameter '" + parameter.GetName() + "' is not a valid binary data.");
					}
					break;
				case 13:
					if (!(value is byte[]))
					{
						throw CreateException("The value of parameter '" + parameter.GetName() + "' is not a valid blob data.");
					}
					break;
				case 3:
					if (!(value is bool))
					{
						value = StringUtil2.ToBool(parameter.GetValueAsString(), false);
					}
					break;
				case 6:
					if (value is long)
					{
						return new DateTime((long)value);
					}
					break;
				case 7:
				case 8:
					if (!(value is double))
					{
						string text = parameter.GetValueAsString();
						value = StringUtil2.IsNullOrEmpty(text) ? null : (object)StringUtil2.ToDouble(text, 0d);
					}
					break;
				case 15:
					if (!(value is float))
					{
						string text = parameter.GetValueAsString();
						value = StringUtil2.IsNullOrEmpty(text) ? null : (object)StringUtil2.ToFloat(text, 0f);
					}
					break;
				case 2:
				case 10:
					if (!(value is short))
					{
						string text = parameter.GetValueAsString();
						value = StringUtil2.IsNullOrEmpty(text) ? null : (object)StringUtil2.ToShort(text, 0);
					}
					break;
				case 11:
					if (value is bool)
					{
						value = (bool)value ? 1 : 0;
					}
					else if (!(value is int))
					{
						string text = parameter.GetValueAsString();
						value = StringUtil2.IsNullOrEmpty(text) ? null : (object)StringUtil2.ToInt(text, 0);
					}
					break;
				case 12:
					if (!(value is int) && !(value is long))
					{
						string text = parameter.GetValueAsString();
						value = StringUtil2.IsNullOrEmpty(text) ? null : (object)long.Parse(text);
					}
					break;
				case 16:
					value = parameter.GetValueAsString();
					break;
				case 5:
				case 9:
				case 17:
					break;
				default:
					throw CreateException("Does not support data type: " + parameter.GetDataType() + ".");
			}
			return value;
		}

		/// <summary>
		/// With no remembered table the result is an empty metadata result set. Otherwise the first
		/// auto-increment column drives GetIdentityValueSql, and that SQL runs through the full
		/// ExecuteQuery path. Errors are logged at level 4 and give null.
		/// </summary>
		protected internal EvdeFen.Sql.IResultSet GetLastIdentityResult(EvdeFen.Sql.SqlTable table)
		{
			if (table == null)
			{
				return new MetadataResultSet2(new EvdeFen.Sql.ColumnInfo[0]);
			}
			try
			{
				EvdeFen.Sql.ColumnInfo[] columns = GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
				string identityColumn = null;
				for (int i = 0; columns != null && i < columns.Length; i++)
				{
					if (columns[i].GetIsAutoIncrement())
					{
						identityColumn = columns[i].GetColumnName();
						break;
					}
				}
				if (!StringUtil2.IsNullOrEmpty(identityColumn))
				{
					string sql = this.GetIdentityValueSql(identityColumn, table.GetCatalog(), table.GetSchema(), table.GetName());
					LogQuery("getIdentityValueSql: " + sql, DebugLogLevel);
					if (!StringUtil2.IsNullOrEmpty(sql))
					{
						EvdeFen.Sql.IDataStatement statement = CreateStatement(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sql), 1));
						return ExecuteQuery(statement, null, 0);
					}
				}
			}
			catch (Exception ex)
			{
				WriteLog(4, "[" + this.GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ]  [Execute GetLastResultSet] ", "Getting \"{0}\" LastResultSet failed. Error:{1}", new string[] { table.GetFullName(), StringUtil2.GetErrorMessage(ex) });
			}
			return null;
		}

		/// <summary>
		/// Closes the result and the statement in finally, whether or not execution throws, so
		/// reader-returning statements do not stay open.
		/// </summary>
		protected internal void ExecuteNonQuery(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters, int behaviorType)
		{
			EvdeFen.Sql.IDataStatement statement = null;
			EvdeFen.Sql.IResultSet result = null;
			try
			{
				statement = CreateStatement(query);
				result = ExecuteQuery(statement, parameters, behaviorType);
			}
			finally
			{
				if (result != null)
				{
					result.Close();
				}
				if (statement != null)
				{
					statement.Close();
				}
			}
		}

		protected internal virtual SynchronizedHashtable CreateConnectionProperties(string connectionString)
		{
			// The default parse of the connection string into properties; override for providers
			// with a different string syntax.
			return QueryRewriter.ParseProperties(connectionString);
		}

		/// <summary>
		/// Created lazily with this instance as owner. With a parent set, the parent's manager is
		/// used so batches share that connection.
		/// </summary>
		private EvdeFen.Sql.IBatchOperationMgr GetBatchManager()
		{
			RealDbDataAccessBase realDBDataAccess = GetParent();
			if (realDBDataAccess != null)
			{
				return realDBDataAccess.GetBatchManager();
			}
			if (batchManager == null)
			{
				batchManager = new BatchManager(this, DataConnection.GetLogger());
			}
			return batchManager;
		}

		protected internal ProviderException CreateException(string message)
		{
			// The exception source is the provider name followed by "DataAccess".
			return new ProviderException(this.GetProviderName() + "DataAccess", message);
		}

		/// <summary>
		/// Logs the first row of DataSourceInformation. string.Concat turns null or DBNull cells
		/// into empty text, and failures are only logged.
		/// </summary>
		protected internal void LogConnectionInfo()
		{
			if (DataConnection != null && DataConnection.GetLogger() != null)
			{
				try
				{
					System.Data.DataTable info = Connection.GetSchema("DataSourceInformation");
					WriteLog(DebugLogLevel, "", "RealDB Connected. Driver Name: '{0}', Driver Version: '{1}'", new string[] { string.Concat(info.Rows[0]["DataSourceProductName"]), string.Concat(info.Rows[0]["DataSourceProductVersion"]) });
				}
				catch (Exception ex)
				{
					WriteLog(DebugLogLevel, "[" + this.GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "Failed to retrieve the driver's DataSourceInformation: " + StringUtil2.GetErrorMessage(ex), null);
				}
			}
		}

		/// <summary>
		/// Each row holds ten values in a fixed order, which has to match
		/// MetaInfoBuilder.MetaDataColumns.
		/// </summary>
		private EvdeFen.Sql.IResultSet CreateDataTypesResultSet(ObjectList mappings)
		{
			ObjectList rows = new ObjectList();
			for (int i = 0; i < mappings.GetCount(); i++)
			{
				ColumnTypeInfo typeInfo = (ColumnTypeInfo)mappings.Fetch(i);
				ObjectList row = new ObjectList();
				row.Add(typeInfo.TypeName);
				row.Add(typeInfo.ProviderDbType);
				row.Add(typeInfo.ColumnSize);
				row.Add(typeInfo.CreateFormat);
				row.Add(typeInfo.CreateParameters);
				row.Add(typeInfo.DataType);
				row.Add(typeInfo.IsFixedLength);
				row.Add(typeInfo.IsFixedPrecisionScale);
				row.Add(typeInfo.Prefix);
				row.Add(typeInfo.Suffix);
				rows.Add(row);
			}
			return MetaInfoBuilder.CreateResultSet(MetaInfoBuilder.MetaDataColumns, rows);
		}

		/// <summary>
		/// Reads one sys_tablecolumns row. A missing DataType becomes -99, Length falls back to
		/// 2000 and IsNullable defaults to true. A column is a key when the row says so or
		/// primaryKeys lists it.
		/// </summary>
		protected internal EvdeFen.Sql.ColumnInfo ReadColumnInfoFromSchema(DataRowCursor cursor, string catalogName, string schemaName, string tableName, ItemList<string> primaryKeys)
		{
			string catalog = cursor.GetStringOrDefault("CatalogName", catalogName);
			string schema = cursor.GetStringOrDefault("SchemaName", schemaName);
			string table = cursor.GetStringOrDefault("TableName", tableName);
			string columnName = cursor.GetString("ColumnName");
			int dataType = cursor.GetIntOrDefault("DataType", -99);
			int length = cursor.GetIntOrDefault("Length", 2000);
			string isSearchable = this.GetIsSearchable(cursor.GetIntOrDefault("DataType", -99), "");
			ItemList<string> extraInfo = new ItemList<string>();
			extraInfo.Add("SystemDataType");
			extraInfo.Add(cursor.GetString("DataTypeName"));
			extraInfo.Add("isSearchable");
			extraInfo.Add(isSearchable);
			return new EvdeFen.Sql.ColumnInfo(cursor.GetInt("Ordinal"), catalog, schema, table, columnName, dataType, 0, length, cursor.GetInt("NumericPrecision"), cursor.GetInt("NumericScale"), cursor.GetBool("IsGeneratedColumn"), true, cursor.GetBool("IsHidden"), StringUtil2.ToBool(cursor.GetString("IsNullable"), true), cursor.GetBool("IsReadOnly"), cursor.GetBool("IsKey") || (primaryKeys != null && primaryKeys.Contains(columnName)), cursor.GetBool("IsAutoIncrement"), cursor.GetString("Description"), (string)null, (IList<string>)extraInfo);
		}

		protected internal EvdeFen.Sql.ColumnInfo[] ReadEvdeFenColumns(string catalogName, string schemaName, string tableName)
		{
			ItemList<EvdeFen.Sql.ColumnInfo> columns = new ItemList<EvdeFen.Sql.ColumnInfo>();
			try
			{
				TextBuilder whereClause = new TextBuilder();
				EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
				if (catalogName != null)
				{
					// Catalog is always the first clause, so it never needs an AND.
					if (whereClause.GetLength() == 0)
					{
						whereClause.Append(" WHERE ");
					}
					whereClause.Append(" CatalogName = @catalog");
					parameters.Add(new EvdeFen.Sql.QueryParameter("catalog", catalogName));
				}
				if (schemaName != null)
				{
					if (whereClause.GetLength() == 0)
					{
						whereClause.Append(" WHERE ");
					}
					else
					{
						whereClause.Append(" AND ");
					}
					whereClause.Append(" SchemaName = @schema");
					parameters.Add(new EvdeFen.Sql.QueryParameter("schema", schemaName));
				}
				if (tableName != null)
				{
					if (whereClause.GetLength() == 0)
					{
						whereClause.Append(" WHERE ");
					}
					else
					{
						whereClause.Append(" AND ");
					}
					whereClause.Append(" TableName = @table");
					parameters.Add(new EvdeFen.Sql.QueryParameter("table", tableName));
				}
				whereClause.Insert(0, "SELECT * FROM sys_tablecolumns");
				DataRowCursor cursor = null;
				try
				{
					cursor = ExecuteSimpleQuery(whereClause.ToString(), parameters);
					ItemList<string> primaryKeys = null;
					// Primary-key names are merged in only when the connection id has the
					// PrimaryKeyFetchFlag bit and a table name is given.
					if ((GetConnectionId() & PrimaryKeyFetchFlag) > 0 && !StringUtil2.IsNullOrEmpty(tableName))
					{
						primaryKeys = this.GetPrimaryKeyNames(catalogName, schemaName, tableName);
					}
					while (cursor.ReadNext())
					{
						EvdeFen.Sql.ColumnInfo columnInfo = ReadColumnInfoFromSchema(cursor, catalogName, schemaName, tableName, primaryKeys);
						if (columnInfo != null)
						{
							LogQuery(StringUtil2.Format("ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}", columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetColumnName(), columnInfo.GetDataTypeName(), "" + columnInfo.GetDataType(), "" + columnInfo.GetColumnSize(), "" + columnInfo.GetPrecision(), "" + columnInfo.GetScale(), columnInfo.GetIsKey().ToString()), DebugLogLevel);
							columns.Add(columnInfo);
						}
					}
				}
				finally
				{
					if (cursor != null)
					{
						cursor.ResetCursor();
					}
				}
			}
			catch (Exception ex)
			{
				throw new ProviderException("RealDbDataAccess", ProviderException2.GetExceptionMessage(ex));
			}
			LogQuery("Success getEvdeFenColumnInfos. Count:" + columns.GetCount(), DebugLogLevel);
			return columns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo));
		}

		/// <summary>
		/// Filters the same way as ReadEvdeFenColumns, but selects fixed key columns from
		/// sys_primarykeys.
		/// </summary>
		protected internal EvdeFen.Sql.PrimaryKeyInfo[] ReadEvdeFenPrimaryKeys(string catalogName, string schemaName, string tableName)
		{
			ItemList<EvdeFen.Sql.PrimaryKeyInfo> keys = new ItemList<EvdeFen.Sql.PrimaryKeyInfo>();
			try
			{
				TextBuilder whereClause = new TextBuilder();
				EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
				if (catalogName != null)
				{
					if (whereClause.GetLength() == 0)
					{
						whereClause.Append(" WHERE ");
					}
					whereClause.Append(" CatalogName = @catalog");
					parameters.Add(new EvdeFen.Sql.QueryParameter("catalog", catalogName));
				}
				if (schemaName != null)
				{
					if (whereClause.GetLength() == 0)
					{
						whereClause.Append(" WHERE ");
					}
					else
					{
						whereClause.Append(" AND ");
					}
					whereClause.Append(" SchemaName = @schema");
					parameters.Add(new EvdeFen.Sql.QueryParameter("schema", schemaName));
				}
				if (tableName != null)
				{
					if (whereClause.GetLength() == 0)
					{
						whereClause.Append(" WHERE ");
					}
					else
					{
						whereClause.Append(" AND ");
					}
					whereClause.Append(" TableName = @table");
					parameters.Add(new EvdeFen.Sql.QueryParameter("table", tableName));
				}
				whereClause.Insert(0, "SELECT CatalogName, SchemaName, TableName, ColumnName, KeySeq, KeyName FROM sys_primarykeys");
				DataRowCursor cursor = null;
				try
				{
					cursor = ExecuteSimpleQuery(whereClause.ToString(), parameters);
					while (cursor.ReadNext())
					{
						EvdeFen.Sql.PrimaryKeyInfo keyInfo = new EvdeFen.Sql.PrimaryKeyInfo(cursor.GetShort("KeySeq"), cursor.GetString("KeyName"), cursor.GetString("CatalogName"), cursor.GetString("SchemaName"), cursor.GetString("TableName"), cursor.GetString("ColumnName"), null);
						keys.Add(keyInfo);
					}
				}
				finally
				{
					if (cursor != null)
					{
						cursor.ResetCursor();
					}
				}
			}
			catch (Exception ex)
			{
				throw new ProviderException("RealDbDataAccess", ProviderException2.GetExceptionMessage(ex));
			}
			LogQuery("Success getEvdeFenPrimaryKeyInfos. Count:" + keys.GetCount(), DebugLogLevel);
			return keys.ToTypedArray(typeof(EvdeFen.Sql.PrimaryKeyInfo));
		}

		protected internal EvdeFen.Sql.ForeignKeyInfo[] ReadEvdeFenForeignKeys(string catalogName, string schemaName, string tableName, int fkType)
		{
			ItemList<EvdeFen.Sql.ForeignKeyInfo> keys = new ItemList<EvdeFen.Sql.ForeignKeyInfo>();
			try
			{
				TextBuilder whereClause = new TextBuilder();
				EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
				// fkType 1 filters on the table's own names and import-type rows. Other values
				// filter on the Referenced* columns and export-type rows. Every key gets
				// deferrability 7.
				if (fkType == 1)
				{
					if (catalogName != null)
					{
						if (whereClause.GetLength() == 0)
						{
							whereClause.Append(" WHERE ");
						}
						whereClause.Append(" CatalogName = @catalog");
						parameters.Add(new EvdeFen.Sql.QueryParameter("catalog", catalogName));
					}
					if (schemaName != null)
					{
						if (whereClause.GetLength() == 0)
						{
							whereClause.Append(" WHERE ");
						}
						else
						{
							whereClause.Append(" AND ");
						}
						whereClause.Append(" SchemaName = @schema");
						parameters.Add(new EvdeFen.Sql.QueryParameter("schema", schemaName));
					}
					if (tableName != null)
					{
						if (whereClause.GetLength() == 0)
						{
							whereClause.Append(" WHERE ");
						}
						else
						{
							whereClause.Append(" AND ");
						}
						whereClause.Append(" TableName = @table");
						parameters.Add(new EvdeFen.Sql.QueryParameter("table", tableName));
					}
					if (whereClause.GetLength() == 0)
					{
						whereClause.Append(" WHERE ");
					}
					else
					{
						whereClause.Append(" AND ");
					}
					whereClause.Append(" ForeignKeyType = '").Append("FOREIGNKEY_TYPE_IMPORT").Append("'");
				}
				else
				{
					if (catalogName != null)
					{
						if (whereClause.GetLength() == 0)
						{
							whereClause.Append(" WHERE ");
						}
						whereClause.Append(" ReferencedCatalogName = @catalog");
						parameters.Add(new EvdeFen.Sql.QueryParameter("catalog", catalogName));
					}
					if (schemaName != null)
					{
						if (whereClause.GetLength() == 0)
						{
							whereClause.Append(" WHERE ");
						}
						else
						{
							whereClause.Append(" AND ");
						}
						whereClause.Append(" ReferencedSchemaName = @schema");
						parameters.Add(new EvdeFen.Sql.QueryParameter("schema", schemaName));
					}
					if (tableName != null)
					{
						if (whereClause.GetLength() == 0)
						{
							whereClause.Append(" WHERE ");
						}
						else
						{
							whereClause.Append(" AND ");
						}
						whereClause.Append(" ReferencedTableName = @table");
						parameters.Add(new EvdeFen.Sql.QueryParameter("table", tableName));
					}
					if (whereClause.GetLength() == 0)
					{
						whereClause.Append(" WHERE ");
					}
					else
					{
						whereClause.Append(" AND ");
					}
					whereClause.Append(" ForeignKeyType = '").Append("FOREIGNKEY_TYPE_EXPORT").Append("'");
				}
				whereClause.Insert(0, "SELECT CatalogName, SchemaName, TableName, ColumnName, PrimaryKeyName, ForeignKeyName, ReferencedCatalogName, ReferencedSchemaName, ReferencedTableName, ReferencedColumnName, KeySeq, ForeignKeyType FROM sys_foreignkeys");
				DataRowCursor cursor = null;
				try
				{
					cursor = ExecuteSimpleQuery(whereClause.ToString(), parameters);
					while (cursor.ReadNext())
					{
						EvdeFen.Sql.ForeignKeyInfo keyInfo = new EvdeFen.Sql.ForeignKeyInfo(cursor.GetShort("KeySeq"), cursor.GetString("ReferencedCatalogName"), cursor.GetString("ReferencedSchemaName"), cursor.GetString("ReferencedTableName"), cursor.GetString("ReferencedColumnName"), cursor.GetString("CatalogName"), cursor.GetString("SchemaName"), cursor.GetString("TableName"), cursor.GetString("ColumnName"), cursor.GetString("PrimaryKeyName"), cursor.GetString("ForeignKeyName"), 7, null);
						keys.Add(keyInfo);
					}
				}
				finally
				{
					if (cursor != null)
					{
						cursor.ResetCursor();
					}
				}
			}
			catch (Exception ex)
			{
				throw new ProviderException("RealDbDataAccess", ProviderException2.GetExceptionMessage(ex));
			}
			LogQuery("Success getEvdeFenForeignKeyInfos. Count:" + keys.GetCount(), DebugLogLevel);
			return keys.ToTypedArray(typeof(EvdeFen.Sql.ForeignKeyInfo));
		}

		protected internal EvdeFen.Sql.PrimaryKeyInfo[] ReadSqlitePrimaryKeys(string tableName)
		{
			ItemList<EvdeFen.Sql.PrimaryKeyInfo> keys = new ItemList<EvdeFen.Sql.PrimaryKeyInfo>();
			try
			{
				TextBuilder sql = new TextBuilder();
				sql.Append("pragma table_info('");
				sql.Append(EscapeQuotes(tableName));
				sql.Append("')");
				DataRowCursor cursor = null;
				try
				{
					cursor = ExecuteSimpleQuery(sql.ToString(), new EvdeFen.Sql.QueryParameterCollection());
					while (cursor.ReadNext())
					{
						short keySeq = cursor.GetShort("pk");
						if (keySeq > 0)
						{
							EvdeFen.Sql.PrimaryKeyInfo keyInfo = new EvdeFen.Sql.PrimaryKeyInfo(keySeq, null, this.GetCatalogName2(cursor), this.GetSchemaName2(cursor), tableName, cursor.GetString("name"), null);
							keys.Add(keyInfo);
						}
					}
				}
				finally
				{
					if (cursor != null)
					{
						cursor.ResetCursor();
					}
				}
			}
			catch (Exception ex)
			{
				throw new ProviderException("RealDbDataAccess", ProviderException2.GetExceptionMessage(ex));
			}
			LogQuery("Success getSqlitePrimaryKeyInfos. Count:" + keys.GetCount(), DebugLogLevel);
			return keys.ToTypedArray(typeof(EvdeFen.Sql.PrimaryKeyInfo));
		}

		protected internal EvdeFen.Sql.ForeignKeyInfo[] ReadSqliteForeignKeys(string tableName, int fkType)
		{
			ItemList<EvdeFen.Sql.ForeignKeyInfo> keys = null;
			if (fkType == 1)
			{
				keys = this.ReadSqliteForeignKeyList(null, tableName);
			}
			else
			{
				keys = new ItemList<EvdeFen.Sql.ForeignKeyInfo>();
				EvdeFen.Sql.TableInfo[] tables = GetTables(null, null, null, new string[] { "TABLE", "VIEW" });
				if (tables != null)
				{
					for (int i = 0; i < tables.Length; i++)
					{
						EvdeFen.Sql.TableInfo tableInfo = tables[i];
						keys.AppendAll((ICollection<EvdeFen.Sql.ForeignKeyInfo>)this.ReadSqliteForeignKeyList(tableName, tableInfo.GetTableName()));
					}
				}
			}
			LogQuery("Success getSqliteForeignKeyInfos. Count:" + keys.GetCount(), DebugLogLevel);
			return keys.ToTypedArray(typeof(EvdeFen.Sql.ForeignKeyInfo));
		}

		/// <summary>
		/// seq is 0-based, so 1 is added for the key sequence. A null referencedTable keeps every
		/// row. An error whose message contains "query does not return results" is treated as an
		/// empty list.
		/// </summary>
		private ItemList<EvdeFen.Sql.ForeignKeyInfo> ReadSqliteForeignKeyList(string referencedTable, string tableName)
		{
			ItemList<EvdeFen.Sql.ForeignKeyInfo> keys = new ItemList<EvdeFen.Sql.ForeignKeyInfo>();
			try
			{
				TextBuilder sql = new TextBuilder();
				sql.Append("pragma foreign_key_list('");
				sql.Append(EscapeQuotes(tableName));
				sql.Append("')");
				DataRowCursor cursor = null;
				try
				{
					cursor = ExecuteSimpleQuery(sql.ToString(), new EvdeFen.Sql.QueryParameterCollection());
					while (cursor.ReadNext())
					{
						string table = cursor.GetString("table");
						if (referencedTable == null || StringUtil2.EqualsIgnoreCase(table, referencedTable))
						{
							EvdeFen.Sql.ForeignKeyInfo keyInfo = new EvdeFen.Sql.ForeignKeyInfo((short)(cursor.GetShort("seq") + 1), this.GetCatalogName2(cursor), this.GetSchemaName2(cursor), cursor.GetString("table"), cursor.GetString("to"), this.GetCatalogName2(cursor), this.GetSchemaName2(cursor), tableName, cursor.GetString("from"), null, null, 5, null);
							keys.Add(keyInfo);
						}
					}
				}
				finally
				{
					if (cursor != null)
					{
						cursor.ResetCursor();
					}
				}
			}
			catch (Exception ex)
			{
				if (!StringUtil2.Contains(StringUtil2.GetErrorMessage(ex), "query does not return results", true))
				{
					throw new ProviderException("RealDbDataAccess", ProviderException2.GetExceptionMessage(ex));
				}
			}
			LogQuery("Success getCrossReference. Count:" + keys.GetCount(), DebugLogLevel);
			return keys;
		}

		/// <summary>
		/// Returns [TypeName, arg1, arg2], padded with empty strings. Example for DECIMAL (size 38,
		/// Prefix 38): "10" and "2" give 38... no clamping needed, so 10 and 2. "50" and "10" give
		/// 38 and 12, because an oversized precision resets the scale to 38 / 3. Empty inputs give
		/// 38 and 0.
		/// </summary>
		protected internal static string[] GetTypeArguments(ColumnTypeInfo typeInfo, string precision, string scale)
		{
			string[] arguments = null;
			bool isNumeric = IsNumericType(typeInfo.ProviderDbType);
			bool isDateTime = IsDateTimeType(typeInfo.ProviderDbType);
			if (isNumeric)
			{
				bool hasPrecision = false;
				bool hasScale = false;
				if (!StringUtil2.IsNullOrEmpty(typeInfo.CreateParameters) && typeInfo.CreateParameters.Contains("precision"))
				{
					hasPrecision = true;
					if (typeInfo.CreateParameters.Contains("scale"))
					{
						hasScale = true;
					}
				}
				int maxPrecision = typeInfo.ColumnSize;
				int maxScale = StringUtil2.ToInt(typeInfo.Prefix, -1);
				int precisionValue = StringUtil2.ToInt(precision, -1);
				int scaleValue = StringUtil2.ToInt(scale, -1);
				if (typeInfo.IsFixedPrecisionScale)
				{
					precisionValue = maxPrecision;
					scaleValue = maxScale;
				}
				else
				{
					if (precisionValue < 1)
					{
						precisionValue = maxPrecision;
					}
					else if (precisionValue > maxPrecision)
					{
						precisionValue = maxPrecision;
						scaleValue = precisionValue / 3;
					}
					if (scaleValue < 0)
					{
						scaleValue = 0;
					}
					if (scaleValue > maxScale)
					{
						scaleValue = maxScale;
					}
					if (scaleValue > precisionValue)
					{
						scaleValue = precisionValue;
					}
				}
				if (hasPrecision && hasScale)
				{
					arguments = new string[] { "" + precisionValue, "" + scaleValue };
				}
				else if (hasPrecision)
				{
					arguments = new string[] { "" + precisionValue };
				}
			}
			else if (isDateTime)
			{
				if (StringUtil2.IsNullOrEmpty(precision))
				{
					arguments = new string[] { "" };
				}
				else
				{
					bool hasPrecision = false;
					if (!StringUtil2.IsNullOrEmpty(typeInfo.CreateParameters) && typeInfo.CreateParameters.Contains("precision"))
					{
						hasPrecision = true;
					}
					int maxPrecision = typeInfo.ColumnSize;
					int precisionValue = StringUtil2.ToInt(precision, -1);
					if (typeInfo.IsFixedPrecisionScale)
					{
						precisionValue = maxPrecision;
					}
					else if (precisionValue < 0 || precisionValue > maxPrecision)
					{
						precisionValue = maxPrecision;
					}
					if (hasPrecision)
					{
						arguments = new string[] { "" + precisionValue };
					}
				}
			}
			else
			{
				// Fixed-length types emit "max" or ColumnSize. Non-fixed types with a length take
				// the precision argument as the length, falling back to ColumnSize when below 1.
				// For example, BINARY with "16" gives 16.
				bool hasLength = false;
				bool hasMaxLength = false;
				if (!StringUtil2.IsNullOrEmpty(typeInfo.CreateParameters))
				{
					if (typeInfo.CreateParameters.Contains("max length"))
					{
						hasMaxLength = true;
					}
					else if (typeInfo.CreateParameters.Contains("length"))
					{
						hasLength = true;
					}
				}
				if (typeInfo.IsFixedLength)
				{
					if (hasMaxLength)
					{
						arguments = new string[] { "max" };
					}
					else if (hasLength)
					{
						arguments = new string[] { "" + typeInfo.ColumnSize };
					}
				}
				else if (hasLength)
				{
					int length = StringUtil2.ToInt(precision, -1);
					if (length < 1)
					{
						arguments = new string[] { "" + typeInfo.ColumnSize };
					}
					else
					{
						arguments = new string[] { "" + length };
					}
				}
			}
			if (arguments == null || arguments.Length == 0)
			{
				return new string[] { typeInfo.TypeName, "", "" };
			}
			if (arguments.Length == 1)
			{
				return new string[] { typeInfo.TypeName, arguments[0], "" };
			}
			return new string[] { typeInfo.TypeName, arguments[0], arguments[1] };
		}

		/// <summary>
		/// Exact, case-insensitive matching. The unsigned names get their signed codes plus 1000,
		/// and any unknown name gives 16.
		/// </summary>
		protected internal static int GetTypeCodeByTypeName(string typeName)
		{
			if (StringUtil2.EqualsIgnoreCase(typeName, "BINARY"))
			{
				return 1;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "BIT"))
			{
				return 3;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "DATE"))
			{
				return 5;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "TIMESTAMP"))
			{
				return 6;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "TIME"))
			{
				return 17;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "DECIMAL"))
			{
				return 7;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "DOUBLE"))
			{
				return 8;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "SMALLINT"))
			{
				return 10;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "INTEGER"))
			{
				return 11;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "BIGINT"))
			{
				return 12;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "FLOAT"))
			{
				return 15;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "UUID"))
			{
				return 9;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "VARCHAR"))
			{
				return 16;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "UNSIGNED TINYINT"))
			{
				return 1002;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "UNSIGNED SMALLINT"))
			{
				return 1010;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "UNSIGNED INTEGER"))
			{
				return 1011;
			}
			if (StringUtil2.EqualsIgnoreCase(typeName, "UNSIGNED BIGINT"))
			{
				return 1012;
			}
			return 16;
		}

		/// <summary>
		/// mapping[i] is i when destination column i exists in the source, with isStrict
		/// controlling the match, and -1 otherwise. For delete-flagged transfers the column named
		/// by suffix is also set to -1. Example: destination [id, name, del], source [id, del],
		/// suffix del gives [0, -1, -1]. It throws when every entry is -1.
		/// </summary>
		protected internal virtual int[] CreateUpdateMapping(EvdeFen.Sql.ColumnInfo[] sourceColumns, EvdeFen.Sql.ColumnInfo[] destColumns, ParseOptions transferOption)
		{
			int[] mapping = new int[destColumns.Length];
			bool isDelete = transferOption.HasParseFlag(4);
			for (int i = 0; i < destColumns.Length; i++)
			{
				EvdeFen.Sql.ColumnInfo column = destColumns[i];
				if (TableOperations.FindColumnIndex(sourceColumns, column.GetColumnName(), transferOption.isStrict) != -1)
				{
					bool include = true;
					if (isDelete && transferOption.suffix != null && StringUtil2.EqualsIgnoreCase(transferOption.suffix, column.GetColumnName()))
					{
						include = false;
					}
					if (include)
					{
						mapping[i] = i;
					}
					else
					{
						mapping[i] = -1;
					}
				}
				else
				{
					mapping[i] = -1;
				}
			}
			for (int j = 0; j < mapping.Length; j++)
			{
				if (mapping[j] != -1)
				{
					return mapping;
				}
			}
			throw new ProviderException("createUpdateMapping", "All columns can not be found in source.");
		}

		/// <summary>
		/// This and the three converters below return the default for null or DBNull; other values
		/// go through Convert, which throws on text it cannot parse.
		/// </summary>
		public static int ToInt32OrDefault(object value, int defaultValue)
		{
			if (value == null || value == DBNull.Value)
			{
				return defaultValue;
			}
			return Convert.ToInt32(value);
		}

		public static short ToInt16OrDefault(object value, short defaultValue)
		{
			if (value == null || value == DBNull.Value)
			{
				return defaultValue;
			}
			return Convert.ToInt16(value);
		}

		public static bool ToBoolOrDefault(object value, bool defaultValue)
		{
			if (value == null || value == DBNull.Value)
			{
				return defaultValue;
			}
			return Convert.ToBoolean(value);
		}

		public static string ToStringOrDefault(object value, string defaultValue)
		{
			if (value == null || value == DBNull.Value)
			{
				return defaultValue;
			}
			return Convert.ToString(value);
		}

		/// <summary>
		/// Reverse of the type codes used in this class; unknown codes give an empty string.
		/// </summary>
		public static string GetTypeNameByCode(int typeCode)
		{
			switch (typeCode)
			{
				case 1:
					return "binary";
				case 3:
					return "boolean";
				case 5:
					return "date";
				case 6:
					return "datetime";
				case 7:
					return "decimal";
				case 8:
					return "double";
				case 2:
					return "tinyint";
				case 10:
					return "smallint";
				case 11:
					return "integer";
				case 12:
					return "bigint";
				case 15:
					return "float";
				case 16:
					return "string";
				case 17:
					return "time";
				case 13:
					return "object";
				case 9:
					return "UUID";
				default:
					return "";
			}
		}

		protected internal static object ReadTimeValue(DateValue value, bool toUtc)
		{
			// Tag 2 values become a TimeSpan of their ticks; others become a DateTime, converted
			// to UTC first when asked.
			if (value.GetTag() == 2)
			{
				return new TimeSpan(value.GetTicks());
			}
			if (toUtc)
			{
				return value.ToUtc().GetDateTime();
			}
			return value.GetDateTime();
		}

		protected internal static TimeSpan CreateTimeSpan(DateValue value)
		{
			// Keeps milliseconds and always uses zero days.
			return new TimeSpan(0, value.GetHour(), value.GetMinute(), value.GetSecond(), value.GetMillisecond());
		}

		/// <summary>
		/// Relabels DateTime values as UTC without shifting the clock value, so 10:00 Unspecified
		/// becomes 10:00 Utc.
		/// </summary>
		protected internal object ReadDateTimeValue(System.Data.IDataReader reader, int index, bool asUtc)
		{
			if (asUtc)
			{
				object value = reader.GetValue(index);
				if (value is DateTime)
				{
					return new DateTime(((DateTime)value).Ticks, DateTimeKind.Utc);
				}
				return value;
			}
			return reader.GetValue(index);
		}

		/// <summary>
		/// Returns the table the statement resolves for that column's table name, or null when the
		/// index is past the statement's columns.
		/// </summary>
		protected internal static EvdeFen.Sql.SqlTable GetResolvedTable(EvdeFen.Sql.SqlStatement statement, int columnIndex)
		{
			if (statement != null && columnIndex < statement.GetColumns().Size())
			{
				EvdeFen.Sql.SqlColumn column = statement.GetColumns().Get(columnIndex);
				return statement.GetResolvedTable(column.GetTable() == null ? null : column.GetTable().GetName());
			}
			return null;
		}

		/// <summary>
		/// Returns an exception instead of throwing, so ApplyColumnTypeChanges can fall back. Under
		/// flag 2, mode 2 needs UPSERT, 3 needs INSERT, 4 needs CREATE, ALTER, DROP and INSERT, and
		/// other modes need CREATE, DROP and MERGE. Flag 4 needs DELETE. Nonzero retries add the
		/// two backup-manager checks.
		/// </summary>
		protected internal Exception ValidateTransferMode(int mode, ParseOptions options)
		{
			if (options.HasParseFlag(2))
			{
				switch (mode)
				{
					case 2:
						if (!HasDmlCapability(8))
						{
							return new Exception("The 'UPSERT' transfer mode cannot proceed as it requires upsert capabilities.");
						}
						break;
					case 3:
						if (!HasDmlCapability(1))
						{
							return new Exception("The 'INSERT' transfer mode cannot proceed as it requires insert capabilities.");
						}
						break;
					case 4:
						if (!HasDdlCapability(7) || !HasDmlCapability(1))
						{
							return new Exception("The 'TEMP TABLE INSERT' transfer mode cannot proceed as it requires create, drop, rename and insert capabilities.");
						}
						break;
					case 1:
					default:
						if (!HasDdlCapability(5) || !HasDmlCapability(16))
						{
							return new Exception("The 'TEMP TABLE MERGE' transfer mode cannot proceed as it requires create, drop and merge capabilities.");
						}
						break;
				}
			}
			if (options.HasParseFlag(4) && !HasDmlCapability(4))
			{
				return new Exception("The 'GET DELETE' transfer mode cannot proceed as it requires delete capabilities.");
			}
			if (options.retries != 0)
			{
				if (options.HasParseFlag(1) && options.HasValidationFlag(1) && !HasDdlCapability(6))
				{
					return new Exception("The 'RENAME BACKUP MANAGER' cannot proceed as it requires drop table and rename table capabilities.");
				}
				if (options.HasParseFlag(2) && options.HasResolveFlag(1))
				{
					if (!HasDdlCapability(5) || !HasDmlCapability(1))
					{
						return new Exception("The 'ROWS BACKUP MANAGER' cannot proceed as it requires create table, drop table and insert-select capabilities.");
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Doubles every single quote, so o'x becomes o''x for use inside a quoted SQL literal.
		/// </summary>
		protected internal string EscapeQuotes(string value)
		{
			int length = value.Length;
			TextBuilder builder = new TextBuilder(length);
			for (int i = 0; i < length; i++)
			{
				char current = value[i];
				if (current == '\'')
				{
					builder.Append('\'');
				}
				builder.Append(current);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Maps metadata param types to AddParameter's codes: 1 becomes 0 (input with value), 2
		/// becomes 2 (input-output), 4 becomes 1 (output), 5 becomes 3 (return), and anything else
		/// 0.
		/// </summary>
		private static int ToParameterDirection(int paramType)
		{
			if (paramType == 1)
			{
				return 0;
			}
			if (paramType == 2)
			{
				return 2;
			}
			if (paramType == 4)
			{
				return 1;
			}
			if (paramType == 5)
			{
				return 3;
			}
			return 0;
		}

		private static bool IsNumericType(int typeCode)
		{
			// Code sets used by GetTypeArguments to pick the numeric or date/time argument rules.
			return typeCode == 11 || typeCode == 12 || typeCode == 10 || typeCode == 15 || typeCode == 8 || typeCode == 7 || typeCode == 2;
		}

		private static bool IsDateTimeType(int typeCode)
		{
			return typeCode == 17 || typeCode == 5 || typeCode == 6;
		}

		/// <summary>
		/// Returns null when no parameters are supplied. An all-null array sized to the parameters
		/// comes back when validation is off or no procedure name is found. Otherwise the name is
		/// taken from the raw text (command type 4), an EXEC, or call syntax, and its parameter
		/// metadata is looked up.
		/// </summary>
		private EvdeFen.Sql.SpParameterInfo[] GetStoredProcedureParameters(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters)
		{
			if (parameters == null || parameters.Size() == 0)
			{
				return null;
			}
			if (!StringUtil2.ToBool(GetConnectionProperty("validatestoredprocedureparameters"), true))
			{
				return new EvdeFen.Sql.SpParameterInfo[parameters.Size()];
			}
			string catalogName = null;
			string schemaName = null;
			string procedureName = null;
			EvdeFen.Sql.SqlParser parser = query.GetQuery();
			if (query.GetCommandType() == 4)
			{
				EvdeFen.Sql.SqlTable procedureTable = AliasHelper.ParseTable(new EvdeFen.Sql.SqlTokenizer(parser.GetOriginal()));
				catalogName = procedureTable.GetCatalog();
				schemaName = procedureTable.GetSchema();
				procedureName = procedureTable.GetName();
			}
			else if (query.GetQuery().GetExec() != null)
			{
				EvdeFen.Sql.SqlTable execTable = parser.GetExec().GetTable();
				catalogName = execTable.GetCatalog();
				schemaName = execTable.GetSchema();
				procedureName = execTable.GetName();
			}
			else if (parser.GetCallable() != null)
			{
				EvdeFen.Sql.SqlTable callableTable = parser.GetCallable().GetTable();
				catalogName = callableTable.GetCatalog();
				schemaName = callableTable.GetSchema();
				procedureName = callableTable.GetName();
			}
			if (procedureName != null)
			{
				return GetProcedureParameters(catalogName, schemaName, procedureName);
			}
			return new EvdeFen.Sql.SpParameterInfo[parameters.Size()];
		}

		/// <summary>
		/// Copies every property under a lower-cased key to build the connection string. A small
		/// renamed set is then packed for the derived connection: convertdatetimetogmt becomes
		/// storegmtdatetime and cachecommandtimeout becomes commandtimeout. Null values are left
		/// out.
		/// </summary>
		private EvdeFen.Sql.IDataConnection CreateCacheDataConnection(ProviderConnection2 connection)
		{
			TypedHashtable<string, string> properties = new TypedHashtable<string, string>();
			using (ItemEnumerator2<string> enumerator = connection.ListConnectionPropertyNames().GetItemEnumerator())
			{
				while (enumerator.MoveNext())
				{
					string name = enumerator.Current;
					string value = connection.GetConnectionProperty(name);
					properties.Put(StringUtil2.ToLowerKey(name), value);
				}
			}
			string connectionString = this.BuildConnectionString(properties);
			SynchronizedHashtable cacheProperties = new SynchronizedHashtable();
			SetProperty(cacheProperties, "storegmtdatetime", connection.GetConnectionProperty("convertdatetimetogmt"));
			SetProperty(cacheProperties, "datetimestringformat", connection.GetConnectionProperty("DateTimeStringFormat"));
			SetProperty(cacheProperties, "booleanasbit", connection.GetConnectionProperty("BooleanAsBit"));
			SetProperty(cacheProperties, "querypassthrough", connection.GetConnectionProperty("QueryPassthrough"));
			SetProperty(cacheProperties, "ignoretypeerrors", connection.GetConnectionProperty("ignoretypeerrors"));
			SetProperty(cacheProperties, "connectionstring", connectionString);
			SetProperty(cacheProperties, "commandtimeout", connection.GetConnectionProperty("cachecommandtimeout"));
			return new ProviderConnection(cacheProperties, DataConnection);
		}

		private static void SetProperty(SynchronizedHashtable properties, string name, string value)
		{
			// Keys are lower-cased; a null value removes the key and any other value replaces it.
			string key = name.ToLower();
			if (value == null)
			{
				if (properties.ContainsKey(key))
				{
					properties.Remove(key);
					return;
				}
			}
			else
			{
				properties.Put(key, value);
			}
		}

		/// <summary>
		/// Example: a 40-character name with limit 30 keeps its first 25 characters and appends "_"
		/// plus the hash modulo 65535 as four hex digits, 30 in total. The suffix is always five
		/// characters, because the largest remainder, FFFE, still fits in four. string.GetHashCode
		/// is not guaranteed to match across processes.
		/// </summary>
		protected internal static string TruncateName(string name, int maxLength)
		{
			string result = name;
			if (maxLength > 0 && result.Length > maxLength)
			{
				string suffix = "_" + ((uint)result.GetHashCode() % 65535u).ToString("X4");
				result = StringHelper.SafeSubstring(result, 0, maxLength - suffix.Length);
				result += suffix;
			}
			return result;
		}

		/// <summary>
		/// Same shortening as TruncateTableName, but with an explicit limit instead of
		/// MaxIdentifierLength.
		/// </summary>
		protected internal static EvdeFen.Sql.SqlTable TruncateTable(EvdeFen.Sql.SqlTable table, int maxLength)
		{
			string name = table.GetName();
			if (name.Length > maxLength)
			{
				name = TruncateName(name, maxLength);
				if (table.HasAlias())
				{
					return new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), name, table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
				}
				return new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), name, (string)null, table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
			}
			return table;
		}

		/// <summary>
		/// Builds the delegate through non-public Delegate and MulticastDelegate methods found by
		/// reflection, then attaches it. It returns null, with nothing attached, when the event or
		/// either method cannot be found, so RowUpdated errors then go uncounted.
		/// </summary>
		private EventBinding AddEventHandler(object target, string eventName, object handlerTarget, MethodInfo handlerMethod)
		{
			EventBinding binding = new EventBinding();
			binding.Event = target.GetType().GetEvent(eventName);
			if (binding.Event == null)
			{
				return null;
			}
			Type handlerType = binding.Event.EventHandlerType;
			if (handlerMethod == null)
			{
				return null;
			}
			MethodInfo createDelegate = typeof(Delegate).GetMethod("CreateDelegateNoSecurityCheck", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static, null, CallingConventions.Any, new Type[] { typeof(Type), typeof(object), typeof(RuntimeMethodHandle) }, null);
			if (createDelegate == null)
			{
				return null;
			}
			binding.Handler = (MulticastDelegate)createDelegate.Invoke(null, new object[] { handlerType, handlerTarget, handlerMethod.MethodHandle });
			MethodInfo storeDynamicMethod = typeof(MulticastDelegate).GetMethod("StoreDynamicMethod", BindingFlags.Instance | BindingFlags.NonPublic);
			if (storeDynamicMethod == null)
			{
				return null;
			}
			storeDynamicMethod.Invoke(binding.Handler, new object[] { handlerMethod });
			binding.Event.AddEventHandler(target, binding.Handler);
			return binding;
		}

		private void RemoveEventHandler(object target, EventBinding binding)
		{
			// A null binding means nothing was attached, so there is nothing to remove.
			if (binding == null)
			{
				return;
			}
			binding.Event.RemoveEventHandler(target, binding.Handler);
		}

		protected internal static readonly string UpperCaseOperation = "ToUpper";

		protected internal static readonly string LowerCaseOperation = "ToLower";

		/// <summary>
		/// Passed by ConvertParameterValue when the "replaceinvaliddateswithnull" property is true.
		/// </summary>
		public static readonly int ReplaceInvalidDatesFlag = 1;

		public static readonly int ConversionFlag2 = 2;

		public static readonly int ConversionFlag4 = 4;

		/// <summary>
		/// Log levels passed to the logger; a few failure logs elsewhere use the literals 3 and 4
		/// instead.
		/// </summary>
		public static readonly int ErrorLogLevel = 1;

		public static readonly int InfoLogLevel = 2;

		public static readonly int DebugLogLevel = 5;

		/// <summary>
		/// Bit tested against GetConnectionId in ReadEvdeFenColumns.
		/// </summary>
		public static readonly int PrimaryKeyFetchFlag = 1;

		public static readonly int FetchFlag2 = 2;

		public static readonly int FetchFlag4 = 4;

		/// <summary>
		/// Values for fkType; the readers compare fkType with 1 and treat every other value as
		/// export.
		/// </summary>
		public static readonly int ForeignKeyImportType = 1;

		public static readonly int ForeignKeyExportType = 2;

		public static int LevelLow = 1;

		public static int LevelMedium = 2;

		public static int LevelHigh = 3;

		/// <summary>
		/// Queues rows for one repeated statement in a DataTable and sends them through a single
		/// DbDataAdapter.Update on its InsertCommand. Every queued row is in Added state, so the
		/// insert command runs once per row. The first AddBatch fixes the SQL text and parameter
		/// columns, and later calls must repeat the same original text and only known names.
		/// </summary>
		internal sealed class BatchManager : EvdeFen.Sql.IBatchOperationMgr
		{
			private RealDbDataAccessBase owner;

			private EvdeFen.Sql.ILogger logger;

			/// <summary>
			/// One entry per queued row after ExecuteBatch: 1 for success and 0 for failure. All
			/// are 0 when Update reported no rows.
			/// </summary>
			private int[] affectedRows;

			private int batchCount;

			private System.Data.DataTable parameterTable;

			/// <summary>
			/// Original text of the first queued statement; later entries are compared with it
			/// regardless of case.
			/// </summary>
			private string previousQuery;

			private System.Data.Common.DbDataAdapter adapter;

			public BatchManager(RealDbDataAccessBase owner, EvdeFen.Sql.ILogger logger)
			{
				this.owner = owner;
				this.logger = logger;
			}

			public void AddBatch(EvdeFen.Sql.SqlParser sql)
			{
				AddBatch(sql, null);
			}

			/// <summary>
			/// AddBatch(sql) passes null parameters, which Initialize rejects on the first call.
			/// </summary>
			public void AddBatch(EvdeFen.Sql.SqlParser sql, EvdeFen.Sql.QueryParameterCollection parameters)
			{
				if (logger != null)
				{
					logger.Log(DebugLogLevel, "[" + owner.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] [RealDB Batch Manager]", StringUtil2.Format("Add batch. SQL: {0}", sql.GetOriginal()), "SQL ", "Bulk  ");
				}
				if (parameterTable == null)
				{
					previousQuery = sql.GetOriginal();
					string commandText = owner.BuildStatementText(sql.GetStatement());
					Initialize(commandText, parameters);
				}
				else if (!StringUtil2.EqualsIgnoreCase(previousQuery, sql.GetOriginal()))
				{
					if (logger != null)
					{
						logger.Log(ErrorLogLevel, "[RealDB Batch Manager]", StringUtil2.Format("The query string is different in the batch. Current:{0}, Previous:{1}", sql.GetOriginal(), previousQuery));
					}
					throw new Exception(StringUtil2.Format("The query string is different in the batch. Current:{0}, Previous:{1}", sql.GetOriginal(), previousQuery));
				}
				// Each value is converted with the owner's ConvertParameterValue and stored under
				// its name. A name not seen in the first call throws, and columns a call leaves
				// out stay DBNull.
				System.Data.DataRow row = parameterTable.NewRow();
				foreach (EvdeFen.Sql.QueryParameter parameter in parameters)
				{
					if (!parameterTable.Columns.Contains(parameter.GetName()))
					{
						if (logger != null)
						{
							logger.Log(ErrorLogLevel, "[RealDB Batch Manager]", StringUtil2.Format("The parameter name \"{0}\" is different with previous parameters", parameter.GetName()));
						}
						throw new Exception(StringUtil2.Format("The parameter name \"{0}\" is different with previous parameters", parameter.GetName()));
					}
					row[parameter.GetName()] = owner.ConvertParameterValue(parameter, parameter.GetDataType());
				}
				parameterTable.Rows.Add(row);
				batchCount++;
			}

			/// <summary>
			/// Disposes the adapter and table while ignoring errors, then resets counters and the
			/// owner's collected errors so the next AddBatch starts fresh.
			/// </summary>
			public void ClearBatch()
			{
				if (logger != null)
				{
					logger.Log(DebugLogLevel, "[" + owner.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] [RealDB Batch Manager]", "Clearing the batch.", "SQL ", "Bulk  ");
				}
				try
				{
					if (adapter != null)
					{
						adapter.Dispose();
					}
				}
				catch (Exception)
				{
				}
				try
				{
					if (parameterTable != null)
					{
						parameterTable.Dispose();
					}
				}
				catch (Exception)
				{
				}
				parameterTable = null;
				adapter = null;
				previousQuery = null;
				affectedRows = null;
				batchCount = 0;
				owner.updateErrors = null;
			}

			/// <summary>
			/// The per-row results are stored before any throw, so GetBatchAffectedRows still works
			/// after a failure. Errors collected from RowUpdated take priority over an exception
			/// from Update. The queue is not cleared here. Example: three rows with the second
			/// failing give Update 2 and results [1, 0, 1].
			/// </summary>
			public int[] ExecuteBatch()
			{
				if (logger != null)
				{
					logger.Log(DebugLogLevel, "[" + owner.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] [RealDB Batch Manager]", "Starting to executing batch.", "SQL ", "Bulk  ");
				}
				int updatedCount = 0;
				int[] results = null;
				Exception error = null;
				if (parameterTable == null)
				{
					results = new int[0];
				}
				else
				{
					results = new int[parameterTable.Rows.Count];
					try
					{
						updatedCount = adapter.Update(parameterTable);
					}
					catch (Exception ex)
					{
						error = ex;
					}
					if (updatedCount > 0)
					{
						for (int i = 0; i < parameterTable.Rows.Count; i++)
						{
							if (parameterTable.Rows[i].HasErrors)
							{
								results[i] = 0;
							}
							else
							{
								results[i] = 1;
							}
						}
					}
				}
				affectedRows = results;
				if (owner.updateErrors != null && owner.updateErrors.GetLength() > 0)
				{
					if (logger != null)
					{
						logger.Log(ErrorLogLevel, "[RealDB Batch Manager]", StringUtil2.Format("Executing batch is failed. Error: {0}", owner.updateErrors.ToString()));
					}
					throw new Exception(owner.updateErrors.ToString());
				}
				if (error != null)
				{
					if (logger != null)
					{
						logger.Log(ErrorLogLevel, "[RealDB Batch Manager]", StringUtil2.Format("Executing batch is failed. Error: {0}", StringUtil2.GetErrorMessage(error)));
					}
					throw error;
				}
				if (logger != null)
				{
					logger.Log(DebugLogLevel, "[" + owner.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] [RealDB Batch Manager]", StringUtil2.Format("Executing batch is finished. Effected Rows: {0}", "" + updatedCount), "SQL ", "Bulk  ");
				}
				return affectedRows;
			}

			/// <summary>
			/// Returns 0 before any execution and for indexes out of range.
			/// </summary>
			public int GetBatchAffectedRows(int index)
			{
				if (affectedRows == null)
				{
					return 0;
				}
				if (index >= 0 && index < affectedRows.Length)
				{
					return affectedRows[index];
				}
				return 0;
			}

			/// <summary>
			/// The row's own error comes first. Otherwise any collected update error is returned
			/// for every index.
			/// </summary>
			public Exception GetBatchError(int index)
			{
				if (parameterTable != null && parameterTable.Rows[index].HasErrors)
				{
					return new Exception(parameterTable.Rows[index].RowError);
				}
				if (owner.updateErrors != null && owner.updateErrors.GetLength() > 0)
				{
					return new Exception(owner.updateErrors.ToString());
				}
				return null;
			}

			public int GetBatchCount()
			{
				return batchCount;
			}

			/// <summary>
			/// The adapter comes from the owner, and ContinueUpdateOnError keeps Update going past
			/// failing rows. At least one parameter is required. The insert command gets the
			/// owner's timeout and transaction, and UpdatedRowSource None writes nothing back into
			/// the rows. Each parameter's SourceColumn equals its DataTable column name, so each
			/// row feeds its own values. Names stay raw when IncludeViews is on; otherwise they are
			/// rendered as named parameters with fresh rebuild options.
			/// </summary>
			private void Initialize(string commandText, EvdeFen.Sql.QueryParameterCollection parameters)
			{
				parameterTable = new System.Data.DataTable();
				adapter = owner.CreateDataAdapter();
				adapter.ContinueUpdateOnError = true;
				if (parameters == null || parameters.Size() == 0)
				{
					if (logger != null)
					{
						logger.Log(ErrorLogLevel, "[RealDB Batch Manager]", "The parameters is null or empty");
					}
					throw new Exception("The parameters is null or empty");
				}
				EvdeFen.Sql.RebuildOptions options = owner.CreateRebuildOptions();
				adapter.InsertCommand = owner.GetDbConnection().CreateCommand();
				adapter.InsertCommand.CommandText = commandText;
				owner.SetCommandTimeout(adapter.InsertCommand, owner.commandTimeout);
				adapter.InsertCommand.UpdatedRowSource = System.Data.UpdateRowSource.None;
				if (owner.transaction != null)
				{
					adapter.InsertCommand.Transaction = owner.transaction;
				}
				bool useRawNames = owner.ConfigureSettings().IncludeViews;
				foreach (EvdeFen.Sql.QueryParameter parameter in parameters)
				{
					string name = parameter.GetName();
					System.Data.Common.DbParameter dbParameter = adapter.InsertCommand.CreateParameter();
					dbParameter.ParameterName = useRawNames ? name : new EvdeFen.Sql.SqlValueExpression("@" + name).GetValueAsNamedParameter(options);
					dbParameter.SourceColumn = name;
					adapter.InsertCommand.Parameters.Add(dbParameter);
					parameterTable.Columns.Add(new System.Data.DataColumn(name, typeof(object)));
				}
			}
		}

		/// <summary>
		/// Keeps the event and the exact delegate together so RemoveEventHandler can detach the
		/// same delegate.
		/// </summary>
		public sealed class EventBinding
		{
			public EventInfo Event;

			public MulticastDelegate Handler;
		}

		/// <summary>
		/// Marker for the RowUpdated handler; CreateDataAdapter searches this base type's
		/// non-public instance methods for it.
		/// </summary>
		public sealed class RowUpdatedHandlerAttribute : Attribute
		{
		}

		public sealed partial class DataSourceDescriptor
		{
			public string Name;

			public string Description;

			public string ProviderName;

			public string AssemblyName;

			public string FactoryType;

			/// <summary>
			/// Stores the five descriptor strings as given, without checks.
			/// </summary>
			public DataSourceDescriptor(string name, string description, string providerName, string assemblyName, string factoryType)
			{
				Name = name;
				Description = description;
				ProviderName = providerName;
				AssemblyName = assemblyName;
				FactoryType = factoryType;
			}
		}
	}
}
