namespace SqlFunctions
{
	/// <summary>
	/// ColumnNameComparer and ConnectionPropertyComparer declare no constructor (as 089's twins ColumnNameComparer and
	/// PropertyComparer): the base's parameterless one, an empty list, as CatalogList() gives with base(new T[0]).
	/// </summary>
	internal abstract partial class ComparableList<T>
	{
		protected internal ComparableList() : this(new T[0]) { }
	}

	/// <summary>The property column names that its static constructor fills (089's PropertyComparer holds the same field).</summary>
	internal partial class ConnectionPropertyComparer
	{
		internal static string[] PropertyNames;
	}
}
