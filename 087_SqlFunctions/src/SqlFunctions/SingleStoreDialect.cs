namespace SqlFunctions
{
    /// <summary>
    /// 
    /// This class is responsible for SingleStore specific data type metadata.
    /// 
    /// </summary>
    internal sealed class SingleStoreDialect: MySqlProvider
    {
        /// <summary>
        /// The .NET assembly name.
        /// </summary>
        public override string ProviderName()
        {
            return "System.Data.CData.SingleStore";
        }
        /// <summary>
        /// 
        /// Create the SQL text for an upsert, for use in SaveChanges.
        /// 
        /// </summary>
        /// <param name="fullDestName">
        /// 
        /// The table name to update.
        /// 
        /// </param>
        /// <param name="fullSourceName">
        /// 
        /// The table name to use to update the destTable.
        /// 
        /// </param>
        /// <param name="columns">
        /// 
        /// A list of the columns to include in the update.
        /// 
        /// </param>
        /// <param name="keyColumnIndices">
        /// 
        /// The indices of the columns which are the primary keys.
        /// 
        /// </param>
        /// <returns>
        /// 
        /// The SQL to update or insert a row in destTable, using the data from sourceTable.
        /// 
        /// </returns>
        public override string BuildMergeSql(string fullDestName, string fullSourceName, ItemList<string> columns, int[] keyColumnIndices)
        {
            TextBuilder builder = new TextBuilder();
            for (int i = 0; i < columns.CM(); i++) {
                string columnName = columns.hx(i);
                bool isKeyColumn = false;
                for (int j = 0; j < keyColumnIndices.Length; ++j) {
                    if (i == keyColumnIndices[j]) {
                        isKeyColumn = true;
                        break;
                    }
                }
                if (!isKeyColumn) {
                    if (builder.P() > 0) {
                        builder.oS(",");
                    }

                    builder.oS(FormatIdentifier(columnName)).oS("=")
                        .oS("VALUES(").oS(FormatIdentifier(columnName)).oS(")");
                }
            }

            return "INSERT INTO " + fullDestName
                + " SELECT * FROM " + fullSourceName + " AS B"
                + " ON DUPLICATE KEY UPDATE " + builder.ToString();
        }
        protected internal override DataProvider CloneProvider()
        {
            return new SingleStoreDialect();
        }
    } // class SingleStoreDialect
} // namespace SqlFunctions
