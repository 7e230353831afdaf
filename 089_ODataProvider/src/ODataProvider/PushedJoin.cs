// What PushedJoinResultSet.ExecutePushed
// (EvdeFen.ADO.NET.OData.cs) calls and no part holds, each like the readable twin at the same place of 087's
// PushdownReader.ExecutePushed and 088's DataAccess.cs.
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>The placeholder table of a query that reads no table (087's DummyResultSet.IsDummyTable/CreateDummy): a name
    /// ending in "#DUMMY", whose result is its one row (SqlUtilities.IsDummyTable, MetadataProvider.u).</summary>
    internal static class EmptyResultHelper {
        public static bool IsEmptyTable(SqlTable table) { return SqlUtilities.IsDummyTable(table.GetName()); }

        public static IResultSet CreateEmpty() { return MetadataProvider.u(); }
    }

    /// <summary>The VALUES derived table (087's and 088's ValuesResultSet: IsValuesTable/IsValuesDerivedTable and Create): a
    /// table-valued function named VALUES_DERIVED_TABLE, whose rows are its literal rows; the first row gives the columns,
    /// named by the table's column list, else Column0, Column1, ..., typed by the first row's values, and every value is
    /// converted to its column's type (one that does not convert is left null); a row that is not a list is one column.
    /// Its rows are held by the driver's in-memory result.</summary>
    internal static class BuiltinTableFunctions {
        public static bool IsBuiltin(SqlTable table) {
            return table.IsFunctionValueTable() && NameComparer.AreEqual(table.GetName(), "VALUES_DERIVED_TABLE");
        }

        public static IResultSet Execute(SqlTableValues table) {
            SqlCollection<SqlExpression> names = table.GetColumns() ?? new SqlCollection<SqlExpression>();
            SqlCollection<SqlExpression> values = table.GetValues();
            ValueConverter2 converter = new ValueConverter2();
            ColumnInfo[] columns = null;
            ItemList2<object[]> rows = new ItemList2<object[]>();
            for (int rowIndex = 0; rowIndex < values.Size(); rowIndex++) {
                SqlExpression expression = values.Get(rowIndex);
                object[] row = null;
                if (expression != null) {
                    SqlExpression[] items = expression is SqlExpressionList ? ((SqlExpressionList)expression).GetExprList() : new SqlExpression[] { expression };
                    row = new object[items.Length];
                    if (rowIndex == 0) {
                        columns = new ColumnInfo[items.Length];
                    }
                    for (int index = 0; index < items.Length; index++) {
                        if (rowIndex == 0) {
                            string name = index < names.Size() ? ((SqlGeneralColumn)names.Get(index)).GetColumnName() : "Column" + index;
                            columns[index] = MetaInfo.CreateFrom(index, null, null, name, name, new ColumnInfo(name, items[index].Evaluate().GetDataType(), index));
                        }
                        try {
                            row[index] = converter.GetValueAsObject(items[index].Evaluate().GetOriginalValue(), columns[index].GetDataType(), columns[index].GetScale(), "");
                        } catch (System.Exception) {
                        }
                    }
                }
                rows.Add(row);
            }
            InMemoryResultSet result = new InMemoryResultSet(columns);
            foreach (object[] row in rows) result.AddRow(row);
            return result;
        }
    }

    public partial class ItemList2<T> {
        /// <summary>The items in order (PushedJoinResultSet walks a table's row sources with it): A, the list's enumerator.</summary>
        public ItemEnumerator<T> GetItems() { return A(); }
    }

    internal partial class PushdownAnalyzer {
        /// <summary>The slicing set for a table (a SlicingSpec, or none): its execution tip, the only member that gives the
        /// object kept for an element (087's QueryPlan.CW, GetTip, at the same place).</summary>
        public object GetSlicing(SqlTable table) { return GetExecutionTip(table); }

        /// <summary>A vertically sliced pushed query run through the plan: CreateResultSet, the only member with those
        /// parameters and a result (087's QueryPlan.D, Execute, at the same place, passes the behaviour where this passes it).</summary>
        public IResultSet ExecuteSliced(ExecutionRequest request, int behavior, ExecutionScope scope, IDataConnection2 connection) {
            return CreateResultSet(request, behavior, scope, connection);
        }
    }

    internal partial interface ExecutionRequest {
        void SetLimit(SqlTable target, SqlExpression limit);
    }

    /// <summary>A table's LIMIT moved to the pushed query's table (088's twin at the same place: GetRootNode().SetExpression(
    /// the pushed table, GetExpression(table)), WrappedStatement's LIMIT of a table): WrappedDataStatement's SetLimit/GetLimit.</summary>
    internal static class ExecutionRequestLimits {
        public static void MapTable(this ExecutionRequest request, SqlTable target, SqlExpression limit) { request.SetLimit(target, limit); }

        public static SqlExpression GetTableInfo(this ExecutionRequest request, SqlTable table) { return request.GetLimit(table); }
    }
}
