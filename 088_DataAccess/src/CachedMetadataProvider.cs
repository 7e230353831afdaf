/*
 * Wraps an ICacheStore with two in-memory lookups, one for table lists and one for column lists,
 * keyed by SchemaCache2.BuildKey. GetTables and GetColumns first check the local map under
 * syncRoot and, on a miss, ask the store and record the answer. LoadTable and LoadColumns write
 * into the maps directly and then pass the data on to the store. Every other read and every Set
 * call goes straight to the store, and the Load, lookup and stamp calls are forwarded only when
 * the store is also a SchemaMetadataProvider (or DbMetadataStorage for LookupObject). All reads
 * and writes of the two maps happen while holding syncRoot.
 */
using System.Data.CData.GoogleAnalytics;
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class CachedMetadataProvider : SchemaMetadataProvider
	{
		/// <summary>
		/// Backing source for all metadata; the casts below treat it as a SchemaMetadataProvider or
		/// DbMetadataStorage when it also is one.
		/// </summary>
		private ICacheStore cacheStore;
		/// <summary>
		/// Table arrays keyed by the catalog/schema/table key plus either the joined requested
		/// column names (GetTables) or the table type (LoadTable).
		/// </summary>
		private KeyValueMap<string, EvdeFen.Sql.TableInfo[]> tableCache;
		private KeyValueMap<string, EvdeFen.Sql.ColumnInfo[]> columnCache;
		/// <summary>
		/// Guards both maps; the fetch-then-store sequence in GetTables and GetColumns runs
		/// entirely inside this lock.
		/// </summary>
		private object syncRoot = new object();
		public CachedMetadataProvider(ICacheStore  pDaoContext, IConnectionHost  pSchemaManager) : base(pSchemaManager)
		{
			this.cacheStore = pDaoContext;
			this.tableCache = new KeyValueMap<string, EvdeFen.Sql.TableInfo[]>();
			this.columnCache = new KeyValueMap<string, EvdeFen.Sql.ColumnInfo[]>();
		}
		
		public override void LoadCapabilities()
		{
			((SchemaMetadataProvider) this.cacheStore).LoadCapabilities();
		}
		
		public override void Reset()
		{
			// Only columnCache is emptied here; tableCache keeps its entries. The store's own
			// Reset then runs inside the same lock when the store is a provider.
			lock(this.syncRoot)
			{
				this.columnCache.Clear();
				if (this.cacheStore is SchemaMetadataProvider)
				{
					((SchemaMetadataProvider) this.cacheStore).Reset();
				}
			}
		}
		
		public override void LoadObjects(string pCatalog, string pSchema, string pTable, string pType, string pUserData)
		{
			if (this.cacheStore is SchemaMetadataProvider)
			{
				((SchemaMetadataProvider) this.cacheStore).LoadObjects(pCatalog, pSchema, pTable, pType, pUserData);
			}
		}
		
		public override void LoadIndexes()
		{
			if (this.cacheStore is SchemaMetadataProvider)
			{
				((SchemaMetadataProvider) this.cacheStore).LoadIndexes();
			}
		}
		
		public override EvdeFen.Sql.CatalogInfo[] GetCatalogs()
		{
			return this.cacheStore.GetCatalogs();
		}
		
		public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string pCatalog)
		{
			return this.cacheStore.GetSchemas(pCatalog);
		}
		
		public override EvdeFen.Sql.TableInfo[] GetTables(string pCatalog, string pSchema, string pTable, string[] pColumns)
		{
			EvdeFen.Sql.TableInfo[] vTables_ = null;
			// Lookup and fill happen under one lock, so a second caller asking for the same key
			// waits and then finds the first caller's result, unless the store returned null,
			// which CacheTables does not record. The store call itself runs while the lock is
			// held.
			lock(this.syncRoot)
			{
				vTables_ = this.GetCachedTables(pCatalog, pSchema, pTable, pColumns);
				// A cached empty array counts as a hit here, unlike in GetColumns.
				if(vTables_ == null)
				{
					vTables_ = this.cacheStore.GetTables(pCatalog, pSchema, pTable, pColumns);
					this.CacheTables(pCatalog, pSchema, pTable, pColumns, vTables_);
				}
			}
			return vTables_;
		}
		
		public override EvdeFen.Sql.SpInfo[] GetProcedures(string pCatalog, string pSchema, string pSp)
		{
			return this.cacheStore.GetProcedures(pCatalog, pSchema, pSp);
		}
		
		public override EvdeFen.Sql.ColumnInfo[] GetColumns(string pCatalog, string pSchema, string pTable)
		{
			EvdeFen.Sql.ColumnInfo[] vColumns_ = null;
			lock(this.syncRoot)
			{
				vColumns_ = this.GetCachedColumns(pCatalog, pSchema, pTable);
				// An empty cached array is treated like a miss, so a table whose columns came back
				// empty is asked of the store again on every call.
				if(vColumns_ == null || vColumns_.Length == 0)
				{
					vColumns_ = this.cacheStore.GetColumns(pCatalog, pSchema, pTable);
					this.CacheColumns(pCatalog, pSchema, pTable, vColumns_);
				}
			}
			return vColumns_;
		}
		
		public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string pCatalog, string pSchema, string pSp)
		{
			return this.cacheStore.GetProcedureParameters(pCatalog, pSchema, pSp);
		}
		
		public override EvdeFen.Sql.IndexInfo[] GetIndexes(string pCatalog, string pSchema, string pTable)
		{
			return this.cacheStore.GetIndexes(pCatalog, pSchema, pTable);
		}
		
		public override EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string pCatalog, string pSchema, string pTable)
		{
			return this.cacheStore.GetPrimaryKeys(pCatalog, pSchema, pTable);
		}
		
		public override EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string pCatalog, string pSchema, string pTable, int pType)
		{
			return this.cacheStore.GetForeignKeys(pCatalog, pSchema, pTable, pType);
		}
		
		public override void SetCatalogs(EvdeFen.Sql.CatalogInfo[] pCatalogs)
		{
			this.cacheStore.SetCatalogs(pCatalogs);
		}
		
		public override void SetSchemas(string pCatalog, EvdeFen.Sql.SchemaInfo[] pSchemas)
		{
			this.cacheStore.SetSchemas(pCatalog, pSchemas);
		}
		
		public override void SetTables(string pCatalog, string pSchema, string pTable, string[] pColumns, EvdeFen.Sql.TableInfo[] pTab)
		{
			this.cacheStore.SetTables(pCatalog, pSchema, pTable, pColumns, pTab);
		}
		
		public override void SetProcedures(string pCatalog, string pSchema, string pSp, EvdeFen.Sql.SpInfo[] pSpInfo)
		{
			this.cacheStore.SetProcedures(pCatalog, pSchema, pSp, pSpInfo);
		}
		
		public override void SetColumns(string pCatalog, string pSchema, string pTable, EvdeFen.Sql.ColumnInfo[] pColumns)
		{
			this.cacheStore.SetColumns(pCatalog, pSchema, pTable, pColumns);
		}
		
		public override void SetProcedureParameters(string pCatalog, string pSchema, string pSp, EvdeFen.Sql.SpParameterInfo[] pParams)
		{
			this.cacheStore.SetProcedureParameters(pCatalog, pSchema, pSp, pParams);
		}
		
		public override void SetIndexes(string pCatalog, string pSchema, string pTable, EvdeFen.Sql.IndexInfo[] pIndices)
		{
			this.cacheStore.SetIndexes(pCatalog, pSchema, pTable, pIndices);
		}
		
		public override void SetPrimaryKeys(string pCatalog, string pSchema, string pTable, EvdeFen.Sql.PrimaryKeyInfo[] pKeys)
		{
			this.cacheStore.SetPrimaryKeys(pCatalog, pSchema, pTable, pKeys);
		}
		
		public override void SetForeignKeys(string pCatalog, string pSchema, string pTable, int pType, EvdeFen.Sql.ForeignKeyInfo[] pKeys)
		{
			this.cacheStore.SetForeignKeys(pCatalog, pSchema, pTable, pType, pKeys);
		}
		
		public override void LoadTable(EvdeFen.Sql.TableInfo pTable)
		{
			// The table type is appended to the key with no separator. GetTables builds its keys
			// from requested column names instead, so it finds this entry only when it asks with
			// no columns and the table type was empty.
			string vKey_ = SchemaCache2.BuildKey(pTable.GetCatalogName(), pTable.GetSchemaName(), pTable.GetTableName());
			if(false == StringUtil.IsNullOrEmpty(pTable.GetTableType()))
			{
				vKey_ += pTable.GetTableType();
			}
			lock(this.syncRoot)
			{
				// Stored as a one-element array, the same shape GetTables returns.
				this.tableCache.Put(vKey_, new EvdeFen.Sql.TableInfo[]{pTable});
			}
			if(this.cacheStore is SchemaMetadataProvider)
			{
				((SchemaMetadataProvider) this.cacheStore).LoadTable(pTable);
			}
		}
		
		public override void LoadColumns(SqlTable pTable, EvdeFen.Sql.ColumnInfo[] pColumns)
		{
			string vKey_ = SchemaCache2.BuildKey(pTable.GetCatalog(), pTable.GetSchema(), pTable.GetName());
			lock(this.syncRoot)
			{
				// Replaces whatever was cached for this table, so a later GetColumns returns
				// pColumns without asking the store, unless pColumns is null or empty.
				this.columnCache.Put(vKey_, pColumns);
			}
			if(this.cacheStore is SchemaMetadataProvider)
			{
				((SchemaMetadataProvider) this.cacheStore).LoadColumns(pTable, pColumns);
			}
		}
		
		public override object LookupEntry(string pCatalog, string pSchema, string pTable, string pColumnName)
		{
			// When the store is not a provider, the lock object itself is returned as the result.
			if(this.cacheStore is SchemaMetadataProvider)
			{
				return ((SchemaMetadataProvider) this.cacheStore).LookupEntry(pCatalog, pSchema, pTable, pColumnName);
			}
			return this.syncRoot;
		}
		
		public override object LookupObject(string pCatalog, string pSchema, string pTable, string pSpName)
		{
			// Same fallback as LookupEntry, but here the store must be a DbMetadataStorage.
			if(this.cacheStore is DbMetadataStorage)
			{
				return ((DbMetadataStorage) this.cacheStore).LookupObject(pCatalog, pSchema, pTable, pSpName);
			}
			return this.syncRoot;
		}
		
		public override long GetCacheStamp()
		{
			if (this.cacheStore is SchemaMetadataProvider)
			{
				return ((SchemaMetadataProvider) this.cacheStore).GetCacheStamp();
			}
			return 0L;
		}
		/// <summary>
		/// Null results are not cached, so a store returning null is asked again on the next
		/// GetTables. Column names are joined with a NUL character and appended to the key: columns
		/// ["Id","Name"] add "Id\0Name", so each distinct column list, in its order, gets its own
		/// entry. Taking syncRoot again is allowed because C# locks are reentrant and the caller
		/// already holds it.
		/// </summary>
		private void CacheTables(string pCatalog, string pSchema, string pTable, string[] pColumns, EvdeFen.Sql.TableInfo[] pTab)
		{
			lock(this.syncRoot)
			{
				if(pTab != null)
				{
					string vKey_ = SchemaCache2.BuildKey(pCatalog, pSchema, pTable);
					if(pColumns != null && pColumns.Length > 0)
					{
						vKey_ += StringUtil.Join("\x0", pColumns);
					}
					this.tableCache.Put(vKey_, pTab);
				}
			}
		}
		
		/// <summary>
		/// Null arrays are not stored; the key matches the one GetCachedColumns and LoadColumns
		/// build.
		/// </summary>
		private void CacheColumns(string pCatalog, string pSchema, string pTable, EvdeFen.Sql.ColumnInfo[] pColumns)
		{
			lock(this.syncRoot)
			{
				if(pColumns != null)
				{
					string vKey_ = SchemaCache2.BuildKey(pCatalog, pSchema, pTable);
					this.columnCache.Put(vKey_, pColumns);
				}
			}
		}
		
		/// <summary>
		/// Must build the key exactly as CacheTables does, or lookups never hit; callers already
		/// hold syncRoot.
		/// </summary>
		private EvdeFen.Sql.TableInfo[] GetCachedTables(string pCatalog, string pSchema, string pTable, string[] pColumns)
		{
			string vKey_ = SchemaCache2.BuildKey(pCatalog, pSchema, pTable);
			if(pColumns != null && pColumns.Length > 0)
			{
				vKey_ += StringUtil.Join("\x0", pColumns);
			}
			if(this.tableCache.ContainsKey(vKey_))
			{
				return this.tableCache.Get(vKey_);
			}
			return null;
		}
		
		private EvdeFen.Sql.ColumnInfo[] GetCachedColumns(string pCatalog, string pSchema, string pTable)
		{
			// A key present with a null value returns null, which GetColumns treats as a miss.
			string vKey_ = SchemaCache2.BuildKey(pCatalog, pSchema, pTable);
			if(this.columnCache.ContainsKey(vKey_))
			{
				return this.columnCache.Get(vKey_);
			}
			return null;
		}
	}
}
