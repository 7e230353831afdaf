namespace SqlFunctions
{
    /// <summary>
    /// 
    /// This class is responsible for SQLite specific data type metadata.
    /// 
    /// </summary>
    internal sealed class SystemSqliteDialect: SqliteCsharpDialect
    {
        /// <summary>
        /// The .NET assembly name.
        /// </summary>
        public override string ProviderName()
        {
            return "System.Data.SQLite";
        }
        protected internal override DataProvider CloneProvider()
        {
            return new SystemSqliteDialect();
        }
    } // class SystemSqliteDialect
} // namespace SqlFunctions
