using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// Provides access to the CDS provider.
	/// </summary>
	internal class CdsDataAccess : DataAccessBase4
	{
		/// <inheritdoc/>
		public CdsDataAccess(IDataConnection connection) : base(connection) { }
		
		/// <inheritdoc/>
        public override string GetProviderName()
        {
            return "CDS";
        }

		/// <inheritdoc/>
		protected internal override void ConfigureSession(bool p)
        {
			base.ConfigureSession(p);
            ApplyConnectionSettings();
		}
				
		/// <summary>
		/// Determines if the given string matches the CDS scheme.
		/// </summary>
		/// <param name="connectionString">The connection string in question.</param>
		/// <returns>True if the connection string provided matches the CDS scheme.</returns>
		public static bool IsCdsProvider(string connectionString)
		{
			return !StringUtil2.Tk(connectionString) &&
				(StringUtil2.ky(connectionString, "CDS") || StringUtil2.ky(connectionString, "System.Data.CData.CDS"));
		}
		
		private void ApplyConnectionSettings()
		{
			d = GetConnectionSettings();
			d.app = true;
		}
		
        public override string GetDataAccessName()
        {
            return "CDATACDSDataAccess";
        }
    }
}
