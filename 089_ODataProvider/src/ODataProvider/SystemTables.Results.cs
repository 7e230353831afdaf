// The three sys_* tables that SystemTableFactory makes and no
// file of 089 holds, whose readable twins are in 087 and 088 (087's LocalInfoConnect.cs IdentityTable and
// ConnectionHierarchyTable, 088's ConnectionHierarchyTable.cs and LastResultInfoTable.cs) under this driver's names:
// the connection's last statement is its QueryState (GetSchemaProvider, 087's ResultContext, 088's ResultSetState),
// whose GetLastResults reads the LastResultInfo memory table when the statement kept no rows (087's IdentityTable
// reads the same table there), and its BulkRowsManager (GetConnectionSettings, 088's BulkRowsTable) gives that
// table's columns.
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>sys_identity: a row per row of the last statement, its key value, its batch (the statement's text), the
    /// operation (INSERTED, UPDATED, DELETED, UPSERTED, else UNKNOWN) and, for a row that failed, "code:message" or
    /// FAILED.</summary>
    internal sealed class IdentityTable : SystemTable {
        public static readonly int IdColumn = 0;
        public static readonly int BatchColumn = 1;
        public static readonly int OperationColumn = 2;
        public static readonly int MessageColumn = 3;

        public IdentityTable() : base("sys_identity") {
        }

        public override void Initialize() {
            ColumnOffset = 4;
            ColumnDefinitions = new ColumnDefinition[0];
            Columns = new ColumnInfo[ColumnOffset + ColumnDefinitions.Length];
            Columns[IdColumn] = CreateStringColumn(IdColumn, "Id", 255);
            Columns[BatchColumn] = CreateStringColumn(BatchColumn, "Batch", 255);
            Columns[OperationColumn] = CreateStringColumn(OperationColumn, "Operation", 255);
            Columns[MessageColumn] = CreateStringColumn(MessageColumn, "Message", 255);
            base.Initialize();
        }

        public override ItemList2<DataRow2> QueryRows(IDataAccess dataAccess, SqlQueryStatement query, QueryParameterCollection parameters) {
            ODataConnection2 connection = (ODataConnection2)((MetadataConnection)dataAccess).GetConnection();
            QueryState state = connection.GetSchemaProvider();
            ItemList2<DataRow2> rows = new ItemList2<DataRow2>();
            if (state == null) {
                return rows;
            }
            string keyColumn = GetKeyColumnName(state.GetTable(), connection);
            ItemList2<DataRow2> results = state.GetLastResults();
            string batch = state.GetQueryText();
            SqlParser parser = state.GetParser();
            string operation = "UNKNOWN";
            if (parser != null) {
                if (parser.GetStatementType() == StatementType.INSERT) {
                    operation = "INSERTED";
                } else if (parser.GetStatementType() == StatementType.UPDATE) {
                    operation = "UPDATED";
                } else if (parser.GetStatementType() == StatementType.DELETE) {
                    operation = "DELETED";
                } else if (parser.GetStatementType() == StatementType.UPSERT) {
                    operation = "UPSERTED";
                }
            }
            if (results == null) {
                return rows;
            }
            foreach (DataRow2 result in results) {
                ObjectList values = new ObjectList(Columns.Length);
                for (int i = 0; i < Columns.Length; i++) values.Add(null);
                // With no key column found, the Id is read from a column named "Id".
                values[IdColumn] = result.Dq(StringUtil.Nm(keyColumn) ? "Id" : keyColumn);
                values[BatchColumn] = batch;
                values[OperationColumn] = operation;
                if (!StringUtil.ToBool(result.Dq("Success"), false)) {
                    string errorMessage = result.Dq("ErrorMessage");
                    string errorCode = result.Dq("ErrorStatusCode");
                    if (!StringUtil.Nm(errorMessage)) {
                        values[MessageColumn] = StringUtil.Nm(errorCode) ? "FAILED" : string.Concat(errorCode, ":", errorMessage);
                    }
                }
                rows.Add(new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, ColumnIndex, values, null)), true));
            }
            return rows;
        }

        /// <summary>The first column of the table flagged as a key, or "" when there is no table, no key or the lookup fails.</summary>
        public static string GetKeyColumnName(SqlTable table, IDataConnection connection) {
            string keyColumn = "";
            try {
                if (table != null) {
                    ColumnInfo[] tableColumns = connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                    if (tableColumns != null) {
                        foreach (ColumnInfo column in tableColumns) {
                            if (column.GetIsKey()) {
                                keyColumn = column.GetColumnName();
                                break;
                            }
                        }
                    }
                }
            } catch (Exception) {
            }
            return keyColumn;
        }
    }

    /// <summary>sys_connection_hierarchy: a row per context ("_ado", "_synch", "_datahubh"), its definition the resource
    /// of that name without its underscore in the driver's "HierarchyData" resources; a resource that cannot be read fails
    /// the query.</summary>
    internal sealed class ConnectionHierarchyTable : SystemTable {
        public static readonly int ContextColumn = 0;
        public static readonly int DefinitionColumn = 1;
        public static readonly string[] ResourceKeys = new string[] { "_ado", "_synch", "_datahubh" };

        public ConnectionHierarchyTable() : base("sys_connection_hierarchy") {
        }

        public override void Initialize() {
            ColumnOffset = 2;
            ColumnDefinitions = new ColumnDefinition[0];
            Columns = new ColumnInfo[ColumnOffset + ColumnDefinitions.Length];
            Columns[ContextColumn] = CreateStringColumn(ContextColumn, "Context", 255);
            Columns[DefinitionColumn] = CreateStringColumn(DefinitionColumn, "Definition", 20000);
            base.Initialize();
        }

        public override ItemList2<DataRow2> QueryRows(IDataAccess dataAccess, SqlQueryStatement query, QueryParameterCollection parameters) {
            string context = GetFilterValue(query, "Context", parameters);
            ItemList2<DataRow2> rows = new ItemList2<DataRow2>();
            foreach (string key in ResourceKeys) {
                if (context != null && !StringUtil.TL(context, key)) {
                    continue;
                }
                string resourceName = key.Substring(1);
                string definition;
                try {
                    definition = (string)SqlFunctions.StringUtil2.Qa("HierarchyData", resourceName);
                } catch (Exception ex) {
                    throw ErrorFactory.GetException("Core", "Error reading the resource file : '{0}'", ex, resourceName);
                }
                ObjectList values = new ObjectList(Columns.Length);
                for (int i = 0; i < Columns.Length; i++) values.Add(null);
                values[ContextColumn] = key;
                values[DefinitionColumn] = definition;
                rows.Add(new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, ColumnIndex, values, null)), true));
            }
            return rows;
        }
    }

    /// <summary>sys_lastresultinfo: the columns and rows of the connection's last result (the LastResultInfo columns of its
    /// BulkRowsManager, the rows of its last statement), built per connection, so none at Initialize.</summary>
    internal sealed class LastResultInfoTable : SystemTable {
        public LastResultInfoTable() : base("sys_lastresultinfo") {
        }

        public override void Initialize() {
        }

        public override ColumnInfo[] ResolveColumns(IDataAccess dataAccess) {
            return ((ODataConnection2)((MetadataConnection)dataAccess).GetConnection()).GetConnectionSettings().GetResultColumns().ToArray();
        }

        public override ItemList2<DataRow2> QueryRows(IDataAccess dataAccess, SqlQueryStatement query, QueryParameterCollection parameters) {
            QueryState state = ((ODataConnection2)((MetadataConnection)dataAccess).GetConnection()).GetSchemaProvider();
            ItemList2<DataRow2> rows = state == null ? null : state.GetLastResults();
            return rows ?? new ItemList2<DataRow2>();
        }
    }
}
