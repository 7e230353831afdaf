namespace OAuthClient
{
	/// <summary>
	/// A store of values by name that a connection keeps its OAuth tokens and credentials in; its
	/// implementers and callers are the user-defined view stores (ProviderRegistry, src/Xor.cs), the in-memory named
	/// stores (PropertyStore) and the program's token store (TokenStoreProxy over the ITokenStore of 021). Its five
	/// slots are whether a name is held, read, write, take the name's lock for a time-out (a number) and give it
	/// back; each implementer names them in its own words (ProviderRegistry: KeyExists, ReadValue, WriteValue,
	/// WriteNumber, Commit, which are the interface's names) and the callers in theirs (IDataValueProviderNames).
	/// </summary>
	internal interface IDataValueProvider
	{
		bool KeyExists(string name);

		string ReadValue(string name);

		void WriteValue(string name, string value);

		void WriteNumber(string name, int value);

		void Commit(string name);
	}

	/// <summary>The callers' names of the store's slots (the token callers: HasStore, ReadToken, WriteToken, AcquireLock, ReleaseLock; the credential callers: nmK, nmR, fR, nmv).</summary>
	internal static class IDataValueProviderNames
	{
		public static bool HasStore(this IDataValueProvider store, string name) { return store.KeyExists(name); }

		public static bool nmK(this IDataValueProvider store, string name) { return store.KeyExists(name); }

		public static string ReadToken(this IDataValueProvider store, string name) { return store.ReadValue(name); }

		public static string nmR(this IDataValueProvider store, string name) { return store.ReadValue(name); }

		public static void WriteToken(this IDataValueProvider store, string name, string value) { store.WriteValue(name, value); }

		public static void AcquireLock(this IDataValueProvider store, string name, int timeout) { store.WriteNumber(name, timeout); }

		public static void fR(this IDataValueProvider store, string name, int timeout) { store.WriteNumber(name, timeout); }

		public static void ReleaseLock(this IDataValueProvider store, string name) { store.Commit(name); }

		public static void nmv(this IDataValueProvider store, string name) { store.Commit(name); }
	}

	// The slots of the store under the names of src/TokenStoreProxy.cs and src/PropertyStore.cs (both got the word partial).
	internal partial class TokenStoreProxy { bool IDataValueProvider.KeyExists(string name) { return this.IsTokenValid(name); } string IDataValueProvider.ReadValue(string name) { return this.ReadToken(name); } void IDataValueProvider.WriteValue(string name, string value) { this.WriteToken(name, value); } void IDataValueProvider.WriteNumber(string name, int value) { this.AcquireLock(name, value); } void IDataValueProvider.Commit(string name) { this.ReleaseLock(name); } }

	internal sealed partial class PropertyStore { bool IDataValueProvider.KeyExists(string name) { return this.IsSupported(name); } string IDataValueProvider.ReadValue(string name) { return this.GetProperty(name); } void IDataValueProvider.WriteValue(string name, string value) { this.SetProperty(name, value); } void IDataValueProvider.WriteNumber(string name, int value) { this.SetInt(name, value); } void IDataValueProvider.Commit(string name) { this.Reset(name); } }
}
