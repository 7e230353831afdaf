/*
 * Exposes the sys_schemas metadata table: two basic columns, CatalogName and SchemaName, followed
 * by any customized columns, with one row per schema returned by the connection's GetSchemas.
 */
namespace ODataProvider
{
    using System;

    using EvdeFen.Sql;

    internal sealed class SchemasTable : SystemTable
    {
        /// <summary>
        /// Ordinals of the basic columns; custom columns start after them at ColumnOffset 2.
        /// </summary>
        public static readonly int CatalogNameIndex = 0;
        public static readonly int SchemaNameIndex = 1;

        public SchemasTable() :
            base("sys_schemas")
        {
        }

        public override void Initialize()
        {
            // Current version has 2 basic columns
            ColumnOffset = 2;
            // Load user defined columns from system configuration
            ColumnDefinitions = LoadCustomColumns(DbOptions.CustomizedSysSchemas);
            Columns = new ColumnInfo[ColumnOffset + ColumnDefinitions.Length];

            Columns[CatalogNameIndex] = CreateStringColumn(CatalogNameIndex, "CatalogName", 255);
            Columns[SchemaNameIndex] = CreateStringColumn(SchemaNameIndex, "SchemaName", 255);
            base.Initialize();
        }

        public override ItemList2<DataRow2> QueryRows(IDataAccess metadataIDA, SqlQueryStatement query, QueryParameterCollection parameters)
        {
            SchemaInfo[] schemas = null;
            try
            {
                // The catalog filter comes from an = or LIKE predicate on CatalogName in an
                // AND-only WHERE clause; otherwise it is null.
                string catalog = GetFilterValue(query, "CatalogName", parameters);
                schemas = ((ODataConnection2)((MetadataConnection)metadataIDA).GetConnection()).GetSchemas(catalog);
            }
            catch (Exception ex)
            {
                // A failure either propagates or is swallowed, leaving schemas null so an empty
                // list is returned.
                if (ShouldSuppressError(metadataIDA, ex))
                {
                    throw;
                }
            }

            ItemList2<DataRow2> ret = new ItemList2<DataRow2>();
            if (schemas != null)
            {
                foreach (SchemaInfo schema in schemas)
                {
                    ObjectList row = new ObjectList(Columns.Length);
                    row.S(Columns.Length);
                    row.K(CatalogNameIndex, schema.GetCatalogName());
                    row.K(SchemaNameIndex, schema.GetSchemaName());
                    // Custom column values fill slots from index 2 onward.
                    ApplyExtraInfo(row, schema);
                    // Each row is wrapped as an ODataEntryReader over a RowDescriptor that shares
                    // the table's ColumnIndex name map.
                    DataRow2 entry = new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, base.ColumnIndex, row, null)), true);
                    ret.Add(entry);
                }
            }
            return ret;
        }
    }
}
