using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// Provides access to the AlloyDB provider.
	/// </summary>
	internal class AlloyDBDataAccess : PostgreSqlProvider
	{
		/// <inheritdoc/>
		public AlloyDBDataAccess(IDataConnection connection) : base(connection) { }
		
		/// <inheritdoc/>
		protected internal override ConnectionTarget GetConnectionTarget(string provider, string connectionString, VariableDictionary<string, string> properties)
		{
			return ConnectionTarget.B("System.Data.CData.AlloyDB");
		}
		
		/// <inheritdoc/>
        public override string GetDatabaseProductName()
        {
            return "System.Data.CData.AlloyDB";
        }
                
        /// <summary>
        /// Determines if the given string matches the AlloyDB scheme.
        /// </summary>
		/// <param name="connectionString">The connection string in question.</param>
		/// <returns>True if the connection string provided matches the AlloyDB scheme.</returns>
        public static bool IsAlloyDBProvider(string connectionString)
		{
			return !StringUtil2.Tk(connectionString) &&
				(StringUtil2.ky(connectionString, "alloydb") || StringUtil2.ky(connectionString, "System.Data.CData.AlloyDB"));
		}

        public override string GetProviderName()
        {
            return "CDATAAlloyDBDataAccess";
        }
    }
}
