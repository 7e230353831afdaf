/*
 * Turns column information for a query into result metadata, keeps a shared registry of entries
 * tied to statement executors, and wraps a data-access object so that its calls pass through after
 * OAuth authentication. ColumnMetaBuilder is fed one column at a time through MapColumn; it stores
 * any exception rather than throwing it, and its results and error are read afterwards.
 * ConnectionRegistry keeps one static table that every method locks. ForwardingDataAccess hands
 * each call to the next data access when one is set, and authenticates only in TestConnection and
 * Connect.
 */
namespace SqlFunctions
{
	/// <summary>
	/// Gathers one metadata entry per mapped column that is not skipped. GetResults and GetError
	/// are meant to be read after all columns have been mapped.
	/// </summary>
	internal sealed class ColumnMetaBuilder : IColumnMapper
	{
		/// <summary>
		/// Holds the exception from a failed wildcard check. A later failure overwrites an earlier
		/// one, and mapping goes on without throwing.
		/// </summary>
		private System.Exception error;

		private ColumnInfoCollection columns;

		/// <summary>
		/// When true, CreateMetaInfo reports every column as nullable and clears its key and
		/// auto-increment flags.
		/// </summary>
		private bool nullableOverride;

		/// <summary>
		/// When true, MapColumn builds a placeholder for columns that have no info, and
		/// MapColumnValues may mark a column-not-found error as handled.
		/// </summary>
		private bool allowUnknownColumns;

		/// <summary>
		/// Created on first use in IsPseudoColumnMatch and keyed by the upper-cased table name, so
		/// "orders" and "ORDERS" share one cached list. The key does not include dataSource.
		/// </summary>
		private TypedHashtable<string, ItemList<PseudoColumn>> pseudoColumnCache;

		private string dataSource;

		public ColumnMetaBuilder(bool allowUnknown)
	{
		columns = new ColumnInfoCollection();
		allowUnknownColumns = allowUnknown;
	}

	public void SetNullableOverride(bool value)
	{
		nullableOverride = value;
	}

	/// <summary>
	/// This value is passed to PseudoColumnsFor the first time a table's pseudo columns are looked
	/// up.
	/// </summary>
	public void SetDataSource(string value)
	{
		dataSource = value;
	}

