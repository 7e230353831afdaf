namespace SqlFunctions
{
    /// <summary>
    /// 
    /// This class is responsible for MariaDB Connector/J specific data type metadata.
    /// 
    /// </summary>
    internal sealed class MariaDbJdbcDialect: MySqlProvider
    {
        /// <summary>
        /// The .NET assembly name.
        /// </summary>
        public override string ProviderName()
        {
            return "org.mariadb.jdbc.Driver";
        }
        /// <summary>
        /// 
        /// Creates a copy of this object.
        /// 
        /// </summary>
        /// <returns>
        /// 
        /// A copy of this object.
        /// 
        /// </returns>
        protected internal override DataProvider CloneProvider()
        {
            return new MariaDbJdbcDialect();
        }
    } // class MariaDbJdbcDialect
} // namespace SqlFunctions
