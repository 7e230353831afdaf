namespace DataAccess
{
	internal partial class ProviderCapabilities
	{
		/// <summary>The statements that the back-end allows ("INSERT", "UPDATE", "DELETE", ...), looked up without case; null
		/// allows every one (DataAccess.ReplicateStatus.cs's check of a modifiable cache).</summary>
		public string[] AllowedOperations;

		/// <summary>The connection properties that make the back-end's cache key (DataAccess.ReplicateStatus.cs, beside the KeyProperties option).</summary>
		public string[] KeyProperties;
	}
}
