namespace DataAccess
{
	internal static partial class TypeNames
	{
		// 089's InsertCommand reads EdmTypeMapper.X at InsertCommand2's check of a number literal: the non-integer number kinds.
		public static bool J(int dataType) { return dataType == 4 || dataType == 7 || dataType == 8 || dataType == 15 || dataType == 21; }
	}
}
