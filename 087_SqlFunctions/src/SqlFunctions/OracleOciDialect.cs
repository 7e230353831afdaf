using System.Data.Common;

using EvdeFen.Sql;
namespace SqlFunctions
{
    /// <summary>
    /// 
    /// This class is responsible for Oracle OCI specific data type metadata.
    /// 
    /// </summary>
    internal sealed class OracleOciDialect: OracleProvider
    {
        /// <summary>
        /// The .NET assembly name.
        /// </summary>
        public override string ProviderName()
        {
            return "System.Data.CData.OracleOci";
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
            return new OracleOciDialect();
        }
        /// <summary>Override this method to change the sql parameter naming syntax.</summary>
        public override string ParameterFormat()
        {
            return "@{0}";
        }
    } // class OracleOciDialect
} // namespace SqlFunctions
