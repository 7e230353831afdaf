using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// 
    /// This class is responsible for Redshift specific data type metadata.
    /// 
    /// </summary>
    internal class NpgsqlLegacyDialect : NpgsqlDialect
    {
        /// <summary>
        /// The .NET assembly name.
        /// </summary>
        public override string ProviderName()
        {
            return "Npgsql";
        }

        protected internal override DataProvider CloneProvider()
        {
            return new NpgsqlLegacyDialect();
        }

    } // class NpgsqlLegacyDialect
} // namespace SqlFunctions
