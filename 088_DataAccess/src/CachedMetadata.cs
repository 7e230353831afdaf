/*
 * Caches database metadata looked up through one IDataConnection. Column and table/view lists are
 * kept per key that SchemaCache2.BuildKey builds from catalog, schema and name, and the default
 * catalog and schema are fetched once and remembered. GetTableMetadata and GetViewMetadata read
 * and fill the same tableCache under the same key scheme, so a non-empty result cached by either
 * one is what both return for that key afterwards. Nothing expires by itself; ResetCache empties
 * both maps and the defaults, so the next calls go back to the connection.
 */
using EvdeFen.Sql;
using System;
using System.Linq;

namespace DataAccess
{
    /// <summary>
    /// メタ情報格納クラス
    /// </summary>
    internal sealed class CachedMetadata : IDataMetadata
    {
        private readonly IDataConnection connection;
        /// <summary>
        /// Lazily filled by GetDefaultCatalog; null means it has not been fetched yet, or that the
        /// connection returned null.
        /// </summary>
        private string defaultCatalog;
        private string defaultSchema;

        /// <summary>
        /// Column lists per key, filled on first request and kept until ResetCache.
        /// </summary>
        private KeyValueMap<string, ColumnInfoCollection> columnCache = new KeyValueMap<string, ColumnInfoCollection>();
        /// <summary>
        /// Shared by table and view lookups; only non-empty results are put here.
        /// </summary>
        private KeyValueMap<string, TableInfoCollection> tableCache = new KeyValueMap<string, TableInfoCollection>();

        public CachedMetadata(IDataConnection conn)
        {
            connection = conn;
        }

        public ColumnInfo[] GetColumnMetadata(string catalog, string schema, string table)
        {
            string key = SchemaCache2.BuildKey(catalog, schema, table);
            // Columns are fetched once per key. Unlike the table path, this fetch has no try
            // block, so an exception from GetColumns reaches the caller and nothing is cached.
            if (!columnCache.ContainsKey(key))
            {
                columnCache.x(key, new ColumnInfoCollection(connection.GetColumns(catalog, schema, table)));
            }
            return columnCache.J(key).GetCount();
        }

        /// <summary>
        /// System::Data::CDataメタデータ取得関数
        /// </summary>
        public TableInfo[] GetTableMetadata(string catalog, string schema, string table)
        {
            string key = SchemaCache2.BuildKey(catalog, schema, table);

            if (!tableCache.ContainsKey(key))
            {
                // Starts empty so that a failed fetch falls through to the empty-result path
                // below.
                TableInfo[] list = new TableInfo[0];
                // 予期せぬエラー発生時も取得処理を止まらないようにする
                try
                {
                    // Provider connections are queried through ListTables, and LINQ turns the
                    // result into an array; other connections use GetTables directly.
                    if (connection is ProviderConnection)
                    {
                        list = ((ProviderConnection)connection).ListTables(catalog, schema, table).ToArray();
                    }
                    else
                    {
                        list = connection.GetTables(catalog, schema, table);
                    }
                }
                catch (Exception)
                {
                    // do nothing
                }

                // A null or empty result is returned without caching, so the next call for the
                // same key asks the connection again.
                if (list == null)
                {
                    return new TableInfo[0];
                }

                if (list.Length == 0)
                {
                    return list;
                }
                
                tableCache.x(key, new TableInfoCollection(list));
            }

            return tableCache.J(key).ToArray();
        }


        /// <summary>
        /// View情報の取得
        /// </summary>
        public TableInfo[] GetViewMetadata(string catalog, string schema, string table)
        {
            string key = SchemaCache2.BuildKey(catalog, schema, table);

            // Uses the same tableCache and key as GetTableMetadata: if tables are already cached
            // under this key, they are returned here and neither ListViews nor GetViews is called.
            if (!tableCache.ContainsKey(key))
            {
                TableInfo[] list = new TableInfo[0];
                // 予期せぬエラー発生時も取得処理を止まらないようにする
                try
                {
                    if (connection is ProviderConnection)
                    {
                        list = ((ProviderConnection)connection).ListViews(catalog, schema, table).ToArray();
                    }
                    else
                    {
                        list = connection.GetViews(catalog, schema, table);
                    }
                }
                catch (Exception)
                {
                    // do nothing
                }

                if (list == null)
                {
                    return new TableInfo[0];
                }

                if (list.Length == 0)
                {
                    return list;
                }

                tableCache.x(key, new TableInfoCollection(list));
            }

            return tableCache.J(key).ToArray();
        }
        /// <summary>
        /// Always returns an empty array without consulting the connection.
        /// </summary>
        public SpParameterInfo[] GetProcedureParameterMetadata(string catalog, string schema, string table)
        {
            return new SpParameterInfo[0];
        }

        public string GetDefaultCatalog()
        {
            // A null answer from the connection is not remembered, so the connection is asked
            // again on the next call.
            if (defaultCatalog == null)
            {
                defaultCatalog = connection.GetCatalogName();
            }
            return defaultCatalog;
        }

        public string GetDefaultSchema()
        {
            if (defaultSchema == null)
            {
                defaultSchema = connection.GetSchemaName();
            }
            return defaultSchema;
        }

        public void ResetCache()
        {
            // Also drops the lazily fetched defaults, so every later call queries the connection
            // again.
            tableCache.Clear();
            columnCache.Clear();
            defaultCatalog = null;
            defaultSchema = null;
        }
    }
}
