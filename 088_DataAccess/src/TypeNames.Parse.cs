namespace DataAccess
{
	internal static partial class TypeNames
	{
		/// <summary>The code of a type name (DataReaderResultSet's ignored type errors), as 087's twin reads them with SqlMetadataHelpers.TypeNameToCode.</summary>
		public static int Parse(string typeName) { return a(typeName); }
	}
}
