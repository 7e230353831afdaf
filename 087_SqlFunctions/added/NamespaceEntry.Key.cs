namespace SqlFunctions
{
	internal sealed partial class NamespaceEntry
	{
		/// <summary>The key that LayeredList looks a declaration up by: its prefix.</summary>
		public string GetKey() { return GetPrefix(); }
	}
}
