namespace DataAccess
{
	internal static partial class TypeNames
	{
		// PagedResultSetBase.ParseIgnoredColumns: "A comma list of type names becomes type ids": a, the code of a type name.
		public static int GetTypeId(string typeName) => a(typeName);
		// SqlQueryEvaluator2 gives a numeric parameter the literal 1; RealDbDataAccess.IsNumericTypeCode is the numeric type codes' test.
		public static bool b(int typeCode) => RealDbDataAccess.IsNumericTypeCode(typeCode);
	}
}
