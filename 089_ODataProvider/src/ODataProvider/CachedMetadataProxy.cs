/*
 * Answers metadata lookups (catalogs, schemas, tables, columns, indexes, procedures, functions and
 * their parameters) from a MetadataCacheBase when it can, and from a wrapped IDataAccess when it
 * can't. The constructor reads one on/off switch per kind of lookup, and a lookup whose switch is
 * off goes straight to the wrapped source. Connect must build the store before any lookup whose
 * switch is on, and Close hands the store back. Each such lookup reads the store in up to three
 * stages: directly, then under a per-kind lock object, then under a shared ROOT lock object. If
 * all three miss, it fetches live, inserts the result and returns it. Table and column lookups can
 * widen the live fetch to the whole source when the QueryFullMetadata option names them, then
 * narrow the answer with local filters.
 */
using System;
using EvdeFen.Sql;
using System.Threading;

namespace ODataProvider
{
	/// <summary>
	/// Both constructor arguments also go to the ProxyIDataAccess base; only the metadata lookups,
	/// Connect and Close are overridden here.
	/// </summary>
	class CachedMetadataProxy : ProxyIDataAccess
	{

	/// <summary>
	/// Source of logging, DbOptions, connection properties and type lookups, and the argument
	/// handed to the store factory in Connect.
	/// </summary>
	private IDataConnection2 connection;

	/// <summary>
	/// Null until Connect succeeds. Every cached path calls methods on it without a null check, so
	/// Connect has to run before any lookup whose switch is on.
	/// </summary>
	private MetadataCacheBase metadataStore;

	/// <summary>
	/// Live source used for every cache miss and for every kind whose switch is off.
	/// </summary>
	private IDataAccess innerDataAccess;

	/// <summary>
	/// Taken from the connection in Connect and possibly null; ClassifyTableKind compares against
	/// "TABLE" instead when it is null.
	/// </summary>
	private ITableTypeExtension tableTypeExtension;

	/// <summary>
	/// Computed once in the constructor, so later changes to properties or options don't reach this
	/// instance. The flag names don't match their kinds; LoadCacheFlags shows which setting feeds
	/// which flag.
	/// </summary>
	private ConnectionFlags cacheFlags;

	public CachedMetadataProxy(IDataConnection2 proxyDataContext, IDataAccess wrapDataAccess) : base(proxyDataContext, wrapDataAccess)
	{
		this.connection = proxyDataContext;
		this.innerDataAccess = wrapDataAccess;
		this.cacheFlags = CachedMetadataProxy.LoadCacheFlags(proxyDataContext);
	}

