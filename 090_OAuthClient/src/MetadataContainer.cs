using System;
using System.Collections.Generic;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The metadata of one connection key that MemoryMetadataStorage keeps in memory, following its readable twin, 087's
	/// SchemaMetadataCache (src/SqlFunctions/SchemaMetadataCache.cs), under the short names the storage calls. Catalogs,
	/// schemas, tables, procedures and functions stand in the catalog tree (CatalogRouter, CatalogEntry, SchemaEntry and
	/// TypeGroup, 087's CatalogManager, CatalogNode, SchemaNode and TableTypeNode; ConnectionSettings is 087's ObjectStates,
	/// the same four states in the same order) and expire together with it; columns, indexes, keys and parameters stand
	/// per object under a key of catalog, schema and name, each with the time it was stored. Functions take the tree's
	/// third name slot (ObjectKind.Column, set by CatalogEntry.SetColumnFilter): the storage's comment puts them in the tree
	/// beside the procedures, which 087's cache has no functions for. The storage records a whole level as CacheScope.Full
	/// where the tree reads CacheScope.Complete: the one state under two names here.
	/// </summary>
	internal sealed class MetadataContainer
	{
		private readonly string catalog;
		private readonly string schema;
		private readonly IConnection connection;
		private readonly int timeout;
		private CatalogRouter router;
		private ConnectionSettings states;
		private bool fullColumnsLoaded;
		private int useCount = 1;
		private readonly Dictionary<string, object> locks = new Dictionary<string, object>();
		private Dictionary<string, Entry> primaryKeys = new Dictionary<string, Entry>();
		private Dictionary<string, Entry> indexes = new Dictionary<string, Entry>();
		private Dictionary<string, Entry> columns = new Dictionary<string, Entry>();
		private Dictionary<string, Entry> parameters = new Dictionary<string, Entry>();
		private Dictionary<string, Entry> functionParameters = new Dictionary<string, Entry>();
		private Dictionary<string, Entry> importedKeys = new Dictionary<string, Entry>();
		private Dictionary<string, Entry> exportedKeys = new Dictionary<string, Entry>();

		public MetadataContainer(IConnection connection, int timeout)
		{
			this.catalog = connection.GetCatalogName();
			this.schema = connection.GetSchemaName();
			this.connection = connection;
			this.timeout = timeout;
			this.states = this.NewStates();
			this.router = new CatalogRouter(this.states);
		}

		/// <summary>A name as the tree keys it: upper case, null as empty.</summary>
		internal static string Y(string name)
		{
			return name != null ? name.ToUpper() : "";
		}

		/// <summary>The key of a per-object entry: catalog, schema and name, each followed by a NUL, in upper case.</summary>
		internal static string E(string catalog, string schema, string name)
		{
			return ((catalog ?? "") + "\0" + (schema ?? "") + "\0" + (name ?? "") + "\0").ToUpper();
		}

		/// <summary>A new container for the same connection (the storage's ROOT reset), in use as often as this one.</summary>
		public MetadataContainer c(IConnection connection, int timeout)
		{
			MetadataContainer container = new MetadataContainer(connection, timeout);
			container.useCount = this.useCount;
			return container;
		}

		public void E() { this.useCount++; }

		public void r() { this.useCount--; }

		public void x(CatalogInfo[] catalogs)
		{
			foreach (CatalogInfo info in catalogs)
			{
				this.router.Update(ObjectKind.Catalog, info.GetCatalogName(), null, null, new CatalogEntry(info, this.states));
			}
		}

		public CatalogInfo[] k()
		{
			return ToArray<CatalogInfo>(this.router.Fetch(ObjectKind.Catalog, null, null, null, null));
		}

		public void E(string catalogName, SchemaInfo[] schemas)
		{
			foreach (SchemaInfo info in schemas)
			{
				this.router.Update(ObjectKind.Schema, this.ResolveCatalog(catalogName, info.GetCatalogName()), null, info.GetSchemaName(), info);
			}
		}

		public SchemaInfo[] P(string catalogName)
		{
			return ToArray<SchemaInfo>(this.router.Fetch(ObjectKind.Schema, catalogName, null, null, null));
		}

		public void c(string catalogName, string schemaName, TableInfo[] tables)
		{
			foreach (TableInfo info in tables)
			{
				this.router.Update(ObjectKind.Table, this.ResolveCatalog(catalogName, info.GetCatalogName()), this.ResolveSchema(schemaName, info.GetSchemaName()), info.GetTableName(), info);
			}
		}

		public TableInfo[] q(string catalogName, string schemaName, string table, string[] tableTypes)
		{
			this.DefaultNames(ref catalogName, ref schemaName);
			ItemList<object> found = this.router.Fetch(ObjectKind.Table, catalogName, schemaName, table, tableTypes);
			if (found == null)
			{
				return null;
			}
			List<TableInfo> tables = new List<TableInfo>();
			foreach (TableInfo info in found)
			{
				if (tableTypes == null || Array.IndexOf(tableTypes, info.GetTableType()) >= 0)
				{
					tables.Add(info);
				}
			}
			return tables.ToArray();
		}

		public void M(string catalogName, string schemaName, SpInfo[] procedures) { this.CacheRoutines(ObjectKind.Procedure, catalogName, schemaName, procedures); }

		public SpInfo[] u(string catalogName, string schemaName, string procedure) { return this.FetchRoutines(ObjectKind.Procedure, catalogName, schemaName, procedure); }

		public void S(string catalogName, string schemaName, SpInfo[] functions) { this.CacheRoutines(ObjectKind.Function, catalogName, schemaName, functions); }

		public SpInfo[] o(string catalogName, string schemaName, string function) { return this.FetchRoutines(ObjectKind.Function, catalogName, schemaName, function); }

		public ColumnInfo[] Y(string catalogName, string schemaName, string table)
		{
			catalogName = catalogName ?? this.catalog;
			schemaName = schemaName ?? this.schema;
			if (table != null)
			{
				Entry entry;
				if (this.columns.TryGetValue(E(catalogName, schemaName, table), out entry))
				{
					return (ColumnInfo[])entry.Payload;
				}
				// After a full column load a table that is not there has no columns; before it, null: not cached.
				return this.fullColumnsLoaded ? new ColumnInfo[0] : null;
			}
			return Collect<ColumnInfo>(this.columns, PrefixOf(catalogName, schemaName), true);
		}

		public void N(string catalogName, string schemaName, string table, ColumnInfo[] values)
		{
			if (values == null || values.Length == 0)
			{
				Save(this.columns, E(this.ResolveCatalog(catalogName, null), this.ResolveSchema(schemaName, null), table), new ColumnInfo[0]);
			}
			else if (this.SpansTables(catalogName, schemaName, table))
			{
				foreach (KeyValuePair<string, List<ColumnInfo>> group in this.GroupBy(values, v => new string[] { v.GetCatalogName(), v.GetSchemaName(), v.GetTableName() }, catalogName, schemaName))
				{
					Save(this.columns, group.Key, group.Value.ToArray());
				}
			}
			else
			{
				Save(this.columns, E(this.ResolveCatalog(catalogName, values[0].GetCatalogName()), this.ResolveSchema(schemaName, values[0].GetSchemaName()), table), values);
			}
			if (StringUtil2.kA((string[])this.connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1)
			{
				this.fullColumnsLoaded = true;
			}
		}

		public SpParameterInfo[] W(string catalogName, string schemaName, string procedure) { return (SpParameterInfo[])this.Find(this.parameters, catalogName, schemaName, procedure); }

		public void k(string catalogName, string schemaName, string procedure, SpParameterInfo[] values) { this.SaveParameters(this.parameters, catalogName, schemaName, procedure, values); }

		public SpParameterInfo[] i(string catalogName, string schemaName, string function) { return (SpParameterInfo[])this.Find(this.functionParameters, catalogName, schemaName, function); }

		public void r(string catalogName, string schemaName, string function, SpParameterInfo[] values) { this.SaveParameters(this.functionParameters, catalogName, schemaName, function, values); }

		public IndexInfo[] D(string catalogName, string schemaName, string table) { return (IndexInfo[])this.Find(this.indexes, catalogName, schemaName, table); }

		/// <summary>Indexes are stored under the table asked for, with the catalog and schema of their first row.</summary>
		public void W(string catalogName, string schemaName, string table, IndexInfo[] values)
		{
			if (values == null || values.Length == 0)
			{
				Save(this.indexes, E(this.ResolveCatalog(catalogName, null), this.ResolveSchema(schemaName, null), table), new IndexInfo[0]);
				return;
			}
			Save(this.indexes, E(this.ResolveCatalog(catalogName, values[0].GetCatalogName()), this.ResolveSchema(schemaName, values[0].GetSchemaName()), table), values);
		}

		public PrimaryKeyInfo[] q(string catalogName, string schemaName, string table)
		{
			return this.FindKeys<PrimaryKeyInfo>(this.primaryKeys, this.states.SchemaState, catalogName, schemaName, table);
		}

		public void l(string catalogName, string schemaName, string table, PrimaryKeyInfo[] values)
		{
			if (values == null || values.Length == 0)
			{
				Save(this.primaryKeys, E(this.ResolveCatalog(catalogName, null), this.ResolveSchema(schemaName, null), table), new PrimaryKeyInfo[0]);
			}
			else if (this.SpansTables(catalogName, schemaName, table))
			{
				foreach (KeyValuePair<string, List<PrimaryKeyInfo>> group in this.GroupBy(values, v => new string[] { v.GetCatalogName(), v.GetSchemaName(), v.GetTableName() }, catalogName, schemaName))
				{
					Save(this.primaryKeys, group.Key, group.Value.ToArray());
				}
				if (this.CoversAll(catalogName, schemaName, table))
				{
					this.states.SchemaState = CacheScope.Complete;
				}
			}
			else
			{
				Save(this.primaryKeys, E(this.ResolveCatalog(catalogName, values[0].GetCatalogName()), this.ResolveSchema(schemaName, values[0].GetSchemaName()), table), values);
			}
		}

		/// <summary>The foreign keys of a table, imported or exported by the kind asked for.</summary>
		public ForeignKeyInfo[] B(string catalogName, string schemaName, string table, ObjectKind kind)
		{
			if (kind == ObjectKind.ImportedForeignKeys)
			{
				return this.FindKeys<ForeignKeyInfo>(this.importedKeys, this.states.TableState, catalogName, schemaName, table);
			}
			if (kind == ObjectKind.ExportedForeignKeys)
			{
				return this.FindKeys<ForeignKeyInfo>(this.exportedKeys, this.states.ColumnState, catalogName, schemaName, table);
			}
			return null;
		}

		/// <summary>Foreign keys of direction 1 (imported: keyed by their foreign-key side) or 2 (exported: by their primary-key side); another direction stores nothing.</summary>
		public void q(string catalogName, string schemaName, string table, int direction, ForeignKeyInfo[] values)
		{
			if (values == null || values.Length == 0)
			{
				this.SaveForeignKeys(E(this.ResolveCatalog(catalogName, null), this.ResolveSchema(schemaName, null), table), direction, new ForeignKeyInfo[0]);
			}
			else if (this.SpansTables(catalogName, schemaName, table))
			{
				foreach (KeyValuePair<string, List<ForeignKeyInfo>> group in this.GroupBy(values, v => direction == 1 ? new string[] { v.GetFkCatalogName(), v.GetFkSchemaName(), v.GetFkTableName() } : new string[] { v.GetPkCatalogName(), v.GetPkSchemaName(), v.GetPkTableName() }, catalogName, schemaName))
				{
					this.SaveForeignKeys(group.Key, direction, group.Value.ToArray());
				}
				if (this.CoversAll(catalogName, schemaName, table))
				{
					if (direction == 1)
					{
						this.states.TableState = CacheScope.Complete;
					}
					else if (direction == 2)
					{
						this.states.ColumnState = CacheScope.Complete;
					}
				}
			}
			else
			{
				ForeignKeyInfo first = values[0];
				this.SaveForeignKeys(E(this.ResolveCatalog(catalogName, direction == 1 ? first.GetFkCatalogName() : first.GetPkCatalogName()), this.ResolveSchema(schemaName, direction == 1 ? first.GetFkSchemaName() : first.GetPkSchemaName()), table), direction, values);
			}
		}

		/// <summary>Records how much of a level is known: the catalog list, a catalog's schemas, tables by type, procedures, functions.</summary>
		public void B(ObjectKind kind, string catalogName, string schemaName, string[] tableTypes, CacheScope scope)
		{
			if (scope == CacheScope.Full)
			{
				scope = CacheScope.Complete;
			}
			switch (kind)
			{
				case ObjectKind.Catalog:
					if (this.router.State != CacheScope.Complete)
					{
						this.router.State = scope;
					}
					break;
				case ObjectKind.Schema:
					foreach (CatalogEntry entry in this.CatalogsOf(catalogName))
					{
						if (entry.State != CacheScope.Complete)
						{
							entry.State = scope;
						}
					}
					break;
				case ObjectKind.Table:
					foreach (CatalogEntry entry in this.CatalogsOf(catalogName))
					{
						entry.Refresh(schemaName, tableTypes, scope);
					}
					break;
				case ObjectKind.Procedure:
					foreach (CatalogEntry entry in this.CatalogsOf(catalogName))
					{
						entry.SetProcedureFilter(schemaName, scope);
					}
					break;
				case ObjectKind.Function:
					foreach (CatalogEntry entry in this.CatalogsOf(catalogName))
					{
						entry.SetColumnFilter(schemaName, scope);
					}
					break;
			}
		}

		/// <summary>The whole table list is known (CatalogRouter answers tables from it).</summary>
		public void D(ObjectKind kind, CacheScope scope)
		{
			if (kind == ObjectKind.Table)
			{
				this.states.CatalogState = scope == CacheScope.Full ? CacheScope.Complete : scope;
			}
		}

		/// <summary>
		/// Whether what the storage would read has expired: for the tree's levels, the tree as a whole; for the per-object
		/// kinds, an entry of the name (or, without a catalog or name, of any matching name) stored longer ago than the
		/// duration. Nothing stored is not expired.
		/// </summary>
		public bool j(ObjectKind kind, string catalogName, string schemaName, string table)
		{
			if (kind == ObjectKind.Catalog || kind == ObjectKind.Schema || kind == ObjectKind.Table || kind == ObjectKind.View || kind == ObjectKind.Procedure || kind == ObjectKind.Function)
			{
				return this.router.IsStale(this.timeout);
			}
			Dictionary<string, Entry> map = this.MapOf(kind);
			if (map == null)
			{
				return false;
			}
			if (table != null && catalogName != null)
			{
				Entry entry;
				return map.TryGetValue(E(catalogName, schemaName ?? this.schema, table), out entry) && entry.IsExpired(this.timeout);
			}
			string pattern = table != null ? E(null, schemaName, table).Substring(schemaName == null ? 2 : 1) : PrefixOf(catalogName, schemaName);
			foreach (KeyValuePair<string, Entry> pair in map)
			{
				if ((table != null ? pair.Key.EndsWith(pattern, StringComparison.Ordinal) : pair.Key.StartsWith(pattern, StringComparison.Ordinal)) && pair.Value.IsExpired(this.timeout))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Drops what is kept of a level or of one object (the storage's clearing).</summary>
		public void F(ObjectKind kind, string catalogName, string schemaName, string table)
		{
			string[] names = this.NamesOf(kind, catalogName, schemaName, table);
			if (kind == ObjectKind.Catalog || kind == ObjectKind.Schema || kind == ObjectKind.Table || kind == ObjectKind.Procedure || kind == ObjectKind.Function)
			{
				lock (this.router)
				{
					this.router.Apply(kind == ObjectKind.Function ? ObjectKind.Column : kind, names[0], names[1], names[2]);
					this.states.ResetStates();
				}
				return;
			}
			Dictionary<string, Entry> map = this.MapOf(kind);
			string key = E(names[0], names[1], names[2]);
			if (map == null || !map.ContainsKey(key))
			{
				return;
			}
			lock (this.router)
			{
				Dictionary<string, Entry> copy = new Dictionary<string, Entry>(map);
				copy.Remove(key);
				this.SetMap(kind, copy);
			}
		}

		/// <summary>The tree's age starts again at its next store.</summary>
		public void u()
		{
			this.router.ResetRefreshTime();
		}

		/// <summary>The lock object of one cached object.</summary>
		public object i(ObjectKind kind, string catalogName, string schemaName, string name)
		{
			string[] names = this.NamesOf(kind, catalogName, schemaName, name);
			string key = E(names[0], names[1], names[2]);
			lock (this.locks)
			{
				object value;
				if (!this.locks.TryGetValue(key, out value))
				{
					value = new object();
					this.locks[key] = value;
				}
				return value;
			}
		}

		/// <summary>The lock object of the catalog tree, the same for every kind.</summary>
		public object x(ObjectKind kind, string catalogName, string schemaName, string name)
		{
			return this.router;
		}

		private ConnectionSettings NewStates()
		{
			ConnectionSettings settings = new ConnectionSettings();
			settings.TableTypeProvider = new PlainTableTypes();
			return settings;
		}

		private void CacheRoutines(ObjectKind kind, string catalogName, string schemaName, SpInfo[] routines)
		{
			foreach (SpInfo info in routines)
			{
				this.router.Update(kind == ObjectKind.Function ? ObjectKind.Column : kind, this.ResolveCatalog(catalogName, info.GetCatalogName()), this.ResolveSchema(schemaName, info.GetSchemaName()), info.GetProcedureName(), info);
			}
		}

		private SpInfo[] FetchRoutines(ObjectKind kind, string catalogName, string schemaName, string name)
		{
			this.DefaultNames(ref catalogName, ref schemaName);
			return ToArray<SpInfo>(this.router.Fetch(kind == ObjectKind.Function ? ObjectKind.Column : kind, catalogName, schemaName, name, null));
		}

		private void DefaultNames(ref string catalogName, ref string schemaName)
		{
			if (!this.connection.GetDbOptionFlag(DbOptions.SupportsMultipleCatalogs, false))
			{
				catalogName = this.catalog;
			}
			if (!this.connection.GetDbOptionFlag(DbOptions.SupportsMultipleSchemas, false))
			{
				schemaName = this.schema;
			}
		}

		private IEnumerable<CatalogEntry> CatalogsOf(string catalogName)
		{
			if (catalogName == null)
			{
				return this.router.SnapshotCatalogs();
			}
			CatalogEntry entry = this.router.FindCatalog(catalogName);
			return entry == null ? new CatalogEntry[0] : new CatalogEntry[] { entry };
		}

		private object Find(Dictionary<string, Entry> map, string catalogName, string schemaName, string name)
		{
			Entry entry;
			return map.TryGetValue(E(catalogName ?? this.catalog, schemaName ?? this.schema, name), out entry) ? entry.Payload : null;
		}

		/// <summary>
		/// Keys of a table: the entry of the table, else (once every key of the kind was loaded) the entries of that table
		/// in any catalog; without a table, once loaded, those of the catalog and schema.
		/// </summary>
		private T[] FindKeys<T>(Dictionary<string, Entry> map, CacheScope loaded, string catalogName, string schemaName, string table)
		{
			catalogName = catalogName ?? this.catalog;
			schemaName = schemaName ?? this.schema;
			if (table != null)
			{
				Entry entry;
				if (map.TryGetValue(E(catalogName, schemaName, table), out entry))
				{
					return (T[])entry.Payload;
				}
				if (loaded != CacheScope.Complete)
				{
					return null;
				}
				string suffix = null;
				if (StringUtil2.Tk(schemaName))
				{
					suffix = E(null, null, table).Substring(2);
				}
				else if (StringUtil2.Tk(catalogName))
				{
					suffix = E(null, schemaName, table).Substring(1);
				}
				return suffix == null ? null : Collect<T>(map, suffix, false);
			}
			return loaded == CacheScope.Complete ? Collect<T>(map, PrefixOf(catalogName, schemaName), true) : null;
		}

		private void SaveParameters(Dictionary<string, Entry> map, string catalogName, string schemaName, string name, SpParameterInfo[] values)
		{
			if (values == null || values.Length == 0)
			{
				Save(map, E(this.ResolveCatalog(catalogName, null), this.ResolveSchema(schemaName, null), name), new SpParameterInfo[0]);
				return;
			}
			Save(map, E(this.ResolveCatalog(catalogName, values[0].GetCatalogName()), this.ResolveSchema(schemaName, values[0].GetSchemaName()), name), values);
		}

		private void SaveForeignKeys(string key, int direction, ForeignKeyInfo[] values)
		{
			if (direction == 1)
			{
				Save(this.importedKeys, key, values);
			}
			else if (direction == 2)
			{
				Save(this.exportedKeys, key, values);
			}
		}

		/// <summary>Rows of several tables: no table named, or no catalog (schema) named where the source has several.</summary>
		private bool SpansTables(string catalogName, string schemaName, string table)
		{
			return table == null || (catalogName == null && this.connection.GetDbOptionFlag(DbOptions.SupportsMultipleCatalogs, false)) || (schemaName == null && this.connection.GetDbOptionFlag(DbOptions.SupportsMultipleSchemas, false));
		}

		/// <summary>A load that no table, catalog or schema narrowed.</summary>
		private bool CoversAll(string catalogName, string schemaName, string table)
		{
			return table == null && (!this.connection.GetDbOptionFlag(DbOptions.SupportsMultipleCatalogs, false) || catalogName == null) && (!this.connection.GetDbOptionFlag(DbOptions.SupportsMultipleSchemas, false) || schemaName == null);
		}

		private Dictionary<string, List<T>> GroupBy<T>(T[] values, Func<T, string[]> namesOf, string catalogName, string schemaName)
		{
			Dictionary<string, List<T>> groups = new Dictionary<string, List<T>>();
			foreach (T value in values)
			{
				string[] names = namesOf(value);
				string key = E(this.ResolveCatalog(catalogName, names[0]), this.ResolveSchema(schemaName, names[1]), names[2]);
				List<T> group;
				if (!groups.TryGetValue(key, out group))
				{
					group = new List<T>();
					groups[key] = group;
				}
				group.Add(value);
			}
			return groups;
		}

		private string ResolveCatalog(string given, string name)
		{
			string result = StringUtil2.Tk(name) ? given : name;
			return StringUtil2.Tk(result) ? this.catalog : result;
		}

		private string ResolveSchema(string given, string name)
		{
			string result = StringUtil2.Tk(name) ? given : name;
			return StringUtil2.Tk(result) ? this.schema : result;
		}

		/// <summary>The catalog, schema and name a kind is kept under, the connection's own catalog and schema where none is given.</summary>
		private string[] NamesOf(ObjectKind kind, string catalogName, string schemaName, string name)
		{
			switch (kind)
			{
				case ObjectKind.Root:
				case ObjectKind.Catalog:
					return new string[] { null, null, null };
				case ObjectKind.Schema:
					return new string[] { catalogName ?? this.catalog, null, null };
				case ObjectKind.Table:
				case ObjectKind.Procedure:
				case ObjectKind.Function:
					return new string[] { catalogName ?? this.catalog, schemaName ?? this.schema, null };
				default:
					return new string[] { catalogName ?? this.catalog, schemaName ?? this.schema, name };
			}
		}

		private Dictionary<string, Entry> MapOf(ObjectKind kind)
		{
			switch (kind)
			{
				case ObjectKind.Columns: return this.columns;
				case ObjectKind.Indexes: return this.indexes;
				case ObjectKind.ProcedureParameters: return this.parameters;
				case ObjectKind.FunctionParameters: return this.functionParameters;
				case ObjectKind.PrimaryKeys: return this.primaryKeys;
				case ObjectKind.ImportedForeignKeys: return this.importedKeys;
				case ObjectKind.ExportedForeignKeys: return this.exportedKeys;
				default: return null;
			}
		}

		private void SetMap(ObjectKind kind, Dictionary<string, Entry> map)
		{
			switch (kind)
			{
				case ObjectKind.Columns: this.columns = map; break;
				case ObjectKind.Indexes: this.indexes = map; break;
				case ObjectKind.ProcedureParameters: this.parameters = map; break;
				case ObjectKind.FunctionParameters: this.functionParameters = map; break;
				case ObjectKind.PrimaryKeys: this.primaryKeys = map; break;
				case ObjectKind.ImportedForeignKeys: this.importedKeys = map; break;
				case ObjectKind.ExportedForeignKeys: this.exportedKeys = map; break;
			}
		}

		/// <summary>The start of the keys of a catalog and schema ("C\0S\0", "C\0", or "" for every key).</summary>
		private static string PrefixOf(string catalogName, string schemaName)
		{
			if (StringUtil2.Tk(catalogName))
			{
				return "";
			}
			string key = E(catalogName, StringUtil2.Tk(schemaName) ? null : schemaName, null);
			return key.Substring(0, key.Length - (StringUtil2.Tk(schemaName) ? 2 : 1));
		}

		private static T[] Collect<T>(Dictionary<string, Entry> map, string pattern, bool prefix)
		{
			List<T> found = null;
			foreach (KeyValuePair<string, Entry> pair in map)
			{
				if (prefix ? pair.Key.StartsWith(pattern, StringComparison.Ordinal) : pair.Key.EndsWith(pattern, StringComparison.Ordinal))
				{
					found = found ?? new List<T>();
					found.AddRange((T[])pair.Value.Payload);
				}
			}
			return found == null ? null : found.ToArray();
		}

		private static T[] ToArray<T>(ItemList<object> found)
		{
			if (found == null)
			{
				return null;
			}
			T[] result = new T[found.Count];
			for (int index = 0; index < result.Length; index++)
			{
				result[index] = (T)found[index];
			}
			return result;
		}

		private static void Save(Dictionary<string, Entry> map, string key, object payload)
		{
			Entry entry = new Entry();
			entry.Payload = payload;
			entry.CreatedAt = BufferCopy.V();
			map[key] = entry;
		}

		/// <summary>A stored value and the time it was stored (087's ExpiringValue).</summary>
		private sealed class Entry
		{
			public object Payload;

			public long CreatedAt;

			public bool IsExpired(int seconds)
			{
				return BufferCopy.V() - this.CreatedAt >= seconds * 1000L;
			}
		}

		/// <summary>The table and view types of a connection that names none (087's MetaCache: TABLE and VIEW); no connection of this build names its own.</summary>
		private sealed class PlainTableTypes : ITableTypeExtension
		{
			public string[] GetTableTypes() { return new string[] { "TABLE" }; }

			public string[] GetViewTypes() { return new string[] { "VIEW" }; }
		}
	}
}
