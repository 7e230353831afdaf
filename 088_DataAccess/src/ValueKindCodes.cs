/*
 * Numeric codes for JSON nodes: 100 to 103 for node types and 0 to 6 for value kinds, read by
 * JsonNodeBase under its own names.
 */
namespace DataAccess
{
	class ValueKindCodes
	{
		public static int ExtendedObjectKind = 100;
		public static int ExtendedArrayKind = 101;
		public static int ExtendedStringKind = 102;
		public static int ExtendedNumberKind = 103;
		public static int NullKind = 0;
		public static int StringKind = 1;
		public static int NumberKind = 2;
		public static int BooleanKind = 3;
		public static int RawKind = 4;
		public static int ObjectKind = 5;
		public static int ArrayKind = 6;
	}
}
