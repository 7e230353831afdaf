namespace SqlFunctions
{
    /// <summary>
    /// 
    /// This class is responsible for MariaDB specific data type metadata.
    /// 
    /// </summary>
    internal sealed class CDataMariaDbDialect: MySqlProvider
    {
        /// <summary>
        /// The .NET assembly name.
        /// </summary>
        public override string ProviderName()
        {
            return "System.Data.CData.MariaDB";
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
            return new CDataMariaDbDialect();
        }
    } // class CDataMariaDbDialect
} // namespace SqlFunctions