	/// <summary>
	/// Gated by UseCache, which holds the schema caching setting. Stage one runs only when
	/// HasCapability finds the Bounds.One bit in the store's mask. A MetadataException from that
	/// direct read is handed to RecoverCatalogs. A null from either call drops through to the
	/// locked stages.
	/// </summary>
	public override CatalogInfo[] GetCatalogs()
	{
		if (!this.cacheFlags.UseCache)
		{
			return this.innerDataAccess.GetCatalogs();
		}
		MetadataCacheBase cache = this.metadataStore;
		CatalogInfo[] array = null;
		if (CachedMetadataProxy.HasCapability(cache, Bounds.One))
		{
			try
			{
				array = cache.OOF();
			}
			catch (MetadataException)
			{
				array = this.RecoverCatalogs();
			}
			if (array != null)
			{
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved catalog from MetaCache Success: {0} results", new object[]
				{
					array.Length
				}), Array.Empty<object>());
				return array;
			}
		}
		// Stage two re-reads while holding the CATALOG lock object and ignores a
		// MetadataException, which just leads on to stage three. Passing flag by ref to
		// Monitor.Enter lets the finally call Exit only when the lock was really taken.
		object obj = cache.bq("CATALOG", null, null, null);
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			try
			{
				array = cache.OOF();
			}
			catch (MetadataException)
			{
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
		if (array != null)
		{
			this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved catalog from MetaCache Success: {0} results", new object[]
			{
				array.Length
			}), Array.Empty<object>());
			return array;
		}
		// Stage three holds the ROOT lock object across the re-read, the live fetch and the
		// insert. A caller that waited on the same object therefore re-reads first and can return
		// what an earlier holder stored, without a second live call.
		obj = cache.bq("ROOT", null, null, null);
		flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			bool flag2 = false;
			try
			{
				array = cache.OOF();
			}
			catch (MetadataException)
			{
				// Records that the store threw rather than merely missing. Only in that case does
				// Va run before the insert below.
				flag2 = true;
			}
			if (array != null)
			{
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved catalog from MetaCache Success: {0} results", new object[]
				{
					array.Length
				}), Array.Empty<object>());
				return array;
			}
			// A null from the source is still inserted and returned; the count in the log then
			// reads 0.
			array = this.innerDataAccess.GetCatalogs();
			this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved catalog from LiveServer Success: {0} results", new object[]
			{
				(array == null) ? 0 : array.Length
			}), Array.Empty<object>());
			// The insert takes a second lock object from bc while ROOT is still held. Va gets the
			// parent and child kind names ROOT and CATALOG.
			lock (cache.bc("CATALOG", null, null, null))
			{
				if (flag2)
				{
					cache.Va(null, null, null, "ROOT", "CATALOG");
				}
				cache.Ora(array);
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Inserted catalog into MetaCache Success: {0} results", new object[]
				{
					(array == null) ? 0 : array.Length
				}), Array.Empty<object>());
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
		return array;
	}

	/// <summary>
	/// Gated by IgnoreCase, which LoadCacheFlags sets to the same schema setting as UseCache. The
	/// catalog name is the only key and may be null; it is logged as &lt;NULL&gt; then.
	/// </summary>
	public override SchemaInfo[] GetSchemas(string text)
	{
		if (!this.cacheFlags.IgnoreCase)
		{
			return this.innerDataAccess.GetSchemas(text);
		}
		MetadataCacheBase cache = this.metadataStore;
		SchemaInfo[] array = null;
		if (CachedMetadataProxy.HasCapability(cache, Bounds.One))
		{
			try
			{
				array = cache.OOz(text);
			}
			catch (MetadataException)
			{
				array = this.RecoverSchemas(text);
			}
			if (array != null)
			{
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text == null) ? "<NULL>" : text,
					array.Length
				}), Array.Empty<object>());
				return array;
			}
		}
		// The lock object is keyed by kind and catalog name, so requests for different catalogs
		// take different objects in stage two.
		object obj = cache.bq("SCHEMA", text, null, null);
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			try
			{
				array = cache.OOz(text);
			}
			catch (MetadataException)
			{
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
		if (array != null)
		{
			this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[]
			{
				(text == null) ? "<NULL>" : text,
				array.Length
			}), Array.Empty<object>());
			return array;
		}
		obj = cache.bq("ROOT", null, null, null);
		flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			bool flag2 = false;
			try
			{
				array = cache.OOz(text);
			}
			catch (MetadataException)
			{
				flag2 = true;
			}
			if (array != null)
			{
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text == null) ? "<NULL>" : text,
					array.Length
				}), Array.Empty<object>());
				return array;
			}
			array = this.innerDataAccess.GetSchemas(text);
			this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved schema from LiveServer: [{0}] Success: {1} results", new object[]
			{
				(text == null) ? "<NULL>" : text,
				(array == null) ? 0 : array.Length
			}), Array.Empty<object>());
			// Va pairs CATALOG with SCHEMA and is keyed on the catalog name. IY stores the live
			// array even when it is null.
			lock (cache.bc("SCHEMA", text, null, null))
			{
				if (flag2)
				{
					cache.Va(text, null, null, "CATALOG", "SCHEMA");
				}
				cache.IY(text, array);
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Inserted schema into MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text == null) ? "<NULL>" : text,
					(array == null) ? 0 : array.Length
				}), Array.Empty<object>());
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
		return array;
	}

	/// <summary>
	/// Gated by AllowNulls, which holds the table caching setting. array lists the requested table
	/// types, and null means every type.
	/// </summary>
	public override TableInfo[] GetTables(string text, string text2, string text3, string[] array)
	{
		if (!this.cacheFlags.AllowNulls)
		{
			return this.innerDataAccess.GetTables(text, text2, text3, array);
		}
		// Picks the type filter (array2) used for store reads and live fetches. It is null when
		// every type is wanted or when QueryFullMetadata names both Tables and Views. It is the
		// caller's own array when that array holds exactly one type, and null again for several
		// types. Example: {"TABLE","VIEW"} gives null, so one entry covering all types is read or
		// fetched, and FilterByTableType then keeps only those two types.
		string[] array2;
		if (array == null || (this.IsFullMetadataQueried("Tables") && this.IsFullMetadataQueried("Views")))
		{
			array2 = null;
		}
		else if (array.Length == 1)
		{
			array2 = array;
		}
		else
		{
			array2 = null;
		}
		MetadataCacheBase cache = this.metadataStore;
		TableInfo[] array3 = null;
		if (CachedMetadataProxy.HasCapability(cache, Bounds.One))
		{
			try
			{
				array3 = cache.bO(text, text2, text3, array2);
			}
			catch (MetadataException)
			{
				array3 = this.RecoverTables(text, text2, text3, array2);
			}
			if (array3 != null)
			{
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					(array2 == null) ? "<NULL>" : array2[0],
					array3.Length
				}), Array.Empty<object>());
				// array2 can differ from array only when array is non-null and was widened to
				// null, which is when a local type filter is needed. When both are the same array,
				// or both are null, the rows already match the request.
				if (array2 != array)
				{
					return this.FilterByTableType(array3, array);
				}
				return array3;
			}
		}
		object obj = cache.bq("TABLE", text, text2, text3);
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			try
			{
				array3 = cache.bO(text, text2, text3, array2);
			}
			catch (MetadataException)
			{
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
		if (array3 != null)
		{
			this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
			{
				(text3 == null) ? "<NULL>" : text3,
				(array2 == null) ? "<NULL>" : array2[0],
				array3.Length
			}), Array.Empty<object>());
			if (array2 != array)
			{
				return this.FilterByTableType(array3, array);
			}
			return array3;
		}
		obj = cache.bq("ROOT", null, null, null);
		flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			bool flag2 = false;
			try
			{
				array3 = cache.bO(text, text2, text3, array2);
			}
			catch (MetadataException)
			{
				flag2 = true;
			}
			if (array3 != null)
			{
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					(array2 == null) ? "<NULL>" : array2[0],
					array3.Length
				}), Array.Empty<object>());
				if (array2 != array)
				{
					return this.FilterByTableType(array3, array);
				}
				return array3;
			}
			// Live-fetch keys. The table name goes to the source only when
			// SupportsMetadataTableExactFilter is true in the app config or a PseudoTableProvider
			// is set. Otherwise text6 stays null and every table of the catalog and schema is
			// fetched. Example: text3 "Orders" with neither setting fetches the whole schema.
			string text4 = text;
			string text5 = text2;
			string text6 = null;
			bool config = AppConfig.i.GetConfigAsBoolean(DbOptions.SupportsMetadataTableExactFilter, false);
			bool flag3 = AppConfig.i.GetConfigAsObject(DbOptions.PseudoTableProvider) != null;
			if (config || flag3)
			{
				text6 = text3;
			}
			// If ShouldQueryAllTables agrees, catalog and schema are dropped as well, so the fetch
			// covers the whole source.
			if (this.ShouldQueryAllTables(array))
			{
				text4 = null;
				text5 = null;
				text6 = null;
			}
			array3 = this.innerDataAccess.GetTables(text4, text5, text6, array2);
			// The log still shows the caller's table name, but Va, which pairs SCHEMA with TABLE,
			// and VO get the widened keys text4 to text6 together with array2.
			lock (cache.bc("TABLE", text, text2, text3))
			{
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved table schema from LiveServer: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					(array2 == null) ? "<NULL>" : array2[0],
					(array3 == null) ? 0 : array3.Length
				}), Array.Empty<object>());
				if (flag2)
				{
					cache.Va(text4, text5, text6, "SCHEMA", "TABLE");
				}
				cache.VO(text4, text5, text6, array2, array3);
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Inserted table schema into MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					(array2 == null) ? "<NULL>" : array2[0],
					(array3 == null) ? 0 : array3.Length
				}), Array.Empty<object>());
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
		// Reached only after a live fetch; the same widened-type check applies to the fetched
		// rows.
		if (array2 != array)
		{
			return this.FilterByTableType(array3, array);
		}
		return array3;
	}

	/// <summary>
	/// Gated by Cached, which holds the column caching setting. text4 is an optional column name.
	/// The store is read per table, so every cache hit applies the name filter locally.
	/// </summary>
	public override ColumnInfo[] GetColumns(string text, string text2, string text3, string text4)
	{
		if (!this.cacheFlags.Cached)
		{
			return this.innerDataAccess.GetColumns(text, text2, text3, text4);
		}
		MetadataCacheBase cache = this.metadataStore;
		ColumnInfo[] array = null;
		if (CachedMetadataProxy.HasCapability(cache, Bounds.One))
		{
			try
			{
				array = cache.Jc(text, text2, text3);
			}
			catch (MetadataException)
			{
				array = this.RecoverColumns(text, text2, text3, text4);
			}
			if (array != null)
			{
				if (!StringUtil.Nm(text4))
				{
					array = this.FilterByColumnName(array, text4);
				}
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					array.Length
				}), Array.Empty<object>());
				return array;
			}
		}
		object obj = cache.bq("COLUMNS", text, text2, text3);
		// Read before the locked stages. When QueryFullMetadata names Columns, a miss fetches
		// every column in the source in one call.
		bool flag = this.IsFullMetadataQueried("Columns");
		object obj2 = obj;
		bool flag2 = false;
		try
		{
			Monitor.Enter(obj2, ref flag2);
			try
			{
				array = cache.Jc(text, text2, text3);
			}
			catch (MetadataException)
			{
			}
		}
		finally
		{
			if (flag2)
			{
				Monitor.Exit(obj2);
			}
		}
		if (array != null)
		{
			if (!StringUtil.Nm(text4))
			{
				array = this.FilterByColumnName(array, text4);
			}
			this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results", new object[]
			{
				(text3 == null) ? "<NULL>" : text3,
				array.Length
			}), Array.Empty<object>());
			return array;
		}
		obj2 = cache.bq("ROOT", null, null, null);
		flag2 = false;
		try
		{
			Monitor.Enter(obj2, ref flag2);
			bool flag3 = false;
			try
			{
				array = cache.Jc(text, text2, text3);
			}
			catch (MetadataException)
			{
				flag3 = true;
			}
			if (array != null)
			{
				if (!StringUtil.Nm(text4))
				{
					array = this.FilterByColumnName(array, text4);
				}
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					array.Length
				}), Array.Empty<object>());
				return array;
			}
			// In full-metadata mode the live call drops all three keys and the column name.
			// Otherwise the caller's keys and column name go to the source as given.
			string text5 = text;
			string text6 = text2;
			string text7 = text3;
			if (flag)
			{
				text5 = null;
				text6 = null;
				text7 = null;
			}
			array = this.innerDataAccess.GetColumns(text5, text6, text7, flag ? null : text4);
			// A fetch narrowed by column name comes back without being stored. Neither bG nor Jc
			// takes a column name, so storing this subset under the table keys would make it stand
			// for the whole table.
			if (!flag && !StringUtil.Nm(text4))
			{
				return array;
			}
			this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved column schema from LiveServer: [{0}] Success: {1} results", new object[]
			{
				(text3 == null) ? "<NULL>" : text3,
				(array == null) ? 0 : array.Length
			}), Array.Empty<object>());
			// Va pairs TABLE with COLUMNS. In full-metadata mode the insert is made with null
			// keys.
			lock (cache.bc("COLUMNS", text, text2, text3))
			{
				if (flag3)
				{
					cache.Va(text5, text6, text7, "TABLE", "COLUMNS");
				}
				cache.bG(text5, text6, text7, array);
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Inserted column schema into MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text5 == null) ? "<NULL>" : text5,
					(array == null) ? 0 : array.Length
				}), Array.Empty<object>());
			}
		}
		finally
		{
			if (flag2)
			{
				Monitor.Exit(obj2);
			}
		}
		// Runs after ROOT is released. Re-reading with the caller's own keys picks out one table's
		// columns from the full set, then the name filter applies. Example: asking for column "ID"
		// of one table fetches and stores every column, re-reads that table and keeps the entries
		// that match "ID".
		if (flag)
		{
			array = cache.Jc(text, text2, text3);
			if (!StringUtil.Nm(text4))
			{
				array = this.FilterByColumnName(array, text4);
			}
		}
		return array;
	}

	/// <summary>
	/// Gated by Locked, which holds the index caching setting. It keys on catalog, schema and
	/// table, and a stage-three insert pairs TABLE with INDEXES in Va.
	/// </summary>
	public override IndexInfo[] GetIndexes(string text, string text2, string text3)
	{
		if (!this.cacheFlags.Locked)
		{
			return this.innerDataAccess.GetIndexes(text, text2, text3);
		}
		MetadataCacheBase cache = this.metadataStore;
		IndexInfo[] array = null;
		if (CachedMetadataProxy.HasCapability(cache, Bounds.One))
		{
			try
			{
				array = cache.JL(text, text2, text3);
			}
			catch (MetadataException)
			{
				array = this.RecoverIndexes(text, text2, text3);
			}
			if (array != null)
			{
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					array.Length
				}), Array.Empty<object>());
				return array;
			}
		}
		object obj = cache.bq("INDEXES", text, text2, text3);
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			try
			{
				array = cache.JL(text, text2, text3);
			}
			catch (MetadataException)
			{
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
		if (array != null)
		{
			this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", new object[]
			{
				(text3 == null) ? "<NULL>" : text3,
				array.Length
			}), Array.Empty<object>());
			return array;
		}
		obj = cache.bq("ROOT", null, null, null);
		flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			bool flag2 = false;
			try
			{
				array = cache.JL(text, text2, text3);
			}
			catch (MetadataException)
			{
				flag2 = true;
			}
			if (array != null)
			{
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					array.Length
				}), Array.Empty<object>());
				return array;
			}
			// Indexes get no full-metadata widening: the caller's three keys go unchanged to the
			// source and to bM.
			array = this.innerDataAccess.GetIndexes(text, text2, text3);
			this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved indexes schema from LiveServer: [{0}] Success: {1} results", new object[]
			{
				(text3 == null) ? "<NULL>" : text3,
				(array == null) ? 0 : array.Length
			}), Array.Empty<object>());
			lock (cache.bc("INDEXES", text, text2, text3))
			{
				if (flag2)
				{
					cache.Va(text, text2, text3, "TABLE", "INDEXES");
				}
				cache.bM(text, text2, text3, array);
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Inserted indexes schema into MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					(array == null) ? 0 : array.Length
				}), Array.Empty<object>());
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
		return array;
	}

	/// <summary>
	/// Gated by Verbose, which holds the procedure caching setting. Lock objects are keyed by
	/// PROCEDURE, and Va pairs SCHEMA with PROCEDURE.
	/// </summary>
	public override SpInfo[] GetProcedures(string text, string text2, string text3)
	{
		if (!this.cacheFlags.Verbose)
		{
			return this.innerDataAccess.GetProcedures(text, text2, text3);
		}
		MetadataCacheBase cache = this.metadataStore;
		SpInfo[] array = null;
		if (CachedMetadataProxy.HasCapability(cache, Bounds.One))
		{
			try
			{
				array = cache.JJ(text, text2, text3);
			}
			catch (MetadataException)
			{
				array = this.RecoverProcedures(text, text2, text3);
			}
			if (array != null)
			{
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					array.Length
				}), Array.Empty<object>());
				return array;
			}
		}
		object obj = cache.bq("PROCEDURE", text, text2, text3);
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			try
			{
				array = cache.JJ(text, text2, text3);
			}
			catch (MetadataException)
			{
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
		if (array != null)
		{
			this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", new object[]
			{
				(text3 == null) ? "<NULL>" : text3,
				array.Length
			}), Array.Empty<object>());
			return array;
		}
		obj = cache.bq("ROOT", null, null, null);
		flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			bool flag2 = false;
			try
			{
				array = cache.JJ(text, text2, text3);
			}
			catch (MetadataException)
			{
				flag2 = true;
			}
			if (array != null)
			{
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					array.Length
				}), Array.Empty<object>());
				return array;
			}
			// The live fetch and the bV insert both use the caller's keys unchanged.
			array = this.innerDataAccess.GetProcedures(text, text2, text3);
			this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved procedure schema from LiveServer: [{0}] Success: {1} results", new object[]
			{
				(text3 == null) ? "<NULL>" : text3,
				(array == null) ? 0 : array.Length
			}), Array.Empty<object>());
			lock (cache.bc("PROCEDURE", text, text2, text3))
			{
				if (flag2)
				{
					cache.Va(text, text2, text3, "SCHEMA", "PROCEDURE");
				}
				cache.bV(text, text2, text3, array);
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Inserted procedure schema into MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					(array == null) ? 0 : array.Length
				}), Array.Empty<object>());
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
		return array;
	}

	/// <summary>
	/// Gated by Sorted, which holds the procedure-parameter caching setting. The kind name is
	/// PARAMETERS, with PROCEDURE as its parent in Va.
	/// </summary>
	public override SpParameterInfo[] GetProcedureParameters(string text, string text2, string text3)
	{
		if (!this.cacheFlags.Sorted)
		{
			return this.innerDataAccess.GetProcedureParameters(text, text2, text3);
		}
		MetadataCacheBase cache = this.metadataStore;
		SpParameterInfo[] array = null;
		if (CachedMetadataProxy.HasCapability(cache, Bounds.One))
		{
			try
			{
				array = cache.Je(text, text2, text3);
			}
			catch (MetadataException)
			{
				array = this.RecoverProcedureParameters(text, text2, text3);
			}
			if (array != null)
			{
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					array.Length
				}), Array.Empty<object>());
				return array;
			}
		}
		object obj = cache.bq("PARAMETERS", text, text2, text3);
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			try
			{
				array = cache.Je(text, text2, text3);
			}
			catch (MetadataException)
			{
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
		if (array != null)
		{
			this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
			{
				(text3 == null) ? "<NULL>" : text3,
				array.Length
			}), Array.Empty<object>());
			return array;
		}
		obj = cache.bq("ROOT", null, null, null);
		flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			bool flag2 = false;
			try
			{
				array = cache.Je(text, text2, text3);
			}
			catch (MetadataException)
			{
				flag2 = true;
			}
			if (array != null)
			{
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					array.Length
				}), Array.Empty<object>());
				return array;
			}
			array = this.innerDataAccess.GetProcedureParameters(text, text2, text3);
			this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved procedure parameters schema from LiveServer: [{0}] Success: {1} results", new object[]
			{
				(text3 == null) ? "<NULL>" : text3,
				(array == null) ? 0 : array.Length
			}), Array.Empty<object>());
			lock (cache.bc("PARAMETERS", text, text2, text3))
			{
				if (flag2)
				{
					cache.Va(text, text2, text3, "PROCEDURE", "PARAMETERS");
				}
				cache.bb(text, text2, text3, array);
				// This insert message is logged with level 1, while the other messages here use
				// level 2.
				this.connection.ExecuteWithArgs(1, LogModules.vc, LogMessages.Format("Inserted procedure parameters schema into MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					(array == null) ? 0 : array.Length
				}), Array.Empty<object>());
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
		return array;
	}

	/// <summary>
	/// Gated by Strict, which holds the function caching setting. The kind name is FUNCTION, with
	/// SCHEMA as its parent in Va.
	/// </summary>
	public override SpInfo[] GetFunctions(string text, string text2, string text3)
	{
		if (!this.cacheFlags.Strict)
		{
			return this.innerDataAccess.GetFunctions(text, text2, text3);
		}
		MetadataCacheBase cache = this.metadataStore;
		SpInfo[] array = null;
		if (CachedMetadataProxy.HasCapability(cache, Bounds.One))
		{
			try
			{
				array = cache.Jq(text, text2, text3);
			}
			catch (MetadataException)
			{
				array = this.RecoverFunctions(text, text2, text3);
			}
			if (array != null)
			{
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved function schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					array.Length
				}), Array.Empty<object>());
				return array;
			}
		}
		object obj = cache.bq("FUNCTION", text, text2, text3);
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			try
			{
				array = cache.Jq(text, text2, text3);
			}
			catch (MetadataException)
			{
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
		if (array != null)
		{
			this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved function schema from MetaCache: [{0}] Success: {1} results", new object[]
			{
				(text3 == null) ? "<NULL>" : text3,
				array.Length
			}), Array.Empty<object>());
			return array;
		}
		obj = cache.bq("ROOT", null, null, null);
		flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			bool flag2 = false;
			try
			{
				array = cache.Jq(text, text2, text3);
			}
			catch (MetadataException)
			{
				flag2 = true;
			}
			if (array != null)
			{
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved function schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					array.Length
				}), Array.Empty<object>());
				return array;
			}
			array = this.innerDataAccess.GetFunctions(text, text2, text3);
			this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved function schema from LiveServer: [{0}] Success: {1} results", new object[]
			{
				(text3 == null) ? "<NULL>" : text3,
				(array == null) ? 0 : array.Length
			}), Array.Empty<object>());
			lock (cache.bc("FUNCTION", text, text2, text3))
			{
				if (flag2)
				{
					cache.Va(text, text2, text3, "SCHEMA", "FUNCTION");
				}
				cache.bU(text, text2, text3, array);
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Inserted function schema into MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					(array == null) ? 0 : array.Length
				}), Array.Empty<object>());
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
		return array;
	}

	/// <summary>
	/// Gated by Enabled, which holds the function-parameter caching setting. The kind name is
	/// FUNC_PARAMETERS, with FUNCTION as its parent in Va.
	/// </summary>
	public override SpParameterInfo[] GetFunctionParameters(string text, string text2, string text3)
	{
		if (!this.cacheFlags.Enabled)
		{
			return this.innerDataAccess.GetFunctionParameters(text, text2, text3);
		}
		MetadataCacheBase cache = this.metadataStore;
		SpParameterInfo[] array = null;
		if (CachedMetadataProxy.HasCapability(cache, Bounds.One))
		{
			try
			{
				array = cache.Jh(text, text2, text3);
			}
			catch (MetadataException)
			{
				array = this.RecoverFunctionParameters(text, text2, text3);
			}
			if (array != null)
			{
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved function parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					array.Length
				}), Array.Empty<object>());
				return array;
			}
		}
		object obj = cache.bq("FUNC_PARAMETERS", text, text2, text3);
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			try
			{
				array = cache.Jh(text, text2, text3);
			}
			catch (MetadataException)
			{
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
		if (array != null)
		{
			this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved function parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
			{
				(text3 == null) ? "<NULL>" : text3,
				array.Length
			}), Array.Empty<object>());
			return array;
		}
		obj = cache.bq("ROOT", null, null, null);
		flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			bool flag2 = false;
			try
			{
				array = cache.Jh(text, text2, text3);
			}
			catch (MetadataException)
			{
				flag2 = true;
			}
			if (array != null)
			{
				this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved function parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					array.Length
				}), Array.Empty<object>());
				return array;
			}
			array = this.innerDataAccess.GetFunctionParameters(text, text2, text3);
			this.connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Retrieved function parameters schema from LiveServer: [{0}] Success: {1} results", new object[]
			{
				(text3 == null) ? "<NULL>" : text3,
				(array == null) ? 0 : array.Length
			}), Array.Empty<object>());
			lock (cache.bc("FUNC_PARAMETERS", text, text2, text3))
			{
				if (flag2)
				{
					cache.Va(text, text2, text3, "FUNCTION", "FUNC_PARAMETERS");
				}
				cache.bF(text, text2, text3, array);
				// Like the procedure-parameter insert, this message uses level 1.
				this.connection.ExecuteWithArgs(1, LogModules.vc, LogMessages.Format("Inserted function parameters schema into MetaCache: [{0}] Success: {1} results", new object[]
				{
					(text3 == null) ? "<NULL>" : text3,
					(array == null) ? 0 : array.Length
				}), Array.Empty<object>());
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
		return array;
	}

	/// <summary>
	/// Needs a wrapped source; without one it throws ConnectorException and the store stays null.
	/// Any failure while reading the table-type extension, building the store through
	/// MetadataStoreFactory or calling OOU is logged if a logger exists. It is then rethrown as a
	/// plain Exception that wraps the original.
	/// </summary>
	public override void Connect()
	{
		if (this.innerDataAccess != null)
		{
			try
			{
				this.tableTypeExtension = (ITableTypeExtension)this.connection.GetTypeValue(typeof(ITableTypeExtension));
				// OOU runs once, right after the store is built and before Connect returns, so the
				// lookups only ever see a store that has been through it.
				this.metadataStore = new MetadataStoreFactory().u(this.connection);
				this.metadataStore.OOU();
				return;
			}
			catch (Exception ex)
			{
				ILogger logger = this.connection.GetLogger();
				if (logger != null)
				{
					logger.Log(1, (ILogModule)LogModules.vS.C("MetadataCacheContext"), StringUtil.CJ(ex), Array.Empty<object>());
				}
				throw new Exception(StringUtil.CJ(ex), ex);
			}
		}
		throw new ConnectorException("MetadataCacheContext", "There is no source DataContext!");
	}

	/// <summary>
	/// Does nothing when Connect never created a store; otherwise it calls OOG. The field keeps its
	/// reference afterwards.
	/// </summary>
	public override void Close()
	{
		if (this.metadataStore != null)
		{
			this.metadataStore.OOG();
		}
	}

	/// <summary>
	/// The schema setting feeds both UseCache and IgnoreCase. The table setting feeds both
	/// IncludeViews and AllowNulls. Each of the other six kinds feeds one flag. Each setting is
	/// looked up once per call.
	/// </summary>
	public static ConnectionFlags LoadCacheFlags(IDataConnection2 dataConnection)
	{
		bool schemas = CachedMetadataProxy.IsCachingEnabled(CacheKind.Schemas, dataConnection);
		bool tables = CachedMetadataProxy.IsCachingEnabled(CacheKind.Tables, dataConnection);
		return new ConnectionFlags
		{
			UseCache = schemas,
			IgnoreCase = schemas,
			IncludeViews = tables,
			AllowNulls = tables,
			Cached = CachedMetadataProxy.IsCachingEnabled(CacheKind.Columns, dataConnection),
			Verbose = CachedMetadataProxy.IsCachingEnabled(CacheKind.Procedures, dataConnection),
			Strict = CachedMetadataProxy.IsCachingEnabled(CacheKind.Functions, dataConnection),
			Sorted = CachedMetadataProxy.IsCachingEnabled(CacheKind.ProcedureParameters, dataConnection),
			Enabled = CachedMetadataProxy.IsCachingEnabled(CacheKind.FunctionParameters, dataConnection),
			Locked = CachedMetadataProxy.IsCachingEnabled(CacheKind.Indexes, dataConnection)
		};
	}

	/// <summary>
	/// Returns null before Connect has run.
	/// </summary>
	internal MetadataCacheBase GetMetadataStore()
	{
		return this.metadataStore;
	}

	/// <summary>
	/// The QueryFullMetadata option must be a string array or null, since any other type makes the
	/// cast throw. A null or empty array gives false. Otherwise the result is true when
	/// StringUtil.TH returns more than -1 for text. Callers here pass Tables, Views or Columns.
	/// </summary>
	protected internal bool IsFullMetadataQueried(string text)
	{
		string[] array = (string[])this.connection.GetDbOption(DbOptions.QueryFullMetadata);
		return array != null && array.Length != 0 && StringUtil.TH(array, text) > -1;
	}

	/// <summary>
	/// Sorts a table type into T or V. With an extension, a type for which TH over its
	/// GetTableTypes returns more than -1 is T, and anything else is V. Without one, T requires
	/// StringUtil.TL to hold for "TABLE" and the type.
	/// </summary>
	protected internal string ClassifyTableKind(string text)
	{
		if (this.tableTypeExtension != null)
		{
			if (StringUtil.TH(this.tableTypeExtension.GetTableTypes(), text) <= -1)
			{
				return "V";
			}
			return "T";
		}
		else
		{
			if (!StringUtil.TL("TABLE", text))
			{
				return "V";
			}
			return "T";
		}
	}

	/// <summary>
	/// Catalogs, schemas, tables and indexes each have a singular and a plural connection property.
	/// The singular one is used when StringUtil.Nm is false for it, then the plural one under the
	/// same test, then the DbOptions value, which defaults to true. That option value is
	/// StringUtil.Tx's second argument and is also returned when any exception occurs.
	/// </summary>
	private static bool IsCachingEnabled(CacheKind kind, IDataConnection2 dataConnection)
	{
		switch (kind)
		{
		case CacheKind.Catalogs:
		case CacheKind.Schemas:
		{
			string connectionProperty = dataConnection.GetConnectionProperty("cachemetadataschema");
			string connectionProperty2 = dataConnection.GetConnectionProperty("cachemetadataschemas");
			bool flag = dataConnection.GetBoolOption(DbOptions.CacheMetadataSchemas, true);
			bool result;
			try
			{
				if (!StringUtil.Nm(connectionProperty))
				{
					result = StringUtil.Tx(connectionProperty, flag);
				}
				else if (!StringUtil.Nm(connectionProperty2))
				{
					result = StringUtil.Tx(connectionProperty2, flag);
				}
				else
				{
					result = flag;
				}
			}
			catch (Exception)
			{
				result = flag;
			}
			return result;
		}
		case CacheKind.Tables:
		{
			string connectionProperty3 = dataConnection.GetConnectionProperty("cachemetadatatable");
			string connectionProperty4 = dataConnection.GetConnectionProperty("cachemetadatatables");
			bool flag2 = dataConnection.GetBoolOption(DbOptions.CacheMetadataTables, true);
			bool result2;
			try
			{
				if (!StringUtil.Nm(connectionProperty3))
				{
					result2 = StringUtil.Tx(connectionProperty3, flag2);
				}
				else if (!StringUtil.Nm(connectionProperty4))
				{
					result2 = StringUtil.Tx(connectionProperty4, flag2);
				}
				else
				{
					result2 = flag2;
				}
			}
			catch (Exception)
			{
				result2 = flag2;
			}
			return result2;
		}
		// The remaining kinds read one property through GetBoolProperty, with the DbOptions value
		// (default true) as its fallback.
		case CacheKind.Procedures:
			return dataConnection.GetBoolProperty("cachemetadataprocedures", dataConnection.GetBoolOption(DbOptions.CacheMetadataProcedures, true));
		case CacheKind.Functions:
			return dataConnection.GetBoolProperty("cachemetadatafunctions", dataConnection.GetBoolOption(DbOptions.CacheMetadataFunctions, true));
		case CacheKind.Columns:
			return dataConnection.GetBoolProperty("cachemetadatatablecolumns", dataConnection.GetBoolOption(DbOptions.CacheMetadataTableColumns, true));
		case CacheKind.Indexes:
		{
			string connectionProperty5 = dataConnection.GetConnectionProperty("cachemetadataindex");
			string connectionProperty6 = dataConnection.GetConnectionProperty("cachemetadataindexes");
			bool flag3 = dataConnection.GetBoolOption(DbOptions.CacheMetadataIndex, true);
			bool result3;
			try
			{
				if (!StringUtil.Nm(connectionProperty5))
				{
					result3 = StringUtil.Tx(connectionProperty5, flag3);
				}
				else if (!StringUtil.Nm(connectionProperty6))
				{
					result3 = StringUtil.Tx(connectionProperty6, flag3);
				}
				else
				{
					result3 = flag3;
				}
			}
			catch (Exception)
			{
				result3 = flag3;
			}
			return result3;
		}
		case CacheKind.ProcedureParameters:
			return dataConnection.GetBoolProperty("cachemetadataprocedureparameters", dataConnection.GetBoolOption(DbOptions.CacheMetadataProcedureParameters, true));
		case CacheKind.FunctionParameters:
			return dataConnection.GetBoolProperty("cachemetadatafunctionparameters", dataConnection.GetBoolOption(DbOptions.CacheMetadataFunctionParameters, true));
		}
		// Any CacheKind not handled above turns caching off.
		return false;
	}

	/// <summary>
	/// True when the mask from cache.OOM() shares at least one set bit with num. Example: mask 6
	/// with num 2 gives true; mask 6 with num 8 gives false.
	/// </summary>
	private static bool HasCapability(MetadataCacheBase cache, long num)
	{
		return (cache.OOM() & num) != 0L;
	}

	/// <summary>
	/// Called after the direct read threw. It retries under the CATALOG lock object, returning a
	/// hit, or null so the caller carries on with its locked stages. If the retry throws again, its
	/// finally has already released that lock when the catch takes ROOT. The catch then fetches
	/// live, calls Va with ROOT and CATALOG, stores the result and returns it, even when it is
	/// null.
	/// </summary>
	private CatalogInfo[] RecoverCatalogs()
	{
		MetadataCacheBase cache = this.metadataStore;
		try
		{
			object obj = cache.bq("CATALOG", null, null, null);
			bool flag = false;
			try
			{
				Monitor.Enter(obj, ref flag);
				CatalogInfo[] array = cache.OOF();
				if (array != null)
				{
					return array;
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
		}
		catch (MetadataException)
		{
			object obj2 = cache.bq("ROOT", null, null, null);
			bool flag2 = false;
			try
			{
				Monitor.Enter(obj2, ref flag2);
				CatalogInfo[] catalogs = this.innerDataAccess.GetCatalogs();
				lock (cache.bc("CATALOG", null, null, null))
				{
					cache.Va(null, null, null, "ROOT", "CATALOG");
					cache.Ora(catalogs);
				}
				return catalogs;
			}
			finally
			{
				if (flag2)
				{
					Monitor.Exit(obj2);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Same retry-then-fetch steps for one catalog's schema list, keyed by the catalog name in the
	/// read, in Va and in IY.
	/// </summary>
	private SchemaInfo[] RecoverSchemas(string text)
	{
		MetadataCacheBase cache = this.metadataStore;
		try
		{
			object obj = cache.bq("SCHEMA", text, null, null);
			bool flag = false;
			try
			{
				Monitor.Enter(obj, ref flag);
				SchemaInfo[] array = cache.OOz(text);
				if (array != null)
				{
					return array;
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
		}
		catch (MetadataException)
		{
			object obj2 = cache.bq("ROOT", null, null, null);
			bool flag2 = false;
			try
			{
				Monitor.Enter(obj2, ref flag2);
				SchemaInfo[] schemas = this.innerDataAccess.GetSchemas(text);
				lock (cache.bc("SCHEMA", null, null, null))
				{
					cache.Va(text, null, null, "CATALOG", "SCHEMA");
					cache.IY(text, schemas);
				}
				return schemas;
			}
			finally
			{
				if (flag2)
				{
					Monitor.Exit(obj2);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// On a hit, it applies the column filter locally. After a second MetadataException,
	/// full-metadata mode fetches every column with null keys. Otherwise a fetch narrowed by column
	/// name is filtered again locally and returned without being stored.
	/// </summary>
	private ColumnInfo[] RecoverColumns(string text, string text2, string text3, string text4)
	{
		MetadataCacheBase cache = this.metadataStore;
		try
		{
			object obj = cache.bq("COLUMNS", text, text2, text3);
			bool flag = false;
			try
			{
				Monitor.Enter(obj, ref flag);
				ColumnInfo[] array = cache.Jc(text, text2, text3);
				if (array != null)
				{
					if (!StringUtil.Nm(text4))
					{
						array = this.FilterByColumnName(array, text4);
					}
					return array;
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
		}
		catch (MetadataException)
		{
			// The caller's keys are copied into text5 to text7 before the parameters are nulled,
			// so the re-read below can still use them.
			bool flag2 = this.IsFullMetadataQueried("Columns");
			string text5 = text;
			string text6 = text2;
			string text7 = text3;
			if (flag2)
			{
				text = null;
				text2 = null;
				text3 = null;
			}
			object obj2 = cache.bq("ROOT", null, null, null);
			bool flag3 = false;
			try
			{
				Monitor.Enter(obj2, ref flag3);
				ColumnInfo[] columns = this.innerDataAccess.GetColumns(text, text2, text3, flag2 ? null : text4);
				if (!flag2 && !StringUtil.Nm(text4))
				{
					return this.FilterByColumnName(columns, text4);
				}
				lock (cache.bc("TABLE", null, null, null))
				{
					cache.Va(text, text2, text3, "TABLE", "COLUMNS");
					cache.bG(text, text2, text3, columns);
				}
				// In full-metadata mode, the returned columns belong to every table. Re-reading the
				// store narrows them to the requested table before the name filter is applied.
				if (flag2)
				{
					columns = cache.Jc(text5, text6, text7);
				}
				if (flag2 && !StringUtil.Nm(text4))
				{
					return this.FilterByColumnName(columns, text4);
				}
				return columns;
			}
			finally
			{
				if (flag3)
				{
					Monitor.Exit(obj2);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Same steps for indexes; the caller's keys pass unchanged to the source, to Va and to bM.
	/// </summary>
	private IndexInfo[] RecoverIndexes(string text, string text2, string text3)
	{
		MetadataCacheBase cache = this.metadataStore;
		try
		{
			object obj = cache.bq("INDEXES", text, text2, text3);
			bool flag = false;
			try
			{
				Monitor.Enter(obj, ref flag);
				IndexInfo[] array = cache.JL(text, text2, text3);
				if (array != null)
				{
					return array;
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
		}
		catch (MetadataException)
		{
			object obj2 = cache.bq("ROOT", null, null, null);
			bool flag2 = false;
			try
			{
				Monitor.Enter(obj2, ref flag2);
				IndexInfo[] indexes = this.innerDataAccess.GetIndexes(text, text2, text3);
				lock (cache.bc("TABLE", null, null, null))
				{
					cache.Va(text, text2, text3, "TABLE", "INDEXES");
					cache.bM(text, text2, text3, indexes);
				}
				return indexes;
			}
			finally
			{
				if (flag2)
				{
					Monitor.Exit(obj2);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Receives the type filter GetTables already chose and widens the live keys by the same rules
	/// as GetTables' live path. Here the live fetch also runs inside the bc lock, not only under
	/// ROOT.
	/// </summary>
	private TableInfo[] RecoverTables(string text, string text2, string text3, string[] array)
	{
		MetadataCacheBase cache = this.metadataStore;
		try
		{
			object obj = cache.bq("TABLE", text, text2, text3);
			bool flag = false;
			try
			{
				Monitor.Enter(obj, ref flag);
				TableInfo[] array2 = cache.bO(text, text2, text3, array);
				if (array2 != null)
				{
					return array2;
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
		}
		catch (MetadataException)
		{
			string text4 = text;
			string text5 = text2;
			string text6 = null;
			bool config = AppConfig.i.GetConfigAsBoolean(DbOptions.SupportsMetadataTableExactFilter, false);
			bool flag2 = AppConfig.i.GetConfigAsObject(DbOptions.PseudoTableProvider) != null;
			if (config || flag2)
			{
				text6 = text3;
			}
			if (this.ShouldQueryAllTables(array))
			{
				text4 = null;
				text5 = null;
				text6 = null;
			}
			object obj2 = cache.bq("ROOT", null, null, null);
			bool flag3 = false;
			TableInfo[] tables;
			try
			{
				Monitor.Enter(obj2, ref flag3);
				lock (cache.bc("TABLE", null, null, null))
				{
					tables = this.innerDataAccess.GetTables(text4, text5, text6, array);
					cache.Va(text4, text5, text6, "SCHEMA", "TABLE");
					cache.VO(text4, text5, text6, array, tables);
				}
			}
			finally
			{
				if (flag3)
				{
					Monitor.Exit(obj2);
				}
			}
			return tables;
		}
		return null;
	}

	/// <summary>
	/// Same retry-then-fetch steps for procedures, with the caller's keys unchanged and SCHEMA as
	/// the parent in Va.
	/// </summary>
	private SpInfo[] RecoverProcedures(string text, string text2, string text3)
	{
		MetadataCacheBase cache = this.metadataStore;
		try
		{
			object obj = cache.bq("PROCEDURE", text, text2, text3);
			bool flag = false;
			try
			{
				Monitor.Enter(obj, ref flag);
				SpInfo[] array = cache.JJ(text, text2, text3);
				if (array != null)
				{
					return array;
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
		}
		catch (MetadataException)
		{
			object obj2 = cache.bq("ROOT", null, null, null);
			bool flag2 = false;
			SpInfo[] procedures;
			try
			{
				Monitor.Enter(obj2, ref flag2);
				procedures = this.innerDataAccess.GetProcedures(text, text2, text3);
				lock (cache.bc("PROCEDURE", null, null, null))
				{
					cache.Va(text, text2, text3, "SCHEMA", "PROCEDURE");
					cache.bV(text, text2, text3, procedures);
				}
			}
			finally
			{
				if (flag2)
				{
					Monitor.Exit(obj2);
				}
			}
			return procedures;
		}
		return null;
	}

	/// <summary>
	/// Reads the store and, after a MetadataException, fetches live, calls Va with PROCEDURE and
	/// PARAMETERS and stores the result. None of these steps takes a lock object, which differs
	/// from the other recover helpers.
	/// </summary>
	private SpParameterInfo[] RecoverProcedureParameters(string text, string text2, string text3)
	{
		MetadataCacheBase cache = this.metadataStore;
		try
		{
			SpParameterInfo[] array = cache.Je(text, text2, text3);
			if (array != null)
			{
				return array;
			}
		}
		catch (MetadataException)
		{
			SpParameterInfo[] procedureParameters = this.innerDataAccess.GetProcedureParameters(text, text2, text3);
			cache.Va(text, text2, text3, "PROCEDURE", "PARAMETERS");
			cache.bb(text, text2, text3, procedureParameters);
			return procedureParameters;
		}
		return null;
	}

	/// <summary>
	/// Same retry-then-fetch steps for functions, with the caller's keys unchanged and SCHEMA as
	/// the parent in Va.
	/// </summary>
	private SpInfo[] RecoverFunctions(string text, string text2, string text3)
	{
		MetadataCacheBase cache = this.metadataStore;
		try
		{
			object obj = cache.bq("FUNCTION", text, text2, text3);
			bool flag = false;
			try
			{
				Monitor.Enter(obj, ref flag);
				SpInfo[] array = cache.Jq(text, text2, text3);
				if (array != null)
				{
					return array;
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
		}
		catch (MetadataException)
		{
			object obj2 = cache.bq("ROOT", null, null, null);
			bool flag2 = false;
			SpInfo[] functions;
			try
			{
				Monitor.Enter(obj2, ref flag2);
				functions = this.innerDataAccess.GetFunctions(text, text2, text3);
				lock (cache.bc("FUNCTION", null, null, null))
				{
					cache.Va(text, text2, text3, "SCHEMA", "FUNCTION");
					cache.bU(text, text2, text3, functions);
				}
			}
			finally
			{
				if (flag2)
				{
					Monitor.Exit(obj2);
				}
			}
			return functions;
		}
		return null;
	}

	/// <summary>
	/// Like RecoverProcedureParameters, this takes no lock object; Va gets FUNCTION and
	/// FUNC_PARAMETERS.
	/// </summary>
	private SpParameterInfo[] RecoverFunctionParameters(string text, string text2, string text3)
	{
		MetadataCacheBase cache = this.metadataStore;
		try
		{
			SpParameterInfo[] array = cache.Jh(text, text2, text3);
			if (array != null)
			{
				return array;
			}
		}
		catch (MetadataException)
		{
			SpParameterInfo[] functionParameters = this.innerDataAccess.GetFunctionParameters(text, text2, text3);
			cache.Va(text, text2, text3, "FUNCTION", "FUNC_PARAMETERS");
			cache.bF(text, text2, text3, functionParameters);
			return functionParameters;
		}
		return null;
	}

	/// <summary>
	/// Keeps the rows whose GetTableType passes StringUtil.TA against the requested types and
	/// returns TableInfoList.N(). GetTables calls it only when array2 and array differ, so array is
	/// never null here.
	/// </summary>
	private TableInfo[] FilterByTableType(TableInfo[] tables, string[] array)
	{
		TableInfoList tableList = new TableInfoList();
		for (int i = 0; i < tables.Length; i++)
		{
			TableInfo tableInfo = tables[i];
			if (StringUtil.TA(array, tableInfo.GetTableType()))
			{
				tableList.g(tableInfo);
			}
		}
		return tableList.N();
	}

	/// <summary>
	/// Keeps the columns for which StringUtil.TL holds between text and the column name. An empty
	/// input gives whatever ColumnSet.N() returns for no entries.
	/// </summary>
	private ColumnInfo[] FilterByColumnName(ColumnInfo[] columns, string text)
	{
		ColumnSet columnSet = new ColumnSet();
		for (int i = 0; i < columns.Length; i++)
		{
			ColumnInfo columnInfo = columns[i];
			if (StringUtil.TL(text, columnInfo.GetColumnName()))
			{
				columnSet.g(columnInfo);
			}
		}
		return columnSet.N();
	}

	/// <summary>
	/// Decides whether a live table fetch can drop catalog, schema and table name. When both Tables
	/// and Views are full-metadata it always can. When only one of them is, null types or types
	/// that all classify to that kind allow it. Example: only Tables is full and the types are
	/// {"TABLE","VIEW"}; if "VIEW" classifies as V, the result is false and the keys stay.
	/// </summary>
	private bool ShouldQueryAllTables(string[] array)
	{
		bool flag = this.IsFullMetadataQueried("Tables");
		bool flag2 = this.IsFullMetadataQueried("Views");
		if (flag && flag2)
		{
			return true;
		}
		if (flag)
		{
			if (array == null)
			{
				return true;
			}
			for (int i = 0; i < array.Length; i++)
			{
				if (!StringUtil.TL("T", this.ClassifyTableKind(array[i])))
				{
					return false;
				}
			}
			return true;
		}
		if (flag2)
		{
			if (array == null)
			{
				return true;
			}
			for (int j = 0; j < array.Length; j++)
			{
				if (!StringUtil.TL("V", this.ClassifyTableKind(array[j])))
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}

	}
}
