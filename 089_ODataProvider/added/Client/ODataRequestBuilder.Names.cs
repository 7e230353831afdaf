// The members that ODataRequestBuilder, EntitySetTableReader and ODataQueryProcessor (the OData client) call under short
// names on existing 089 types, over the helpers those types already hold.
using System.Globalization;
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class HashUtil {
        // The context's connection, as ODataRequestBuilder.Initialize and GetTableInfo take it (context.DV("connection")).
        private static IDataConnection ConnectionOf(IStreamContext context) { return (IDataConnection)context.DV("connection"); }

        /// <summary>The columns of the table through the context's connection (o with the connection: ODataRequestBuilder
        /// calls o(Connection, catalog, schema, table) at the same place of GetKeyColumns).</summary>
        public static ColumnInfo[] A(IStreamContext context, string catalog, string schema, string table) { return o(ConnectionOf(context), catalog, schema, table); }

        /// <summary>The same columns as a set (E with the connection: UpdateEntity calls E(Connection, ...) for the same table).</summary>
        public static ColumnSet Q(IStreamContext context, string catalog, string schema, string table) { return E(ConnectionOf(context), catalog, schema, table); }

        /// <summary>The table of the name through the context's connection (GetTableInfo's K(connection, table, strict)
        /// when no schema is set; BuildResourcePath reads its TableHref).</summary>
        public static TableInfo N(IStreamContext context, string table, bool strict) { return K(ConnectionOf(context), table, strict); }

        /// <summary>A navigation's reference table as a column set (o(connection, table), which the same method reads for
        /// the key column below it); the caller takes its first key (B(i)).</summary>
        public static ColumnSet W(IDataConnection connection, string table) { return new ColumnSet(o(connection, table)); }

        /// <summary>The text of the value a WHERE sets the column to with "=" (m), null when it sets none: the id, etag and
        /// key values of an UPDATE or DELETE.</summary>
        public static string Z(SqlExpression criteria, string column) {
            SqlValueExpression value = criteria is SqlConditionNode node ? m(node, column, false) : null;
            return value == null ? null : value.GetParameterValueAsString();
        }

        /// <summary>The text of the named column's value among an UPDATE's SET columns (name in any case), null when none.</summary>
        public static string eR(SqlCollection<SqlColumn> columns, string name) {
            foreach (SqlColumn column in columns) {
                if (StringUtil.TL(column.GetColumnName(), name) && column.GetValueExpr() != null) {
                    return column.GetValueExpr().Evaluate().GetValueAsString(null);
                }
            }
            return null;
        }
    }

    public static partial class StringUtil {
        /// <summary>The error paths of a response set on the request (RequestConfig reads errormessagepath and
        /// errorcodepath by index).</summary>
        public static void Tw(DataRow2 request, string[] messagePaths, string[] codePaths) {
            foreach (string path in messagePaths) {
                request.Le("errormessagepath", path);
            }
            foreach (string path in codePaths) {
                request.Le("errorcodepath", path);
            }
        }
    }

    internal sealed partial class TableInfoList {
        /// <summary>An extra info of the table at index, as ColumnSet.IM(i, info) of a column.</summary>
        public string IM(int i, string info) { return S(i).GetExtraInfo(info); }
    }

    internal partial class ConverterEngine {
        /// <summary>The converter's culture (090 passes the invariant culture to GetValueAsString at the same place).</summary>
        public CultureInfo C() { return culture; }
    }

    internal static class ClientSqlNames {
        /// <summary>The value as text in the culture (SqlValue.GetValueAsString(value, null text, formats, culture)).</summary>
        public static string GetValueAsString(this SqlValue value, string nullValue, CultureInfo culture) {
            return value == null || value.IsNull() ? nullValue : SqlValue.GetValueAsString(value.GetValue(), nullValue, null, culture);
        }

        /// <summary>The name of the joined table (ODataQueryProcessor keys the source table by GetTable().GetName() too).</summary>
        public static string GetTableName(this SqlJoin join) { return join.GetTable().GetName(); }
    }
}
