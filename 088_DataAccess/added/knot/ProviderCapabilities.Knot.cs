namespace DataAccess
{
	internal partial class ProviderCapabilities
	{
		/// <summary>The statements that the back-end allows ("INSERT", "UPDATE", "DELETE", ...), looked up without case; null
		/// allows every one (DataAccess.9.cs's check of a modifiable cache).</summary>
		public string[] AllowedOperations;

		/// <summary>The connection properties that make the back-end's cache key (DataAccess.9.cs, beside the KeyProperties option).</summary>
		public string[] KeyProperties;
	}
}
