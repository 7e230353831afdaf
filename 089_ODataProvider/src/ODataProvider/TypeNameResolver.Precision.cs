// TypeNameResolver.GetPrecision, as OracleDatabaseMetadata calls it for a column and a procedure parameter at the places where
// 087's OracleConnector calls DataTypeSizing.GetPrecision(type or precision, length): TypeNameResolver.K, 087's GetPrecision.
namespace ODataProvider {
    internal static partial class TypeNameResolver {
        public static int GetPrecision(int dataType, int size) { return K(dataType, size); }
    }
}
