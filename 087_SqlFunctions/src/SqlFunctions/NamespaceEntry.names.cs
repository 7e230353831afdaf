namespace SqlFunctions
{
	internal sealed partial class NamespaceEntry
	{
		/// <summary>The URI and the prefix of the declaration under the markup parser's names (the end of a namespace is told by
		/// its URI; a prefix is looked up among the declarations).</summary>
		public string G() { return GetUri(); }

		public string c() { return GetPrefix(); }
	}
}
