/*
 * Lists the application's configuration options as Name/Value rows, one per DbOptions member that
 * has a printable value. QueryRows builds the full list with GetAllOptions, then applies at most
 * one simple column condition through FilterRows.
 */
using EvdeFen;
using EvdeFen.Sql;
using System;

namespace DataAccess {
    internal sealed class OptionsTable : MetadataTable {
        public static readonly int NameColumn = 0, ValueColumn = 1;

        public OptionsTable() : base("sys_options") { }

        public override void InitializeColumns() {
            ColumnOffset = 2;
            ExtraColumns = new ColumnDefinition[0];
            Columns = new ColumnInfo[ColumnOffset + ExtraColumns.Length];
            Columns[NameColumn] = CreateStringColumn(NameColumn, "Name", 255);
            Columns[ValueColumn] = CreateStringColumn(ValueColumn, "Value", 2000);
            base.InitializeColumns();
        }

        public override ItemList2<ConnectionProperties2> QueryRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters) {
            // All options are built first and filtered afterwards, so the filter sees only rows
            // that GetAllOptions produced.
            ItemList2<ConnectionProperties2> rows = GetAllOptions();
            SqlConditionNode criteriaNode = statement.GetCriteria();
            // Filtering happens only when the whole WHERE clause is a single criteria node with a
            // column on the left, an operator and a right side. Any other shape of criteria
            // returns every row unfiltered.
            if (criteriaNode is SqlCriteria) {
                SqlCriteria criteria = (SqlCriteria)criteriaNode;
                if ((criteria.GetLeft() is SqlGeneralColumn) && (criteria.GetOperatorAsString() != null) && (criteria.GetRight() != null)) {
                    try {
                        return FilterRows(criteria.GetResolvedLeftName(), criteria.GetOperatorAsString(), criteria.GetRight().Evaluate().GetValueAsString(null), rows);
                    } catch (Exception ex) {
                        // Errors from evaluating the right side or from filtering are rethrown as
                        // ProviderException, with the original kept as the inner exception.
                        throw new ProviderException("", ExceptionMessages.J(ex), ex);
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Keeps the rows whose cell in columnName matches value. A row with a null cell is
        /// dropped. Any operator other than LIKE or "=" matches nothing, so it yields an empty
        /// list.
        /// </summary>
        static ItemList2<ConnectionProperties2> FilterRows(string columnName, string op, string value, ItemList2<ConnectionProperties2> rows) {
            ItemList2<ConnectionProperties2> result = new ItemList2<ConnectionProperties2>();
            using (ItemEnumerator<ConnectionProperties2> enumerator = rows.i()) {
                while (enumerator.MoveNext()) {
                    ConnectionProperties2 row = enumerator.Current;

                    string cellValue = row.dL(columnName);
                    if (cellValue != null) {
                        bool matches = false;
                        if (StringSlicer.o(op, "LIKE")) {
                            // For LIKE, the value is passed through StringUtil.aG before
                            // WildcardMatcher.Matches compares it with the cell.
                            matches = WildcardMatcher.Matches(cellValue, StringUtil.aG(value));
                        } else if (op.Equals("=")) {
                            matches = StringSlicer.o(cellValue, value);
                        }

                        if (matches) {
                            result.Add(row);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Produces a two-column row; the list is sized to Columns.Length so NameColumn and
        /// ValueColumn both have slots.
        /// </summary>
        ConnectionProperties2 CreateRow(string name, string value) {
            ObjectList values = new ObjectList(Columns.Length);
            values.D(Columns.Length);

            values.S(NameColumn, name);
            values.S(ValueColumn, value);

            return new MirorelItemView(new DataItem("", new MirorelItem(false, ColumnIndex, values, null)), true);
        }

        ItemList2<ConnectionProperties2> GetAllOptions() {
            ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
            // Walks every DbOptions member in declaration order and asks AppConfig for its value.
            // Options with a null value get no row.
            Array options = Enum.GetValues(typeof(DbOptions));
            if (options != null) {
                for (int index = 0; index < options.Length; index++) {
                    DbOptions option = (DbOptions)options.GetValue(index);
                    object config = AppConfig.l.GetConfigAsObject(option);
                    if (config != null) {
                        // Process only config values which can be a string.
                        if (config is string || config is bool || config is int) {
                            // Scalar values use ToString, so a bool appears as "True" or "False"
                            // and an int as its decimal digits.
                            rows.Add(CreateRow(Enum.GetName(typeof(DbOptions), option), config.ToString()));
                        } else if (config is string[]) {
                            // A string array is joined with commas and no spaces. For example,
                            // {"a","b"} becomes "a,b", and an empty array gives an empty Value.
                            // Values of any other type are skipped.
                            TextBuffer buffer = new TextBuffer();
                            string[] items = (string[])config;
                            for (int itemIndex = 0; itemIndex < items.Length; itemIndex++) {
                                if (itemIndex != 0) {
                                    buffer.Append(",");
                                }
                                buffer.Append(items[itemIndex]);
                            }
                            rows.Add(CreateRow(Enum.GetName(typeof(DbOptions), option), buffer.ToString()));
                        }
                    }
                }
            }
            return rows;
        }
    }
}
