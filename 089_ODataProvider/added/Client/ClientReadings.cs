// Short names that the OData client classes call and that no twin in 087/088/090 names, each read from its only call sites.
using EvdeFen.Sql;

namespace ODataProvider {
    public static partial class StringUtil {
        // IE(text), then Iy(text): ContentRowLoader's two steps before it tests the text's first and last characters
        // ("<", "{", "[") and looks for "#temp": a leading byte-order mark dropped, then white space trimmed (Nq).
        public static string IE(string text) {
            return text != null && text.Length > 0 && text[0] == '\uFEFF' ? text.Substring(1) : text;
        }

        public static string Iy(string text) { return Nq(text); }
    }

    internal static partial class HashUtil {
        // ef(row, columns): ODataTableReader, on the first row once the service's odata:count is held as "count": the count
        // answers the SELECT's COUNT aggregate, so it stands under that column's alias (else its name) in the row's map.
        public static void ef(DataRow2 row, SqlCollection<SqlColumn> columns) {
            ArgumentList map = (ArgumentList)row.pk();
            if (columns == null || !map.ContainsKey("count")) {
                return;
            }
            foreach (SqlColumn column in columns) {
                if (column is SqlFormulaColumn formula && formula.IsAggregate() && string.Equals(formula.GetColumnName(), "COUNT", System.StringComparison.OrdinalIgnoreCase)) {
                    map.S(column.GetAlias() ?? column.GetColumnName(), map.B("count"));
                }
            }
        }
    }
}
