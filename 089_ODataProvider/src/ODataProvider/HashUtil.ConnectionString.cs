// HashUtil.ParseConnectionString, as OracleDatabaseMetadata's connection settings read a connection string (087's twin
// QueryRewriter.ParseConnectionString at the same place of its OracleConnector): the key=value pairs, the keys in lower case.
namespace ODataProvider {
    internal static partial class HashUtil {
        public static ArgumentList ParseConnectionString(string connectionString) {
            System.Data.Common.DbConnectionStringBuilder builder = new System.Data.Common.DbConnectionStringBuilder();
            builder.ConnectionString = connectionString ?? "";
            ArgumentList properties = new ArgumentList();
            foreach (string key in builder.Keys) {
                properties[key.ToLowerInvariant()] = System.Convert.ToString(builder[key], System.Globalization.CultureInfo.InvariantCulture);
            }
            return properties;
        }
    }
}
