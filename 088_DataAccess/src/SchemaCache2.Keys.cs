namespace DataAccess
{
    internal sealed partial class SchemaCache2 {
        /// <summary>
        /// Returns a TableInfo-type key usable with external libraries
        /// </summary>
        /// <returns></returns>
        public static string ToUpperOrEmpty(string tableName) {
            // Null becomes an empty string, so callers can use the result as a key part without a
            // null check.
            if (tableName != null)
                return tableName.ToUpper();
            else
                return "";
        }
    }
}
