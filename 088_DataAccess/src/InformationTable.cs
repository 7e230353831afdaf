/*
 * Serves a single-row table describing the provider. Each of its ten string columns is read from
 * ProviderSettings under a key equal to the column's name. The query statement and parameters are
 * ignored, so every query returns that same row.
 */
using System;
using EvdeFen;
using EvdeFen.Sql;

namespace DataAccess {
    internal sealed class InformationTable : MetadataTable {
        /// <summary>
        /// Column positions 0 to 9; they must match ColumnOffset 10 and the slots filled in
        /// InitializeColumns and QueryRows.
        /// </summary>
        public static readonly int ProductColumn = 0, VersionColumn = 1, DatasourceColumn = 2, NodeIdColumn = 3, HelpUrlColumn = 4, LicenseColumn = 5, LocationColumn = 6, EnvironmentColumn = 7, DataSyncVersionColumn = 8, DataSyncCategoryColumn = 9;

        public InformationTable() : base("sys_information") { }

        public override void InitializeColumns() {
            // Ten fixed columns and no extras, so Columns has exactly ten slots, one per index
            // constant above.
            ColumnOffset = 10;
            ExtraColumns = new ColumnDefinition[0];
            Columns = new ColumnInfo[ColumnOffset + ExtraColumns.Length];
            Columns[ProductColumn] = CreateStringColumn(ProductColumn, "Product", 255);
            Columns[VersionColumn] = CreateStringColumn(VersionColumn, "Version", 2000);
            Columns[DatasourceColumn] = CreateStringColumn(DatasourceColumn, "Datasource", 255);
            Columns[NodeIdColumn] = CreateStringColumn(NodeIdColumn, "NodeId", 2000);
            Columns[HelpUrlColumn] = CreateStringColumn(HelpUrlColumn, "HelpURL", 2000);
            Columns[LicenseColumn] = CreateStringColumn(LicenseColumn, "License", 255);
            // Location is given a larger width of 4096 than the other columns.
            Columns[LocationColumn] = CreateStringColumn(LocationColumn, "Location", 4096);
            Columns[EnvironmentColumn] = CreateStringColumn(EnvironmentColumn, "Environment", 255);
            Columns[DataSyncVersionColumn] = CreateStringColumn(DataSyncVersionColumn, "DataSyncVersion", 255);
            Columns[DataSyncCategoryColumn] = CreateStringColumn(DataSyncCategoryColumn, "DataSyncCategory", 255);
            base.InitializeColumns();
        }

        /// <summary>
        /// Builds one row with no filtering. A WHERE clause against this table still yields the
        /// single row.
        /// </summary>
        public override ItemList2<ConnectionProperties2> QueryRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters) {
            ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();

            // The list is sized to the full column count, so each of the ten indices below has a
            // slot.
            ObjectList values = new ObjectList(Columns.Length);
            values.D(Columns.Length);

            values.S(ProductColumn, ProviderSettings.GetPropertyValue("Product"));
            values.S(VersionColumn, ProviderSettings.GetPropertyValue("Version"));
            values.S(DatasourceColumn, ProviderSettings.GetPropertyValue("Datasource"));
            values.S(NodeIdColumn, ProviderSettings.GetPropertyValue("NodeId"));
            values.S(HelpUrlColumn, ProviderSettings.GetPropertyValue("HelpURL"));
            values.S(LicenseColumn, ProviderSettings.GetPropertyValue("License"));
            values.S(LocationColumn, ProviderSettings.GetPropertyValue("Location"));
            values.S(EnvironmentColumn, ProviderSettings.GetPropertyValue("Environment"));
            values.S(DataSyncVersionColumn, ProviderSettings.GetPropertyValue("DataSyncVersion"));
            values.S(DataSyncCategoryColumn, ProviderSettings.GetPropertyValue("DataSyncCategory"));

            // The list always has exactly one row.
            rows.Add(new MirorelItemView(new DataItem("", new MirorelItem(false, ColumnIndex, values, null)), true));
            return rows;
        }
    }
}
