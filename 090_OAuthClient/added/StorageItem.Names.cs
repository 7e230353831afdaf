namespace OAuthClient
{
	/// <summary>
	/// The kind of a storage entry, and the short names under which callers read StorageItem: each
	/// maps in one line to the item's own method.
	/// </summary>
	internal partial class StorageItem
	{
		internal enum EntryKind
		{
			UNKNOWN,
			FILE,
			DIR,
			Unknown = UNKNOWN,
			Directory = DIR
		}

		public string l() { return this.GetPath(); }
		public string V() { return this.GetName(); }
		public bool N() { return this.IsFile(); }
		public bool g() { return this.IsDirectory(); }
		public string c(string key) { return this.GetMetaData(key); }
		public void x(string key, string value) { this.SetMetaData(key, value); }
		public HeaderCollection P() { return this.GetMetaDataMap(); }
		public ConnectionType M() { return this.GetConnectionType(); }
		public long q() { return this.GetCreated(); }
		public long i() { return this.GetModified(); }
		public void E(EntryKind kind) { this.SetKind(kind); }
		public void D(string path) { this.SetPath(path); }
	}
}
