/*
 * Lists tables that carry a "Location" extra property, each as catalog, schema, name, type and
 * location. The optional CatalogName, SchemaName and Name filters from the query are passed to the
 * connection's QueryTables. Tables are then kept only when they have a non-empty location.
 */
using EvdeFen;
using EvdeFen.Sql;
using System;

namespace DataAccess {
    internal sealed class SchemaFilesTable : MetadataTable {
        public static readonly int CatalogNameColumn = 0, SchemaNameColumn = 1, NameColumn = 2, TypeColumn = 3, LocationColumn = 4;
        
        public SchemaFilesTable() : base("sys_schema_files") { }

        public override void InitializeColumns() {
            ColumnOffset = 5;
            ExtraColumns = new ColumnDefinition[0];
            Columns = new ColumnInfo[ColumnOffset + ExtraColumns.Length];
            Columns[CatalogNameColumn] = CreateStringColumn(CatalogNameColumn, "CatalogName", 255);
            Columns[SchemaNameColumn] = CreateStringColumn(SchemaNameColumn, "SchemaName", 255);
            Columns[NameColumn] = CreateStringColumn(NameColumn, "Name", 255);
            Columns[TypeColumn] = CreateStringColumn(TypeColumn, "Type", 255);
            Columns[LocationColumn] = CreateStringColumn(LocationColumn, "Location", 2000);
            base.InitializeColumns();
        }

        public override ItemList2<ConnectionProperties2> QueryRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters) {
            // Both casts require a MetadataDataAccess wrapping a ProviderConnection; other types
            // throw InvalidCastException.
            ProviderConnection connection = (ProviderConnection)((MetadataDataAccess)dataAccess).GetConnection();
            // Each filter is null when the query gives no condition for that column, and that null
            // is passed through to QueryTables.
            string catalogName = GetFilterValue(statement, "CatalogName", parameters);
            string schemaName = GetFilterValue(statement, "SchemaName", parameters);
            string tableName = GetFilterValue(statement, "Name", parameters);
            ReadFlags flags = new ReadFlags();
            // AllowNull follows the connection's ExpandCatalogSchemas option, defaulting to true.
            // Suppressed follows the SortTables configuration value, also defaulting to true.
            flags.AllowNull = connection.GetBoolOption(DbOptions.ExpandCatalogSchemas, true);
            flags.Cacheable = false;
            flags.Required = true;
            flags.Enabled = true;
            flags.Suppressed = AppConfig.l.GetConfigAsBoolean(DbOptions.SortTables, true);
            TableInfo[] tables;
            try {
                tables = connection.QueryTables(catalogName, schemaName, tableName, null, flags);
            } catch (Exception ex) {
                // Any failure from QueryTables is wrapped in ProviderException, with the original
                // kept as the inner exception.
                throw new ProviderException("", StringUtil.sw(ex), ex);
            }
            // A null table array yields an empty list rather than null.
            if (tables == null) {
                return new ItemList2<ConnectionProperties2>();
            }
            ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
            for (int index = 0; index < tables.Length; index++) {
                TableInfo table = tables[index];
                string location = table.GetExtraInfo("Location");
                // Tables whose Location is null or empty get no row. The result can therefore be
                // shorter than the tables array, or empty.
                if (!StringUtil.IsNullOrEmpty(location)) {
                    ObjectList values = new ObjectList(Columns.Length);
                    values.D(Columns.Length);
                    values.S(CatalogNameColumn, table.GetCatalogName());
                    values.S(SchemaNameColumn, table.GetSchemaName());
                    values.S(NameColumn, table.GetTableName());
                    values.S(TypeColumn, table.GetTableType());
                    values.S(LocationColumn, location);
                    ConnectionProperties2 row = new MirorelItemView(new DataItem("", new MirorelItem(false, ColumnIndex, values, null)), true);
                    rows.Add(row);
                }
            }
            return rows;
        }
    }
}
