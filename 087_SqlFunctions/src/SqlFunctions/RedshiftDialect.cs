using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// 
    /// This class is responsible for Redshift data types.
    /// 
    /// </summary>
    internal sealed class RedshiftDialect : NpgsqlLegacyDialect
    {
        /// <summary>
        /// 
        /// Initalize this object.
        /// 
        /// </summary>
        public RedshiftDialect(): base()
        {
            SetProviderName("System.Data.CData.Redshift");
        }
        /// <summary>
        /// The .NET assembly name.
        /// </summary>
        public override string ProviderName()
        {
            return "System.Data.CData.Redshift";
        }
        protected internal override DataProvider CloneProvider()
        {
            return new RedshiftDialect();
        }
    } // class RedshiftDialect
} // namespace SqlFunctions
