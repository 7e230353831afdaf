namespace System.Data.CData.Connect
{
	/// <summary>
	/// Implements a token store, which saves tokens to persistent storage.
	/// This allows external persistence of state between the driver and the
	/// target system.
	/// 
	/// This is commonly used in OAth situations, where token information
	/// needs to be saved from one connection to the next, to prevent
	/// multiple authentications in the target.
	/// 
	/// If you need access to raw tokens - please use the CData.Sql.
	/// For OAuth providers, this extension will handly refreshing the
	/// tokens from the API itself.
	/// </summary>
	public interface ITokenStore
	{
		/// <summary>
		/// Return the existing token for the provided name, as stored in this store.
		/// If no token is present, please return null.
		/// </summary>
		/// <param name="TokenName">NAme of the token</param>
		/// <returns>Token matching the provided name, or null if missing.</returns>
		string ReadToken(string TokenName);
		/// <summary>
		/// Save the provided token as a token with the provided name into the store.
		/// </summary>
		void WriteToken(string TokenName, string Token);
		/// <summary>
		/// Lock the store for exclusive usage
		/// Optional method, this is called in multithreaded situations to block
		/// one connection from moving forward until the other connection writes
		/// a new token to the store, avoiding duplicate authentication
		/// processes for OAuth based connections.
		/// </summary>
		/// <param name="TokenName">Name of the token being checked</param>
		/// <param name="MaxWaitMs">Maximum wait time for the lock to be acquired</param>
		void AcquireLock(string TokenName, int MaxWaitMs);
		/// <summary>
		/// Release the store that was previously locked
		/// Optional method, this is called in multithreaded situations to block
		/// one connection from moving forward until the other connection writes
		/// a new token to the store, avoiding duplicate authentication
		/// processes for OAuth based connections.
		/// </summary>
		/// <param name="TokenName">Name of the token being checked</param>
		void ReleaseLock(string TokenName);
	} 
}
