/*
 * Produces the sys_tables metadata table: six basic columns (catalog, schema, name, type,
 * description and updateability) plus customized ones, with one row per table the connection
 * reports. QueryRows reads catalog, schema and table filters from the WHERE clause and forms every
 * combination of them. It asks the connection for tables once per combination and turns each
 * TableInfo into a row. An error in one combination can be skipped so the others still contribute
 * rows.
 */
namespace ODataProvider
{
    using System;

    using EvdeFen.Sql;

    internal sealed class TablesTable : SystemTable
    {
        /// <summary>
        /// Ordinals of the basic columns; customized columns begin at ColumnOffset 6.
        /// </summary>
        public static readonly int CatalogIndex = 0;
        public static readonly int SchemaIndex = 1;
        public static readonly int TableNameIndex = 2;
        public static readonly int TableTypeIndex = 3;
        public static readonly int DescriptionIndex = 4;
        public static readonly int IsUpdateableIndex = 5;

        public TablesTable() :
            base("sys_tables")
        {
        }

        public override void Initialize()
        {
            // Current version has 6 basic columns
            ColumnOffset = 6;
            // Load user defined columns from system configuration
            ColumnDefinitions = LoadCustomColumns(DbOptions.CustomizedSysTables);
            Columns = new ColumnInfo[ColumnOffset + ColumnDefinitions.Length];

            Columns[CatalogIndex] = CreateStringColumn(CatalogIndex, "CatalogName", 255);
            Columns[SchemaIndex] = CreateStringColumn(SchemaIndex, "SchemaName", 255);
            Columns[TableNameIndex] = CreateStringColumn(TableNameIndex, "TableName", 512);
            Columns[TableTypeIndex] = CreateStringColumn(TableTypeIndex, "TableType", 512);
            Columns[DescriptionIndex] = CreateStringColumn(DescriptionIndex, "Description", 512);
            // IsUpdateable is built by CreateBitColumn, while its row value is the string "true"
            // or "false".
            Columns[IsUpdateableIndex] = CreateBitColumn(IsUpdateableIndex, "IsUpdateable");
            base.Initialize();
        }

        public override ItemList2<DataRow2> QueryRows(IDataAccess metadataIDA, SqlQueryStatement query, QueryParameterCollection parameters)
        {
            ODataConnection2 connection = ((ODataConnection2)((MetadataConnection)metadataIDA).GetConnection());
            // When HashUtil.eo holds for "Tables", each name filter is a one-element array from
            // GetFilterValue, possibly holding null; otherwise GetCriteriaValues may give several
            // values from IN or OR lists.
            bool categorized = HashUtil.eo(connection, "Tables");
            string[] catalogs = categorized ? new string[] { GetFilterValue(query, "CatalogName", parameters) } : GetCriteriaValues(query, "CatalogName", parameters);
            string[] schemas = categorized ? new string[] { GetFilterValue(query, "SchemaName", parameters) } : GetCriteriaValues(query, "SchemaName", parameters);
            string[] tables = categorized ? new string[] { GetFilterValue(query, "TableName", parameters) } : GetCriteriaValues(query, "TableName", parameters);
            // Table types always come from GetParameterValues and go unchanged to every lookup,
            // rather than adding to the combinations.
            string[] typeNames = GetParameterValues(query, "TableType", parameters);
            ColumnFlags tblParams = new ColumnFlags();
            // IsVisible follows the connection's ExpandCatalogSchemas option and IsRequired the
            // global SortTables setting, both defaulting to true; IsSortable, IsHidden and
            // IsEnabled are fixed.
            tblParams.IsVisible = connection.GetBoolOption(DbOptions.ExpandCatalogSchemas, true);
            tblParams.IsSortable = false;
            tblParams.IsHidden = true;
            tblParams.IsEnabled = true;
            tblParams.IsRequired = AppConfig.i.GetConfigAsBoolean(DbOptions.SortTables, true);
            TableInfoList tblArray = new TableInfoList();
            // One lookup per triple: two schema values and three table values with no catalog
            // filter give 1 × 2 × 3 = 6 calls to GetTableInfosCore.
            ItemList2<string[]> combinations = CombineValues(catalogs, schemas, tables);
            for (int i = 0; i < combinations.Ux(); i++)
            {
                string[] names = combinations.VI(i);
                try
                {
                    tblArray.K(connection.GetTableInfosCore(names[0], names[1], names[2], typeNames, tblParams));
                }
                catch (Exception ex)
                {
                    // A failure in one combination either propagates out of QueryRows or is
                    // skipped, keeping the tables already gathered.
                    if (ShouldSuppressError(metadataIDA, ex))
                    {
                        throw;
                    }
                }
            }

            if (tblArray.t() == 0)
                return new ItemList2<DataRow2>();

            ItemList2<DataRow2> ret = new ItemList2<DataRow2>();
            for (int i = 0; i < tblArray.t(); i++)
            {
                TableInfo table = tblArray.S(i);
                ObjectList row = new ObjectList(Columns.Length);
                row.S(Columns.Length);
                row.K(CatalogIndex, table.GetCatalogName());
                row.K(SchemaIndex, table.GetSchemaName());
                row.K(TableNameIndex, table.GetTableName());
                row.K(TableTypeIndex, table.GetTableType());
                row.K(DescriptionIndex, table.GetRemark());
                row.K(IsUpdateableIndex, GetIsUpdateable(table, table.GetTableType()));
                ApplyExtraInfo(row, table);
                DataRow2 entry = new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, ColumnIndex, row, null)), true);
                ret.Add(entry);
            }

            return ret;
        }

        /// <summary>
        /// A VIEW gives false as the flag passed to StringUtil.Tx with the table's IsUpdateable
        /// extra info, and any other type gives true; the method returns "false" exactly when Tx
        /// returns false.
        /// </summary>
        private static string GetIsUpdateable(TableInfo tableInfo, string tableType)
        {
            if (StringUtil.Nm(tableType))
                tableType = tableInfo.GetTableType();
            bool readonlyView;
            if (StringUtil.TL("VIEW", tableType))
            {
                readonlyView = false;
            }
            else
            {
                readonlyView = true;
            }
            if (!StringUtil.Tx(tableInfo.GetExtraInfo("IsUpdateable"), readonlyView))
            {
                return "false";
            }
            return "true";
        }
    }
}
