// PageBuffer2, the block of rows JoinExecutorBase reads ahead from a joined table and replays per outer row, whose
// readable twins are 087's KeyedRowBuffer (SqlFunctions.RewritersAndRowBuffers.cs, JoinCursor's buffer at the same places) and 088's RowBuffer:
// without join keys a plain list read in order; with them (the table's JoinPlan) the rows grouped by their key values, an
// outer row replaying only the group its own values select (C), and the groups' keys written as a filter for the next
// query, "(outer columns) IN ((values), ...)" (P: none when the groups outnumber the limit given; the join hint names a
// function applied to both sides of a text key, 087's ColumnFunctionEvaluator: UPPER and LOWER on the literal here, any
// other as a call in the SQL). The key of each plan column is its first term (088); the twins convert each side's values by
// the type of a default value of the other side's column type (087's DataValue, which 089 lacks): here the query context's
// value converter converts an outer row's values to the column types of this table's keys, and the kept values to the
// outer columns' types for the filter; groups are told apart by the values themselves.
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class PageBuffer2 : ItemList2<IRowCollection> {
        private readonly KeyIndex index;
        private int position;
        private int batchSize = 1;

        public PageBuffer2(JoinPlan plan, ColumnInfo[] tableColumns, ColumnInfo[] inputColumns) {
            if (plan != null && plan.B() > 0) {
                index = new KeyIndex(plan, tableColumns, inputColumns);
            }
        }

        /// <summary>The filter of the buffered keys for the next query (087's BuildFilter), null without keys.</summary>
        public string P(int maxGroups, string hint, IDataConnection connection) {
            return index == null ? null : index.BuildInClause(maxGroups, hint);
        }

        /// <summary>Replays from the start, or with keys the group of the outer row (087's Release).</summary>
        public void C(IRowCollection outer) {
            if (index != null) {
                index.Select(outer);
            }
            position = 0;
        }

        /// <summary>The next row to replay, null at the end (087's Next).</summary>
        public IRowCollection R() {
            if (index != null) {
                return index.Next();
            }
            return position + 1 > Count ? null : this[position++];
        }

        /// <summary>Keeps the row; false for none or once the block is full (087's TryAdd: the row that fills it is kept).</summary>
        public bool P(IRowCollection row) {
            if (row == null) {
                return false;
            }
            if (index != null) {
                index.Add(row);
                return index.GetRowCount() < batchSize;
            }
            Add(row);
            return Count < batchSize;
        }

        /// <summary>The block size (087's SetBatchSize; 0 or less is ignored).</summary>
        public void d(int size) {
            if (size > 0) {
                batchSize = size;
            }
        }

        /// <summary>The rows kept (087's GetMatchCount).</summary>
        public int g() {
            return index == null ? Count : index.GetRowCount();
        }

        public new void Clear() {
            if (index != null) {
                index.Clear();
            }
            base.Clear();
        }

        private sealed class Group {
            public readonly object[] Values;
            public readonly ItemList2<IRowCollection> Rows = new ItemList2<IRowCollection>();
            public int Cursor = -1;

            public Group(object[] values) {
                Values = values;
            }
        }

        private sealed class KeyComparer : IEqualityComparer<object[]> {
            public bool Equals(object[] x, object[] y) {
                if (x.Length != y.Length) {
                    return false;
                }
                for (int i = 0; i < x.Length; i++) {
                    if (!object.Equals(x[i], y[i])) {
                        return false;
                    }
                }
                return true;
            }

            public int GetHashCode(object[] values) {
                int hash = 1;
                foreach (object value in values) {
                    hash = 31 * hash + (value == null ? 0 : value.GetHashCode());
                }
                return hash;
            }
        }

        private sealed class KeyIndex {
            private readonly IQueryContext context;
            private readonly IRowSource2[] keys;
            private readonly IRowSource2[] terms;
            private readonly int[] keyTypes;
            private readonly int[] termTypes;
            private readonly Dictionary<object[], Group> groups = new Dictionary<object[], Group>(new KeyComparer());
            private Group current;
            private int rowCount;

            public KeyIndex(JoinPlan plan, ColumnInfo[] tableColumns, ColumnInfo[] inputColumns) {
                context = plan.GetSettings();
                List<IRowSource2> keyList = new List<IRowSource2>();
                List<IRowSource2> termList = new List<IRowSource2>();
                foreach (ColumnRef column in plan.A()) {
                    JoinSet set = plan.N(column);
                    if (set.Count == 0 || set[0].Count == 0) {
                        continue;
                    }
                    IRowSource2 term = set[0][0].GetColumn().GetItem();
                    Assertions.Check(term != null && (term.IsLeaf() || term.GetCount() >= 0));
                    Assertions.Check(column.GetItem().GetCount() >= 0);
                    keyList.Add(column.GetItem());
                    termList.Add(term);
                }
                keys = keyList.ToArray();
                terms = termList.ToArray();
                keyTypes = new int[keys.Length];
                termTypes = new int[keys.Length];
                for (int i = 0; i < keys.Length; i++) {
                    keyTypes[i] = TypeAt(tableColumns, keys[i].GetCount());
                    termTypes[i] = terms[i].IsLeaf() ? int.MinValue : TypeAt(inputColumns, terms[i].GetCount());
                }
            }

            private static int TypeAt(ColumnInfo[] columns, int ordinal) {
                return columns != null && ordinal >= 0 && ordinal < columns.Length ? columns[ordinal].GetDataType() : int.MinValue;
            }

            private object Convert(object value, int type) {
                if (value == null || type == int.MinValue) {
                    return value;
                }
                return context.GetValueConverter(true).GetValueAsObject(value, type, 0, null);
            }

            private static object ValueOf(IRowValue value) {
                return value == null || value.IsNull() ? null : value.GetValue();
            }

            /// <summary>A kept row's key: its key columns' values.</summary>
            private object[] KeyOf(IRowCollection row) {
                object[] values = new object[keys.Length];
                for (int i = 0; i < keys.Length; i++) {
                    values[i] = ValueOf(keys[i].FindRow(row));
                }
                return values;
            }

            /// <summary>An outer row's key: its terms' values, converted to the key columns' types.</summary>
            private object[] ProbeOf(IRowCollection outer) {
                object[] values = new object[terms.Length];
                for (int i = 0; i < terms.Length; i++) {
                    values[i] = Convert(ValueOf(terms[i].FindRow(outer)), keyTypes[i]);
                }
                return values;
            }

            public void Add(IRowCollection row) {
                object[] key = KeyOf(row);
                Group group;
                if (!groups.TryGetValue(key, out group)) {
                    group = new Group(key);
                    groups.Add(key, group);
                }
                group.Rows.Add(row);
                rowCount++;
            }

            /// <summary>Selects the outer row's group; with nothing kept, the selection stays as it was.</summary>
            public void Select(IRowCollection outer) {
                if (rowCount == 0) {
                    return;
                }
                if (groups.TryGetValue(ProbeOf(outer), out current)) {
                    current.Cursor = -1;
                }
            }

            public IRowCollection Next() {
                if (current == null) {
                    return null;
                }
                current.Cursor++;
                return current.Cursor < current.Rows.Count ? current.Rows[current.Cursor] : null;
            }

            public int GetRowCount() {
                return rowCount;
            }

            public void Clear() {
                groups.Clear();
                current = null;
                rowCount = 0;
            }

            public string BuildInClause(int maxGroups, string hint) {
                if (maxGroups >= 0 && groups.Count > maxGroups) {
                    return null;
                }
                bool hasFunction = !string.IsNullOrWhiteSpace(hint);
                List<SqlExpression> outerExpressions = new List<SqlExpression>();
                List<int> positions = new List<int>();
                for (int i = 0; i < terms.Length; i++) {
                    if (!terms[i].IsLeaf()) {
                        SqlExpression expression = terms[i].GetCondition();
                        if (hasFunction) {
                            SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
                            parameters.Add(expression);
                            expression = new SqlFormulaColumn(hint, parameters);
                        }
                        outerExpressions.Add(expression);
                        positions.Add(i);
                    }
                }
                List<SqlExpression> rows = new List<SqlExpression>();
                foreach (Group group in groups.Values) {
                    SqlExpression[] row = new SqlExpression[positions.Count];
                    for (int j = 0; j < positions.Count; j++) {
                        int i = positions[j];
                        string text = context.GetValueConverter(true).GetValueAsString(Convert(group.Values[i], termTypes[i]), null);
                        SqlExpression literal = new SqlValueExpression(new SqlValue(SqlValueType.STRING, text));
                        row[j] = hasFunction && termTypes[i] == 16 ? ApplyFunction(hint, text, literal) : literal;
                    }
                    rows.Add(new SqlExpressionList(row));
                }
                SqlCriteria criteria = new SqlCriteria(new SqlExpressionList(outerExpressions.ToArray()), ComparisonType.IN, new SqlExpressionList(rows.ToArray()));
                return "(" + SqlBuilder.CreateBuilder().BuildCriteria(criteria) + ")";
            }

            private static SqlExpression ApplyFunction(string function, string text, SqlExpression literal) {
                if (NameComparer.K(function, "UPPER")) {
                    return new SqlValueExpression(new SqlValue(SqlValueType.STRING, text == null ? null : text.ToUpper()));
                }
                if (NameComparer.K(function, "LOWER")) {
                    return new SqlValueExpression(new SqlValue(SqlValueType.STRING, text == null ? null : text.ToLower()));
                }
                SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
                parameters.Add(literal);
                return new SqlFormulaColumn(function, parameters);
            }
        }
    }
}
