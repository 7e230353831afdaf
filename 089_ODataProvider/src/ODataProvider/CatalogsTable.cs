namespace ODataProvider
{
    using System;

    using EvdeFen.Sql;

    /// <summary>
    /// Provides features for the sys_catalogs metadata table.
    /// </summary>
    ///
    internal sealed class CatalogsTable : SystemTable
    {
        /// <summary>CatalogName column ordinal</summary>
        public static readonly int CatalogNameIndex = 0;

        /// <summary>
        /// Creates an instance of the class.
        /// </summary>
        ///
        public CatalogsTable() :
            base("sys_catalogs")
        {
        }

        /// <summary>
        /// Builds metadata of the table, including column names, types, etc.
        /// </summary>
        ///
        public override void Initialize()
        {
            // Current version has 1 basic columns
            ColumnOffset = 1;
            // Load user defined columns from system configuration
            ColumnDefinitions = LoadCustomColumns(DbOptions.CustomizedSysCatalogs);
            // Sized for the basic column plus any configured custom columns; base.Initialize fills
            // the custom slots.
            Columns = new ColumnInfo[ColumnOffset + ColumnDefinitions.Length];

            Columns[CatalogNameIndex] = CreateStringColumn(CatalogNameIndex, "CatalogName", 255);
            base.Initialize();
        }

        /// <summary>
        /// Fetches every catalog in data source.
        /// </summary>
        ///
        public override ItemList2<DataRow2> QueryRows(IDataAccess metadataIDA, SqlQueryStatement query, QueryParameterCollection parameters)
        {
            CatalogInfo[] catalogs = null;
            try
            {
                catalogs = ((ODataConnection2)((MetadataConnection)metadataIDA).GetConnection()).GetCatalogs();
            }
            catch (Exception ex)
            {
                // A suppressed error leaves catalogs null, which yields an empty result.
                if (ShouldSuppressError(metadataIDA, ex))
                {
                    throw;
                }
            }

            ItemList2<DataRow2> ret = new ItemList2<DataRow2>();
            if (catalogs != null)
            {
                foreach (CatalogInfo catalog in catalogs)
                {
                    ObjectList row = new ObjectList(Columns.Length);
                    // The row is sized to every column, so the custom slots exist before
                    // ApplyExtraInfo writes them.
                    row.S(Columns.Length);
                    row.K(CatalogNameIndex, catalog.GetCatalogName());
                    ApplyExtraInfo(row, catalog);
                    // The row is wrapped with the shared name index, so its columns resolve by
                    // lower-case name.
                    DataRow2 entry = new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, ColumnIndex, row, null)), true);
                    ret.Add(entry);
                }
            }
            return ret;
        }
    }
}
