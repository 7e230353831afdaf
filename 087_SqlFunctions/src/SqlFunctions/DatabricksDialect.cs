using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// 
    /// This class is responsible for Databricks data types.
    /// 
    /// </summary>
    internal sealed class DatabricksDialect : NamedGenericDialect
    {
        /// <summary>
        ///
        /// Initialize this object.
        ///
        /// </summary>
        public DatabricksDialect() : base("System.Data.CData.Databricks")
        {
        }
        /// <summary>
        ///
        /// Initialize this object.
        ///
        /// </summary>
        public DatabricksDialect(string _dotNetAssemblyName) : base("System.Data.CData.Databricks")
        {
        }
        /// <summary>
        /// The .NET assembly name.
        /// </summary>
        public override string ProviderName()
        {
            return "System.Data.CData.Databricks";
        }
        protected internal override DataProvider CloneProvider()
        {
            return new DatabricksDialect(ProviderName());
        }

        public override string IdentifierFormat()
        {
            return "`{0}`";
        }
    } // class DatabricksDialect
} // namespace SqlFunctions
