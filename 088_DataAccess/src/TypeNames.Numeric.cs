namespace DataAccess
{
	/// <summary>
	/// The two numeric kinds of the engine's type codes that InsertCommand2's check of a number literal reads
	/// together and SqlQueryEvaluator2's key literal reads alone, following 089's twin (EdmTypeMapper.g and X at the same
	/// check of its InsertCommand): b the integer types (Byte 2, Int16 10, Int32 11, Int64 12, SByte 14, UInt16 18,
	/// UInt32 19, UInt64 20), J the other types that hold a number (Currency 4, Decimal 7, Double 8, Single 15, VarNumeric 21).
	/// </summary>
	internal static partial class TypeNames
	{
		public static bool b(int dataType)
		{
			return dataType == 2 || dataType == 10 || dataType == 11 || dataType == 12 || dataType == 14 || dataType == 18 || dataType == 19 || dataType == 20;
		}

		public static bool J(int dataType)
		{
			return dataType == 4 || dataType == 7 || dataType == 8 || dataType == 15 || dataType == 21;
		}
	}
}
