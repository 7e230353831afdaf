// Overloads that the connection's short-name callers use beside the built ones:
// StringUtil.TE(object[], s): the index of s among an option list's items, ignoring case (InsertCommand's column
// options ReadOnly, Nullable, NotExists), as TE over texts;
// HashUtil.X and SqlCollection<SqlValueExpression>.Remove over a column's value (SqlColumn.GetValueExpr, an
// SqlExpression): BatchOperationManager2 asks them only for a column whose value is a parameter (IsValueParameter).
using System.Collections;
using EvdeFen.Sql;

namespace ODataProvider {
    public static partial class StringUtil {
        public static int TE(object[] array, string s) {
            if (array == null) return -1;
            for (int i = 0; i < array.Length; i++) {
                if (TL(array[i] as string, s)) return i;
            }
            return -1;
        }
    }

    internal static partial class HashUtil {
        public static QueryParameter X(QueryParameterCollection parameters, SqlExpression expression) {
            return X(parameters, (SqlValueExpression)expression);
        }
    }

    internal static class ParameterListExtensions {
        public static bool Remove(this SqlCollection<SqlValueExpression> list, SqlExpression expression) {
            return list.Remove((SqlValueExpression)expression);
        }
    }
}

namespace ODataProvider {
    internal sealed partial class TableInfoList {
        /// <summary>The i-th table (sys_tables' rows walk the list so, up to t()).</summary>
        public EvdeFen.Sql.TableInfo S(int i) { return f(i); }
    }
}

namespace ODataProvider {
    partial class ODataConnection2 {
        /// <summary>The schema location (CreateTableStatement hands it to the CreateUserTable script as "location"): GetLocationPath.</summary>
        public string Qu() { return GetLocationPath(); }
    }
}

namespace ODataProvider {
    internal static partial class TypeNameResolver {
        /// <summary>A column's type name as sys_tablecolumns lists it: the connection's data type extension names it when the
        /// connection has one, else the column's own system type name ("SystemDataType"), else the name of its type code.</summary>
        public static string GetTypeName(EvdeFen.Sql.ColumnInfo info, EvdeFen.Sql.IDataTypeExtension extension) {
            if (extension != null) return extension.GetDataTypeName(info);
            return info.GetDataTypeName() ?? EdmTypeMapper.N(info.GetDataType());
        }
    }
}

namespace ODataProvider {
    public static partial class StringUtil {
        /// <summary>The format a date-time parameter is logged in (StatementBase's "Parameter: {0}" line; 087's
        /// SqlStatementExecutor logs it in StringUtil2.DefaultDateFormat at the same place).</summary>
        public const string Q = "yyyy-MM-dd HH:mm:ss";
    }

    internal partial class QueryState {
        /// <summary>The rows the service gave back for the last statement (BatchOperationManager2's generated rows): GetLastResults.</summary>
        public ItemList2<DataRow2> K() { return GetLastResults(); }
    }
}

namespace ODataProvider {
    public partial class ObjectList {
        /// <summary>A row's values read as the ArrayList ListResultSet keeps them in (a copy: the reader only reads them).</summary>
        public static implicit operator System.Collections.ArrayList(ObjectList list) {
            return list == null ? null : new System.Collections.ArrayList(list);
        }
    }
}

namespace ODataProvider {
    internal static partial class EdmTypeMapper {
        /// <summary>A table's name without its "#Cache", "#Deleted" or "#Temp" suffix (ODataConnection2's column listings; 088's
        /// TypeNames.M at the same places): the engine's SqlTypeTable.BaseTableName.</summary>
        public static string Z(string tableName) { return EvdeFen.Sql.SqlTypeTable.BaseTableName(tableName); }
    }
}

namespace ODataProvider {
    partial class ODataConnection2 {
        /// <summary>A table's columns read with the listing's flags (SchemaOnlyQueryHandler's key columns): GetColumnInfos,
        /// the one member of the connection with that signature.</summary>
        public EvdeFen.Sql.ColumnInfo[] E(string catalog, string schema, string table, FieldFlags flags) { return GetColumnInfos(catalog, schema, table, flags); }
    }
}

namespace ODataProvider {
    public partial class DateTimeParts {
        /// <summary>This date less another in a unit of the engine's intervals (REPLICATE's cache tolerance, in seconds:
        /// unit 3), as 087's ReplicateCommand asks DateValue.DifferenceIn at the same place.</summary>
        public long P(DateTimeParts other, int unit) {
            return ((SqlFunctions.DateValue)this).DifferenceIn(other, unit);
        }
    }
}

namespace ODataProvider {
    /// <summary>The columns a WHERE compares (UpdateCommand's key test, over an AND chain of equalities; 088's UpdateCommand2
    /// calls the same at the same place): the column side of each comparison, through the ANDs and ORs; none when no
    /// comparison names a column.</summary>
    internal static class ColumnSetResolver {
        public static ItemList2<EvdeFen.Sql.SqlColumn> C(EvdeFen.Sql.SqlConditionNode condition) {
            ItemList2<EvdeFen.Sql.SqlColumn> columns = new ItemList2<EvdeFen.Sql.SqlColumn>();
            Collect(condition, columns);
            return columns;
        }

        private static void Collect(EvdeFen.Sql.SqlExpression node, ItemList2<EvdeFen.Sql.SqlColumn> columns) {
            if (node is EvdeFen.Sql.SqlCondition) {
                Collect(((EvdeFen.Sql.SqlCondition)node).GetLeft(), columns);
                Collect(((EvdeFen.Sql.SqlCondition)node).GetRight(), columns);
            } else if (node is EvdeFen.Sql.SqlCriteria) {
                EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)node;
                if (criteria.GetLeft() is EvdeFen.Sql.SqlColumn) columns.Add((EvdeFen.Sql.SqlColumn)criteria.GetLeft());
                else if (criteria.GetRight() is EvdeFen.Sql.SqlColumn) columns.Add((EvdeFen.Sql.SqlColumn)criteria.GetRight());
            }
        }
    }
}

namespace ODataProvider {
    internal static class ResultSetBase2Names {
        /// <summary>The rows affected (PagedResultSet.cs's plain list result of a page without columns: -1, not known; 087's twin calls
        /// SetRowsAffected(-1) at the same place).</summary>
        public static void t(this ResultSetBase2 result, int count) { result.SetRowsAffected(count); }
    }
}

namespace ODataProvider {
    internal static class JoinNodeNames {
        /// <summary>Whether two join nodes match in a query (QuerySource's equivalence test over their children): the node's
        /// own Matches, the one member of its interface with that signature.</summary>
        public static bool M(this IJoinNode node, IJoinNode other, IQueryContext context) { return node.Matches(other, context); }
    }

    internal partial class ConverterEngine {
        /// <summary>A source text as a value of a type and scale (a sub-query's time values, ODataProvider.QueryExpressionBase):
        /// Convert, as the readers' JG.</summary>
        public object C(string text, int dataType, int scale) { return Convert(text, dataType, scale); }
    }
}
