// The members that ODataQueryBuilder and EvdeFen.DataServices.Parser call under short names on existing 089
// types; no twin in 087/088/090 holds the OData filter builder.
using System.Globalization;

namespace ODataProvider {
    internal static partial class HashUtil {
        /// <summary>The kind of a comparison operand (POS.iss): a column, a pseudo column, a formula or a literal by type.</summary>
        internal enum HL { Column, PseudoColumn, Formula, String, Numeric, Boolean, DateTime, Other }

        /// <summary>The column of the name in the table, or null (every caller but CreateColumnOperand tests null).</summary>
        public static EvdeFen.Sql.ColumnInfo H(string name, ColumnSet table) {
            return table == null ? null : table.u(name);
        }

        /// <summary>A literal operand: its kind by the value's type and its SQL text (J).</summary>
        public static POS i(EvdeFen.Sql.SqlValueExpression value, POS operand) {
            operand.iss = KindOf(value.GetValue().GetValueType());
            operand.J = TextOf(value);
            return operand;
        }

        /// <summary>An IN list operand: the texts of its items (isu), the kind of its first item.</summary>
        public static POS t(EvdeFen.Sql.SqlExpressionList list, POS operand) {
            operand.isu = new ItemList2<string>();
            foreach (EvdeFen.Sql.SqlExpression item in list.GetExprList()) {
                if (item is EvdeFen.Sql.SqlValueExpression value) {
                    if (operand.isu.Count == 0) {
                        operand.iss = KindOf(value.GetValue().GetValueType());
                    }
                    operand.isu.Add(TextOf(value));
                } else {
                    operand.isu.Add(item.ToString());
                }
            }
            return operand;
        }

        // GetODataOperator reads a NULL literal as a null J (IS NULL) and a true one as "TRUE" (IS TRUE).
        private static string TextOf(EvdeFen.Sql.SqlValueExpression value) {
            object v = value.GetValue().GetValue();
            if (v is bool b) {
                return b ? "TRUE" : "FALSE";
            }
            return value.GetParameterValueAsString();
        }

        private static HL KindOf(EvdeFen.Sql.SqlValueType type) {
            switch (type) {
                case EvdeFen.Sql.SqlValueType.STRING: return HL.String;
                case EvdeFen.Sql.SqlValueType.NUMBER:
                case EvdeFen.Sql.SqlValueType.DOUBLE: return HL.Numeric;
                case EvdeFen.Sql.SqlValueType.BOOLEAN: return HL.Boolean;
                case EvdeFen.Sql.SqlValueType.DATETIME: return HL.DateTime;
                default: return HL.Other;
            }
        }

        /// <summary>The parameters of the procedure, as CheckProcedureParameters asks GetProcedures beside it.</summary>
        public static EvdeFen.Sql.SpParameterInfo[] B(ODataConnection2 connection, string procedure) {
            return connection.GetProcedureParameters(connection.GetCatalogName(), connection.GetSchemaName(), procedure);
        }
    }

    public static partial class StringUtil {
        /// <summary>The OData version given as text ("4.0"), else the current one (SetNamespace).</summary>
        public static double TN(string text, double current) {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : current;
        }

        /// <summary>Whether the text is a number, written unquoted in an OData expression (InsertValue quotes the rest).</summary>
        public static bool NN(string text) {
            return text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        }
    }

    internal static class ComponentWrapperNames {
        /// <summary>The attribute count of the current element: the Parser reads GetHeaderName/GetHeaderOwner(index) below it.</summary>
        public static int H(this ComponentWrapper reader) { return reader.GetHeaderCount(); }

        /// <summary>The characters fed to the XML reader (the Parser's OnCharacters).</summary>
        public static void R(this ComponentWrapper reader, char[] buffer, int offset, int count) { reader.Input(buffer, offset, count); }
    }
}
