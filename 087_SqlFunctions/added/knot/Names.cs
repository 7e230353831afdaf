namespace SqlFunctions
{
	// One-line maps of the names that the knot's callers use for members that these classes hold under other names.
	internal partial class ColumnTypeInfo
	{
		/// <summary>The text after a literal of the type (the cache dialects set it beside Prefix).</summary>
		public string all { get { return this.Suffix; } set { this.Suffix = value; } }
	}

	internal abstract partial class RealDbDataAccessBase
	{
		/// <summary>The connection id that the cache's log lines start with.</summary>
		public string Mt() { return this.GetUserConnectionId(); }
	}
}
