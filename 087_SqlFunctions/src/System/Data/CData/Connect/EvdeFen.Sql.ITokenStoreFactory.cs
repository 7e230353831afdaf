using System;
namespace System.Data.CData.Connect {
	/// <summary>
	/// This interface serves as the entry point for a custom
	/// token store into the CData Connect engine.
	/// It provides an interface to receive a string context, which
	/// is the name of the calling connection, and returns an
	/// instance of a ITokenStore associated with the context.
	/// <seealso cref="ITokenStore"/>
	/// </summary>
	/// <SampleCode>
	/// var tokenStoreFactory = (ITokenStoreFactory)conn.GetDbOption(DbOptions.CustomTokenStores);
	/// if (tokenStoreFactory != null) {
	///    ITokenStore store = tokenStoreFactory.GetStore(connectionString);
	///	   if (store != null) {
	///      String token = store.ReadToken("myToken");
	///   }
	/// }
	/// </SampleCode>
	public interface ITokenStoreFactory {
		/// <summary>
		/// Retrieve the custom token store corresponding to this context
		/// If there is no store for this context, please return null
		/// </summary>
		/// <SampleCode>
		/// class MyTokenStoreFactory : ITokenStoreFactory {
		///		public ITokenStore GetStore(string context) {
		///			switch (context) {
		///				case "MyContext":
		///					return new MyTokenStore();
		///			}
		///			return null;
		///		}
		///	}
		/// </SampleCode>
		/// <param name="context">The context name (connection string) of the provider</param>
		/// <returns>ITokenStore instance for the provided context</returns>
		ITokenStore GetStore(string context);
	}
}
