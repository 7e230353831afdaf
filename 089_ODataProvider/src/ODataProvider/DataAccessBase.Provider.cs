// DataAccessBase.IsSupportedProvider, which ConnectionPool asks before it makes this data access (the MySQL cache): 087's
// twin MySqlDataAccess.IsMySqlProvider, a provider named "mysql" or "System.Data.CData.MySQL" (case ignored), never an empty
// name (DataAccessBase.cs got the word partial).
namespace ODataProvider {
    internal partial class DataAccessBase {
        public static bool IsSupportedProvider(string providerName) {
            return !string.IsNullOrEmpty(providerName) && (string.Equals(providerName, "mysql", System.StringComparison.OrdinalIgnoreCase) || string.Equals(providerName, "System.Data.CData.MySQL", System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