	/// <summary>
	/// The table alias replaces the info's table name whenever a table is given. Wildcard columns
	/// keep the info's column name and may be skipped. Named columns take the column's alias and
	/// are never skipped.
	/// </summary>
	public void MapColumn(ColumnMetaAnalyzer analyzer, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlColumn column, EvdeFen.Sql.ColumnInfo info)
	{
		if (allowUnknownColumns)
		{
			string name = ((table != null) ? table.GetName() : "");
			string r = column.GetColumnName();
			// info must not be null unless allowUnknownColumns is true, because its getters are
			// called just below.
			if (info == null)
			{
				// The placeholder takes the table's name (empty without a table) and the SQL
				// column's name. Every other argument is a fixed value.
				info = new EvdeFen.Sql.ColumnInfo(-1, "", "", name, r, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
			}
		}
		string tableName = info.GetTableName();
		string columnName = info.GetColumnName();
		if (table != null)
		{
			tableName = table.GetAlias();
		}
		bool skip = false;
		if (column is EvdeFen.Sql.SqlWildcardColumn)
		{
			try
			{
				// A column flagged as a pseudo column is skipped unless its table's pseudo-column
				// list matches it. A matched pseudo column still reaches the hidden check, so it
				// is skipped if hidden.
				if (StringUtil2.cS(info.GetExtraInfo("IsPseudoColumn"), false) && !IsPseudoColumnMatch(tableName, columnName))
				{
					skip = true;
				}
				else if (info.GetIsHidden())
				{
					skip = true;
				}
			}
			catch (System.Exception ex)
			{
				// skip is still false here because it is only set after a check succeeds, so a
				// column whose check threw is still added.
				error = ex;
			}
		}
		else
		{
			columnName = column.GetAlias();
		}
		if (!skip)
		{
			columns.Q(CreateMetaInfo(columns.a(), info, tableName, columnName));
		}
	}

	/// <summary>
	/// Sets handled[0] only when the condition below holds and otherwise leaves the array as
	/// passed. The array needs at least one element when that condition is true.
	/// </summary>
	public void MapColumnValues(ColumnMetaAnalyzer analyzer, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlColumn column, ProviderException exception, bool[] handled)
	{
		if (allowUnknownColumns && StringUtil2.ch(exception.G(), "COLUMN_NOT_FOUND"))
		{
			handled[0] = true;
		}
	}

	public ColumnInfoCollection GetResults()
	{
		return columns;
	}

	public System.Exception GetError()
	{
		return error;
	}

	/// <summary>
	/// Both branches pass columnAlias twice and keep the info's own table name next to tableAlias.
	/// Extra info goes through CloneExtraInfo. With the override, nullable is forced true and the
	/// key and auto-increment flags are forced false.
	/// </summary>
	private EvdeFen.Sql.MetaInfo CreateMetaInfo(int index, EvdeFen.Sql.ColumnInfo info, string tableAlias, string columnAlias)
	{
		if (nullableOverride)
		{
			return new EvdeFen.Sql.MetaInfo(index, info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), tableAlias, columnAlias, columnAlias, info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), true, info.GetIsReadonly(), false, false, info.GetDescription(), info.GetReference(), EvdeFen.Sql.InfoUtilities.CloneExtraInfo(info));
		}
		return new EvdeFen.Sql.MetaInfo(index, info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), tableAlias, columnAlias, columnAlias, info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), EvdeFen.Sql.InfoUtilities.CloneExtraInfo(info));
		}

		/// <summary>
		/// The first call for a table key fetches its list through PseudoColumnsFor and caches
		/// whatever comes back. Later calls for that key reuse the cached list.
		/// </summary>
		private bool IsPseudoColumnMatch(string tableName, string columnName)
	{
		if (pseudoColumnCache == null)
		{
			pseudoColumnCache = new TypedHashtable<string, ItemList<PseudoColumn>>();
		}
		// A null table name maps to the empty key, but null itself is still passed to
		// PseudoColumnsFor.
		string key = ((tableName != null) ? tableName.ToUpper() : "");
		ItemList<PseudoColumn> pseudoColumns;
		if (pseudoColumnCache.ContainsKey(key))
		{
			pseudoColumns = pseudoColumnCache.Get(key);
		}
		else
		{
			pseudoColumns = SqlMetadataHelpers.PseudoColumnsFor(dataSource, tableName);
			pseudoColumnCache.Put(key, pseudoColumns);
		}
		if (SqlMetadataHelpers.MatchesPseudoColumn(pseudoColumns, columnName))
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Process-wide table from generated id to CacheEntry. Each public method except FindByObject
	/// locks the table itself. Nested locks from Find are fine because C# locks are re-entrant on
	/// the same thread.
	/// </summary>
	internal class ConnectionRegistry
{
	private static TypedHashtable<string, CacheEntry> entries = new TypedHashtable<string, CacheEntry>();

	/// <summary>
	/// An executor gets a single entry, matched by reference. options is stored only when the entry
	/// is first created. A later call with other options returns the existing id and leaves the
	/// entry unchanged.
	/// </summary>
	public static string GetOrRegisterId(SqlStatementExecutor executor, DateValue options)
	{
		lock (entries)
		{
			CacheEntry entry = FindByObject(executor);
			if (entry == null)
			{
				entry = new CacheEntry(executor, options);
				entries.Put(entry.Id, entry);
			}
			return entry.Id;
		}
	}

	/// <summary>
	/// Returns clones, so changes that callers make to IsEnabled or TotalBytes never reach the
	/// registry. A null ownerName places no limit on the owner.
	/// </summary>
	public static CacheEntry[] FindEntries(string ownerName, string id)
	{
		lock (entries)
		{
			ItemList<CacheEntry> result = new ItemList<CacheEntry>();
			if (!StringUtil2.ge(id))
			{
				CacheEntry entry = Find(id);
				if (entry != null && (ownerName == null || StringUtil2.ch(entry.OwnerName, ownerName)))
				{
					result.Add(entry.Clone());
				}
			}
			else
			{
				// In this branch StringUtil2.ge(id) was true, so the id part of the condition
				// below always passes and only the owner test filters entries.
				ItemEnumerator keys = entries.GetKeyReader();
				while (keys.lA())
				{
					CacheEntry current = entries.Get((string)keys.lV());
					if ((ownerName == null || StringUtil2.ch(ownerName, current.OwnerName)) && (StringUtil2.ge(id) || StringUtil2.ch(id, current.Id)))
					{
						result.Add(current.Clone());
					}
				}
			}
			return result.n();
		}
	}

	/// <summary>
	/// Returns false for a null id and for an id that is not registered.
	/// </summary>
	public static bool IsEnabled(string id)
	{
		if (id != null)
		{
			lock (entries)
			{
				CacheEntry entry = Find(id);
				if (entry != null)
				{
					return entry.IsEnabled;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// An unknown id is ignored. New entries start disabled because the public constructor passes
	/// false.
	/// </summary>
	public static void SetEnabled(string id, bool enabled)
	{
		if (id == null)
		{
			return;
		}
		lock (entries)
		{
				CacheEntry entry = Find(id);
				if (entry != null)
				{
					entry.IsEnabled = enabled;
				}
			}
		}

		/// <summary>
		/// Adds bytes to the entry's running total. An unknown or null id is ignored.
		/// </summary>
		public static void AddUsage(string id, long bytes)
	{
		if (id == null)
		{
			return;
		}
		lock (entries)
		{
			CacheEntry entry = Find(id);
			if (entry != null)
			{
				entry.TotalBytes += bytes;
			}
		}
	}

	/// <summary>
	/// Removing an id that is not present does nothing.
	/// </summary>
	public static void Remove(string id)
	{
		lock (entries)
		{
			if (entries.ContainsKey(id))
			{
				entries.Take(id);
			}
		}
	}

	/// <summary>
	/// Takes no lock of its own; GetOrRegisterId calls it while already holding the lock on
	/// entries.
	/// </summary>
	public static CacheEntry FindByObject(SqlStatementExecutor executor)
	{
		ItemEnumerator keys = entries.GetKeyReader();
		while (keys.lA())
		{
			CacheEntry entry = entries.Get((string)keys.lV());
			if (object.ReferenceEquals(executor, entry.GetOwner()))
			{
				return entry;
			}
		}
		return null;
	}

	private static CacheEntry Find(string id)
	{
		lock (entries)
		{
			if (entries.ContainsKey(id))
			{
				return entries.Get(id);
			}
			return null;
		}
	}
}

/// <summary>
/// IsEnabled and TotalBytes are the only mutable fields; the registry changes them while holding
/// its lock.
/// </summary>
internal class CacheEntry
{
	public readonly string Id;

	public readonly string OwnerName;

	public readonly string OriginalName;

	public readonly DateValue Options;

	public bool IsEnabled;

	public long TotalBytes;

	/// <summary>
	/// Compared by reference in FindByObject.
	/// </summary>
	private readonly object owner;

	/// <summary>
	/// Gives a fresh GUID id, starts disabled with zero bytes, and reads the owner and original
	/// names from the executor once, at creation.
	/// </summary>
	public CacheEntry(SqlStatementExecutor executor, DateValue options)
		: this(executor, executor.O().vF(), executor.Parser.GetOriginal(), NewId(), options, false, 0L)
	{
	}

	private CacheEntry(object owner, string ownerName, string originalName, string id, DateValue options, bool isEnabled, long totalBytes)
	{
		this.owner = owner;
		Id = id;
		Options = options;
		IsEnabled = isEnabled;
		TotalBytes = totalBytes;
		OwnerName = ownerName;
		OriginalName = originalName;
	}

	public object GetOwner()
	{
		return owner;
	}

	/// <summary>
	/// Copies field values but shares the owner and Options references with the original.
	/// </summary>
	public CacheEntry Clone()
	{
		return new CacheEntry(owner, OwnerName, OriginalName, Id, Options, IsEnabled, TotalBytes);
	}

	private static string NewId()
	{
		return System.Guid.NewGuid().ToString();
	}
}

/// <summary>
/// Methods that return a value throw ProviderException when there is no next data access. Void
/// methods do nothing in that case, except Connect and TestConnection, which still authenticate.
/// </summary>
internal sealed class ForwardingDataAccess : OAuthManager, EvdeFen.Sql.IDataAccess
{
	private EvdeFen.Sql.IDataAccess inner;

	public ForwardingDataAccess(EvdeFen.Sql.IDataConnection connection, EvdeFen.Sql.IDataAccess next)
		: base(connection)
	{
		inner = next;
	}

	public bool GetAutoCommit()
	{
		if (inner != null)
		{
			return inner.GetAutoCommit();
		}
		throw new ProviderException("", ErrorFactory2.b("Feature is not supported.", System.Array.Empty<object>()));
	}

	public void SetAutoCommit(bool value)
	{
		if (inner != null)
		{
			inner.SetAutoCommit(value);
		}
	}

	public void BeginTransaction()
	{
		if (inner != null)
		{
			inner.BeginTransaction();
		}
	}

	public void CommitTransaction()
	{
		if (inner != null)
		{
			inner.CommitTransaction();
		}
	}

	public void RollbackTransaction()
	{
		if (inner != null)
		{
			inner.RollbackTransaction();
		}
	}

	/// <summary>
	/// May return null when the wrapper was built without a next data access.
	/// </summary>
	public EvdeFen.Sql.IDataAccess GetNext()
	{
		return inner;
	}

	public int GetIsolationLevel()
	{
		if (inner != null)
		{
			return inner.GetIsolationLevel();
		}
		throw new ProviderException("", ErrorFactory2.b("Feature is not supported.", System.Array.Empty<object>()));
	}

	public void SetIsolationLevel(int level)
	{
		if (inner != null)
		{
			inner.SetIsolationLevel(level);
		}
	}

	public void CancelQuery(EvdeFen.Sql.IDataStatement statement)
	{
		if (inner != null)
		{
			inner.CancelQuery(statement);
		}
	}

	/// <summary>
	/// Unlike the other operations, Reset is not passed on to the next data access.
	/// </summary>
	public void Reset()
	{
	}

	public EvdeFen.Sql.CatalogInfo[] GetCatalogs()
	{
		if (inner != null)
		{
			return inner.GetCatalogs();
		}
		throw new ProviderException("", ErrorFactory2.b("Feature is not supported.", System.Array.Empty<object>()));
	}

	public EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
	{
		if (inner != null)
		{
			return inner.GetSchemas(catalog);
		}
		throw new ProviderException("", ErrorFactory2.b("Feature is not supported.", System.Array.Empty<object>()));
	}

	public EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
	{
		if (inner != null)
		{
			return inner.GetTables(catalog, schema, table, tableTypes);
		}
		throw new ProviderException("", ErrorFactory2.b("Feature is not supported.", System.Array.Empty<object>()));
	}

	public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
	{
		if (inner != null)
		{
			return inner.GetColumns(catalog, schema, table);
		}
		throw new ProviderException("", ErrorFactory2.b("Feature is not supported.", System.Array.Empty<object>()));
	}

	public EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
	{
		if (inner != null)
		{
			return inner.GetPrimaryKeys(catalog, schema, table);
		}
		throw new ProviderException("", ErrorFactory2.b("Feature is not supported.", System.Array.Empty<object>()));
	}

	public EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int mode)
	{
		if (inner != null)
		{
			return inner.GetForeignKeys(catalog, schema, table, mode);
		}
		throw new ProviderException("", ErrorFactory2.b("Feature is not supported.", System.Array.Empty<object>()));
	}

	public EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string table)
	{
		if (inner != null)
		{
			return inner.GetIndexes(catalog, schema, table);
		}
		throw new ProviderException("", ErrorFactory2.b("Feature is not supported.", System.Array.Empty<object>()));
	}

	public EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure)
	{
		if (inner != null)
		{
			return inner.GetProcedures(catalog, schema, procedure);
		}
		throw new ProviderException("", ErrorFactory2.b("Feature is not supported.", System.Array.Empty<object>()));
	}

	public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
	{
		if (inner != null)
		{
			return inner.GetProcedureParameters(catalog, schema, procedure);
		}
		throw new ProviderException("", ErrorFactory2.b("Feature is not supported.", System.Array.Empty<object>()));
	}

	public EvdeFen.Sql.IDataStatement CreateStatement(EvdeFen.Sql.SQLQuery query)
	{
		if (inner != null)
		{
			return inner.CreateStatement(query);
		}
		throw new ProviderException("", ErrorFactory2.b("Feature is not supported.", System.Array.Empty<object>()));
	}

	public EvdeFen.Sql.PreparedResult PrepareQuery(EvdeFen.Sql.IDataStatement statement)
	{
		if (inner != null)
		{
			return inner.PrepareQuery(statement);
		}
		throw new ProviderException("", ErrorFactory2.b("Feature is not supported.", System.Array.Empty<object>()));
	}

	public EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.QueryParameterCollection parameters, int options)
	{
		if (inner != null)
		{
			return inner.ExecuteQuery(statement, parameters, options);
		}
		throw new ProviderException("", ErrorFactory2.b("Feature is not supported.", System.Array.Empty<object>()));
	}

	public void TestConnection()
	{
		// Authentication runs before the connection test and even when there is no next data
		// access.
		Authenticate(ExecuteFlags.TestOnly);
		try
		{
			if (inner != null)
			{
				inner.TestConnection();
			}
		}
		catch (ProviderException ex)
		{
			// When the token has expired under an OAuth mode, this marks the token as about to
			// expire and tries once more. An error from that second try is passed to the caller.
			if (StringUtil2.QP(ex, typeof(ExpiredTokenException)) && GetOAuthMode() != 0)
			{
				Connection.a("oauthexpiresin", "1");
				Authenticate(ExecuteFlags.TestOnly);
				if (inner != null)
				{
					inner.TestConnection();
				}
				return;
			}
			// Other provider exceptions, and expired tokens when the OAuth mode is 0, are rethrown
			// with their original stack trace.
			throw;
		}
	}

	public void Connect()
	{
		// If authentication throws, the next data access is never asked to connect.
		EnsureAuthenticated();
		if (inner != null)
		{
			inner.Connect();
		}
	}

	public void Disconnect()
	{
		if (inner != null)
		{
			inner.Disconnect();
		}
	}
}
}
