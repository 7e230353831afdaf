// Three of the sys_* tables that SystemTableFactory makes and no file of 089 holds; their
// readable twins are 088's InformationTable, OptionsTable and SchemaFilesTable (the other three it names
// are in SystemTables.Results.cs).
// sys_information: one row of the provider's settings (Product, Version, Datasource, NodeId, HelpURL,
// License, Location, Environment, DataSyncVersion, DataSyncCategory), each as ProviderInfo gives it;
// sys_options: a Name/Value row per engine option (DbOptions) whose configured value is text, a
// boolean, a number or a list of texts (joined by commas), filtered by one Name or Value comparison
// (= or LIKE; any other comparison keeps no row, a compound condition keeps every row);
// sys_schema_files: the tables the connection lists (as sys_tables lists them, CatalogName, SchemaName
// and Name filtering) that have a Location, the schema file each is read from.
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class InformationTable : SystemTable {
        private static readonly string[] Names = { "Product", "Version", "Datasource", "NodeId", "HelpURL", "License", "Location", "Environment", "DataSyncVersion", "DataSyncCategory" };
        private static readonly int[] Sizes = { 255, 2000, 255, 2000, 2000, 255, 4096, 255, 255, 255 };

        public InformationTable() : base("sys_information") {
        }

        public override void Initialize() {
            ColumnOffset = Names.Length;
            ColumnDefinitions = new ColumnDefinition[0];
            Columns = new ColumnInfo[ColumnOffset + ColumnDefinitions.Length];
            for (int i = 0; i < Names.Length; i++) Columns[i] = CreateStringColumn(i, Names[i], Sizes[i]);
            base.Initialize();
        }

        public override ItemList2<DataRow2> QueryRows(IDataAccess dataAccess, SqlQueryStatement query, QueryParameterCollection parameters) {
            ObjectList values = new ObjectList(Columns.Length);
            for (int i = 0; i < Columns.Length; i++) values.Add(i < Names.Length ? ProviderInfo.j(Names[i]) : null);
            ItemList2<DataRow2> rows = new ItemList2<DataRow2>();
            rows.Add(new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, ColumnIndex, values, null)), true));
            return rows;
        }
    }

    internal sealed class OptionsTable : SystemTable {
        public static readonly int NameColumn = 0;
        public static readonly int ValueColumn = 1;

        public OptionsTable() : base("sys_options") {
        }

        public override void Initialize() {
            ColumnOffset = 2;
            ColumnDefinitions = new ColumnDefinition[0];
            Columns = new ColumnInfo[ColumnOffset + ColumnDefinitions.Length];
            Columns[NameColumn] = CreateStringColumn(NameColumn, "Name", 255);
            Columns[ValueColumn] = CreateStringColumn(ValueColumn, "Value", 2000);
            base.Initialize();
        }

        public override ItemList2<DataRow2> QueryRows(IDataAccess dataAccess, SqlQueryStatement query, QueryParameterCollection parameters) {
            ItemList2<DataRow2> rows = AllOptions();
            SqlCriteria criteria = query.GetCriteria() as SqlCriteria;
            if (criteria == null || !(criteria.GetLeft() is SqlGeneralColumn) || criteria.GetOperatorAsString() == null || criteria.GetRight() == null) {
                return rows;
            }
            string value;
            try {
                value = criteria.GetRight().Evaluate().GetValueAsString(null);
            }
            catch (Exception ex) {
                throw new ConnectorException("", StringUtil.CJ(ex), ex);
            }
            string column = criteria.GetResolvedLeftName();
            string op = criteria.GetOperatorAsString();
            int index = string.Equals(column, "Name", StringComparison.OrdinalIgnoreCase) ? NameColumn : string.Equals(column, "Value", StringComparison.OrdinalIgnoreCase) ? ValueColumn : -1;
            ItemList2<DataRow2> result = new ItemList2<DataRow2>();
            foreach (DataRow2 row in rows) {
                string cell = index < 0 ? null : row.Dq(index);
                if (cell == null) continue;
                bool matches = false;
                if (string.Equals(op, "LIKE", StringComparison.OrdinalIgnoreCase)) {
                    PGB pattern = PGB.A(value, null, true);
                    matches = PGB.Matches(pattern.iwf, pattern.U, cell);
                }
                else if (op.Equals("=")) {
                    matches = string.Equals(cell, value, StringComparison.OrdinalIgnoreCase);
                }
                if (matches) result.Add(row);
            }
            return result;
        }

        private ItemList2<DataRow2> AllOptions() {
            ItemList2<DataRow2> rows = new ItemList2<DataRow2>();
            foreach (DbOptions option in Enum.GetValues(typeof(DbOptions))) {
                object config = AppConfig.i.GetConfigAsObject(option);
                string text = config is string || config is bool || config is int ? config.ToString() : config is string[] ? string.Join(",", (string[])config) : null;
                if (text == null) continue;
                ObjectList values = new ObjectList(Columns.Length);
                values.Add(Enum.GetName(typeof(DbOptions), option));
                values.Add(text);
                rows.Add(new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, ColumnIndex, values, null)), true));
            }
            return rows;
        }
    }

    internal sealed class SchemaFilesTable : SystemTable {
        private static readonly string[] Names = { "CatalogName", "SchemaName", "Name", "Type", "Location" };

        public SchemaFilesTable() : base("sys_schema_files") {
        }

        public override void Initialize() {
            ColumnOffset = Names.Length;
            ColumnDefinitions = new ColumnDefinition[0];
            Columns = new ColumnInfo[ColumnOffset + ColumnDefinitions.Length];
            for (int i = 0; i < Names.Length; i++) Columns[i] = CreateStringColumn(i, Names[i], i == 4 ? 2000 : 255);
            base.Initialize();
        }

        public override ItemList2<DataRow2> QueryRows(IDataAccess dataAccess, SqlQueryStatement query, QueryParameterCollection parameters) {
            ODataConnection2 connection = (ODataConnection2)((MetadataConnection)dataAccess).GetConnection();
            ColumnFlags flags = new ColumnFlags();
            flags.IsVisible = connection.GetBoolOption(DbOptions.ExpandCatalogSchemas, true);
            flags.IsSortable = false;
            flags.IsHidden = true;
            flags.IsEnabled = true;
            flags.IsRequired = AppConfig.i.GetConfigAsBoolean(DbOptions.SortTables, true);
            TableInfo[] tables;
            try {
                tables = connection.GetTableInfosCore(GetFilterValue(query, "CatalogName", parameters), GetFilterValue(query, "SchemaName", parameters), GetFilterValue(query, "Name", parameters), null, flags);
            }
            catch (Exception ex) {
                throw new ConnectorException("", StringUtil.CJ(ex), ex);
            }
            ItemList2<DataRow2> rows = new ItemList2<DataRow2>();
            if (tables == null) return rows;
            foreach (TableInfo table in tables) {
                string location = table.GetExtraInfo("Location");
                if (string.IsNullOrEmpty(location)) continue;
                ObjectList values = new ObjectList(Columns.Length);
                values.Add(table.GetCatalogName());
                values.Add(table.GetSchemaName());
                values.Add(table.GetTableName());
                values.Add(table.GetTableType());
                values.Add(location);
                rows.Add(new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, ColumnIndex, values, null)), true));
            }
            return rows;
        }
    }
}
