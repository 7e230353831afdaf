using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// The base of the driver's metadata storages (087's MetaCache, src/SqlFunctions/MetaCache.cs): the reads and writes
	/// of each metadata level that a storage answers, the pause and resume of its shared container, its lifetime and its
	/// clearing. As IRefreshable it takes a table and its columns that a statement made known (087's ISchemaSink:
	/// AcceptTable and AcceptColumns, which the storage names SetSpecifiedTable and SetSpecifiedColumns).
	/// </summary>
	internal abstract class MetadataStorageBase : IRefreshable
	{
		protected MetadataStorageBase(IDataSession session)
		{
		}

		public abstract void Pause();

		public abstract void Resume();

		public abstract long GetCacheLifetime();

		public abstract void ClearCachedObjects(string catalog, string schema, string table, string level, string objectType);

		public abstract void ResetCache();

		public abstract CatalogInfo[] GetCatalogs();

		public abstract void SetCatalogs(CatalogInfo[] catalogs);

		public abstract SchemaInfo[] GetSchemas(string catalog);

		public abstract void SetSchemas(string catalog, SchemaInfo[] schemas);

		public abstract TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes);

		public abstract void SetTables(string catalog, string schema, string table, string[] tableTypes, TableInfo[] tables);

		public abstract void SetSpecifiedTable(TableInfo tableInfo);

		public abstract SpInfo[] GetProcedures(string catalog, string schema, string procedure);

		public abstract void SetProcedures(string catalog, string schema, string procedure, SpInfo[] procedures);

		public abstract SpInfo[] GetFunctions(string catalog, string schema, string function);

		public abstract void SetFunctions(string catalog, string schema, string function, SpInfo[] functions);

		public abstract ColumnInfo[] GetColumns(string catalog, string schema, string table);

		public abstract void SetColumns(string catalog, string schema, string table, ColumnInfo[] columns);

		public abstract void SetSpecifiedColumns(SqlTable sqlTable, ColumnInfo[] columns);

		public abstract SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);

		public abstract void SetProcedureParameters(string catalog, string schema, string procedure, SpParameterInfo[] parameters);

		public abstract SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function);

		public abstract void SetFunctionParameters(string catalog, string schema, string function, SpParameterInfo[] parameters);

		public abstract IndexInfo[] GetIndexes(string catalog, string schema, string table);

		public abstract PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table);

		public abstract void SetPrimaryKeys(string catalog, string schema, string table, PrimaryKeyInfo[] primaryKeys);

		public abstract ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int direction);

		public abstract void SetIndexes(string catalog, string schema, string table, IndexInfo[] indexes);

		public abstract void SetForeignKeys(string catalog, string schema, string table, int direction, ForeignKeyInfo[] foreignKeys);

		public abstract object GetCachedObject(string objectType, string catalog, string schema, string name);

		public abstract object FindCachedObject(string objectType, string catalog, string schema, string name);

		public void nmT(TableInfo table) { this.SetSpecifiedTable(table); }

		public void fT(SqlTable table, ColumnInfo[] columns) { this.SetSpecifiedColumns(table, columns); }
	}

	/// <summary>A metadata storage as a source of cached metadata (087's ISchemaCatalog); no caller of this build goes through it, so it names no member.</summary>
	internal interface ICacheStorage
	{
	}

	/// <summary>Takes a table, and its columns, that a statement made known (087's ISchemaSink: AcceptTable, AcceptColumns).</summary>
	internal interface IRefreshable
	{
		void nmT(TableInfo table);

		void fT(SqlTable table, ColumnInfo[] columns);
	}

	/// <summary>The lifetime a metadata storage reports: the largest unsigned 32-bit value (087's NumericConstants.MaxUInt32).</summary>
	internal static class CacheDefaults
	{
		internal const long y = 4294967295L;
	}

	internal abstract partial class IConnection
	{
		private string connectionString;

		private MemoryMetadataStorage metadataStorage;

		/// <summary>The connection string (087's GetOAuthConnectionString): MemoryMetadataStorage keys its container by it.</summary>
		public string gn() { return this.connectionString ?? ""; }

		/// <summary>
		/// The connection's metadata cache (087's GetMetadataCacheManager): a MemoryMetadataStorage, whose container is shared by
		/// the connections of the same connection string. The CSV CREATE TABLE of DmD.cs hands it the table it made.
		/// </summary>
		public IRefreshable gR()
		{
			lock (this)
			{
				if (this.metadataStorage == null)
				{
					this.metadataStorage = new MemoryMetadataStorage(this);
				}
				return this.metadataStorage;
			}
		}
	}
}
