using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// 
    /// This class is responsible for PostgreSQL .NET Data Provider.
    /// 
    /// </summary>
    internal sealed class PostgreSqlCDataDialect : NpgsqlDialect
    {
        /// <summary>
        /// 
        /// Initalize this object.
        /// 
        /// </summary>
        public PostgreSqlCDataDialect() : base()
        {
            SetProviderName("System.Data.CData.PostgreSQL");
        }
        /// <summary>
        /// The .NET assembly name.
        /// </summary>
        public override string ProviderName()
        {
            return "System.Data.CData.PostgreSQL";
        }

        protected internal override DataProvider CloneProvider()
        {
            return new PostgreSqlCDataDialect();
        }

    } // class PostgreSqlCDataDialect
} // namespace SqlFunctions
