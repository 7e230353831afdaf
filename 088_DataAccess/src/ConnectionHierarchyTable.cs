/*
 * Exposes a one-row-per-context table of hierarchy definitions, with one candidate row for each
 * entry in ProviderSettings.ReservedPrefixes. An optional Context filter from the query narrows
 * the rows, and each kept row's Definition is loaded from the "HierarchyData" resource.
 */
using System;
using EvdeFen;
using EvdeFen.Sql;

namespace DataAccess {
    internal sealed class ConnectionHierarchyTable : MetadataTable {

        /// <summary>
        /// Positions in Columns; they must stay below the ColumnOffset of 2 set in
        /// InitializeColumns.
        /// </summary>
        public static readonly int ContextColumn = 0, DefinitionColumn = 1;

        public static readonly string[] ContextNames = ProviderSettings.ReservedPrefixes;

        public ConnectionHierarchyTable() : base("sys_connection_hierarchy") { }

        public override void InitializeColumns() {
            ColumnOffset = 2;
            ExtraColumns = new ColumnDefinition[0];
            // Sized as 2 fixed columns plus zero extras. Both slots are filled before
            // base.InitializeColumns runs, so it sees the complete array.
            Columns = new ColumnInfo[ColumnOffset + ExtraColumns.Length];
            Columns[ContextColumn] = CreateStringColumn(ContextColumn, "Context", 255);
            Columns[DefinitionColumn] = CreateStringColumn(DefinitionColumn, "Definition", 20000);
            base.InitializeColumns();
        }

        public override ItemList2<ConnectionProperties2> QueryRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters) {
            // A null filter means no Context condition was found, so every context produces a row.
            string contextFilter = GetFilterValue(statement, "Context", parameters);
            ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
            ConnectionProperties2 row;
            for (int index = 0; index < ContextNames.Length; index++) {
                string context = ContextNames[index];
                if (contextFilter == null || StringUtil.Iq(contextFilter, context)) {
                    // The resource name is the context without its first character. For example, a
                    // context "_abc" reads the resource "abc".
                    string resourceName = context.Substring(1);
                    string definition;
                    try {
                        definition = (string)StringUtil.ae("HierarchyData", resourceName);
                    } catch (Exception ex) {
                        // Wraps any read failure and names the resource in the message, so the
                        // caller can tell which context failed.
                        throw ErrorFactory.Y("Core", "Error reading the resource file : '{0}'", ex, new object[] { resourceName });
                    }

                    ObjectList values = new ObjectList(Columns.Length);
                    values.D(Columns.Length);
                    values.S(ContextColumn, context);
                    values.S(DefinitionColumn, definition);
                    row = new MirorelItemView(new DataItem("", new MirorelItem(false, ColumnIndex, values, null)), true);
                    rows.Add(row);
                }
            }
            return rows;
        }
    }
}
