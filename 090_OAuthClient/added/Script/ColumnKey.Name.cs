namespace OAuthClient
{
	/// <summary>
	/// The parsed form of an attribute name [@]ns:name#index (ResourceHelper.ParseItemName fills the short-named
	/// fields; Item and AttributeBag read them under the long names).
	/// </summary>
	sealed partial class ColumnKey
	{
		/// <summary>The name began with '@': the rest is kept as written.</summary>
		internal bool n;
		/// <summary>The namespace, before the first ':' (null without one).</summary>
		internal string B;
		/// <summary>The local name.</summary>
		internal string K;
		/// <summary>The name has an index (#n).</summary>
		internal bool T;
		/// <summary>The local name holds a '*'.</summary>
		internal bool jlk;
		/// <summary>The text of the index.</summary>
		internal string Q;
		/// <summary>ns:name, without the index: the name the values are stored under.</summary>
		internal string F;
		/// <summary>ns:name#index, the whole name.</summary>
		internal string r;
		/// <summary>A match of this name is left out of a collection.</summary>
		internal bool Excluded;

		/// <summary>The index (1-based).</summary>
		internal int X { get { return this.Index; } set { this.Index = value; } }

		internal bool IsPattern { get { return this.jlk; } }
		internal bool UseWildcards { get { return this.jlk; } }
		internal bool HasIndex { get { return this.T; } }
		internal string StorageName { get { return this.F; } }
		internal string LocalName { get { return this.K; } }
		internal string NamePattern { get { return this.K; } }
		internal string Namespace { get { return this.B; } }
		internal string NamespacePattern { get { return this.B; } }
	}
}
