namespace SqlFunctions
{
	// ProviderConnection2's name that CacheTableStatement.cs calls.
	internal partial class ProviderConnection2
	{
		/// <summary>The cache's data access, as CacheTableStatement runs its statement on it: pK(false) is, at the same call in
		/// 088's twin (CacheTableStatement.cs), QK(false), which 088 maps to CreateSession(forceNew), whose 087 twin is CreateTransaction
		/// (both refuse a missing CacheDriver/CacheConnection with the same messages).</summary>
		public CacheConnection pK(bool forceNew) { return this.CreateTransaction(forceNew); }
	}
}
