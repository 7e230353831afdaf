using EvdeFen.Sql;
namespace SqlFunctions
{
    /// <summary>
    /// 
    /// This class is responsible for IBM DB2 specific data type metadata.
    /// 
    /// </summary>
    internal sealed class CDataDb2Dialect: Db2Dialect2
    {
        /// <summary>
        /// 
        /// Create the DataTypeInfo which uses the DB2 driver.
        /// 
        /// </summary>
        public CDataDb2Dialect()
            : base()
        {
            SetProviderName("System.Data.CData.DB2");
        }
        /// <summary>
        /// The .NET assembly name.
        /// </summary>
        public override string ProviderName()
        {
            return "System.Data.CData.DB2";
        }
        protected internal override DataProvider CloneProvider()
        {
            return new CDataDb2Dialect();
        }
    } // class CDataDb2Dialect
} // namespace SqlFunctions
