// EdmTypeMapper's N(code), the type name of one of the engine's type codes (the inverse of m(name), as the
// "Failed to convert" messages and the DataTypeName values of the procedure and query listings print it:
// EdmTypeMapper2.GetSimpleTypeName), and m(catalog, schema, table), whether a table is one of the driver's
// metadata tables, the sys_* tables that SystemTableFactory makes and MetadataConnection serves; wS(table) the same
// test on a table's name (a result's columns keep their own names on those tables: 087's IsKnownSystemTable).
namespace ODataProvider {
    internal static partial class EdmTypeMapper {
        public static string N(int dataType) {
            return EdmTypeMapper2.GetSimpleTypeName(dataType);
        }

        /// <summary>N under the name CDataODataAccess gives it where OracleConnector's same column step (UUID for 9, the
        /// SystemDataType extra) calls N.</summary>
        public static string GetTypeName(int dataType) { return N(dataType); }

        public static bool m(string catalog, string schema, string table) {
            return table != null && table.StartsWith("sys_", System.StringComparison.OrdinalIgnoreCase);
        }

        public static bool wS(string table) {
            return m(null, null, table);
        }

        /// <summary>Whether a procedure is one of the driver's sys_ procedures, whose parameters GetProcedureParameters reads from
        /// its .mirorel script (088's TypeNames.k at the same place of ProviderConnection): the same test as wS.</summary>
        public static bool wg(string procedure) {
            return wS(procedure);
        }
    }
}
