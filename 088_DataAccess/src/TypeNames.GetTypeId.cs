namespace DataAccess
{
	internal static partial class TypeNames
	{
		// PagedResultSetBase.ParseIgnoredColumns: "A comma list of type names becomes type ids": a, the code of a type name.
		public static int GetTypeId(string typeName) => a(typeName);
	}
}
