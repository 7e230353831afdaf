namespace SqlFunctions
{
    /// <summary>
    /// 
    /// This class is responsible for SQLite specific data type metadata.
    /// 
    /// </summary>
    internal sealed class MicrosoftSqliteDialect: SqliteCsharpDialect
    {
        /// <summary>
        /// The .NET assembly name.
        /// </summary>
        public override string ProviderName()
        {
            return "Microsoft.Data.Sqlite";
        }
        protected internal override DataProvider CloneProvider()
        {
            return new MicrosoftSqliteDialect();
        }
    } // class MicrosoftSqliteDialect
} // namespace SqlFunctions
