namespace SqlFunctions
{
    /// <summary>
    /// 
    /// This class is responsible for MSAccess ODBC Direct Driver specific data type metadata.
    /// 
    /// </summary>
    internal sealed class JetOleDbDialect: OleDbDialect
    {
        /// <summary>
        /// The .NET assembly name.
        /// </summary>
        public override string ProviderName()
        {
            return "Microsoft.Jet.OLEDB.4.0";
        }
        protected internal override DataProvider CloneProvider()
        {
            return new JetOleDbDialect();
        }
    } // class JetOleDbDialect
} // namespace SqlFunctions
