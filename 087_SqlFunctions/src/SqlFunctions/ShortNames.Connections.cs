namespace SqlFunctions
{
	// Short names that one caller uses, mapped to the readable member of
	// the same class that the caller settles.

	internal abstract partial class SqlStatementExecutor
	{
		/// <summary>The executor's connection (CacheEntry's owner: ConnectionRegistry keeps each statement under the id of
		/// its connection, which sys_querystats filters by ConnectionId, LocalInfoConnect.FindStats).</summary>
		public ProviderConnection2 O() { return this.GetConnection(); }
	}

	internal partial class ProviderConnection2
	{
		/// <summary>The connection's id as sys_querystats lists it (CacheEntry.OwnerName; 089's query register records the
		/// statement connection's GetUserConnectionId at the same place).</summary>
		public string vF() { return this.GetUserConnectionId(); }
	}

	internal partial class AttributeItem
	{
		/// <summary>The prefixes of the namespaces the item declares (AdoConnectionBase's schema of the last row: a key
		/// "prefix:name" also gives its short name when its prefix is one of them; 089's readable twin AdoConnection calls the
		/// same list "prefixes" and tests the key's prefix against it at the same place).</summary>
		public ObjectList CreateReader() { return new ObjectList(this.GetNamespaces().Keys); }
	}
}
